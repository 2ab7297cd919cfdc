/*
 * Runs the console's diagnostics page: it shows one of four tabs chosen by the selected tree leaf,
 * starts and stops a diagnostic capture, and saves collected logs into a new timestamped folder.
 * Starting a capture writes a batch script that turns server tracing on, launches DebugView and
 * starts seven logman trace sessions; stopping runs the matching off script and ends DebugView.
 * Saving gathers the DebugView log, driver ETL files, dump files, pnputil and dxdiag output, setup
 * and settings files and a status report into the chosen folder. Every status message goes through
 * PrivateStatusDisplay, which shows it and appends it to a static log; that log is written to a
 * public file before a restart as Administrator, and Load reads it back in the new process, so it
 * ends up in the saved report. A file watcher on the download folder reloads the page when
 * DebugView entries change or are deleted.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using System.IO.Compression;
using System.Diagnostics;
using Microsoft.Win32;
using SConsole;

namespace spacedeskConsole
{
    public partial class SCRightPanelDiagnostics : Page
    {
        /// <summary>
        /// Timestamped log of every status line shown. It is static, so all instances of this page
        /// share it. Load replaces it with the carried-over runtime log file, the elevation restart
        /// writes it back out, and PrivateSpacedeskLogsCollect appends it under RUNTIME LOGS.
        /// </summary>
        static string m_strDiagStatus = string.Empty;
        /// <summary>
        /// Tracks whether this page marked a capture as started. After each toggle it is written to
        /// the registry as 1 or 0, and PrivateDiagnosticCollectionStop does nothing while it is
        /// false.
        /// </summary>
        bool m_IsDiagCollectionStarted;
        MainWindow m_WindowMain = null;
        /// <summary>
        /// True once the download-folder watcher was created. As an instance field it starts false
        /// for every new page, so each page builds its own watcher.
        /// </summary>
        bool m_bFileSystemPublicDownloadWatcher;
        // Kept for the page's lifetime: a disposed watcher reports nothing.
        FileSystemWatcher m_DebugViewWatcher;

        /// <summary>
        /// Builds the page for the leaf picked in the tree. Any exception is reported in the status
        /// box and is not passed on to the caller.
        /// </summary>
        public SCRightPanelDiagnostics(MainWindow WindowMain, string strSelectedLeaf)
        {
            try
            {
                m_WindowMain = WindowMain;
                InitializeComponent();

                if (m_bFileSystemPublicDownloadWatcher == false)
                {
                    // The watcher is set up before Load, so DebugView download changes that arrive
                    // later reload the page. If it fails, for example because the download folder
                    // is missing, the flag stays false.
                    m_bFileSystemPublicDownloadWatcher = FileSystemWatcherForDebugView();
                }

                // With the headers collapsed the user cannot switch tabs by hand; Load sets
                // TabDiagnostics.SelectedIndex to show the tab's content.
                TabItemMain.Visibility = Visibility.Collapsed;
                TabItemInfo.Visibility = Visibility.Collapsed;
                TabItemIncompatibleProducts.Visibility = Visibility.Collapsed;
                TabItemFirewallProducts.Visibility = Visibility.Collapsed;

                Load(strSelectedLeaf);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics - " + exc.Message);
            }
        }

        /// <summary>
        /// Shows the tab that matches strSelectedLeaf and fills it. The constructor calls it, and
        /// so do the watcher handlers with the main leaf, so it must cope with being run many times
        /// on the same page.
        /// </summary>
        public void Load(string strSelectedLeaf)
        {
            try
            {
                // A runtime log file left by a process that restarted as Administrator is read
                // into the shared log and then deleted, so its contents are taken over only once.
                // The read replaces the lines collected so far; it does not add to them.
                if ((File.Exists(@CONST.SP_PATH_PUBLIC + CONST.SP_LOGFILE_SPACEDESK_CONSOLE_RUNTIME)) == true)
                {
                    m_strDiagStatus = File.ReadAllText(@CONST.SP_PATH_PUBLIC + CONST.SP_LOGFILE_SPACEDESK_CONSOLE_RUNTIME);
                    SCUtil.FileCleanup(@CONST.SP_PATH_PUBLIC + CONST.SP_LOGFILE_SPACEDESK_CONSOLE_RUNTIME);
                }

                // string.Compare returns 0 only for an equal string. Tab indexes are 1 for
                // information, 2 for incompatible products, 3 for security products and 0 for
                // anything else. A null or unknown leaf matches none of the three and falls
                // through to the main diagnostics tab.
                if (0 == string.Compare(CONST.LEAF_SUB_SYSTEM_INFORMATION, strSelectedLeaf))
                {
                    TabDiagnostics.SelectedIndex = 1;
                    PrivateDiagnosticsInfoPageLoad();
                }
                else if (0 == string.Compare(CONST.LEAF_SUB_INCOMPATIBLE_PRODUCTS, strSelectedLeaf))
                {
                    TabDiagnostics.SelectedIndex = 2;
                    // Each visit creates a new products page and shows it inside the frame.
                    SCRightPanelIncompatibleProducts PageRightPanelUpgrade = new SCRightPanelIncompatibleProducts();
                    FrameIncompatibleProductsView.Navigate(PageRightPanelUpgrade);
                }
                else if (0 == string.Compare(CONST.LEAF_SUB_FIREWALL_PRODUCTS, strSelectedLeaf))
                {
                    TabDiagnostics.SelectedIndex = 3;
                    // The list is rebuilt by PrivateFirewallProductsGet each time this tab is
                    // chosen.
                    TbFirewallList.Text = PrivateFirewallProductsGet();
                }
                else
                {
                    TabDiagnostics.SelectedIndex = 0;
                    PrivateDiagnosticsPageLoad();
                }

                // The step list starts with a line break, which separates it from whatever the
                // text box already holds.
                string strLine1 = "\n1. Download the DebugView.\r\n" +
                    "2. Check the Diagnostic Collection box.\r\n" +
                    "3. Reproduce the issue e.g. by connecting the spacedesk Viewer app.\r\n" +
                    "4. Uncheck the Diagnostic Collection box.\r\n" +
                    "5. Click “Save All Information” button (this might take a while to finish).\r\n" +
                    "6. Compress/Zip the folder which contains the logs,\r\n" +
                    "   then send to spacedesk Support forum https://www.vendor-site.example/support-forum/";
                // Load runs again on every reload of the page; the steps are shown once.
                if (!tbDiagCollectionSteps.Text.Contains(strLine1))
                {
                    tbDiagCollectionSteps.Text = tbDiagCollectionSteps.Text + strLine1;
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics Load! - " + exc.Message);
            }
        }

        /// <summary>
        /// Fetches DebugView through PrivateDebugViewGet unless a capture is on. The button is
        /// disabled and the label set only when the returned path is exactly SP_PATH_DEBUGVIEW_EXE
        /// and that file exists. A copy extracted into the download folder instead leaves the
        /// controls unchanged here; the page is refreshed when the watcher handlers call Load.
        /// </summary>
        private void BtnDownloadDebugView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the capture checkbox is ticked the download is refused. The box offers
                // only OK, so the method returns once the box is closed.
                if (true == CbDiagnostics.IsChecked)
                {
                    MessageBoxImage image = MessageBoxImage.Asterisk;
                    MessageBoxButton okButton = MessageBoxButton.OK;
                    string strMsg = "Diagnostic mode is ON. \nPlease switch OFF first.";
                    if (MessageBoxResult.OK == MessageBox.Show(strMsg, "Diagnostics Info", okButton, image))
                    {
                        return;
                    }
                }

                // This may download and extract DebugView on the UI thread, so the window waits
                // until it finishes.
                string strDebugViewExeFile = PrivateDebugViewGet();
                if ((0 == string.Compare(strDebugViewExeFile, CONST.SP_PATH_DEBUGVIEW_EXE)) && (File.Exists(CONST.SP_PATH_DEBUGVIEW_EXE)))
                {
                    BtnDownloadDebugView.IsEnabled = false;
                    LbDebugViewInfo.Content = "Available";
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics BtnDownloadDebugView_Click! - " + exc.Message);
            }
        }

        /// <summary>
        /// Handles the capture checkbox. It starts or stops collection, writes the outcome to the
        /// registry, reads it back, and then makes the checkbox, the DebugView processes and the
        /// tree status agree with the stored value.
        /// </summary>
        private void DiagnosticSwitch_Toggle(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool; comparing it with true turns null into false.
                bool bkwargsDiagEnabled = (true == CbDiagnostics.IsChecked);
                PrivateStatusDisplay("Diagnostic status: " + bkwargsDiagEnabled);

                if (true == bkwargsDiagEnabled)
                {
                    // A running DebugView is taken to mean a capture is already active. The method
                    // then returns before it touches the registry or the progress bar.
                    if (true == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW))
                    {
                        return;
                    }

                    m_IsDiagCollectionStarted = PrivateDiagnosticCollectionStart();
                }
                else
                {
                    // Unticking while DebugView is not running and the exe is present leaves
                    // nothing to stop, so this also returns early. If the exe is missing, the stop
                    // path still runs.
                    if ((false == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW)) && (File.Exists(CONST.SP_PATH_DEBUGVIEW_EXE)))
                    {
                        return;
                    }

                    // The flag is the negation of the stop result. A successful stop (true) sets
                    // it to false and stores 0. A false result, including the case where no
                    // capture was marked as started, sets it to true and stores 1.
                    m_IsDiagCollectionStarted = !PrivateDiagnosticCollectionStop();
                }

                // The handler is attached on every toggle and detaches itself when the bar reaches
                // 100, so it stays subscribed at most once per run of the bar.
                m_WindowMain.pbarServer.ValueChanged += pbBar_ValueChanged;
                // The bar is started with a 0 to 100 range and a third argument of 5;
                // pbBar_ValueChanged watches for the end of that range.
                m_WindowMain.ProgressBarStart(0, 100, 5);

                // Stored as a DWORD under HKLM: 1 when a capture is marked as started, otherwise
                // 0.
                SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, CONST.REGISTRY_VALUE_DIAGNOSTIC_ENABLED, (Int32)(m_IsDiagCollectionStarted? 1 : 0), RegistryValueKind.DWord);

                PrivateStatusDisplay("Runtime Diagnostic Collection " + (m_IsDiagCollectionStarted? "Started" : "Stopped"));

                // Reading the value back catches a write that did not take effect. The checkbox
                // then follows the stored value, not the click.
                bool bRegistryValueDiagnosticEnabled = SCSettings.IsDiagnosticEnabled();
                if (bkwargsDiagEnabled != bRegistryValueDiagnosticEnabled)
                {
                    // orignally intended switch should be unchecked, force it to whatever value in registry
                    CbDiagnostics.IsChecked = bRegistryValueDiagnosticEnabled;
                }

                // on diagnostic registry setting impacted,
                if ((false == bRegistryValueDiagnosticEnabled) &&
                    (true == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW)) )
                {
                    // When the stored setting says off but DebugView still runs, every process
                    // with that name is ended.
                    Process[] debugViewProcesses = Process.GetProcessesByName(CONST.SERVICE_DEBUGVIEW);
                    foreach (Process process in debugViewProcesses)
                    {
                        process.Kill();
                    }
                    PrivateStatusDisplay("DebugView stopped (2).");
                }

                // The tree's diagnostics status is refreshed only after the checkbox, registry and
                // processes have settled.
                m_WindowMain.m_TreeViewManager.DiagnosticsUpdateStatus();
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics DiagnosticSwitch_Toggle! - " + exc.Message);
            }
        }

        /// <summary>
        /// Progress bar callback attached by DiagnosticSwitch_Toggle. While the value is below 100
        /// it marks the main window's bar as busy. At exactly 100.0 it detaches itself first, then
        /// clears the busy flag, restarts the bar with a zero range, re-enables hit testing,
        /// restores the cursor and sets the value back to 0. Setting 0 raises ValueChanged again,
        /// but the handler is already gone by then, so the reset does not mark the bar busy again.
        /// </summary>
        void pbBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                ProgressBar pb = (ProgressBar)sender;
                if (100.0 == pb.Value)
                {
                    pb.ValueChanged -= pbBar_ValueChanged;
                    m_WindowMain.m_bProgressBarInControlIsActive = false;
                    m_WindowMain.ProgressBarStart(0, 0, 1);
                    m_WindowMain.IsHitTestVisible = true;
                    Mouse.OverrideCursor = null;
                    pb.Value = 0;
                }
                else
                {
                    m_WindowMain.m_bProgressBarInControlIsActive = true;
                }
            }
            catch (Exception exc)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.pbBar_ValueChanged! " + exc.Message);
            }
        }

        /// <summary>
        /// Saves everything, but only when the capture is off. If the console is not elevated and
        /// the user agrees to restart as Administrator, it writes the shared log to the public
        /// runtime file and stops; Load in the relaunched instance reads that file. Otherwise the
        /// user picks a folder, the collection runs, and the ETL files are deleted afterwards.
        /// </summary>
        private void BtnSaveAllDiagInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (true == CbDiagnostics.IsChecked)
                {
                    MessageBoxImage image = MessageBoxImage.Asterisk;
                    MessageBoxButton okButton = MessageBoxButton.OK;
                    string strMsg = "Diagnostic mode is still ON. \nPlease switch OFF first.";
                    if (MessageBoxResult.OK == MessageBox.Show(strMsg, "Diagnostics Info", okButton, image))
                    {
                        return;
                    }
                }

                // collect needs admin right, to open <appdata\roaming\local>
                if (true == PrivateRestartAsAdministrator())
                {
                    // This is logged before the file is written, so the message itself is carried
                    // over into the elevated instance.
                    PrivateStatusDisplay("spacedeskConsole restarting as Administrator...");
                    
                    // write all collected debugs trace to shared runtimestatus log file, pick by spacedeskConsole on relaunch
                    File.WriteAllText(@CONST.SP_PATH_PUBLIC + CONST.SP_LOGFILE_SPACEDESK_CONSOLE_RUNTIME, m_strDiagStatus);
                    
                    // Restart process as elevated --> done at this point
                    return;
                }

                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.ShowNewFolderButton = true;
                    dialog.RootFolder = Environment.SpecialFolder.UserProfile;
                    dialog.Description = "Select the location where you want to save the diagnostic info.";
                    // DialogResult is compared by its name. Cancel, or closing the dialog, skips
                    // the save.
                    if (dialog.ShowDialog().ToString() == "OK")
                    {
                        PrivateStatusDisplay("Runtime diagnostic files will be saved on " + dialog.SelectedPath);
                        BtnSaveAllDiagInfo.IsEnabled = false;
                        PrivateStatusDisplay("Saving all diagnostic logs, this might take a while...");
                        // The bar stays indeterminate while the collectors run on the UI thread.
                        // PrivateDiagnosticCollectionSave turns it off only after its message box
                        // is closed.
                        PBar.IsIndeterminate = true;
                        PrivateDiagnosticCollectionSave(dialog.SelectedPath);
                        BtnSaveAllDiagInfo.IsEnabled = true;
                        // Cleanup comes after the save because the collectors first copy these
                        // same ETL files into the target folder.
                        PrivateLogFileCleanup();
                    }
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics BtnStopDiagnostics_Click! - " + exc.Message);
            }
        }

        private void BtnDebugViewLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download address constant is handed to the explorer process as its argument.
                System.Diagnostics.Process.Start(SConsole.CONST.PROC_NAME_EXPLORER, SConsole.CONST.URL_DEBUGVIEW_DOWNLOAD);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics BtnDebugViewLink_Click! - " + exc.Message);
            }
        }

        private void BtnDebugViewLocalPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder path is wrapped in quotes so a path with spaces reaches explorer as
                // one argument.
                System.Diagnostics.Process.Start(SConsole.CONST.PROC_NAME_EXPLORER, "\"" + SConsole.CONST.SP_PATH_DOWNLOAD_DEFAULT + "\"");
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics BtnDebugViewLocalPath_Click! - " + exc.Message);
            }
        }

        // private routines

        private void PrivateDiagnosticsPageLoad()
        {
            try
            {
                // Main tab refresh. The checkbox is ticked only when the registry says diagnostics
                // is on and DebugView is running; otherwise its current state is left alone. The
                // download button is enabled exactly when the DebugView exe is missing.
                bool bRegistryValueDiagnosticEnabled = SCSettings.IsDiagnosticEnabled();
                if ((true == bRegistryValueDiagnosticEnabled) &&
                    (true == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW)))
                {
                    m_IsDiagCollectionStarted = bRegistryValueDiagnosticEnabled;
                    CbDiagnostics.IsChecked = bRegistryValueDiagnosticEnabled;
                }

                if (true == File.Exists(CONST.SP_PATH_DEBUGVIEW_EXE))
                {
                    BtnDownloadDebugView.IsEnabled = false;
                    LbDebugViewInfo.Content = "Available";
                }
                else
                {
                    BtnDownloadDebugView.IsEnabled = true;
                    LbDebugViewInfo.Content = "Unavailable";
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivateDiagnosticsPageLoad! - " + exc.Message);
            }
        }

        /// <summary>
        /// Fills the information tab. The OS query also returns a kernel build number through its
        /// out parameter, and that number decides the flag passed to the driver query. A build at
        /// or above WINDOWS10_BUILD_14393_VER_1607_RS1 gives true; any lower build gives false.
        /// </summary>
        private void PrivateDiagnosticsInfoPageLoad()
        {
            try
            {
                int iKernelVersion = 0;
                TbSystemInfo.Text = SCWmiQuery.OperatingSystemInfo(out iKernelVersion);

                // The box is cleared before the append so that repeated loads do not pile up
                // driver info from earlier visits.
                TbDiagnosticsInfo.Text = string.Empty;

                // // NOTE - includes Windows 10 Build 14393 Version 1607 "RS1" and later
                bool bWindows10BuildVersion = (CONST.WINDOWS10_BUILD_14393_VER_1607_RS1 <= iKernelVersion) ? true : false;
                TbDiagnosticsInfo.Text += SCWmiQuery.spacedeskDeviceDriverInfo(bWindows10BuildVersion);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivateDiagnosticsInfoPageLoad! - " + exc.Message);
            }
        }

        /// <summary>
        /// Builds the security products text from three queries, each with its own message for when
        /// nothing is found. If a query throws, the text built up to that point is returned.
        /// </summary>
        private string PrivateFirewallProductsGet()
        {
            string strGet = "Security Software Products:\n";
            try
            {
                strGet += SCWmiQuery.SecurityProducts(CONST.STR_ANTIVIRUS, "No Third Party Antivirus software detected!") + "\n\n";
                strGet += SCWmiQuery.SecurityProducts(CONST.STR_FIREWALL, "No Third Party Firewall software detected!") + "\n\n";
                strGet += SCWmiQuery.SecurityProducts(CONST.STR_ANTISPYWARE, "No Third Party AntiSpyware software detected!") + "\n\n";
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivateFirewallProductsGet! - " + exc.Message);
            }
            return strGet;
        }

        /// <summary>
        /// Returns true only when the process is not elevated and ServiceTryRestartAsAdmin reports
        /// a restart. An already elevated process, or an exception, gives false, and the caller
        /// then saves whatever it can reach.
        /// </summary>
        private bool PrivateRestartAsAdministrator()
        {
            try
            {
                if (false == SCUtil.IsAdministrator())
                {
                    return SCUtil.ServiceTryRestartAsAdmin("Diagnostic collection requires Administrator privilege to collect complete log files including DUMP files. \nClick YES if you agree to restart spacedesk Driver Console as Administrator. \nOtherwise, it will only save all accessible logs.", CONST.APP_ARG_RESTART_AS_ADMIN_SHOW_DIAG);
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivateRestartAsAdministrator! - " + exc.Message);
            }
            return false;
        }

        /// <summary>
        /// Starts a capture. It does the work only when the DebugView exe exists and no DebugView
        /// is running; in every other case it returns true without launching anything. When it does
        /// run, it returns false if DebugView is not running after the script, so the caller
        /// records the capture as not started.
        /// </summary>
        private bool PrivateDiagnosticCollectionStart()
        {
            try
            {
                PrivateStatusDisplay("Diagnostic Collection started.. \nDebugView: " + LbDebugViewInfo.Content.ToString());

                if ((true == File.Exists(CONST.SP_PATH_DEBUGVIEW_EXE)) && (false == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW)))
                {
                    // The previous DebugView log is removed so the new capture starts with an
                    // empty file.
                    SCUtil.FileCleanup(CONST.SP_PATH_DEBUGVIEW_LOG);

                    // enable kernel logging
                    string strCmds = CONST.SP_CMD_SERVER_DEBUG_TRACE_ON;

                    // Launch DebugView.exe and start capturing debugprint messages
                    // <path to file>\Dbgview.exe /t /o /g /l dbgview.log
                    strCmds += "start \"\" \"" + CONST.SP_PATH_DEBUGVIEW_EXE + "\" /t /o /g /l \"" + CONST.SP_PATH_DEBUGVIEW_LOG + "\" \n";
                    // Each logman line starts one trace session: IDDCX, IDDCX_WIN, HID, BUS,
                    // AUDIO, ANDROIDCONTROL and ANDROIDUSB. The stop script ends the same seven.
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_IDDCX + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_IDDCX_WIN + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_HID + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_BUS + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_AUDIO + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_ANDROIDCONTROL + " \n";
                    strCmds += CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_ON_ANDROIDUSB + " \n";

                    // All commands go into one temporary batch file so they run in a single
                    // command process. In the start line above, the empty quoted title stops the
                    // quoted exe path from being read as the window title.
                    string strTempCmds = CONST.SP_PATH_TEMP + @"spacedeskDebugStart.cmd";
                    File.WriteAllText(strTempCmds, strCmds);

                    // The script runs only if the file is there, and is deleted right after it
                    // runs.
                    if (true == File.Exists(strTempCmds))
                    {
                        SCUtil.CommandProcessExecute(strTempCmds, string.Empty, true, true);
                        SCUtil.FileCleanup(strTempCmds);
                    }

                    // check if debugview is execuated ... file could be absence due to timeout
                    if (false == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW))
                    {
                        PrivateStatusDisplay("Diagnostic Collection cancelled!");
                        return false;
                    }

                    // Debug tracing is switched on only after DebugView is confirmed to be
                    // running.
                    SCUtil.DebugTraceSet(true);

                    PrivateStatusDisplay("DebugView started.");

                    // force re-start spacedesk to create all needed logs files at start
                    SCSettings.spacedeskServerStartStop(false);
                    // The stop comes before the start, and both come after tracing is on, so the
                    // server's startup messages reach the new logs.
                    SCSettings.spacedeskServerStartStop(true);
                }

                return true;
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: on Diagnostics Collection Start - " + exc.Message);
            }
            return false;
        }

        /// <summary>
        /// Ends a capture. It returns false without doing anything when no capture is marked as
        /// started, and true without doing anything when the exe is missing or DebugView is not
        /// running. Otherwise it runs the stop script, then ends DebugView only if
        /// IsDebugLevelsEnabled reports false. If that still reports true, the stop is reported as
        /// cancelled and false is returned.
        /// </summary>
        private bool PrivateDiagnosticCollectionStop()
        {
            try
            {
                if (false == m_IsDiagCollectionStarted)
                {
                    return false;
                }

                if ((true == File.Exists(CONST.SP_PATH_DEBUGVIEW_EXE)) && (true == SCUtil.IsProcessRunning(CONST.SERVICE_DEBUGVIEW)))
                {
                    string strTempCmds = CONST.SP_PATH_TEMP + @"spacedeskDebugStop.cmd";

                    // The same seven sessions as the start script, in the same order, each turned
                    // off with logman.
                    string strCmds = CONST.SP_CMD_SERVER_DEBUG_TRACE_OFF;
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_IDDCX + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_IDDCX_WIN + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_HID + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_BUS + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_AUDIO + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_ANDROIDCONTROL + " \n";
                    strCmds += SConsole.CONST.SP_BIN_LOGMAN + " " + CONST.SP_CMD_WPP_TRACE_OFF_ANDROIDUSB + " \n";

                    File.WriteAllText(strTempCmds, strCmds);

                    if (true == File.Exists(strTempCmds))
                    {
                        SCUtil.CommandProcessExecute(strTempCmds, string.Empty, true, true);
                        SCUtil.FileCleanup(strTempCmds);
                    }

                    // IsDebugLevelsEnabled is checked after the off script has run, so it tells
                    // whether that script cleared the debug levels.
                    if (false == SCSettings.IsDebugLevelsEnabled())
                    {
                        PrivateStatusDisplay("DIAG: DebugLevels deleted!");

                        Process[] debugViewProcesses = Process.GetProcessesByName(CONST.SERVICE_DEBUGVIEW);
                        foreach (Process process in debugViewProcesses)
                        {
                            // Each DebugView process is ended. Tracing is switched off inside the
                            // loop, so it stays on if no process with that name is found.
                            process.Kill();
                            PrivateStatusDisplay("DebugView stopped.");
                            SCUtil.DebugTraceSet(false);
                        }
                    }
                    else
                    {
                        PrivateStatusDisplay("Diagnostic OFF cancelled.");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: on Diagnostics Collection Stop - " + exc.Message);
            }
            return false;
        }


        /// <summary>
        /// Runs the collectors in a fixed order into a new folder: DebugView log, driver ETL files,
        /// system logs and dumps, then product files and the status report. The report step must
        /// run last because it adds to the dxdiag output file that the system step writes. The
        /// message box shows the last file the system step saved. After OK the folder opens in
        /// explorer, and the progress bar and status box are reset.
        /// </summary>
        private void PrivateDiagnosticCollectionSave(string TargetFolderPath)
        {
            try
            {
                string strMsgBox = string.Empty;

                // Made visible here; the click handler has already set the bar to indeterminate.
                PBar.Visibility = Visibility.Visible;

                // The returned path is already wrapped in quotes. Collectors paste it straight
                // into command lines, and those that build file paths strip the quotes first.
                string strCollectedRuntimeDiagnosticDir = PrivateTargetFolderCreate(TargetFolderPath);
                PrivateStatusDisplay("Destination folder created on " + strCollectedRuntimeDiagnosticDir);

                PrivateDebugViewLogCollect(strCollectedRuntimeDiagnosticDir);
                PrivateDriverLogsCollect(strCollectedRuntimeDiagnosticDir);
                // Only this collector returns text, which becomes the message box body. It stays
                // empty if both the pnputil and dxdiag steps fail.
                strMsgBox = PrivateSystemLogsCollect(strCollectedRuntimeDiagnosticDir);
                PrivateSpacedeskLogsCollect(strCollectedRuntimeDiagnosticDir);

                BtnSaveAllDiagInfo.IsEnabled = true;
                PrivateStatusDisplay("Finished saving all info.");

                // The box has only OK, so the reset below runs whenever the box is closed in the
                // normal way.
                if (MessageBoxResult.OK == MessageBox.Show(strMsgBox, "Save Diagnostic Information", MessageBoxButton.OK, MessageBoxImage.Asterisk))
                {
                    System.Diagnostics.Process.Start(CONST.PROC_NAME_EXPLORER, @strCollectedRuntimeDiagnosticDir);
                    // Re-enabling is queued on the dispatcher, so it runs after the work already
                    // queued on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BtnSaveAllDiagInfo.IsEnabled = true;
                    }));

                    PBar.IsIndeterminate = false;
                    PBar.Visibility = Visibility.Hidden;
                    // Clears the on-screen status only; the shared timestamped log keeps its
                    // lines.
                    TbDiagStatus.Text = string.Empty;
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Save All Diagnostics Info to " + exc.Message + " - " + TargetFolderPath);
            }
        }

        /// <summary>
        /// Deletes the seven driver ETL files. The save button calls this only after
        /// PrivateDiagnosticCollectionSave has copied them.
        /// </summary>
        private void PrivateLogFileCleanup()
        {
            try
            {
                // // tried to cleanup all ETL runtime debug logs
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_IDDCX);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_HID);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_BUS);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_AUDIO);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_ANDROIDCONTROL);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_ANDROIDUSB);
                SCUtil.FileCleanup(CONST.SP_WPP_LOGFILE_NAME_IDDCX_WIN);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: PrivateLogFileCleanup - " + exc.Message);
            }
        }

        /// <summary>
        /// Makes the output folder under strFilePath, named with a local
        /// year-month-day-hourminutesecond prefix followed by a fixed suffix. The folder is created
        /// by cmd mkdir, not Directory.CreateDirectory. The result is always returned in quotes;
        /// after an exception it is the path built so far, or two bare quotes if the exception came
        /// before the path was set.
        /// </summary>
        private string PrivateTargetFolderCreate(string strFilePath)
        {
            // e.g. "2012-10-13-124623-spacedeskRuntimeDiagnostics"
            string strRuntimeDiagFolderPath = string.Empty;
            try
            {
                // The trailing hyphen in the format joins the timestamp to the suffix.
                string strTime = DateTime.Now.ToString("yyyy-MM-dd-HHmmss-");
                strRuntimeDiagFolderPath = strFilePath + "\\" + strTime + "spacedeskRuntimeDiagnostics";

                //create folder
                string strCmds = "/c mkdir \""+ strRuntimeDiagFolderPath +" \" ";
                SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: On create TargetFolder " + strFilePath + " - " + exc.Message);
            }
            return "\"" + strRuntimeDiagFolderPath + "\"";
        }

        /// <summary>
        /// Copies the DebugView log written during the capture. A missing log is reported and
        /// skipped.
        /// </summary>
        private void PrivateDebugViewLogCollect(string strCollectedRuntimeDiagnosticDir)
        {
            try
            {
                // when diag collect is started, logs are writes here
                if (true == File.Exists(CONST.SP_PATH_DEBUGVIEW_LOG))
                {
                    PrivateStatusDisplay("Copying Debugview log file.. " + CONST.SP_PATH_DEBUGVIEW_LOG);
                    SCUtil.CopyFile(CONST.SP_PATH_DEBUGVIEW_LOG, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay(CONST.SP_PATH_DEBUGVIEW_LOG + " not found!");
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: on DebugView log collection! " + strCollectedRuntimeDiagnosticDir + " - " + exc.Message);
            }
        }

        /// <summary>
        /// Copies each of the seven driver ETL logs that exists and reports the missing ones. They
        /// share one try block, so an exception on one copy skips all the copies after it.
        /// </summary>
        private void PrivateDriverLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            try
            {
                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_IDDCX))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk IddCx ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_IDDCX, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk IddCx ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_IDDCX_WIN))
                {
                    PrivateStatusDisplay("Copying Driver Windows IddCx ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_IDDCX_WIN, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("Windows IddCx ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_HID))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk HID ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_HID, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk HID ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_AUDIO))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk Audio ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_AUDIO, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk Audio ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_BUS))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk BUS ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_BUS, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk BUS ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_ANDROIDCONTROL))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk Android Control ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_ANDROIDCONTROL, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk Android Control ETL log file does not exist!");
                }

                if (true == File.Exists(CONST.SP_WPP_LOGFILE_NAME_ANDROIDUSB))
                {
                    PrivateStatusDisplay("Copying Driver spacedesk Android USB ETL log file..");
                    SCUtil.CopyFile(CONST.SP_WPP_LOGFILE_NAME_ANDROIDUSB, strCollectedRuntimeDiagnosticDir);
                }
                else
                {
                    PrivateStatusDisplay("spacedesk Android USB ETL log file does not exist!");
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Driver ETL log copy - " + exc.Message);
            }
        }

        /// <summary>
        /// Each source has its own try block, so a failure in one, such as a missing folder, is
        /// reported and the next source still runs. The returned text names the last file saved by
        /// the pnputil or dxdiag step.
        /// </summary>
        private string PrivateSystemLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            string strMsgBox = string.Empty;
            // Root of the system drive, for example C:\ when the system folder is on C:. It is
            // used to reach ProgramData.
            string strSystemPath = Path.GetPathRoot(Environment.SystemDirectory);
            try
            {
                // copy setupapi.dev.log
                PrivateStatusDisplay("Copying " + CONST.SP_LOG_PATH_SETUPAPIDEV + "...");
                // The file's existence is not checked first; a failure here is left to the catch
                // below.
                SCUtil.CopyFile(CONST.SP_LOG_PATH_SETUPAPIDEV, strCollectedRuntimeDiagnosticDir);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect setupapi.dev.log - " + exc.Message);
            }

            // Copy WPP trace crash files
            try
            {
                PrivateStatusDisplay("Copying most recent wdf dump files..");
                int cnt = 0;
                // Files are sorted newest first by last write time. The loop copies at most three:
                // with five dumps, cnt is 0, 1 and 2 for the three copies, and the fourth pass
                // breaks at 3.
                var frist3DMPs = (from file in new DirectoryInfo(strSystemPath + @"ProgramData\Microsoft\WDF").EnumerateFiles("*.dmp") orderby file.LastWriteTime descending select file);

                foreach (var fileInfo in frist3DMPs)
                {
                    if (3 <= cnt)
                    {
                        break;
                    }
                    string strFilepath = fileInfo.ToString();
                    if (0 < strFilepath.Length)
                    {
                        // Copied with cmd copy and the source quoted; the target folder string
                        // already carries its own quotes.
                        string strCmds = "/c copy \"" + strSystemPath + @"ProgramData\Microsoft\WDF\" + strFilepath + "\" " + strCollectedRuntimeDiagnosticDir;
                        SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds);
                    }
                    cnt = cnt + 1;
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect wdf dump files - " + exc.Message);
            }

            try
            {
                // Copy spacedesk dump files
                PrivateStatusDisplay("Copying spacedesk dump files in appdata..");
                string strAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CrashDumps\";
                // The user's CrashDumps folder is not checked for existence. If it is missing, the
                // enumeration throws DirectoryNotFoundException, which the catch reports. Only
                // names that contain the product filter string are copied.
                var dumpFilesProcessList = from file in new DirectoryInfo(strAppDataDir).EnumerateFiles("*.dmp") select file;
                foreach (var fileInfo in dumpFilesProcessList)
                {
                    string strFilepath = fileInfo.ToString();
                    if (true == strFilepath.Contains("spacedesk"))
                    {
                        string strCmds = "/c copy \"" + strAppDataDir + @"\" + strFilepath + "\" " + strCollectedRuntimeDiagnosticDir;
                        SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds);
                    }
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect spacedesk dump files in appdata - " + exc.Message);
            }

            try
            {
                // Copy spacedesk dump files
                PrivateStatusDisplay("Copying spacedesk dump files in System32\\Config\\SystemProfile\\AppData\\..");
                // This folder is checked first, so a missing one is reported as a plain status
                // line rather than an exception.
                if (true == Directory.Exists(CONST.SP_PATH_SPACEDESK_CONFIG_DUMP))
                {
                    var dumpFilesProcessList = from file in new DirectoryInfo(CONST.SP_PATH_SPACEDESK_CONFIG_DUMP).EnumerateFiles("*.dmp") select file;
                    foreach (var fileInfo in dumpFilesProcessList)
                    {
                        string strFilepath = fileInfo.ToString();
                        if (true == strFilepath.Contains("spacedesk"))
                        {
                            string strCmds = "/c copy \"" + CONST.SP_PATH_SPACEDESK_CONFIG_DUMP + @"\" + strFilepath + "\" " + strCollectedRuntimeDiagnosticDir;
                            SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds, true, true);
                        }
                    }
                }
                else
                {
                    PrivateStatusDisplay("Directory: " + CONST.SP_PATH_SPACEDESK_CONFIG_DUMP + " does not exist");
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect spacedesk dump files in System32\\Config\\...\\CrashDumps - " + exc.Message);
            }

            try
            {
                PrivateStatusDisplay("Copying most recent mini dump files..");
                // Copy Mini Dump file
                if (true == Directory.Exists(CONST.SP_PATH_MINIDUMP))
                {
                    // Only the newest minidump is copied. First() throws InvalidOperationException
                    // when the folder holds no .dmp file, and the catch reports it.
                    string strFilepath = (from file in new DirectoryInfo(CONST.SP_PATH_MINIDUMP).EnumerateFiles("*.dmp") orderby file.LastWriteTime descending select file).First().ToString();
                    if (0 < strFilepath.Length)
                    {
                        string strCmds = "/c copy \"" + CONST.SP_PATH_MINIDUMP + @"\" + strFilepath + "\" " + strCollectedRuntimeDiagnosticDir;
                        SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds, true, true);
                    }
                }
                else
                {
                    PrivateStatusDisplay("Directory: " + CONST.SP_PATH_MINIDUMP + " does not exist");
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect minidump files - " + exc.Message);
            }

            try
            {
                // Copy the PnP Utility - Microsoft provided tool - Output of pnputil means device installed without spacedesk package
                PrivateStatusDisplay("Saving Microsoft PnP Utility logs...");
                string strSavedLogFilePath = strCollectedRuntimeDiagnosticDir + @"\" + CONST.SP_LOGFILE_PNPUTIL_DIAG;
                // cmd redirects the pnputil -e output into the file inside the quoted target
                // folder.
                string strCmds = "/c pnputil -e > " + strSavedLogFilePath;
                SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds);
                strMsgBox = "Saved " + strSavedLogFilePath;
                PrivateStatusDisplay(strMsgBox);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect pnputil logs - " + exc.Message);
            }

            try
            {
                PrivateStatusDisplay("Saving Dxdiag info. This might take a while..");
                string strSavedLogFilePath = strCollectedRuntimeDiagnosticDir + @"\" + CONST.SP_LOGFILE_SPACEDESK_DIAG;
                string strFileName = CONST.SP_BIN_DXDIAG;
                string strArgs = "/dontskip /whql:off /t " + strSavedLogFilePath;
                // CommandProcessExecute returns text. Any value other than "0" counts as a failed
                // run, and the same dxdiag command is retried through a temporary batch file.
                string strOut = SCUtil.CommandProcessExecute(strFileName, strArgs);
                if ("0" != strOut)
                {
                    string strFrom = CONST.SP_BIN_DXDIAG + " /dontskip /whql:off /t " + strSavedLogFilePath;
                    SCUtil.CommandTempExecute(CONST.SP_PATH_TEMP + "temp_save_dxdiag.cmd", strFrom);

                    // file not created ... create explicitly for debug purposes
                    if (false == File.Exists(strSavedLogFilePath.Replace("\"", string.Empty)))
                    {
                        // The quotes are stripped because the folder part carries them:
                        // "\"X:\\out\"\\name" becomes "X:\\out\\name". If dxdiag still wrote
                        // nothing, a one-line placeholder is created so the report step has a file
                        // to add to.
                        File.WriteAllText(strSavedLogFilePath.Replace("\"", string.Empty), "------ Failed to save system's dxdiag info ------\n");
                    }
                }
                // strMsgBox is overwritten here, so when both steps succeed it names the dxdiag
                // file.
                strMsgBox = "Saved " + strSavedLogFilePath;
                PrivateStatusDisplay(strMsgBox);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect dxdiag - " + exc.Message);
            }

            return strMsgBox;
        }


        /// <summary>
        /// Copies the setup log and the settings XML, exports a registry key to text, and writes a
        /// status report into the same file the dxdiag step produced. Each part has its own try
        /// block, so one failure does not stop the rest.
        /// </summary>
        private void PrivateSpacedeskLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            try
            {
                // copy spacedeskSetupLog.txt
                PrivateStatusDisplay("Copying spacedeskSetup log file..");
                SCUtil.CopyFile(CONST.SP_LOGFILE_SPACEDESKSETUP, strCollectedRuntimeDiagnosticDir);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect spacedeskSetup.log  - " + exc.Message);
            }

            try
            {
                // copy spacedesklist.xml
                PrivateStatusDisplay("Copying " + CONST.XML_FILE_PATH + "...");
                SCUtil.CopyFile(CONST.XML_FILE_PATH, strCollectedRuntimeDiagnosticDir);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect copy spacedesklist.xml  - " + exc.Message);
            }

            try
            {
                // copy spacedeskregistry.txt
                PrivateStatusDisplay("Copying spacedesk videowall registry settings file..");
                // reg export writes a key under HKLM to a fixed text file name inside the target
                // folder; the quoted folder comes first, with the file name appended after it.
                string strCmds = "/c reg export HKLM\\SOFTWARE\\zenmelix " + strCollectedRuntimeDiagnosticDir + @"\spacedeskregistry.txt";
                SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCmds);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect copy spacedeskregistry.txt  - " + exc.Message);
            }

            try
            {
                // append spacedeskServiceTray.exe and in line spacedeskService running status
                string strDiagFilePath = strCollectedRuntimeDiagnosticDir.Replace("\"", string.Empty) + @"\" + CONST.SP_LOGFILE_SPACEDESK_DIAG;
                string strRecentContent = string.Empty;
                string strHeader = "\n\n-----------------------\n\n SPACEDESK DIAGNOSTIC\n\n-----------------------\n";
                // When the dxdiag file exists, its text is read and the section header added to
                // it, and the whole text is written back at the end. When the file is missing, the
                // header is written to disk at once and the in-memory text starts empty.
                if (false == File.Exists(strDiagFilePath))
                {
                    File.WriteAllText(strDiagFilePath, strHeader);
                }
                else
                {
                    strRecentContent = File.ReadAllText(strDiagFilePath);
                    strRecentContent += strHeader;
                }

                int kernelVersion = 0; // dummy, not used
                // The kernel build from the out parameter is not used here, and the driver query
                // always gets true.
                strRecentContent = strRecentContent + SCWmiQuery.OperatingSystemInfo(out kernelVersion) + "\n";
                strRecentContent += PrivatespacedeskStatusGet();
                bool bWindows10BuildVersion = true; // dummy, for newer install
                strRecentContent += SCWmiQuery.spacedeskDeviceDriverInfo(bWindows10BuildVersion);

                strRecentContent += "\n\n-----------------------\n TROUBLESHOOT\n-----------------------\n";
                // The troubleshoot section comes from a static getter on the troubleshoot page.
                strRecentContent += SCRightPanelTroubleshoot.TroubleshootResultGet();

                strRecentContent += "\n\n-----------------------\n RUNTIME LOGS\n-----------------------\n";
                // The shared log closes the report, so it includes the status lines of this save
                // up to this step.
                strRecentContent = strRecentContent + m_strDiagStatus + "\n --- end of diagnostic collection ---\n";

                // use unicode for file encoding because spacedeskserviceTray.exe might include unicode chars
                File.WriteAllText(strDiagFilePath, strRecentContent, Encoding.Unicode);
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: Diagnostics.PrivateSystemLogsCollect spacedesk diag info  - " + exc.Message);
            }
        }

        /// <summary>
        /// Builds the status block: driver version, service state, video wall mode, connection
        /// list, control settings and interface settings. A failing query stops the block at that
        /// point, and the lines gathered so far are returned.
        /// </summary>
        private string PrivatespacedeskStatusGet()
        {
            string strLine = string.Empty;

            // spacedesk content
            try
            {
                string m_strFileVersion = SCUtil.FileVersionGet(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\spacedeskServiceTray.exe");
                // Substring(2) drops the first two characters of the version string, so a
                // seven-character string gives its last five. A string shorter than two characters
                // throws and ends the block here.
                strLine += "spacedesk Driver version " + m_strFileVersion.Substring(2) + "\n";

                string strServiceStatus = SCSettings.IsSpacedeskServerRunning() ? "Running" : "Stopped";
                strLine += "spacedeskService status: " + strServiceStatus + "\n";

                strLine += "Video Wall Mode: " + SCSettings.IsVideowallEnabled().ToString() + "\n";

                strLine += SCClientManager.DiagConnectionListGet() + "\n\n";

                strLine += "CONTROL\n";
                string strServicestartType = SCSettings.IsSpacedeskStartTypeAutomatic()? "Automatic" : "Manual";
                strLine += "spacedeskService start type: " + strServicestartType + "\n";

                strLine += "Encryption: " + SCSettings.IsEncryptionEnabled().ToString() + "\n";

                // The default disconnect delay constant is passed to the loss-delay getter, and
                // the close-delay getter gets 0.
                strLine += "Connection loss delay: " + SCSettings.ConnectionLossDelayGet(CONST.SPACEDESK_DEFAULT_DISCONNECT_DELAY) + "\n";

                strLine += "Connection close delay: " + SCSettings.ConnectionCloseDelayGet(0) + "\n\n\n";

                strLine += "COMMUNICATION INTERFACES\n";
                strLine += "Local Area Network: " + SCSettings.IsLocalAreaNetworkEnabled().ToString() + "\n";
                strLine += "Android USB Control: " + SCSettings.IsAndroidUsbCableEnabled().ToString() + "\n";
                strLine += "iOS USB Control: " + SCSettings.IsIosUsbCableEnabled().ToString() + "\n";

                strLine += SCNetworkInterface.StringListGet();
                strLine += SCNetworkInterface.NetProfileOutputGet();

            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivatespacedeskStatusGet! - " + exc.Message);
            }
            return strLine;
        }

        /// <summary>
        /// Returns the DebugView exe path, fetching it when needed. If SP_PATH_DEBUGVIEW_EXE
        /// exists, that path is returned. Otherwise the zip is downloaded into the download folder
        /// if it is absent, extracted into a DebugView subfolder if the exe is not there yet, and
        /// the extracted exe path is returned; an empty string means the exe is still missing. On
        /// an exception the value set so far is returned, which is the constant path.
        /// </summary>
        private string PrivateDebugViewGet()
        {
            // check DebugView.zip is local
            string DebugViewPath = string.Empty;
            try
            {
                DebugViewPath = CONST.SP_PATH_DEBUGVIEW_EXE;
                if (false == File.Exists(DebugViewPath))
                {
                    string strZipPath = CONST.SP_PATH_DOWNLOAD_DEFAULT + @"\DebugView.zip";
                    if (false == File.Exists(strZipPath))
                    {
                        string strDownloadLink = CONST.URL_SYSINTERNALS_DOWNLAOD_PATH;
                        using WebClient webClient = new WebClient();
                        PrivateStatusDisplay("Downloading DebugView from " + strDownloadLink + CONST.FOLDERNAME_ZIP_DEBUGVIEW);
                        // The download address is the base constant joined with the file name
                        // constant, and the zip is saved in the download folder. The using
                        // declaration disposes the client when this if block ends.
                        webClient.DownloadFile(strDownloadLink + CONST.FOLDERNAME_ZIP_DEBUGVIEW, strZipPath);
                        PrivateStatusDisplay("DebugView saved in " + CONST.SP_PATH_DOWNLOAD_DEFAULT);
                    }

                    // check the DebugView.zip folderpath exists if not unzip
                    string strFolderPath = CONST.SP_PATH_DOWNLOAD_DEFAULT + @"\DebugView";
                    if (false == File.Exists(strFolderPath + "\\" + CONST.PROC_NAME_DBGVIEW))
                    {
                        // Extraction runs only when the exe is missing from the subfolder, because
                        // ExtractToDirectory throws when a file it would write already exists.
                        ZipFile.ExtractToDirectory(strZipPath, strFolderPath);
                    }
                    DebugViewPath = (true == File.Exists(strFolderPath + "\\" + CONST.PROC_NAME_DBGVIEW)) ? strFolderPath + "\\" + CONST.PROC_NAME_DBGVIEW : "";
                }

            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics PrivateDebugViewGet! - " + exc.Message);
            }
            return DebugViewPath;
        }

        /// <summary>
        /// The single reporting path for the page. The message is added to the shared log with a
        /// local timestamp and passed to the debug trace. It is also added to the status box
        /// without a timestamp through a synchronous Dispatcher.Invoke, so the text reaches the box
        /// on the UI thread. A null message becomes an empty string for the trace.
        /// </summary>
        private void PrivateStatusDisplay(string strMessage)
        {
            try
            {
                string strStatusLine = DateTime.Now.ToString() + " :: " + strMessage;
                m_strDiagStatus = m_strDiagStatus + strStatusLine + "\n";
                SCUtil.DebugTrace(strMessage ?? "");
                TbDiagStatus.Dispatcher.Invoke(() => TbDiagStatus.Text = TbDiagStatus.Text + "\n" + strMessage, System.Windows.Threading.DispatcherPriority.Background);
                TbDiagStatus.ScrollToEnd();
            }
            catch (Exception exc)
            {
                // Failures here are only traced, because reporting them through this method again
                // could fail the same way.
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelDiagnostics.PrivateStatusDisplay " + strMessage + " - " + exc.Message);
            }
        }

        /// <summary>
        /// Watches the download folder and its subfolders for entries named exactly DebugView,
        /// since the filter has no wildcard; a change or deletion reloads the page. The watcher is
        /// kept in m_DebugViewWatcher. An exception, such as a missing folder, returns false.
        /// </summary>
        private bool FileSystemWatcherForDebugView()
        {
            bool bWatcherCreated = false;
            try
            {
                FileSystemWatcher watcher = m_DebugViewWatcher = new FileSystemWatcher(CONST.SP_PATH_DOWNLOAD_DEFAULT);
                {
                    // Every notify filter is on, so changes to attributes, size, times, security
                    // or names all raise Changed.
                    watcher.NotifyFilter = NotifyFilters.Attributes
                                         | NotifyFilters.CreationTime
                                         | NotifyFilters.DirectoryName
                                         | NotifyFilters.FileName
                                         | NotifyFilters.LastAccess
                                         | NotifyFilters.LastWrite
                                         | NotifyFilters.Security
                                         | NotifyFilters.Size;
                    // Only Changed and Deleted are handled; created or renamed entries cause no
                    // reload.
                    watcher.Changed += OnChanged;
                    watcher.Deleted += OnDeleted;
                    watcher.IncludeSubdirectories = true;
                    watcher.EnableRaisingEvents = true;
                    watcher.Filter = "DebugView";
                    bWatcherCreated = true;
                }
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics FileSystemWatcherForDebugView! - " + exc.Message);
            }
            return bWatcherCreated;
        }

        /// <summary>
        /// Watcher events arrive on a thread other than the UI thread, so the reload is posted to
        /// the UI dispatcher instead of being called directly. Load with the main leaf selects the
        /// main tab again and checks again whether DebugView is present.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Only a Changed event goes on to the reload.
                if (e.ChangeType != WatcherChangeTypes.Changed)
                {
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Load(CONST.LEAF_MAIN_DIAGNOSTICS);
                }));
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics FileSystemWatcherForDebugView.OnChanged - " + exc.Message);
            }
        }

        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                // A deletion triggers the same reload, so the label is checked again against
                // SP_PATH_DEBUGVIEW_EXE.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Load(CONST.LEAF_MAIN_DIAGNOSTICS);
                }));
            }
            catch (Exception exc)
            {
                PrivateStatusDisplay("Exception: SCRightPanelDiagnostics FileSystemWatcherForDebugView.OnDeleted - " + exc.Message);
            }
        }
    }
}
