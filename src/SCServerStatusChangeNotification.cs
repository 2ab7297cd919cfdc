/*
 * Watches one Windows service through WMI and refreshes the main window's tree whenever its
 * Win32_Service instance is modified, which includes state changes such as starting and stopping.
 * Subscribe creates and starts the watcher. Events arrive in HandleEvent on a WMI thread, which
 * waits on the UI dispatcher while the tree is updated. Unsubscribe stops and disposes the
 * watcher, and a null field means not subscribed.
 */
using System;
using System.Windows;
using System.Management;
using System.ServiceProcess;

namespace spacedeskConsole
{
    class SCServerStatusChangeNotification
    {
        #region Member Variables
        private MainWindow                  m_MainWindow;
        private ManagementEventWatcher      m_ServerStatusNotifier;
        #endregion

        #region Constructor
        public SCServerStatusChangeNotification(MainWindow MainWnd)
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
                // WITHIN 2 makes WMI poll every two seconds, so a service that changes state and
                // back inside that window may go unseen; matching is on the service's name
                // property.
                WqlEventQuery query = new WqlEventQuery(@"SELECT * FROM __InstanceModificationEvent within 2 WHERE targetinstance isa 'Win32_Service'AND targetinstance.name = 'spacedeskService'");

                m_ServerStatusNotifier = new ManagementEventWatcher(query);
                m_ServerStatusNotifier.EventArrived += new EventArrivedEventHandler(HandleEvent);
                m_ServerStatusNotifier.Start();
            }
            catch(ManagementException mE)
            {
                Console.WriteLine("An error occurred: " + mE.Message);
                if (m_ServerStatusNotifier != null)
                {
                    // The partly built watcher is stopped and disposed, so a failed Subscribe
                    // holds no WMI resources.
                    m_ServerStatusNotifier.Stop();
                    m_ServerStatusNotifier.Dispose();
                    m_ServerStatusNotifier = null;
                }
                return false;
            }

            return true;
        }
        // Unsubscribing
        public void    Unsubscribe()
        {
            try
            {
                if (m_ServerStatusNotifier != null)
                {
                    m_ServerStatusNotifier.Stop();
                    m_ServerStatusNotifier.Dispose();
                    m_ServerStatusNotifier = null;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Exception: SPServerStatusChangeNotification.Unsubscribe {0}", e.Message);
            }
        }
        #endregion

        #region Event Handler
        // Event handler
        private void    HandleEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Invoke holds the WMI delivery thread until Update finishes on the UI thread.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //
                    // Handle Notifier
                    //
                    m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.ServiceStatusChange;
                    // The event type is assigned before Update so the refresh knows its cause.
                    m_MainWindow.m_TreeViewManager.Update();
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SPServerStatusChangeNotification.HandleEvent {0}", e2.Message);
            }
        }
        #endregion
    }
}
