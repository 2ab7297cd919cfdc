/*
 * Subscribe builds and starts a WMI watcher, RegistryChangeEventHandler receives its events on a
 * WMI thread and queues a tree refresh onto the UI dispatcher, and Unsubscribe stops the watcher
 * and drops the reference. A null watcher field means not subscribed.
 */
using System;
using System.Windows;
using System.Management;

namespace spacedeskConsole
{
    /// <summary>
    /// Watches the HKEY_LOCAL_MACHINE\SOFTWARE\zenmelix subtree through WMI and refreshes the
    /// device tree on any change beneath it.
    /// </summary>
    class SCRegistryChangeNotification
    {
        #region Member Variables
        private MainWindow              m_MainWindow;
        private ManagementEventWatcher  m_RegistryWatcher;
        #endregion

        #region Constructor
        public SCRegistryChangeNotification(MainWindow MainWnd)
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
                // The query is a verbatim string, so the doubled backslash reaches WQL as written,
                // where it escapes a single backslash in the root path; RegistryTreeChangeEvent
                // does not name the changed key, so the handler refreshes everything.
                WqlEventQuery query = new WqlEventQuery(@"SELECT * FROM RegistryTreeChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'AND RootPath = 'SOFTWARE\\zenmelix'");

                m_RegistryWatcher = new ManagementEventWatcher(query);
                m_RegistryWatcher.EventArrived += new EventArrivedEventHandler(RegistryChangeEventHandler);
                m_RegistryWatcher.Start();
            }
            catch (ManagementException mE)
            {
                Console.WriteLine("An error occurred: " + mE.Message);
                // Only ManagementException is caught here; if the watcher was created before the
                // failure, it is stopped and released so the next Subscribe starts fresh.
                if (m_RegistryWatcher != null)
                {
                    m_RegistryWatcher.Stop();
                    m_RegistryWatcher = null;
                }
                return false;
            }

            return true;
        }
        // Unsubscribing
        public void Unsubscribe()
        {
            try
            {
                if (m_RegistryWatcher != null)
                {
                    // Nulling after Stop makes a second Unsubscribe do nothing.
                    m_RegistryWatcher.Stop();
                    m_RegistryWatcher = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: SCRegistryChangeNotification.Unsubscribe - {0}", e.Message);
            }
        }
        #endregion

        #region Event Handler
        // Event handler
        private void RegistryChangeEventHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // BeginInvoke queues the refresh without blocking the WMI thread; several registry
                // writes in a row can therefore queue several refreshes, each run separately on
                // the UI thread.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    //
                    // Handle Notifier
                    //
                    m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.RegistryChange;
                    m_MainWindow.m_TreeViewManager.Update();
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SCRegistryChangeNotification.HandleEvent - {0}", e2.Message);
            }
        }
        #endregion
    }
}
