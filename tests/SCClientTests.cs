/*
 * Checks the static SCClient helpers against client records that TestBase writes into an emptied
 * settings tree before each test. Client stores a description, an OS type and a Volatile connected
 * flag, and Set adds single values such as the wall index, device type or resolution. Each test
 * writes registry values first and then calls the helpers, so every expectation follows from the
 * values written just above it. Ids of the form WallN and leaves of the form "Video WallN" name
 * video walls, and the helpers link them to clients through the wall index stored on each client.
 */
using spacedeskConsole;
using SConsole.Enum;
using Xunit;

namespace SConsole.Tests
{
    public class SCClientTests : TestBase
    {
        [Fact]
        public void PrependLabelsClientAndClipPrefixGivesTheIdBack()
        {
            Client("client1", "Tablet", ClientOSType.Android, true);
            Set("client1", CONST.REGISTRY_VALUE_DEVICE_TYPE, 0);

            // Prepend builds "description (device type) | id" from the stored description and
            // device type code, and ClipPrefix removes that prefix again.
            string strLeaf = SCClient.Prepend("client1");

            Assert.Equal("Tablet (Display) | client1", strLeaf);
            Assert.Equal("client1", SCClient.ClipPrefix(strLeaf));
            // ClipPrefix also drops the "Video " part of a wall leaf, which turns the leaf back
            // into its key name.
            Assert.Equal("Wall2", SCClient.ClipPrefix("Video Wall2"));
            // client2 has no stored values, so Prepend returns the bare id.
            Assert.Equal("client2", SCClient.Prepend("client2"));
        }

        [Fact]
        public void DeviceTypeTextFollowsTheStoredCode()
        {
            // The code is accepted either as an int or as its decimal text; unparsable text such
            // as "x" and null give an empty string instead of a label.
            Assert.Equal("(Display)", SCClient.DeviceTypeStringGet(0));
            Assert.Equal("(Microphone)", SCClient.DeviceTypeStringGet("3"));
            Assert.Equal("(Camera)", SCClient.DeviceTypeStringGet(4));
            Assert.Equal("(Unidentified)", SCClient.DeviceTypeStringGet(7));
            Assert.Equal(string.Empty, SCClient.DeviceTypeStringGet("x"));
            Assert.Equal(string.Empty, SCClient.DeviceTypeStringGet(null));
        }

        [Fact]
        public void ConnectedReadsTheVolatileStatusAndWallsTheirClients()
        {
            Client("client1", "Tablet", ClientOSType.Android, true);
            Client("client2", "Phone", ClientOSType.iOS, false);
            // client3 has only a Volatile status, stored as the string "2", and still counts as
            // connected; client4 has no key at all.
            Set("client3\\Volatile", CONST.REGISTRY_VALUE_CONNECTED_STATUS, "2");
            // client1 (connected) is placed on wall 1 and client2 (disconnected) on wall 0, so
            // Wall1 reads as connected and Wall0 does not, while WallX has no numeric index.
            Set("client1", CONST.REGISTRY_VALUE_WALLINDEX, 1);
            Set("client2", CONST.REGISTRY_VALUE_WALLINDEX, 0);

            Assert.True(SCClient.IsConnected("client1"));
            Assert.False(SCClient.IsConnected("client2"));
            Assert.True(SCClient.IsConnected("client3"));
            Assert.False(SCClient.IsConnected("client4"));
            Assert.True(SCClient.IsConnected("Wall1"));
            Assert.False(SCClient.IsConnected("Wall0"));
            Assert.False(SCClient.IsConnected("WallX"));
        }

        [Fact]
        public void UsbDependsOnTheOsTypeAndTheDescription()
        {
            // USB is judged from both the description and the OS type: for Android a plain name or
            // a device path counts as USB and an IP:port description does not, while the HTML5
            // client with the same plain name is not USB.
            Client("android-usb", "Pixel", ClientOSType.Android, true);
            Client("android-lan", "192.168.10.20:5000", ClientOSType.Android, true);
            Client("android-usb-path", "\\\\?\\USB#VID_18D1&PID_4EE7#1.2.3:4", ClientOSType.Android, true);
            Client("browser", "Pixel", ClientOSType.HTML5, true);

            Assert.True(SCClient.IsUSB("android-usb"));
            Assert.False(SCClient.IsUSB("android-lan"));
            Assert.True(SCClient.IsUSB("android-usb-path"));
            Assert.False(SCClient.IsUSB("browser"));
        }

