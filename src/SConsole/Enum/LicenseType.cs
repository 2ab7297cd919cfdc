namespace SConsole.Enum
{
    /// <summary>
    /// Licence of a client, stored in its ClientLicenseType value. The order counts: the types up
    /// to iOS_BASIC are free, and Android_COMMERCIAL to Android_WIFI_COMMERCIAL are commercial.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        iOS_BASIC = 1,
        Android_COMMERCIAL = 2,
        Android_WIFI_COMMERCIAL = 3
    }
}
