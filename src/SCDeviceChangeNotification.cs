/*
 * Watches Plug and Play devices through WMI and refreshes the main window's tree when a device
 * whose Name equals the name given at construction is created, deleted or modified. Subscribe
 * builds and starts a polling event watcher. Each arriving event reaches DeviceEventHandler on a
 * WMI thread, which queues the name check onto the WPF dispatcher, so this class touches
 * MainWindow only on the UI thread. Unsubscribe stops, detaches and disposes the watcher and can
 * be called repeatedly.
 */
using System;
using System.Windows;
using System.Management;

namespace spacedeskConsole
{
    class SCDeviceChangeNotification
    {
        #region Member Variables
        private MainWindow      m_MainWindow;
        private ManagementEventWatcher m_DeviceEventWatcher;
        
        /// <summary>
        /// Compared against each device's Name as a whole, case-sensitive string, so a partial name
        /// never triggers a refresh.
        /// </summary>
        private string m_strDeviceNameToWatch = String.Empty;
        #endregion

        #region Constructor
        public SCDeviceChangeNotification(MainWindow MainWnd, string strDeviceNameToWatch)
        {
            m_MainWindow                = MainWnd;
            m_strDeviceNameToWatch      = strDeviceNameToWatch;
        }
        #endregion

        #region Event Subscribe & Unsubscribe
        // Subscribing
        public bool     Subscribe()
        {
            bool bReturn = false;

            try
            {
                // __InstanceOperationEvent covers creation, deletion and modification events, so
                // plugging in, removing and reconfiguring a matching device all arrive here; WMI
                // polls every three seconds, so a change can be reported up to that late.
                WqlEventQuery deviceQuery = new WqlEventQuery
                {
                    EventClassName      = "__InstanceOperationEvent",
                    WithinInterval      = new TimeSpan(0, 0, 3),    // EventArrived judgement - Polling Frequency during specified interval in Query (3 seconds)
                    Condition           = @"TargetInstance ISA 'Win32_PnPEntity'"
                };

                m_DeviceEventWatcher = new ManagementEventWatcher(deviceQuery);
                m_DeviceEventWatcher.EventArrived += new EventArrivedEventHandler(DeviceEventHandler);
                m_DeviceEventWatcher.Start();
                bReturn = true;
            }
            catch (ManagementException mE)
            {
                Console.WriteLine("Exception: SCDeviceChangeNotification.Subscribe");
                Console.WriteLine("An error occurred: " + mE.Message);
                // Only ManagementException is caught. If the watcher was already created it is
                // stopped and dropped, so the next Subscribe builds a fresh one.
                if (m_DeviceEventWatcher != null)
                {
                    m_DeviceEventWatcher.Stop();
                    m_DeviceEventWatcher = null;
                }

                return false;
            }
          
            return bReturn;
        }
        // Unsubscribing
        public void     Unsubscribe()
        {
            try
            {
                if (m_DeviceEventWatcher != null)
                {
                    // Stopping first ends event delivery before the handler is detached and the
                    // WMI resources are released; nulling the field makes a second Unsubscribe a
                    // no-op.
                    m_DeviceEventWatcher.Stop();
                    m_DeviceEventWatcher.EventArrived -= DeviceEventHandler;
                    m_DeviceEventWatcher.Dispose();
                    m_DeviceEventWatcher = null;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Exception: SCDeviceChangeNotification.Unsubscribe - {0}", e.Message);
            }
        }
        #endregion

        #region Event Handler
        // Event handler
        private void    DeviceEventHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // BeginInvoke returns at once, so the WMI thread is not held while the tree
                // updates; the delegate runs later on the UI thread.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ManagementBaseObject mbo = (ManagementBaseObject)e.NewEvent.Properties["TargetInstance"].Value;

                    // A missing Name gives null through ?.; String.Compare returns 0 only on
                    // equality, e.g. Name "Foo" against watched "Foo" gives 0 and refreshes, while
                    // null against "Foo" gives a negative value and is ignored.
                    if (String.Compare(mbo["Name"]?.ToString(), m_strDeviceNameToWatch) == 0)
                    {                     
                        //
                        // Handle Notifier
                        //
                        m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.DeviceStatusChange;
                        // The event type is set just before this, so Update can tell the refresh
                        // came from a device change.
                        m_MainWindow.m_TreeViewManager.Update();
                    }
                }));
            }
            catch (Exception e2)
            {
                Console.WriteLine("Exception: SCDeviceChangeNotification.DeviceEventHandler - {0}", e2.Message);
            }    
        }
        #endregion
    }
}
