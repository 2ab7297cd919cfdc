/*
 * Checks that SCUtilRegistry's hive-and-path wrappers report their outcome as a bool or a null
 * value, so callers never handle key objects themselves. Every test starts from the empty settings
 * tree that TestBase leaves.
 */
using Microsoft.Win32;
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    public class SCUtilRegistryTests : TestBase
    {
        [Fact]
        public void ValueSetCreatesTheKeyOnlyWhenAsked()
        {
            // With the last argument false the key is not created, so a write into a missing key
            // returns false and stores nothing; with true the key is made and the same write
            // succeeds.
            Assert.False(SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, Settings + @"\client1", "Width", 1920, RegistryValueKind.DWord, false));
            Assert.Null(SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, Settings + @"\client1", "Width"));

            Assert.True(SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, Settings + @"\client1", "Width", 1920, RegistryValueKind.DWord, true));
            Assert.Equal(1920, SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, Settings + @"\client1", "Width"));
            Assert.False(SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, Settings + @"\client1", "", 1, RegistryValueKind.DWord, true));
        }

        [Fact]
        public void SubKeysAreCreatedCheckedAndDeletedWithTheirTree()
        {
            Assert.True(SCUtilRegistry.RegistrySubKeyCreate(RegistryHive.LocalMachine, Settings + @"\Wall0"));
            Set(@"Wall0\Volatile", "ClientConnected", 1);
            // A key counts as valid once it exists. Deleting it by parent path and child name also
            // removes its Volatile subkey, and a null path reads as invalid rather than throwing.
            Assert.True(SCUtilRegistry.IsSubKeyValid(RegistryHive.LocalMachine, Settings + @"\Wall0"));

            SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, Settings, "Wall0");

            Assert.False(SCUtilRegistry.IsSubKeyValid(RegistryHive.LocalMachine, Settings + @"\Wall0"));
            Assert.False(SCUtilRegistry.IsSubKeyValid(RegistryHive.LocalMachine, null));
        }
    }
}
