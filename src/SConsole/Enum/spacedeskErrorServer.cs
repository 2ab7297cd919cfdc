namespace SConsole.Enum
{
    /// <summary>
    /// Represents the reasons for disconnection from a spacedesk server.
    /// </summary>
    public enum spacedeskErrorServer
    {
        /// <summary>
        /// Disconnected gracefully.
        /// </summary>
        None=0,
        /// <summary>
        /// Error due to insufficient memory.
        /// </summary>
        GpuNoMemory,
        /// <summary>
        /// Unspecified error.
        /// </summary>
        ErrorUnspecified,
        /// <summary>
        /// Invalid packet received.
        /// </summary>
        InvalidPacket,
        /// <summary>
        /// Error in H.264 encoder initialization.
        /// </summary>
        EncoderH264InitFailed,
        /// <summary>
        /// Error in H.264 encoding.
        /// </summary>
        EncodingH264Failed,
        /// <summary>
        /// Maximum value.
        /// </summary>
        Max = 6
    }
}
