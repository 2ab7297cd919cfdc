/*
 * Wraps a WMI event watcher that watches one registry tree, one service or process, or one PnP
 * device, chosen by the event type given at construction. Subscribe builds the WQL query from that
 * type, the watched name and the polling interval, then starts the watcher. Each arriving event is
 * marshalled to the UI dispatcher, which records the event type on the main window and refreshes
 * its tree view unless a progress bar is active. Unsubscribe stops and disposes the watcher and
 * resets the type to None, after which Subscribe builds no query and returns false.
 */
using System;
using System.Management;

namespace spacedeskConsole
{
    class SCInstanceEventNotification : SConsole.EventNotification
    {
        private MainWindow m_MainWindow;
        private ManagementEventWatcher m_EventWatcher;
        private SConsole.Enum.EventNotificationType m_EventType;
        private string m_strInstanceToWatch = string.Empty;
        private TimeSpan m_defaultTimeSpan = TimeSpan.Zero;
        public SCInstanceEventNotification(MainWindow MainWnd, SConsole.Enum.EventNotificationType EventType, string InstanceToWatch = null)
        {
            m_MainWindow = MainWnd;
            m_EventType = EventType;
            m_strInstanceToWatch = InstanceToWatch;

            //default timespan
            m_defaultTimeSpan = new TimeSpan(0, 0, 3);
        }

        /// <summary>
        /// Replaces the polling interval, which is 3 seconds by default. The new value takes effect
        /// only at the next Subscribe, where it is read into the query.
        /// </summary>
        public void TimeSpanSet(TimeSpan _newTimeSpan)
        {
            m_defaultTimeSpan = _newTimeSpan;
        }

        /// <summary>
        /// Doubles backslashes and then escapes single quotes for a quoted WQL literal, e.g. a'b\c
        /// becomes a\'b\\c. Backslashes are handled first so the ones added for quotes are not
        /// doubled again. Null is returned unchanged.
        /// </summary>
        private static string WqlStringEscape_(string strValue)
        {
            if (null == strValue)
                return strValue;
            return strValue.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public bool Subscribe(bool IsTargetInstanceProcess = false)
        {
            bool bStatus = false;
            try
            {
                WqlEventQuery query = null;
                if (SConsole.Enum.EventNotificationType.RegistryChange == m_EventType)
                {
                    // The watched value is appended verbatim and unquoted, so the caller must
                    // supply a complete WQL string literal for RootPath.
                    query = new WqlEventQuery("SELECT * FROM RegistryTreeChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'AND RootPath =" + m_strInstanceToWatch);
                }
                else if (SConsole.Enum.EventNotificationType.ServiceStatusChange == m_EventType)
                {
                    // IsTargetInstanceProcess switches the match from a service to a process with
                    // that name.
                    string instanceType = IsTargetInstanceProcess ? "Win32_Process" : "Win32_Service";
                    query = new WqlEventQuery()
                    {
                        EventClassName = "__InstanceOperationEvent",
                        WithinInterval = m_defaultTimeSpan,
                        Condition = "TargetInstance ISA '" + instanceType + "' and TargetInstance.name='" + WqlStringEscape_(m_strInstanceToWatch) + "'"
                    };
                }
                else if (SConsole.Enum.EventNotificationType.DeviceStatusChange == m_EventType)
                {
                    query = new WqlEventQuery()
                    {
                        EventClassName = "__InstanceOperationEvent",
                        WithinInterval = m_defaultTimeSpan,
                        Condition = "TargetInstance ISA 'Win32_PnPEntity' and TargetInstance.Description='" + WqlStringEscape_(m_strInstanceToWatch) + "'"
                    };
                }

                // An event type of None, or any type not handled above, leaves query null, so
                // nothing starts and false is returned.
                if (null != query)
                {
                    m_EventWatcher = new ManagementEventWatcher(query);
                    m_EventWatcher.EventArrived += new EventArrivedEventHandler(EventHandlerMethod);

                    // Start listening for events
                    m_EventWatcher.Start();
                    bStatus = true;
                }
            }
            catch (ManagementException ex)
            {
                // Only ManagementException is caught here; other exceptions propagate to the
                // caller.
                SCUtil.DebugTrace("EXCEPTION: SCInstanceEventNotification.Subscribe");
                SCUtil.DebugTrace("An error occurred: " + ex.Message);
            }

            return bStatus;
        }
        public override void Unsubscribe()
        {
            try
            {
                if (null != m_EventWatcher)
                {
                    m_EventWatcher.Stop();
                    m_EventWatcher.Dispose();
                    m_EventWatcher = null;
                }

                m_defaultTimeSpan = TimeSpan.Zero;
                m_strInstanceToWatch = string.Empty;
                m_EventType = SConsole.Enum.EventNotificationType.None;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCInstanceEventNotification.Unsubscribe - " + ex.Message);
            }
        }
        /// <summary>
        /// Runs on a WMI thread; the work is posted to the UI dispatcher because it changes
        /// MainWindow state.
        /// </summary>
        private void EventHandlerMethod(object sender, EventArrivedEventArgs e)
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (SConsole.Enum.EventNotificationType.RegistryChange == m_EventType)
                        m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.RegistryChange;
                    else if (SConsole.Enum.EventNotificationType.ServiceStatusChange == m_EventType)
                        m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.ServiceStatusChange;
                    else if (SConsole.Enum.EventNotificationType.DeviceStatusChange == m_EventType)
                        m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.DeviceStatusChange;

                    // While a progress bar is active the tree is not refreshed, but the event type
                    // is still recorded above.
                    if (false == m_MainWindow.m_bProgressBarInControlIsActive)
                        m_MainWindow.m_TreeViewManager.Update();
                }));
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCInstanceEventNotification.EventHandlerMethod - " + ex.Message);
            }
        }
    }

}
