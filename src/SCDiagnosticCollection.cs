/*
 * Collects troubleshooting data in three steps that share state through the instance fields. Start
 * can fetch and launch Dbgview.exe with extra service registry values, and it starts three logman
 * ETW trace sessions. Stop ends those sessions, quits the viewer and removes the registry values.
 * Save gathers dxdiag output, setup and WDF logs, the ETL and viewer logs and console text into a
 * new timestamped folder. Save can run without Start and Stop, but it copies driver logs only
 * after a successful Stop that no earlier Save has used.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO.Compression;
using System.Security.Principal;

namespace spacedeskConsole
{
    /// <summary>
    /// Keeps the main window for progress text and button state, plus the flags that carry results
    /// from Start through Stop into Save.
    /// </summary>
    class SCDiagnosticCollection
    {
        MainWindow m_MainWindow = null;
        /// <summary>
        /// Set by Start; Stop and Save read it to decide whether to handle the viewer and its log.
        /// </summary>
        bool m_bCollectWithDebugView = false;
        /// <summary>
        /// Becomes true only when Start reaches its end without an exception; until then Stop
        /// returns false and does nothing.
        /// </summary>
        bool m_IsDiagCollectionStarted = false;
        /// <summary>
        /// DebugViewGet sets it while looking for the executable, and Start then recomputes it from
        /// m_DbgviewExePath.
        /// </summary>
        bool m_bIsDebugViewExisted = false;
        /// <summary>
        /// Set by a successful Stop and cleared by Save before it copies ETL files, so each
        /// Start/Stop cycle feeds driver logs into one Save.
        /// </summary>
        bool m_bIsDriverLogsAvaialable = false;
        /// <summary>
        /// The viewer executable, its zip, the extraction folder and Debugview.log are all built
        /// from this Downloads path under the user profile.
        /// </summary>
        string m_DbgviewSelectedDownloadPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads";
        /// <summary>
        /// Filled by DebugViewGet and left empty when lookup fails. It keeps its value through
        /// later Start calls that skip the viewer.
        /// </summary>
        string m_DbgviewExePath = string.Empty;

        public SCDiagnosticCollection(MainWindow WndMain)
        {
            m_MainWindow = WndMain;
        }

        /// <summary>
        /// Returns true once tracing is requested and false on any exception. In that case the
        /// start button is enabled again, and the service is restarted if the viewer branch
        /// applied.
        /// </summary>
        public bool Start(bool bStartWithDebugView)
        {
            try
            {
                m_bCollectWithDebugView = bStartWithDebugView;
                if (bStartWithDebugView)
                {
                    // May download and extract the viewer, which blocks this call until the
                    // download finishes.
                    m_DbgviewExePath = DebugViewGet();              
                }

                // If the viewer is off and no earlier lookup filled the path, the path is empty
                // and File.Exists returns false, so only the logman sessions start.
                m_bIsDebugViewExisted = System.IO.File.Exists(m_DbgviewExePath);
                // The button stays disabled until Stop succeeds or Start fails, which keeps a
                // second Start from overlapping this one.
                m_MainWindow.BtnStartDiagnostics.IsEnabled = false;

                if (m_bIsDebugViewExisted && m_bCollectWithDebugView)
                {
                    // The service is stopped while its registry values change and the viewer
                    // launches, then started again at the end of this branch.
                    SCUtilConsole.spacedeskServerStartStop(false);

                    // run Debugview
                    string strCommandScriptPath = System.IO.Path.GetTempPath() + "spacedeskserverdebuggingOn.cmd";
                    string strRunCommand = "";
                    // Adds six DWORD values under the service key. Stop deletes exactly these
                    // names, so any value added here must also be removed there.
                    strRunCommand += "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelAL /t REG_DWORD /d 1 /f\nREG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSE /t REG_DWORD /d 3 /f\nREG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSN /t REG_DWORD /d 3 /f\nREG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevel /t REG_DWORD /d 1 /f\nREG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelST /t REG_DWORD /d 1 /f\nREG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSLI /t REG_DWORD /d 1 /f\n";
                    string strDbgviewOutput = m_DbgviewSelectedDownloadPath + "\\Debugview.log";
                    // The start command with an empty title launches the viewer without waiting
                    // for it. Its log goes to Debugview.log in the downloads folder, the same path
                    // PrivateDebugViewLogCollect copies from.
                    strRunCommand += "start \"\" \"" + m_DbgviewExePath + "\" /t /o /g /l \"" + strDbgviewOutput + "\"\n";
                    // The registry commands and the launch run as one temporary script, which is
                    // deleted after it executes.
                    System.IO.File.WriteAllText(strCommandScriptPath, strRunCommand);
                    if (System.IO.File.Exists(strCommandScriptPath))
                    {
                       SCUtilConsole.CommandProcessExecute(strCommandScriptPath, "", true, true, true);
                       System.IO.File.Delete(strCommandScriptPath);
                    }

                    m_MainWindow.TbDiagStatus.Text += "\nDebugView started.";
                    m_MainWindow.TbDiagStatus.ScrollToEnd();

                    SCUtilConsole.spacedeskServerStartStop(true);
                }

                // run logman.exe
                string logmanPath = "logman.exe";
                string linkmanstart = "";

                // Each session name (IDTrace, HIDTrace, BUSTrace) must match a -stop argument in
                // Stop. Each output path must match a file that PrivateDriverLogsCollect checks
                // for and copies.
                linkmanstart = "create trace IDTrace -o C:\\Users\\Public\\spacedeskIddCxDriver.etl -ets -ow -mode sequential -p {5ddc8611-bcd7-49f6-a44e-29ddc9e028a4} 0xFFFFFFFF 0xFF";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstart, true, false);

                linkmanstart = "create trace HIDTrace -o C:\\Users\\Public\\spacedeskHIDDriver.etl -ets -ow -mode sequential -p {453bf499-835f-42ca-8a67-a9aa549a185b} 0xFFFFFFFF 0xFF";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstart, true, false);

                linkmanstart = "create trace BUSTrace -o C:\\Users\\Public\\spacedeskBUSDriver.etl -ets -ow -mode sequential -p {06387C06-0B22-47DB-A877-A90CC880EF07} 0xFFFFFFFF 0xFF";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstart, true, false);

                m_MainWindow.TbDiagStatus.Text += "\nLogman driver tracing started.";
                m_MainWindow.TbDiagStatus.ScrollToEnd();

                // Set only after all three session requests have been issued; Stop checks this
                // flag before doing anything.
                m_IsDiagCollectionStarted = true;

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: SCDiagnosticCollection.Start - {0}", ex.Message);
                m_MainWindow.BtnStartDiagnostics.IsEnabled = true;
                // Restarts the service only when the viewer branch was selected, so a failure in
                // plain logman tracing leaves the service alone.
                if (m_bIsDebugViewExisted && m_bCollectWithDebugView)
                {
                    SCUtilConsole.spacedeskServerStartStop(true);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns false if Start never completed or an exception occurs. On success it re-enables
        /// the start button and marks driver logs as ready for Save.
        /// </summary>
        public bool Stop()
        {
            try
            {
                if (!m_IsDiagCollectionStarted)
                {               
                    return false;
                }

                // stop logman.exe tracing
                string linkmanstop = "";
                string logmanPath = "logman.exe";

                // Stops the same three sessions Start created, so their .etl files are finished
                // before Save copies them.
                linkmanstop = "-stop IDTrace -ets";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstop, true, false);

                linkmanstop = "-stop HIDTrace -ets";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstop, true, false);

                linkmanstop = "-stop BUSTrace -ets";
                SCUtilConsole.CommandProcessExecute(logmanPath, linkmanstop, true, false);

                m_MainWindow.TbDiagStatus.Text += "\nLogman driver tracing stopped.";
                m_MainWindow.TbDiagStatus.ScrollToEnd();

                // stop Debugview
                if (m_bIsDebugViewExisted && m_bCollectWithDebugView)
                {
                    // The script runs the viewer with /q and then deletes the six registry values
                    // that Start added, undoing that branch of Start.
                    string strCommandScriptPath = System.IO.Path.GetTempPath() + "spacedeskserverdebuggingOff.cmd";
                    string strRunCommand = "\"" + m_DbgviewExePath + "\" /q\n";
                    strRunCommand += "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelAL /f\nREG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSE /f\nREG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSN /f\nREG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevel /f\nREG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelST /f\nREG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSLI /f\n";
                    System.IO.File.WriteAllText(strCommandScriptPath, strRunCommand);
                    if (System.IO.File.Exists(strCommandScriptPath))
                    {
                        SCUtilConsole.CommandProcessExecute(strCommandScriptPath, "", true, true, true);
                        System.IO.File.Delete(strCommandScriptPath);
                    }

                    m_MainWindow.TbDiagStatus.Text += "\nDebugView stopped.";
                    m_MainWindow.TbDiagStatus.ScrollToEnd();
                }

                m_MainWindow.BtnStartDiagnostics.IsEnabled = true;

                // Save reads this flag and clears it, so only the next Save after this Stop
                // collects the ETL and viewer logs.
                m_bIsDriverLogsAvaialable = true;
                return true;
            }
            catch (Exception ex)
            {
                // On failure the start button stays disabled and the flag for Save stays
                // unchanged.
                Console.WriteLine("Exception: SCDiagnosticCollection.Stop - {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a new timestamped folder under strFilePath and fills it with logs, then shows the
        /// dxdiag outcome and offers to open the folder. The save button is disabled during the
        /// work and re-enabled on success or failure.
        /// </summary>
        public void Save(string strFilePath, SCSettings Settings)
        {
            try
            {
                Settings.Load(4);

                m_MainWindow.BtnSaveAllDiagInfo.IsEnabled = false;

                // create temporary folder
                string strRunTimeDiagnosticDir = PrivateTargetFolderCreate(strFilePath);
                m_MainWindow.TbDiagStatus.Text += "\nDestintation folder created on " + strRunTimeDiagnosticDir;

                // collect dxdiag, setupapi.dev, HKLM\SOFTWARE\zenmelix
                if (m_bIsDriverLogsAvaialable)
                {
                    if (m_bCollectWithDebugView)
                    {
                       PrivateDebugViewLogCollect(strRunTimeDiagnosticDir);
                    }

                    // Cleared before copying, so a second Save without a new Start/Stop cycle
                    // skips the ETL and viewer logs.
                    m_bIsDriverLogsAvaialable = false;
                    PrivateDriverLogsCollect(strRunTimeDiagnosticDir);
                }

                // Must run before PrivateSpacedeskLogsCollect. dxdiag creates spacedeskDiag.txt,
                // and the later step appends to that file only if it exists. The returned text
                // becomes the message box body.
                string strOutput = PrivateSystemLogsCollect(strRunTimeDiagnosticDir);
                PrivateSpacedeskLogsCollect(strRunTimeDiagnosticDir);
                m_MainWindow.BtnSaveAllDiagInfo.IsEnabled = true;
                m_MainWindow.TbDiagStatus.Text += "\nFinished!";               

                // show saved file result and open explorer to the destination folder
                string strMessageBoxText = strOutput;
                string strCaption = "Save Diagnostic Information";
                MessageBoxImage CaptionIcon = MessageBoxImage.Asterisk;
                MessageBoxButton Btn = MessageBoxButton.OK;
                // After the user answers OK, cmd's start command opens the destination folder in
                // the shell.
                if (MessageBoxResult.OK == MessageBox.Show(strMessageBoxText, strCaption, Btn, CaptionIcon))
                {
                    string execPath = "cmd.exe";
                    string strCommandParms = "/c start \"\" \"" + strRunTimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(execPath, strCommandParms);
                }
            }
            catch (Exception ex)
            {
                // Any exception re-enables the save button and records the message both on the
                // console and in the status box.
                m_MainWindow.BtnSaveAllDiagInfo.IsEnabled = true;
                Console.WriteLine("Exception: SCDiagnosticCollection.Save - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: SCDiagnosticCollection.Save " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }
        }

        /// <summary>
        /// Copies the setup log and connection list and exports a registry key into the folder,
        /// then appends console and status text to spacedeskDiag.txt. Each step has its own try, so
        /// one failure does not skip the rest.
        /// </summary>
        void PrivateSpacedeskLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            string cmdPath = string.Empty;
            string cmdParams = string.Empty;

            //get spacedeskSetup logs and sp_connectionlist
            try
            {
                m_MainWindow.TbDiagStatus.Text += "\nCopying spacedeskSetup log file..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
                cmdPath = "cmd.exe";
                // copy /Y overwrites a file of the same name already in the destination.
                cmdParams = "/c copy /Y C:\\Users\\Public\\spacedeskSetup.log \"" + strCollectedRuntimeDiagnosticDir + "\"";
                SCUtilConsole.CommandProcessExecute(cmdPath, cmdParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save spacedeskSetup.log - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSpacedeskLogsCollect.Save spacedeskSetup.log " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            try
            {
                m_MainWindow.TbDiagStatus.Text += "\nCopying sp_connectionlist.xml file..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
                cmdPath = "cmd.exe";
                cmdParams = "/c copy /Y C:\\Users\\Public\\sp_connectionlist.xml \"" + strCollectedRuntimeDiagnosticDir + "\"";
                SCUtilConsole.CommandProcessExecute(cmdPath, cmdParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save sp_connectionlist.xml - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSpacedeskLogsCollect.Save sp_connectionlist.xml " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            try
            {
                m_MainWindow.TbDiagStatus.Text += "\nCopying spacedesk videowall registry settings file..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
                // Reuses cmdPath, which the previous block set to cmd.exe. The reg export output
                // file is written as a .txt name inside the folder.
                cmdParams = "/c reg export HKLM\\SOFTWARE\\zenmelix \"" + strCollectedRuntimeDiagnosticDir + "\\spacedeskregistry.txt\"";
                SCUtilConsole.CommandProcessExecute(cmdPath, cmdParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save exported registry HKLM\\SOFTWARE\\zenmelix - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += ("\nException: PrivateSpacedeskLogsCollect.Save exported registry HKLM\\SOFTWARE\\zenmelix " + ex.Message);
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            // generate content of spacedesk diagnostic information in 'spacedeskDiag.txt' file
            try
            {
                // Appends to the dxdiag text only when dxdiag produced it; otherwise this whole
                // section is skipped without a message.
                string strFilename = strCollectedRuntimeDiagnosticDir + "\\spacedeskDiag.txt";
                if (System.IO.File.Exists(strFilename))
                {
                    string strText = System.IO.File.ReadAllText(strFilename);
                    strText += "\n\n-----------------------\n\n SPACEDESK DIAGNOSTIC\n\n-----------------------\n";
                    strText += (m_MainWindow.TbSystemInfo.Text + "\n");
                    strText += (SCUtilConsole.ClientConnectionStringListGet() + "\n");
                    strText += (m_MainWindow.TbspacedeskInfo.Text + "\n");
                    strText += "\n\n-----------------------\n\n RUNTIME LOGS\n\n-----------------------\n";
                    // Includes every progress and exception line written to the status box during
                    // this Save so far.
                    strText += m_MainWindow.TbDiagStatus.Text;
                    // Eleven driver or service names are checked, and each result string is
                    // appended in this order.
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("lci_proxywddm");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("lci_proxykmd");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("mctkmdldr");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("mctkmd");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("MCTDesktopSvr");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("FLxHCIv");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("ddkmd");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("ddmgr");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("dlkmdldr");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("dlkmd");
                    strText += SCUtilConsole.IncompatibleDisplayHookDriverCheck("DisplayLinkService");
                    // Writes the combined text back as Unicode (UTF-16), replacing the file's
                    // contents.
                    System.IO.File.WriteAllText(strFilename, strText, System.Text.Encoding.Unicode);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save append spacedesk diag info to dxdiag file - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSpacedeskLogsCollect.Save append spacedesk diag info to dxdiag file " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }
        }

        /// <summary>
        /// Runs dxdiag, copies setupapi.dev.log and copies the newest WDF dump, each in its own
        /// try. Returns a success or error line for dxdiag, or an empty string if dxdiag threw.
        /// </summary>
        string PrivateSystemLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            string output = string.Empty;

            try
            {
                // get display information
                string strDiagFilePath = strCollectedRuntimeDiagnosticDir + "\\spacedeskDiag.txt";
                m_MainWindow.TbDiagStatus.Text += "\nSaving Dxdiag info. This might take a while..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
                string execPath = "dxdiag.exe";
                string strCommandParms = "/dontskip /whql:off /t \"" + strDiagFilePath + "\"";
                // Waits for dxdiag, which can take a long time; the returned string is compared
                // with "0" to decide success.
                string strResult = SCUtilConsole.CommandProcessExecute(execPath, strCommandParms, true, true);
                // A result of "0" gives "Saved <path>"; a result such as "1" gives "Error 1".
                output = (strResult == "0") ? "Saved " + strDiagFilePath : "Error " + strResult;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save dxdiag - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSystemLogsCollect.Save dxdiag " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            // get setupapi.dev info
            try
            {
                m_MainWindow.TbDiagStatus.Text += "\nCopying setupapi.dev.log file..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
                string cmdPath = "cmd.exe";
                // The root of the system directory, e.g. C:\ when Windows is on C:, so these paths
                // follow the system drive rather than a fixed letter.
                string strSystemDiskDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
                string strCommandParms = "/c copy /Y " + strSystemDiskDrive + "Windows\\INF\\setupapi.dev.log \"" + strCollectedRuntimeDiagnosticDir + "\"";
                SCUtilConsole.CommandProcessExecute(cmdPath, strCommandParms);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save setupapi.dev.log file - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSystemLogsCollect.Save setupapi.dev.log " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            // get WDF dump file
            try
            {
                string cmdPath = "cmd.exe";
                string strSystemDiskDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
                // Picks the .dmp file with the latest write time. First throws when the folder
                // holds none and DirectoryInfo enumeration throws when the folder is missing; the
                // catch below reports either case as a status line.
                string strWDF = (from f in new System.IO.DirectoryInfo(strSystemDiskDrive + "ProgramData\\Microsoft\\WDF").EnumerateFiles("*.dmp") orderby f.LastWriteTime descending select f).First().ToString();
                if (strWDF.Length > 0)
                {
                    m_MainWindow.TbDiagStatus.Text += "\nCopying most recent wdf dump file..";
                    m_MainWindow.TbDiagStatus.ScrollToEnd();
                    // Without /Y, copy may prompt if the destination already has a file of that
                    // name.
                    string strCommandParms = "/c copy \"" + strSystemDiskDrive + "ProgramData\\Microsoft\\WDF\\" + strWDF + "\" \"" + strCollectedRuntimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(cmdPath, strCommandParms);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateSystemLogsCollect.Save wdf dump file - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateSystemLogsCollect.Save WDF dump " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            return output;
        }

        /// <summary>
        /// Copies each of the three ETL files that Start's logman sessions write, but only those
        /// that exist. The status line is added after the copies are issued.
        /// </summary>
        void PrivateDriverLogsCollect(string strCollectedRuntimeDiagnosticDir)
        {
            try
            {
                string cmdPath = "cmd.exe";
                string strCommandParms = string.Empty;

                if (System.IO.File.Exists("C:\\Users\\Public\\spacedeskIddCxDriver.etl"))
                {
                    strCommandParms = "/c copy /Y C:\\Users\\Public\\spacedeskIddCxDriver.etl \"" + strCollectedRuntimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(cmdPath, strCommandParms);
                }

                if (System.IO.File.Exists("C:\\Users\\Public\\spacedeskHIDDriver.etl"))
                {
                    strCommandParms = "/c copy /Y C:\\Users\\Public\\spacedeskHIDDriver.etl \"" + strCollectedRuntimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(cmdPath, strCommandParms);
                }

                if (System.IO.File.Exists("C:\\Users\\Public\\spacedeskBUSDriver.etl"))
                {
                    strCommandParms = "/c copy /Y C:\\Users\\Public\\spacedeskBUSDriver.etl \"" + strCollectedRuntimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(cmdPath, strCommandParms);
                }

                m_MainWindow.TbDiagStatus.Text += "\nCopying Driver ETL log files..";
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateDriverLogsCollect ETL logs - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: PrivateDriverLogsCollect ETL logs " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }
        }

        /// <summary>
        /// Copies Debugview.log from the downloads folder when it exists; otherwise it only reports
        /// the missing path.
        /// </summary>
        void PrivateDebugViewLogCollect(string strCollectedRuntimeDiagnosticDir)
        {
            try
            {
                // The same path that Start passed to the viewer's /l option.
                string strFilename = m_DbgviewSelectedDownloadPath + "\\Debugview.log";
                if (System.IO.File.Exists(strFilename))
                {
                    string execPath = "cmd.exe";
                    string strCommandParms = "/c copy /Y \"" + strFilename + "\" \"" + strCollectedRuntimeDiagnosticDir + "\"";
                    SCUtilConsole.CommandProcessExecute(execPath, strCommandParms, true, true);
                    m_MainWindow.TbDiagStatus.Text += "\nCopying Debugview log file.. " + strFilename;
                    m_MainWindow.TbDiagStatus.ScrollToEnd();
                }
                else
                {
                    m_MainWindow.TbDiagStatus.Text += "\nCannot copy Debugview log file on " + strFilename ;
                    m_MainWindow.TbDiagStatus.ScrollToEnd();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateDebugViewLogCollect - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += ("\nException: PrivateDebugViewLogCollect " + ex.Message);
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }
        }

        /// <summary>
        /// Composes the destination path and asks cmd to create it. Returns an empty string only if
        /// an exception occurs before the path is assigned.
        /// </summary>
        string PrivateTargetFolderCreate(string strFilePath)
        {
            string strRunTimeDiagnosticDir = "";

            try
            {
                // create temporary folder
                string tmpdiagpath = DateTime.Now.ToString("yyyy-MM-dd-HHmmss-");
                strRunTimeDiagnosticDir = strFilePath + "\\" + tmpdiagpath + "spacedeskRuntimeDiagnostics";
                string execPath = "cmd.exe";
                string strCommandParms = "/c mkdir \"" + strRunTimeDiagnosticDir + "\"";
                SCUtilConsole.CommandProcessExecute(execPath, strCommandParms);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: PrivateTargetFolderCreate - {0}", ex.Message);
                m_MainWindow.TbDiagStatus.Text += "\nException: create destination folder for all diagnostic files " + ex.Message;
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            return strRunTimeDiagnosticDir;
        }

        /// <summary>
        /// Returns the viewer's full path, or an empty string if it cannot be found or obtained. It
        /// first checks Downloads\Dbgview.exe. If that is missing, it downloads DebugView.zip
        /// unless the zip already exists, extracts it to Downloads\DebugView unless the executable
        /// is already there, and returns that extracted path.
        /// </summary>
        string DebugViewGet()
        {
            string strFilePath = "";

            try
            {
                // check if Debugview.exe exists
                strFilePath = m_DbgviewSelectedDownloadPath + "\\Dbgview.exe";
                // Also sets the shared flag, which Start recomputes afterwards from the returned
                // path.
                m_bIsDebugViewExisted = System.IO.File.Exists(strFilePath);
                if (!m_bIsDebugViewExisted)
                {
                    // download Debugview
                    string strDownloadPath = m_DbgviewSelectedDownloadPath + "\\DebugView.zip";
                    // An existing zip is reused without checking its contents.
                    if (!System.IO.File.Exists(strDownloadPath))
                    {
                        string strDebugViewUrl = "https://download.sysinternals.com/files/";
                        string strDestinationPath = m_DbgviewSelectedDownloadPath + "\\DebugView.zip";

                        string strURL = null;
                        // The using declaration disposes the client at the end of this if block.
                        using var Client = new System.Net.WebClient();
                        strURL = strDebugViewUrl + "DebugView.zip";
                        m_MainWindow.TbDiagStatus.Text += ("\nDownloading DebugView from " + strURL);
                        m_MainWindow.TbDiagStatus.ScrollToEnd();
                        Client.DownloadFile(strURL, strDestinationPath);
                        m_MainWindow.TbDiagStatus.Text += ("\nDebugView saved in " + m_DbgviewSelectedDownloadPath);
                        m_MainWindow.TbDiagStatus.ScrollToEnd();
                    }

                    // unzip Debugview.zip
                    string strExtractDebugViewPath = m_DbgviewSelectedDownloadPath + "\\DebugView";
                    // Skips extraction when the executable is already present, because
                    // ExtractToDirectory would fail on files that already exist.
                    if (!System.IO.File.Exists(strExtractDebugViewPath + "\\Dbgview.exe"))
                    {
                        System.IO.Compression.ZipFile.ExtractToDirectory(strDownloadPath, strExtractDebugViewPath);
                    }

                    m_bIsDebugViewExisted = System.IO.File.Exists(strExtractDebugViewPath + "\\Dbgview.exe");
                    // Empty when extraction did not produce the executable, which makes Start skip
                    // the viewer branch.
                    strFilePath = (m_bIsDebugViewExisted) ? strExtractDebugViewPath + "\\Dbgview.exe" : "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SPDiagInfo.DriverLogStop exception! {0} \n", ex.Message);
                m_MainWindow.TbDiagStatus.Text += ("\nException: DebugViewGet " + ex.Message);
                m_MainWindow.TbDiagStatus.ScrollToEnd();
            }

            return strFilePath;
        }
    }
}
