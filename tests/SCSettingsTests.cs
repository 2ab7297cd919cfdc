/*
 * Checks the SCSettings accessors that read and write spacedesk settings in the registry, starting
 * from the empty tree that TestBase leaves. Flags and delays fall back to defaults when a value is
 * missing, and the delay getters write that default back so that later reads find it. Values are
 * spread over the settings key itself, a service subkey, a server subkey and per-client Volatile
 * subkeys. A client that has a wall index reads its Volatile values through that wall.
 */
using spacedeskConsole;
using SConsole.Enum;
using Xunit;

namespace SConsole.Tests
{
    public class SCSettingsTests : TestBase
    {
        [Fact]
        public void FlagsFallBackToTheirDefaultsAndFollowStoredValues()
        {
            // With nothing stored, LAN, network connection and automatic start read as enabled,
            // and encryption and diagnostics read as disabled.
            Assert.True(SCSettings.IsLocalAreaNetworkEnabled());
            Assert.True(SCSettings.IsNetworkConnectionEnabled());
            Assert.False(SCSettings.IsEncryptionEnabled());
            Assert.False(SCSettings.IsDiagnosticEnabled());
            Assert.True(SCSettings.IsSpacedeskStartTypeAutomatic());

            // No separate LAN value is written, yet the LAN check turns false after the values
            // below are written.
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED, 0);
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED, 1);
            // The diagnostic flag lives on the settings key itself, not in the service subkey.
            Set("", CONST.REGISTRY_VALUE_DIAGNOSTIC_ENABLED, 1);
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVER, CONST.REGISTRY_VALUE_SERVER_START_TYPE, 1);

            Assert.False(SCSettings.IsLocalAreaNetworkEnabled());
            Assert.False(SCSettings.IsNetworkConnectionEnabled());
            Assert.True(SCSettings.IsEncryptionEnabled());
            Assert.True(SCSettings.IsDiagnosticEnabled());
            Assert.False(SCSettings.IsSpacedeskStartTypeAutomatic());
        }

        [Fact]
        public void DelaysAreReadInSecondsWithMinusOneForInfinite()
        {
            // The loss delay is stored in milliseconds and returned in whole seconds, so 2500 ms
            // gives 2 and the fraction is dropped; the videowall disconnect delay is already
            // stored in seconds.
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS, 2500);
            Set("", CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, 7);
            Assert.Equal(2, SCSettings.ConnectionLossDelayGet(CONST.SPACEDESK_DEFAULT_DISCONNECT_DELAY));
            Assert.Equal(7, SCSettings.ConnectionCloseDelayGet(0));

            // The loss delay is a DWord, so the all-ones pattern is written through an unchecked
            // cast; it comes back as -1, the same as a stored close delay of -1.
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS, unchecked((int)0xFFFFFFFF));
            Set("", CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, -1);
            Assert.Equal(-1, SCSettings.ConnectionLossDelayGet(CONST.SPACEDESK_DEFAULT_DISCONNECT_DELAY));
            Assert.Equal(-1, SCSettings.ConnectionCloseDelayGet(0));
        }

        [Fact]
        public void MissingDelaysAreWrittenWithTheDefaultInTheirUnit()
        {
            // Only empty keys exist here, so both getters must fall back to their argument.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Settings).Dispose();
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE).Dispose();
            // The close delay default of 3 is written as 3 seconds, while the loss delay default
            // of 10 is written as 10000 ms.
            Assert.Equal(3, SCSettings.ConnectionCloseDelayGet(3));
            Assert.Equal(3, Get("", CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY));

            Assert.Equal(10, SCSettings.ConnectionLossDelayGet(10));
            Assert.Equal(10000, GetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS));
            // Once a value is stored it wins, so a later default of 5 is ignored and 10 is still
            // returned.
            Assert.Equal(10, SCSettings.ConnectionLossDelayGet(5));
        }

        [Fact]
        public void ClearRemovesTheFeatureFlags()
        {
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED, 1);
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED, 0);
            SetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS, 5000);

            // After Clear the encryption value is gone and both flags read their defaults, but the
            // stored loss delay of 5000 ms stays.
            SCSettings.Clear();

            Assert.False(SCSettings.IsEncryptionEnabled());
            Assert.True(SCSettings.IsNetworkConnectionEnabled());
            Assert.Null(GetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED));
            Assert.Equal(5000, GetAt(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS));
        }

        [Fact]
        public void DisconnectReasonTextDependsOnTypeAndCode()
        {
            // The text depends on both the type and the code: client code 4 and server codes 0, 1
            // and 5 have messages, server code 2 has none, and connection loss gives its message
            // even with code 9.
            Assert.Equal("Error: Viewer H264 decoder initialization failed", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.Client, 4));
            Assert.Equal("Disconnected properly", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.Server, 0));
            Assert.Equal("Error: Render graphics adapter is out of memory", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.Server, 1));
            Assert.Equal("Error: H264 encoding failed", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.Server, 5));
            Assert.Equal(string.Empty, SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.Server, 2));
            Assert.Equal("Error: Connection Loss", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.ConnectionLoss, 9));
            Assert.Equal("Error: Connection Timed Out", SCSettings.spacedeskDisconnectReasonStringGet(spacedeskDisconnectType.ConnectionTimeOut, 0));
        }

        [Fact]
        public void BetaHasExpired()
        {
            Assert.True(SCSettings.spacedeskHasExpired());
        }

        [Fact]
        public void VolatileValuesFallBackToTheClientsWall()
        {
            // client1 has wall index 1 and no Volatile key of its own, so its lookups go to
            // Wall1\Volatile; client2 has its own Volatile key.
            Set("client1", CONST.REGISTRY_VALUE_WALLINDEX, 1);
            Set("Wall1\\Volatile", CONST.REGISTRY_VALUE_TARGET_ID, 4353);
            // For a multi-string value only the first entry is returned.
            Set("Wall1\\Volatile", CONST.REGISTRY_VALUE_ADAPTER_LUID, new[] { "{1234,0}", "other" });
            Set("client2\\Volatile", CONST.REGISTRY_VALUE_TARGET_ID, 4354);

            Assert.Equal("4353", SCSettings.VolatileValueGet("client1", CONST.REGISTRY_VALUE_TARGET_ID));
            Assert.Equal("{1234,0}", SCSettings.VolatileValueGet("client1", CONST.REGISTRY_VALUE_ADAPTER_LUID));
            Assert.Equal("4354", SCSettings.VolatileValueGet("client2", CONST.REGISTRY_VALUE_TARGET_ID));
            // client3 has neither a Volatile key nor a wall, which gives an empty string.
            Assert.Equal(string.Empty, SCSettings.VolatileValueGet("client3", CONST.REGISTRY_VALUE_TARGET_ID));
        }

        [Fact]
        public void AnyConnectedClientCounts()
        {
            // One disconnected client is not enough; once a connected iOS client is added, both
            // checks pass using only what Client writes: description, OS type and connected
            // status.
            Client("client1", "Tablet", ClientOSType.Android, false);
            Assert.False(SCSettings.HasClientConnected());

            Client("client2", "Phone", ClientOSType.iOS, true);
            Assert.True(SCSettings.HasClientConnected());
            Assert.True(SCSettings.HasiOSUSBClientConnected());
        }
    }
}
