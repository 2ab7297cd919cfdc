/*
 * Relays power-mode changes from the system to the main window. Subscribe attaches a stored
 * delegate to the static SystemEvents.PowerModeChanged event and Unsubscribe removes it. The
 * handler passes the reported mode to MainWindow.OnPowerEvent on the UI thread, leaving every
 * decision about that mode to the window.
 */
using System;
using System.Windows;

using Microsoft.Win32;

namespace spacedeskConsole
{
    class SCPowerModeChangeNotification
    {
        #region Member Variables
        private MainWindow m_MainWindow;
        private PowerModeChangedEventHandler m_PowerModeChangedEventHandler;
        #endregion

        #region Constructor
        public SCPowerModeChangeNotification(MainWindow MainWnd)
        {
            m_MainWindow = MainWnd;
        }
        #endregion

        #region Event Subscribe & Unsubscribe
        // Subscribing
        public bool    Subscribe()
        {
            try
            {
                // The delegate is kept in a field so Unsubscribe can remove exactly what was
                // added, and a null field marks the object as not subscribed.
                m_PowerModeChangedEventHandler = new PowerModeChangedEventHandler(PowerEventHandler);
                Microsoft.Win32.SystemEvents.PowerModeChanged += m_PowerModeChangedEventHandler;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: SCPowerModeChangeNotification.Subscribe {0}", e.Message);
                return false;
            }

            return true;
        }
        // Unsubscribing
        public void    Unsubscribe()
        {
            try
            {
                if (m_PowerModeChangedEventHandler != null)
                {
                    Microsoft.Win32.SystemEvents.PowerModeChanged -= m_PowerModeChangedEventHandler;
                    m_PowerModeChangedEventHandler = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: SCPowerModeChangeNotification.Unsubscribe {0}", e.Message);
            }
        }
        #endregion

        #region Event Handler
        // Event handler
        private void    PowerEventHandler(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                // Unlike the other handlers, no event type is set here; OnPowerEvent receives the
                // raw mode (Resume, StatusChange or Suspend), and Invoke waits until it returns.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    m_MainWindow.OnPowerEvent(e.Mode);
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SCPowerModeChangeNotification.PowerEventHandler {0}", e2.Message);
            }
        }
        #endregion
    }
}
