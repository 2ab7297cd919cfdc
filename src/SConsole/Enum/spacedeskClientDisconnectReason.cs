namespace SConsole.Enum
{
    /// <summary>
    /// Reasons a viewer gives for ending a connection. The decoder codes sit at the same values
    /// as the encoder codes of spacedeskErrorServer.
    /// </summary>
    public enum spacedeskClientDisconnectReason
    {
        DisconnectedGracefully = 0,
        DecoderH264InitFailed = 4,
        DecodingH264Failed = 5
    }
}
