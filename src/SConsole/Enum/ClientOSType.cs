namespace SConsole.Enum
{
    /// <summary>
    /// Operating system of a client, stored in its ClientOSType value. The order counts: the
    /// types up to Android are the native viewer apps, and COUNT ends the named types.
    /// </summary>
    public enum ClientOSType
    {
        Undefined = 0,
        iOS = 1,
        Android = 2,
        HTML5 = 3,
        COUNT = 4
    }
}
