using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using SConsole;
using SConsole.Enum;

//--------------------------------------------
//
// File:      MainWindow.xaml.cs
//
// Summary:   Main window: the tree, the page frame, the progress bar and the status bar; starts
//            the watchers and the version check
//
//--------------------------------------------

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Member
        public SCTreeViewManager m_TreeViewManager;
        public SCRightPanelTroubleshoot m_Troubleshooter;
        /// <summary>
        /// Set by the watchers before they call SCTreeViewManager.Update, which reads and resets it.
        /// </summary>
        public EventNotificationType m_EventType = EventNotificationType.None;
        /// <summary>
        /// True while a page's progress run is going; the watchers skip their tree update then.
        /// </summary>
        public bool m_bProgressBarInControlIsActive = false;
        public bool m_bRestartAsAdminArgShowDiag = false;
        public PowerModes m_PowerMode = PowerModes.StatusChange;
        public bool bIsWindows10 = true;

        private MainMVCController m_MVCController = new MainMVCController();
        private List<EventNotification> m_EventNotifications = new List<EventNotification>();
        private SCInstanceEventNotification m_AppleProcessNotification = null;
        private DispatcherTimer m_ProgressBarTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(250) };
        private double m_dProgressBarStep = 0;
        /// <summary>
        /// The version last offered; a version is offered once in a run.
        /// </summary>
        private string m_strOfferedVersion = String.Empty;
        #endregion

        #region Init
        public MainWindow()
        {
            // Nothing starts once the beta period is over.
            if (SCSettings.spacedeskHasExpired())
            {
                MessageBox.Show("This beta version has expired.\nPlease download the current version from " + CONST.URL_SPACEDESK_DOWNLOAD_PAGE,
                    "Driver Console", MessageBoxButton.OK, MessageBoxImage.Stop);
                Environment.Exit(0);
            }

            // A restart as administrator may find the exiting instance still running, so only a
            // plain start gives way to it.
            string[] Args = Environment.GetCommandLineArgs();
            bool bIsRestartAsAdmin = Args.Contains(CONST.APP_ARG_RESTART_AS_ADMIN_SHOW_DEFAULT) || Args.Contains(CONST.APP_ARG_RESTART_AS_ADMIN_SHOW_DIAG);
            if (SCUtil.IsAlreadyRunning(bIsRestartAsAdmin))
            {
                Environment.Exit(0);
            }

            SCUtil.DebugTraceGet();
            m_bRestartAsAdminArgShowDiag = Args.Contains(CONST.APP_ARG_RESTART_AS_ADMIN_SHOW_DIAG);

            InitializeComponent();

            try
            {
                m_ProgressBarTimer.Tick += ProgressBarTimer_Tick;
                m_TreeViewManager = new SCTreeViewManager(this);

                PrivateInstanceEventSubscribe(EventNotificationType.RegistryChange, "'" + CONST.REGISTRY_PATH_SPACEDESK_SETTINGS.Replace(@"\", @"\\") + "'");
                PrivateInstanceEventSubscribe(EventNotificationType.ServiceStatusChange, CONST.SERVICE_NAME_SPACEDESK);
                PrivateInstanceEventSubscribe(EventNotificationType.DeviceStatusChange, CONST.SPACEDESK_DEVICE_NAME_ANDROID_CONTROL);
                PrivateSystemEventSubscribe(EventNotificationType.DisplaySettingsChange);
                PrivateSystemEventSubscribe(EventNotificationType.NetworkChange);
                PrivateSystemEventSubscribe(EventNotificationType.PowerModeChange);

                StatusBarUpdate();
                WebVersionCheck();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow - " + ex.Message); }
        }

        private void PrivateInstanceEventSubscribe(EventNotificationType EventType, string strInstanceToWatch)
        {
            SCInstanceEventNotification Notification = new SCInstanceEventNotification(this, EventType, strInstanceToWatch);
            Notification.Subscribe();
            m_EventNotifications.Add(Notification);
        }

        private void PrivateSystemEventSubscribe(EventNotificationType EventType)
        {
            SCSystemEventsNotification Notification = new SCSystemEventsNotification(this, EventType);
            Notification.Subscribe();
            m_EventNotifications.Add(Notification);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                foreach (EventNotification Notification in m_EventNotifications)
                {
                    Notification.Unsubscribe();
                }
                AppleProcessNotificationSubscribe(false, TimeSpan.Zero);
                m_TreeViewManager.OnClose();
                if (null != m_Troubleshooter)
                {
                    m_Troubleshooter.Close();
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.Window_Closing - " + ex.Message); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the progress bar from Minimum up to Maximum by Step, with the window locked until
        /// the page that started it sees 100; (0, 0, 1) stops and resets it.
        /// </summary>
        public void ProgressBarStart(double Minimum, double Maximum, double Step)
        {
            try
            {
                m_ProgressBarTimer.Stop();
                pbarServer.Minimum = Minimum;
                pbarServer.Maximum = Maximum;
                pbarServer.Value = Minimum;
                m_dProgressBarStep = Step;
                if (Maximum > Minimum)
                {
                    m_bProgressBarInControlIsActive = true;
                    IsHitTestVisible = false;
                    Mouse.OverrideCursor = Cursors.Wait;
                    m_ProgressBarTimer.Start();
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.ProgressBarStart - " + ex.Message); }
        }

        private void ProgressBarTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                pbarServer.Value = Math.Min(pbarServer.Value + m_dProgressBarStep, pbarServer.Maximum);
                if (pbarServer.Value >= pbarServer.Maximum)
                {
                    m_ProgressBarTimer.Stop();
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.ProgressBarTimer_Tick - " + ex.Message); }
        }

        /// <summary>
        /// May be called from worker threads; the update itself runs on the window's thread.
        /// </summary>
        public void StatusBarUpdate()
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(StatusBarUpdate));
                    return;
                }

                bool bIsServerRunning, bIsTogglePending;
                m_MVCController.ViewInfoGet(out bIsServerRunning, out bIsTogglePending);
                SCUtil.StatusBarSet(ref LbStatusServer, ref ElStatusServer, bIsServerRunning,
                    bIsTogglePending ? "Server: switching..." : (bIsServerRunning ? "Server: ON" : "Server: OFF"));
                SCUtil.StatusBarSet(ref LbStatusLan, ref ElStatusLan, SCSettings.IsLocalAreaNetworkEnabled(), "LAN");
                SCUtil.StatusBarSet(ref LbStatusAndroidUsb, ref ElStatusAndroidUsb, SCSettings.IsAndroidUsbCableEnabled(), "Android USB");
                SCUtil.StatusBarSet(ref LbStatusIosUsb, ref ElStatusIosUsb, SCSettings.IsIosUsbCableEnabled(), "iOS USB");
                SCUtil.StatusBarSet(ref LbStatusVideowall, ref ElStatusVideowall, SCSettings.IsVideowallEnabled(), "Video Wall");
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.StatusBarUpdate - " + ex.Message); }
        }

        /// <summary>
        /// Watches the Apple device process; a watcher cannot be used again once unsubscribed, so
        /// each subscription makes a new one.
        /// </summary>
        public void AppleProcessNotificationSubscribe(bool bSubscribe, TimeSpan Interval)
        {
            try
            {
                if (null != m_AppleProcessNotification)
                {
                    m_AppleProcessNotification.Unsubscribe();
                    m_AppleProcessNotification = null;
                }
                if (bSubscribe)
                {
                    // WMI names a process with its ".exe".
                    m_AppleProcessNotification = new SCInstanceEventNotification(this, EventNotificationType.ServiceStatusChange, CONST.PROCESS_NAME_APPLE_MOBILE_DEVICE + ".exe");
                    m_AppleProcessNotification.TimeSpanSet(Interval);
                    m_AppleProcessNotification.Subscribe(true);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.AppleProcessNotificationSubscribe - " + ex.Message); }
        }

        /// <summary>
        /// After a resume the network comes back late, so it is polled here and refreshed once;
        /// until then SCSystemEventsNotification ignores network changes.
        /// </summary>
        public void OnPowerEvent(PowerModes PowerMode)
        {
            try
            {
                m_PowerMode = PowerMode;
                if (PowerModes.Resume == PowerMode)
                {
                    Task.Run(() =>
                    {
                        while (!NetworkInterface.GetIsNetworkAvailable())
                        {
                            Thread.Sleep(1000);
                        }
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            m_EventType = EventNotificationType.NetworkChange;
                            m_TreeViewManager.Update();
                            WebVersionCheck();
                            m_PowerMode = PowerModes.StatusChange;
                        }));
                    });
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.OnPowerEvent - " + ex.Message); }
        }

        /// <summary>
        /// Brings the window back onto the nearest screen's work area when a display change has
        /// left it on none.
        /// </summary>
        public void WindowStateHandleUponDisplaySettingsChange()
        {
            try
            {
                WIN32.Struct.RECT rcWork = SCUtil.GetMonitorInfo(this).rcWork;
                Matrix FromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                Rect WorkArea = new Rect(FromDevice.Transform(new Point(rcWork.Left, rcWork.Top)), FromDevice.Transform(new Point(rcWork.Right, rcWork.Bottom)));
                if (!WorkArea.IntersectsWith(new Rect(Left, Top, ActualWidth, ActualHeight)))
                {
                    Left = WorkArea.Left;
                    Top = WorkArea.Top;
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.WindowStateHandleUponDisplaySettingsChange - " + ex.Message); }
        }

        /// <summary>
        /// Offers the setup from the download page when it is newer than the installed version.
        /// Without a network, or when the page cannot be read, nothing is shown.
        /// </summary>
        public void WebVersionCheck()
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return;
                }

                Task.Run(() =>
                {
                    try
                    {
                        string strDownloadPage;
                        using (HttpClient Client = new HttpClient())
                        {
                            strDownloadPage = Client.GetStringAsync(CONST.URL_SPACEDESK_DOWNLOAD_PAGE).Result;
                        }
                        string strWebVersion = SCUtil.GetVersionString(strDownloadPage);
                        string strDownloadURL = SCUtil.DownloadURLGet();
                        if (SCUtil.IsVersionNewer(strWebVersion, SCSettings.spacedeskLocalVersionGet()) && 0 < strDownloadURL.Length)
                        {
                            Dispatcher.BeginInvoke(new Action(() => PrivateDownloadOffer(strWebVersion, strDownloadURL)));
                        }
                    }
                    catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.WebVersionCheck - " + ex.Message); }
                });
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.WebVersionCheck - " + ex.Message); }
        }
        #endregion

        #region Private Methods
        private void PrivateDownloadOffer(string strWebVersion, string strDownloadURL)
        {
            try
            {
                // Checks after a burst of network events find the same version; it is asked once.
                if (strWebVersion == m_strOfferedVersion)
                {
                    return;
                }
                m_strOfferedVersion = strWebVersion;
                if (MessageBoxResult.Yes != MessageBox.Show("Version " + strWebVersion + " is available.\nDo you want to download and install it now?",
                    "Driver Console", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    return;
                }

                // Named with the architecture of the download ("..._64.msi") and the offered
                // version, so a file on disk is only taken for the version it holds.
                string strSetupPath = CONST.SP_PATH_DOWNLOAD_DEFAULT + @"\" + CONST.SP_SPACEDESK_WIN10_MSI_NAME
                    .Replace("XX", Path.GetFileNameWithoutExtension(strDownloadURL).Split('_').Last()).Replace("YYYY", strWebVersion);
                SCDlgDownloader Downloader = new SCDlgDownloader(strSetupPath) { Owner = this };
                // An earlier download is offered for install at once.
                if (File.Exists(strSetupPath))
                {
                    Downloader.DownloadComplete(strSetupPath);
                }
                Downloader.ShowDialog();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.PrivateDownloadOffer - " + ex.Message); }
        }

        private void StatusBarServer_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                bool bIsServerRunning, bIsTogglePending;
                m_MVCController.ViewInfoGet(out bIsServerRunning, out bIsTogglePending);
                m_MVCController.ServerStopStart(!bIsServerRunning);
                StatusBarUpdate();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: MainWindow.StatusBarServer_Click - " + ex.Message); }
        }
        #endregion
    }
}