        [Fact]
        public void ValidityAndContextMenuFollowTheRecordedValues()
        {
            // client1 has a full record, client2 only a Volatile status of 0, and client3 only a
            // width and a height.
            Client("client1", "Tablet", ClientOSType.Android, false);
            Set("client2\\Volatile", CONST.REGISTRY_VALUE_CONNECTED_STATUS, 0);
            Set("client3", CONST.REGISTRY_VALUE_WIDTH, 1920);
            Set("client3", CONST.REGISTRY_VALUE_HEIGHT, 1080);

            // IsValid accepts a prepended leaf because it clips it to the id, and it accepts a key
            // holding just a Volatile status, but it rejects client3; the context menu check is
            // looser and accepts client3.
            Assert.True(SCClient.IsValid("Tablet (Display) | client1"));
            Assert.True(SCClient.IsValid("client2"));
            Assert.False(SCClient.IsValid("client3"));
            Assert.True(SCClient.IsValidForContextMenu("client3"));
            // Leaf texts that carry a suffix after the constant label, such as a count or an
            // on/off state, are still recognised as menu targets.
            Assert.True(SCClient.IsValidForContextMenu(CONST.LEAF_SUB_CONNECTIONS_USB + "( 1 connected)"));
            Assert.True(SCClient.IsValidForContextMenu("Video Wall2"));
            Assert.False(SCClient.IsValidForContextMenu("Video Wall0"));
            Assert.True(SCClient.IsValidForContextMenu(CONST.LEAF_MAIN_VIDEOWALL + " (ON)"));
            Assert.False(SCClient.IsValidForContextMenu("client4"));
        }

        [Fact]
        public void WallAssignmentIsTheWallIndexValue()
        {
            Client("client1", "Tablet", ClientOSType.Android, true);
            // Without a wall index value the client is unassigned; writing index 0 assigns it, so
            // what counts is that the value is present, not that it is non-zero.
            Assert.False(SCClient.IsAssignedToWall("client1"));

            Set("client1", CONST.REGISTRY_VALUE_WALLINDEX, 0);

            Assert.True(SCClient.IsAssignedToWall("client1"));
            // IsVideowall goes by the form of the id: Wall0 is a wall, and a client id is not.
            Assert.True(SCClient.IsVideowall("Wall0"));
            Assert.False(SCClient.IsVideowall("client1"));
        }

        /// <summary>
        /// The licence text depends on both the licence type and the client OS: an iOS basic
        /// licence on an Android client reads FREE, an Android commercial licence reads COMMERCIAL,
        /// and no licence on an HTML5 client reads NON-COMMERCIAL.
        /// </summary>
        [Theory]
        [InlineData(ClientOSType.Android, LicenseType.iOS_BASIC, "FREE")]
        [InlineData(ClientOSType.Android, LicenseType.Android_COMMERCIAL, "COMMERCIAL")]
        [InlineData(ClientOSType.HTML5, LicenseType.None, "NON-COMMERCIAL")]
        public void InfoNamesTheLicenceAndClientType(ClientOSType OsType, LicenseType Licence, string strExpected)
        {
            Client("client1", "Tablet", OsType, true);
            Set("client1", CONST.REGISTRY_VALUE_CLIENT_LICENSE_TYPE, (int)Licence);
            // InfoGet turns the stored encoding code into text (5 becomes Hardware) and reports
            // the client type by its enum name.
            Set("client1", CONST.REGISTRY_VALUE_ENCODING_TYPE, 5);

            string strDescription, strTargetId, strLuid, strEncoding, strMode, strConnection, strClientType, strLicence;
            SCClient.InfoGet("client1", out strDescription, out strTargetId, out strLuid, out strEncoding, out strMode, out strConnection, out strClientType, out strLicence);

            Assert.Equal(strExpected, strLicence);
            Assert.Equal(OsType.ToString(), strClientType);
            Assert.Equal("Tablet", strDescription);
            Assert.Equal("Hardware", strEncoding);
        }

        [Fact]
        public void TargetIdComesFromTheConnectorSlotOfTheClient()
        {
            // Connector slots are pairs of values named ConnectorN_ClientDeviceID and
            // ConnectorN_VideoPresentTargetID; the lookup finds the slot whose device id matches
            // and returns that slot's target id as decimal text.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CONST.SPCDSK_CONNECTORS_ADAPTER0))
            {
                key.SetValue("Connector0_ClientDeviceID", "client0");
                key.SetValue("Connector0_VideoPresentTargetID", 4352);
                key.SetValue("Connector1_ClientDeviceID", "client1");
                key.SetValue("Connector1_VideoPresentTargetID", 4353);
            }

            Assert.Equal("4353", SCClient.VidPnTargetIDFromConnectorsAdapterGet("client1"));
            // An id that is in no slot gives an empty string.
            Assert.Equal(string.Empty, SCClient.VidPnTargetIDFromConnectorsAdapterGet("client2"));
        }
    }
}
