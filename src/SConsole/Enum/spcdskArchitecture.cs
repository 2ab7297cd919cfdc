namespace SConsole.Enum
{
    /// <summary>
    /// Processor architecture of this machine, which picks the setup package to download.
    /// </summary>
    public enum spcdskArchitecture
    {
        X64 = 0,
        Arm64 = 1,
        X86 = 2
    }
}
