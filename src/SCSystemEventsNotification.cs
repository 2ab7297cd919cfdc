/*
 * Passes one kind of system notification to the main window: a display settings change, a network
 * address change or a power mode change. The constructor records the window and the event type.
 * Subscribe attaches one handler of the matching delegate type and keeps it, and Unsubscribe
 * removes that same delegate. The shared handler moves its work onto the UI thread, where it
 * refreshes the window and tree view or passes on the new power mode.
 */
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Win32;
using SConsole.Enum;

namespace spacedeskConsole
{
    class SCSystemEventsNotification : SConsole.EventNotification
    {
        MainWindow m_MainWindow;
        SConsole.Enum.EventNotificationType m_SystemEventType;
        /// <summary>
        /// Holds the exact delegate attached in Subscribe, typed as object because the three events
        /// use different delegate types. Removing a handler needs this same instance, and null
        /// means nothing is attached.
        /// </summary>
        object m_SystemEventHandler;

        public SCSystemEventsNotification(MainWindow MainWnd, SConsole.Enum.EventNotificationType EventType)
        {
            m_MainWindow = MainWnd;
            m_SystemEventType = EventType;
        }

        public bool Subscribe()
        {
            try
            {
                if (SConsole.Enum.EventNotificationType.DisplaySettingsChange == m_SystemEventType)
                {
                    // One method serves all three events because it takes (object, EventArgs),
                    // which the network and power delegate types accept. For an event type not
                    // listed here nothing is attached, and Subscribe still returns true.
                    m_SystemEventHandler = new System.EventHandler(SystemEventHandlerMethod);
                    SystemEvents.DisplaySettingsChanged += (System.EventHandler)m_SystemEventHandler;
                }
                else if (SConsole.Enum.EventNotificationType.NetworkChange == m_SystemEventType)
                {
                    m_SystemEventHandler = new NetworkAddressChangedEventHandler(SystemEventHandlerMethod);
                    NetworkChange.NetworkAddressChanged += (NetworkAddressChangedEventHandler)m_SystemEventHandler;
                }
                else if (SConsole.Enum.EventNotificationType.PowerModeChange == m_SystemEventType)
                {
                    m_SystemEventHandler = new PowerModeChangedEventHandler(SystemEventHandlerMethod);
                    SystemEvents.PowerModeChanged += (PowerModeChangedEventHandler)m_SystemEventHandler;
                }
            }
            catch (System.Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSystemEventsNotification " + m_SystemEventType.ToString() + " Subscribe! " + exception.Message);
                return false;
            }
            return true;
        }

        public override void Unsubscribe()
        {
            try
            {
                if (null != m_SystemEventHandler)
                {
                    // Casts back to the delegate type it was created with, chosen by the same
                    // event type.
                    if (SConsole.Enum.EventNotificationType.DisplaySettingsChange == m_SystemEventType)
                    {
                        SystemEvents.DisplaySettingsChanged -= (System.EventHandler)m_SystemEventHandler;
                    }
                    else if (SConsole.Enum.EventNotificationType.NetworkChange == m_SystemEventType)
                    {
                        NetworkChange.NetworkAddressChanged -= (NetworkAddressChangedEventHandler)m_SystemEventHandler;
                    }
                    else if (SConsole.Enum.EventNotificationType.PowerModeChange == m_SystemEventType)
                    {
                        SystemEvents.PowerModeChanged -= (PowerModeChangedEventHandler)m_SystemEventHandler;
                    }
                    // Cleared so that a second Unsubscribe does nothing.
                    m_SystemEventHandler = null;
                }

            }
            catch (System.Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSystemEventsNotification " + m_SystemEventType.ToString() + " Unsubscribe! " + exception.Message);
            }
        }

        void SystemEventHandlerMethod(object sender, System.EventArgs e)
        {
            try
            {

                // System events are raised on other threads. Invoke runs the block on the UI
                // dispatcher, so window members are touched only there, and the raising thread
                // waits until the block finishes.
                Application.Current.Dispatcher.Invoke((System.Action)(() =>
                {
                    if (SConsole.Enum.EventNotificationType.DisplaySettingsChange == m_SystemEventType)
                    {
                        // The event type is stored on the window before it is refreshed.
                        m_MainWindow.m_EventType = EventNotificationType.DisplaySettingsChange;
                        m_MainWindow.WindowStateHandleUponDisplaySettingsChange();

                        m_MainWindow.m_TreeViewManager.Update();
                    }
                    else if (SConsole.Enum.EventNotificationType.NetworkChange == m_SystemEventType)
                    {
                        // Network change was caused by coming out of sleep mode
                        // we are doing polling now and do not need to do anything here
                        if (PowerModes.Resume != m_MainWindow.m_PowerMode)
                        {
                            m_MainWindow.m_EventType = EventNotificationType.NetworkChange;
                            m_MainWindow.m_TreeViewManager.Update();

                            m_MainWindow.WebVersionCheck();
                        }
                    }
                    else if (SConsole.Enum.EventNotificationType.PowerModeChange == m_SystemEventType)
                    {
                        // The cast holds because only the PowerModeChange subscription brings
                        // PowerModeChangedEventArgs here.
                        m_MainWindow.OnPowerEvent(((PowerModeChangedEventArgs)e).Mode);
                    }
                }));
            }
            catch (System.Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSystemEventsNotification.SystemEventHandlerMethod " + exception.Message);
            }
        }
        
    };
}
