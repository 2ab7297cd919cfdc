/*
 * Refreshes the main window when the machine's network addresses change. The handler is registered
 * on the static NetworkChange.NetworkAddressChanged event, which may be raised on any thread, and
 * marshals its work onto the WPF dispatcher. Nothing is refreshed while the window's m_PowerMode
 * is nonzero; when it is zero, the tree update is followed by a version check.
 */
using System;
using System.Windows;
using System.Net.NetworkInformation;

namespace spacedeskConsole
{
    class SCNetworkChangeNotification
    {
        #region Member Variables
        private MainWindow                                  m_MainWindow;
        private NetworkAddressChangedEventHandler           m_NetworkAddressChangeEventHandler = null;
        #endregion

        #region Constructor
        public SCNetworkChangeNotification(MainWindow MainWnd)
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
                m_NetworkAddressChangeEventHandler  = new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
                // Subscribe does not check the field, so calling it twice attaches two delegates
                // while only the last is kept for removal.
                NetworkChange.NetworkAddressChanged += m_NetworkAddressChangeEventHandler;
            }
            catch(Exception e)
            {
                Console.WriteLine("Exception: SCNetworkChangeNotification Subscribe! {0}", e.Message);
                return false;
            }

            return true;
        }
        // Unsubscribing
        public void    Unsubscribe()
        {
            try
            {
                if (m_NetworkAddressChangeEventHandler != null)
                {
                    NetworkChange.NetworkAddressChanged -= m_NetworkAddressChangeEventHandler;
                    m_NetworkAddressChangeEventHandler = null;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Exception: SCNetworkChangeNotification.Unsubscribe - {0}", e.Message);
            }
        }
        #endregion
        
        #region Event Handler
        // Event handler - Triggered After Network Address is Changed
        private void    NetworkAddressChangedCallback(object sender, EventArgs e)
        {
            try
            {
                // Invoke blocks the notifying thread until the UI work has run, and the dispatcher
                // runs these delegates one at a time.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // m_PowerMode is read on the UI thread; any nonzero value drops the
                    // notification entirely rather than deferring it, so this class never replays
                    // a change that arrived then.
                    if (m_MainWindow.m_PowerMode != 0)
                        return;

                    //
                    // Handle Notifier
                    //
                    m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.NetworkChange;
                    m_MainWindow.m_TreeViewManager.Update();
                    // Reached only after the tree update, and only when the power-mode check
                    // passed.
                    m_MainWindow.WebVersionCheck();
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SCNetworkChangeNotification.NetworkAddressChangedCallback - {0}", e2.Message);
            }
        }
        #endregion
    }
}
