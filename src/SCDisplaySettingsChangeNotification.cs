/*
 * Forwards the system's display-settings-changed notification to the main window, which adjusts
 * its window state and then rebuilds its tree on the UI thread. Subscribe attaches a stored
 * delegate to the static SystemEvents.DisplaySettingsChanged event and Unsubscribe removes that
 * same delegate; the field holding it doubles as the subscribed flag.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace spacedeskConsole
{
    class SCDisplaySettingsChangeNotification
    {
        #region Member Variables
        private MainWindow  m_MainWindow;
        private EventHandler m_DisplaySettingsChangeEventHandler = null;
        #endregion

        #region Constructor
        public SCDisplaySettingsChangeNotification(MainWindow MainWnd)
        {
            m_MainWindow = MainWnd;
        }
        #endregion

        #region Event Subscribe & Unsubscribe
        // Subscribing
        public bool Subscribe()
        {
            try
            {
                // Keeping the delegate lets Unsubscribe detach it; because the event is static, a
                // delegate left attached keeps this object and its MainWindow reachable.
                m_DisplaySettingsChangeEventHandler = new EventHandler(DisplaySettingsChangedEventHandler);
                SystemEvents.DisplaySettingsChanged += m_DisplaySettingsChangeEventHandler;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: SCDisplaySettingsChangeNotification Subscribe {0}", e.Message);
                return false;
            }

            return true;
        }
        // Unsubscribing
        public void Unsubscribe()
        {
            try
            {
                if (m_DisplaySettingsChangeEventHandler != null)
                {
                    SystemEvents.DisplaySettingsChanged -= m_DisplaySettingsChangeEventHandler;
                    // Clearing the field makes repeated Unsubscribe calls harmless.
                    m_DisplaySettingsChangeEventHandler = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: SCDisplaySettingsChangeNotification.Unsubscribe {0}", e.Message);
            }
        }
        #endregion

        #region Event Handler
        // Event handler
        private void    DisplaySettingsChangedEventHandler(object sender, EventArgs e)
        {
            try
            {
                // Invoke is synchronous, so the thread raising the event waits until the window
                // has handled the change.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //
                    // Handle Notifier
                    //
                    m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.DisplaySettingsChange;
                    // Runs after the event type is set and before Update, so the window state is
                    // adjusted before the tree is rebuilt.
                    m_MainWindow.WindowStateHandleUponDisplaySettingsChange();
                    m_MainWindow.m_TreeViewManager.Update();
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SCDisplaySettingsChangeNotification.DisplaySettingsChangedEventHandler {0}", e2.Message);
            }
        }
        #endregion
    }
}
