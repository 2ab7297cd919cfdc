/*
 * Runs a fixed set of diagnostic checks and shows their text on a WPF page: the spacedesk service
 * state, device driver errors, detached clients, conflicting drivers and services, an active VPN,
 * security products and missing spacedesk files. Run calls Close to stop any earlier worker, then
 * starts a new thread that performs the checks in order and hands each result to
 * PrivateDisplayResult. PrivateDisplayResult appends it to TbTroubleshootResult through the
 * application dispatcher. TroubleshootResultGet runs the same sequence on the caller's thread and
 * returns the joined text instead. Each check catches and traces its own exceptions and returns
 * whatever it has built so far, so one failing check does not stop the others.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Threading;
using System.IO;

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for SCRightPanelTroubleshoot.xaml
    /// </summary>
    public partial class SCRightPanelTroubleshoot : Page
    {
        /// <summary>
        /// Worker thread created by Run and passed by reference to SCUtil.ThreadTerminate in Close;
        /// it is the only state shared between runs besides the result text block.
        /// </summary>
        private Thread m_TroubleshootProcessThread;

        //===========================================================
        // spacedesk Right Panel Troubleshoot Constructor
        //===========================================================
        public SCRightPanelTroubleshoot()
        {
            // If loading the markup throws, the message is only traced and the constructor still
            // returns normally, so the page object is created either way.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot - " + ex.Message);
            }
        }
        //===========================================================


        //===========================================================
        // spacedesk troubleshoot checks via thread (Asynchronous)
        //===========================================================
        public void Run()
        {
            // Stops any worker from an earlier Run first, so two threads never append to the same
            // text block at once.
            this.Close();
            try 
            {
                // Clearing here runs on the calling thread; Close also queues a clear through the
                // dispatcher after the old worker has ended, so none of its appends is left behind
                // that clear.
                this.TbTroubleshootResult.Text = string.Empty;
                // The checks run one after another, and each result is queued as soon as it is
                // ready, so the text fills in step by step in the same order TroubleshootResultGet
                // uses; the service status line is added only when the server is not running.
                ThreadStart ts = delegate { 
                    if (!SCSettings.IsSpacedeskServerRunning()) { PrivateDisplayResult("Detected: " + SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_NAME_SPACEDESK));}
                    
                    PrivateDisplayResult(PrivateDriverStatusCheck());
                    PrivateDisplayResult(PrivateDetachedClientCheck());
                    PrivateDisplayResult(PrivateIncompatibleSoftwareCheck());
                    PrivateDisplayResult(PrivateVpnCheck());
                    PrivateDisplayResult(PrivateSecurityProductCheck());
                    PrivateDisplayResult(PrivatespacedeskBinariesCheck());
                };
                this.m_TroubleshootProcessThread = new Thread(ts);
                this.m_TroubleshootProcessThread.Priority = ThreadPriority.Normal;
                // Start returns at once; the results reach the page later through dispatcher calls
                // queued from the new thread.
                this.m_TroubleshootProcessThread.Start();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.Run - " + ex.Message); }
        }
        //===========================================================

        public void Close() 
        {
            try
            {
                // Ends the worker before the clear is queued, so every append it had queued runs
                // before that clear.
                SCUtil.ThreadTerminate(ref m_TroubleshootProcessThread);
                this.PrivateResultReset();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.Close - " + ex.Message); }
        }

        /// <summary>
        /// Static and synchronous, so it needs no page instance and blocks its caller until every
        /// check has finished; if the service status call throws, the text gathered so far is
        /// returned.
        /// </summary>
        public static string TroubleshootResultGet()
        {
            string strResult = string.Empty;
            try
            {
                if (!SCSettings.IsSpacedeskServerRunning())
                {
                    strResult += "Detected: " + SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_NAME_SPACEDESK);
                }
                strResult += PrivateDriverStatusCheck();
                strResult += PrivateDetachedClientCheck();
                strResult += PrivateIncompatibleSoftwareCheck();
                strResult += PrivateVpnCheck();
                strResult += PrivateSecurityProductCheck();
                strResult += PrivatespacedeskBinariesCheck();
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.TroubleshootResultGet - " + ex.Message); }
            return strResult;
        }

        //===========================================================
        // Private Methods
        //===========================================================
        private void PrivateDisplayResult(string strMessage) 
        {

            try 
            {
                // BeginInvoke queues the append on the UI dispatcher and returns without waiting,
                // so the worker thread never touches the control itself, and appends run in the
                // order they were queued.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this.TbTroubleshootResult.Text += strMessage;
                    }));
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateDisplayResult - " + ex.Message); }
        }

        private void PrivateResultReset()
        {
            try
            {
                // Queued like the appends rather than run directly, so it can be called from any
                // thread; it runs only after the appends that were already waiting in the queue.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this.TbTroubleshootResult.Text = string.Empty;
                    }));
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateResultReset - " + ex.Message); }
        }

        private static string PrivateDriverStatusCheck()
        {
            string strResult = string.Empty;
            try
            {                
                // A true return means the query found an error and put its text in the out value,
                // which is then framed by newlines; if the query throws, the result is whatever
                // the out value held, possibly empty.
                if (SCWmiQuery.spacedeskDeviceDriverWithError(out strResult)) { strResult = "\n" + strResult + "\n"; }
                else { strResult = "No Error in spacedesk and/or GPU Device/s.\n"; }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateDriverStatusCheck - " + ex.Message); }
            return strResult;
        }

        /// <summary>
        /// Each of the six names checked below that has a non-empty status sets the flag and adds a
        /// label plus that status with no separator, so two MCT hits with statuses s1 and s2 give
        /// "MCT s1MCT s2" on one line.
        /// </summary>
        private static string PrivateIncompatibleSoftwareCheck()
        {
            string strResult = string.Empty;
            try
            {
                bool incompatibleSoftware = false;
                string driver = string.Empty;
                string incompatible = string.Empty;

                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.DRIVER_SPLASHTOP1, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "SPLASHTOP " + driver;
                }
                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.DRIVER_SPLASHTOP2, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "SPLASHTOP " + driver;
                }
                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.SERVICE_MCT, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "MCT " + driver;
                }
                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.DRIVER_MCT1, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "MCT " + driver;
                }
                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.DRIVER_MCT2, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "MCT " + driver;
                }
                if (SCRightPanelTroubleshoot.PrivateServiceCheck(SConsole.CONST.DRIVER_FRESCOLOGIC, out driver))
                {
                    incompatibleSoftware = true;
                    incompatible += "FRESCOLOGIC " + driver;
                }

                if (incompatibleSoftware)
                {
                    strResult += "\nDetected: Incompatible Driver Software \n";
                    strResult += "  => " + incompatible + "\n";
                }
                else
                {
                    strResult += "No Incompatible Driver Software.\n";
                }

                // The checks from here on add their own "Detected" lines and add nothing when the
                // item is absent, whatever the driver result above was.
                if (SCUtil.IsProcessRunning(SConsole.CONST.SERVICE_NVIDIASHADOWPLAY, null)) 
                {
                    strResult += "Detected: Nvidia ShadowPlay/In-game Overlay\n"; 
                }
                driver = SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_CHPRODUCT);
                if (!String.IsNullOrEmpty(driver)) { strResult += "Detected: CH Product installed: " + driver + "\n"; }
                driver = SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_AMYUNI_USB);
                if (!String.IsNullOrEmpty(driver)) { strResult += "Detected: Amyuni USB Mobile Monitor : " + driver + "\n"; }

                driver = SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_SAMSUNGMOBILECONN);
                if (!String.IsNullOrEmpty(driver)) { strResult += "Detected: Samsung USB Driver for Mobile Phones: " + driver + "\n"; }
                else
                {
                    // The second Samsung service name is queried only when the first returns
                    // empty, so at most one Samsung line is added.
                    driver = SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_SAMSUNGMOBILECONN2);
                    if (!String.IsNullOrEmpty(driver)) { strResult += "Detected: Samsung USB Driver for Mobile Phones: " + driver + "\n"; }
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateIncompatibleSoftwareCheck - " + ex.Message); }
            return strResult;
        }

        /// <summary>
        /// Treats any non-empty status from SCUtil.ServiceStatusCheck as installed and returns that
        /// status unchanged; on an exception it returns false with an empty status.
        /// </summary>
        private static bool PrivateServiceCheck(string strServiceName, out string strStatus)
        {
            bool bIsInstalled = false;
            strStatus = string.Empty;
            try
            {
                string strRes = SCUtil.ServiceStatusCheck(strServiceName);
                if (!String.IsNullOrEmpty(strRes)) 
                { 
                    bIsInstalled = true; 
                }
                strStatus = strRes;
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateServiceCheck - " + ex.Message); }
            return bIsInstalled;
        }

        private static string PrivateVpnCheck()
        {
            string strResult = string.Empty;
            try
            {
                string strVpnName = string.Empty;
                // Neither branch ends its text with a newline, so the security check's leading
                // newlines are what separate the VPN name from the next result.
                if (SCNetworkInterface.IsVPNActive(out strVpnName))
                {
                    strResult += "\nDetected: Active VPN\n In case of network discovery issue, please disable this VPN network.\n";
                    strResult += "  => " + strVpnName;
                }
                else
                {
                    strResult += "No Active VPN.";
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateVpnCheck - " + ex.Message); }
            return strResult;
        }

        private static string PrivateSecurityProductCheck()
        {
            string strResult = string.Empty;
            try
            {
                bool securityProducts = false;
                string strSecurityProducts = string.Empty;
                // The three queries are added to one growing string, so once any of them returns
                // text the later empty-checks stay true; the flag is true exactly when the final
                // joined string is non-empty.
                strSecurityProducts += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_ANTIVIRUS, "", true);
                if (!String.IsNullOrEmpty(strSecurityProducts)) { securityProducts = true; }
                strSecurityProducts += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_FIREWALL, "", true);
                if (!string.IsNullOrEmpty(strSecurityProducts)) { securityProducts = true; }
                strSecurityProducts += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_ANTISPYWARE, "", true);
                if (!string.IsNullOrEmpty(strSecurityProducts)) { securityProducts = true; }

                if (securityProducts)
                {
                    strResult += "\n\nDetected: Firewall/Antivirus software \nIn case of network discovery issue, please make sure to add spacedesk in the exception list.\n";
                    strResult += strSecurityProducts;
                }
                else
                {
                    // Begins with a newline because the VPN text before it has none at its end.
                    strResult += "\nNo Firewall/Antivirus";
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateSecurityProductCheck - " + ex.Message); }
            return strResult;
        }

        private static string PrivateDetachedClientCheck()
        {
            string strResult = string.Empty;
            try 
            {
                bool clientDetached = false;
                string msg = string.Empty;
                // Each subkey under the spacedesk settings key is treated as one client name; any
                // exception here, including one from opening that key, makes the whole check
                // return empty text.
                string[] arrKeyNames = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames();
                foreach (var name in arrKeyNames)
                {
                    if (SCClient.IsConnected(name))
                    {
                        string deviceTargetId, pluginDriverAdapterLuid;
                        SCClient.TargetIdandLuidGet(name, out deviceTargetId, out pluginDriverAdapterLuid);
                        // A connected client is tested only when at least one of its target id or
                        // adapter LUID is known; connected clients with neither are skipped and
                        // not reported.
                        if (!string.IsNullOrEmpty(deviceTargetId) || !string.IsNullOrEmpty(pluginDriverAdapterLuid))
                        {
                            if (SCClient.IsDetached(deviceTargetId, pluginDriverAdapterLuid))
                            {
                                clientDetached = true;
                                msg += "  => " + SCClient.Prepend(name) + "\n";
                            }
                        }
                    }
                }
                if (clientDetached)
                {
                    strResult += "Detected: Detached Client/s \nPlease attach it by switching to Extend or Duplicate via Windows Display Settings\n";
                    strResult += msg + "\n";
                }
                else
                {
                    strResult += "No Detached clients.\n";                    
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivateDetachedClientCheck - " + ex.Message); }
            return strResult;
        }

        private static string PrivatespacedeskBinariesCheck()
        {
            string strResult = string.Empty;
            try
            {
                bool missingspacedeskFiles = false;
                string msg = string.Empty;

                // The spacedesk executables are expected in the same folder as the main module of
                // the running process.
                string strPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                string spacedeskExePath = System.IO.Path.Combine(strPath, SConsole.CONST.EXE_SPACEDESK_TRAY);
                string spacedeskServicePath = System.IO.Path.Combine(strPath, SConsole.CONST.EXE_SPACEDESK_SERVICE);
                string spacedeskConsolePath = System.IO.Path.Combine(strPath, SConsole.CONST.EXE_SPACEDESK_CONSOLE);

                string[] arrspacedeskBins = { spacedeskExePath, spacedeskServicePath, spacedeskConsolePath };
                // Every missing executable is recorded in msg and sets its own flag, whatever the
                // build number checked further down.
                foreach (string path in arrspacedeskBins) { if (!File.Exists(path)) { missingspacedeskFiles = true; msg += "  =>" + path + "\n"; } }

                // The drivers folder under the system directory, e.g. "C:\Windows\system32\drivers",
                // whatever the Windows folder is called.
                string strPath2 = Environment.SystemDirectory + "\\drivers";
                string filterPath = System.IO.Path.Combine(strPath2, SConsole.CONST.SYS_SPACEDESK_BUS);
                string audioPath = System.IO.Path.Combine(strPath2, SConsole.CONST.SYS_SPACEDESK_AUDIO);
                string mousePath = System.IO.Path.Combine(strPath2, SConsole.CONST.SYS_SPACEDESK_MOUSE);

                string[] arrKernelSysFiles = { filterPath, audioPath, mousePath };
                bool missingKernelSysFiles = false;
                // The kernel driver files are looked up directly in the drivers folder; each
                // missing one is listed and sets its flag.
                foreach (string path in arrKernelSysFiles) { if (!File.Exists(path)) { missingKernelSysFiles = true; msg += "  =>" + path + "\n"; } }

                // From here on strPath2 points to the UMDF subfolder, and the DLL paths are built
                // from it.
                strPath2 += "\\UMDF";
                string io1Path = System.IO.Path.Combine(strPath2, SConsole.CONST.DLL_SPACEDESK_IDDCX_10);
                string io2Path = System.IO.Path.Combine(strPath2, SConsole.CONST.DLL_SPACEDESK_IDDCX_14);
                string hidPath = System.IO.Path.Combine(strPath2, SConsole.CONST.DLL_SPACEDESK_HID);

                string[] arrUmdfDlls = { io1Path, io2Path, hidPath };
                bool missingUmdfDlls = false;
                int OSbuildNumber;
                // The build number decides which IddCx DLL is required: at or above the constant
                // only the _14 file counts, below it only the _10 file.
                SCWmiQuery.OperatingSystemInfo(out OSbuildNumber);
                foreach (string path in arrUmdfDlls)
                {
                    if (!File.Exists(path))
                    {
                        if (OSbuildNumber >= SConsole.CONST.WINDOWS10_BUILD_18362_VER_1903_RS3)
                        {
                            // Both paths come from the same Combine call, so a match of 0
                            // identifies this loop entry as the required DLL for this build.
                            if(string.Compare(System.IO.Path.Combine(strPath2, SConsole.CONST.DLL_SPACEDESK_IDDCX_14), path) == 0)
                                missingUmdfDlls = true;
                        }
                        else 
                        {
                            if (string.Compare(System.IO.Path.Combine(strPath2, SConsole.CONST.DLL_SPACEDESK_IDDCX_10), path) == 0)
                                missingUmdfDlls = true;
                        }
                        // The flag is never reset inside the loop, so once the required DLL is
                        // found missing, any later missing entry (the HID DLL) is listed too; a
                        // missing HID DLL on its own is neither listed nor flagged.
                        if(missingUmdfDlls)
                            msg += "  =>" + path + "\n";
                    }
                }

                // Unlike the other checks, nothing is added when all files are present; msg may
                // include lines from all three groups.
                if (missingspacedeskFiles || missingKernelSysFiles || missingUmdfDlls) { strResult += "\nDetected: Missing spacedesk file/s\n" + msg; }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelTroubleshoot.PrivatespacedeskBinariesCheck - " + ex.Message); }
            return strResult;
        }
        //===========================================================
    }
}
