/*
 * Assigns fixed integer codes to the ways a spacedesk connection can end, with None as zero.
 */
namespace SConsole.Enum
{
    public enum spacedeskDisconnectReason
    {
        None = 0,
        DisconnectedGracefully = 1,
        ConnectionLost = 2,
        ConnectionTimedOut = 3,
        ConnectionFailed = 4,
        DriverUnavailable = 5,
        IncompatibleProductDetected = 6,
        MonitorPlugFailed = 7,
        MonitorAdditionalUnsupported = 8,
        AudioPlugFailed = 9,
        ProtocolVersionMismatch = 10,
        SystemPowerManagement = 11,
        ServerEncryptionClientLicenseMismatch = 12,
        /// <summary>
        /// Its value, 13, equals the count of members above it, which run from 0 through 12.
        /// </summary>
        DisconnectReasonMax = 13,
    }
}
