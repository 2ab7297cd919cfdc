/*
 * Runs SCClientManager's counting, listing and deleting against client subkeys that the TestBase
 * helpers write under the settings key, then checks which subkeys remain.
 */
using spacedeskConsole;
using SConsole.Enum;
using Xunit;

namespace SConsole.Tests
{
    public class SCClientManagerTests : TestBase
    {
        /// <summary>
        /// Two keys in GUID form, for the deletions that treat such keys apart from other names.
        /// </summary>
        private const string Guid1 = "0a1b2c3d-0000-4000-8000-000000000001";
        private const string Guid2 = "0a1b2c3d-0000-4000-8000-000000000002";

        [Fact]
        public void CountsSplitConnectedClientsIntoUsbAndNetwork()
        {
            // Three of the four clients are created with true, and only those are counted: usb1 on
            // the USB side, lan1 and lan2 on the network side, and 3 in the diagnostic text.
            Client("usb1", "Pixel", ClientOSType.Android, true);
            Client("lan1", "192.168.10.20:5000", ClientOSType.Android, true);
            Client("lan2", "Browser", ClientOSType.HTML5, true);
            Client("lan3", "Browser", ClientOSType.HTML5, false);
            var listUsb = new System.Collections.Generic.List<string>();

            Assert.Equal(1, SCClientManager.ConnectionCountGet(listUsb, true));
            Assert.Equal(2, SCClientManager.ConnectionCountGet(null, false));
            Assert.Equal(new[] { "usb1" }, listUsb);
            Assert.StartsWith("Connection Count: 3\n", SCClientManager.DiagConnectionListGet());
        }

        [Fact]
        public void DeleteRemovesOnlyTheNamedValidClient()
        {
            Client("client1", "Tablet", ClientOSType.Android, false);
            Client("client2", "Phone", ClientOSType.Android, false);
            Set("notaclient", "Other", 1);

            // Delete is given display text ending in " | " and the key; a plain name of a subkey
            // that is not a client is left alone.
            SCClientManager.Delete("Tablet (Display) | client1");
            SCClientManager.Delete("notaclient");

            Assert.False(KeyExists("client1"));
            Assert.True(KeyExists("client2"));
            Assert.True(KeyExists("notaclient"));
        }

        [Fact]
        public void DeleteAllKeepsConnectedClientsWallsAndOtherKeys()
        {
            Client(Guid1, "Tablet", ClientOSType.Android, false);
            Client(Guid2, "Phone", ClientOSType.Android, true);
            Client("client3", "Laptop", ClientOSType.HTML5, false);
            Set("Wall0", CONST.REGISTRY_VALUE_WIDTH, 3840);

            // Only Guid1 goes: Guid2 was created with true, client3 has no GUID key, and Wall0 was
            // written with Set rather than as a client.
            SCClientManager.DeleteAll();

            Assert.False(KeyExists(Guid1));
            Assert.True(KeyExists(Guid2));
            Assert.True(KeyExists("client3"));
            Assert.True(KeyExists("Wall0"));
        }

        [Fact]
        public void ClearRemovesEverySubkey()
        {
            Client(Guid1, "Tablet", ClientOSType.Android, true);
            Set("wall0", CONST.REGISTRY_VALUE_WIDTH, 3840);
            Set("other", "Value", 1);

            SCClientManager.Clear();

            Assert.Empty(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Settings).GetSubKeyNames());
        }
    }
}
