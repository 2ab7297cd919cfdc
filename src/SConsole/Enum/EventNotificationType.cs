/*
 * Names the cause of a main-window tree refresh; the device, display, network, registry and
 * service notifiers each store one in MainWindow.m_EventType just before calling Update.
 */
using System;

namespace SConsole.Enum
{
    public enum EventNotificationType : int
    {
        /// <summary>
        /// Zero, so None is also the default value of a field of this type.
        /// </summary>
        None                                    = 0x00,
        RegistryChange                          = 0x01,
        NetworkChange                           = 0x02,
        ServiceStatusChange                     = 0x03,
        DisplaySettingsChange                   = 0x04,
        DeviceStatusChange                      = 0x05,
        PowerModeChange                         = 0x06
    }
}
