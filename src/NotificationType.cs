/*
 * Names the kinds of change a notification can report, with None as the default value.
 */
namespace spacedeskConsole
{
    public enum NotificationType
    {
        None,
        RegistryChange,
        NetworkChange,
        ServerStatusChange,
        DisplaySettingsChange,
    }
}
