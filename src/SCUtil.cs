/*
 * Static helpers for the console app: a debug-trace switch saved in the current user's registry,
 * detection of another running instance, a WMI lookup of the machine architecture that decides the
 * download URL, monitor queries for WPF windows, driver and service status text, process launching
 * with output fed into the trace, and small converters for LUIDs, rotations, device problem codes
 * and version strings. Most methods catch every exception, log it through DebugTrace and return a
 * fallback value instead of throwing. DebugTraceGet should run early, because
 * bIsDebugTracingEnabled decides where every later DebugTrace message goes. Several helpers build
 * on CommandProcessExecute to run commands.
 */
using CCD;
using Microsoft.Win32;
using SConsole;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace spacedeskConsole
{
    /* util */
    internal class SCUtil
    {
        // static
        static bool bIsDebugTracingEnabled = false;
        /// <summary>
        /// Serializes IsAppXPackageInstalled so two concurrent calls never write, read and delete
        /// the same temporary output file at once.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Loads the trace switch from the current user's settings key and, when it is on, writes a
        /// banner with the executing assembly's version so each session's trace output has a
        /// visible start.
        /// </summary>
        public static void DebugTraceGet()
        {
            try
            {
                object value = SCUtilRegistry.RegistryValueGet(RegistryHive.CurrentUser, CONST.REGISTRY_PATH_CURRENTUSER_SPACEDESK_SETTINGS,
                    CONST.REGISTRY_VALUE_APP_DEBUG_TRACE_ENABLED);
                // Any stored value whose text is not "0" turns tracing on: a DWORD 1 gives "1" and
                // enables it, while a missing value (null) or 0 leaves it off.
                bIsDebugTracingEnabled = ((value != null) && (value.ToString() != "0")); // default set to false

                if (bIsDebugTracingEnabled)
                {
                    DebugTrace("::::::::::::::::::::::::::::::::::::::::::::::::::");
                    DebugTrace(":::::::::::: SPACEDESK DRIVER CONSOLE ::::::::::::");
                    DebugTrace(":::::::::::: app version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " ::::::::::::");
                    DebugTrace("::::::::::::::::::::::::::::::::::::::::::::::::::");
                }
            }
            catch (System.Exception ex)
            {
                // Written with Trace directly rather than DebugTrace, so a failed registry read is
                // traced whatever the current flag is.
                Trace.WriteLine("[spacedeskConsole]  EXCEPTION: SCUtil.DebugTraceGet - " + ex.Message);
            }
        }

        /// <summary>
        /// Persists the switch as DWORD 1 or 0 so the next DebugTraceGet restores it. The in-memory
        /// flag changes only after the registry write returns; if the write throws, the flag keeps
        /// its old value.
        /// </summary>
        public static void DebugTraceSet(bool bEnable)
        {
            try
            {
                SCUtilRegistry.RegistryValueSet(RegistryHive.CurrentUser, CONST.REGISTRY_PATH_CURRENTUSER_SPACEDESK_SETTINGS, 
                    CONST.REGISTRY_VALUE_APP_DEBUG_TRACE_ENABLED, bEnable ? 1 : 0, RegistryValueKind.DWord, false);
                bIsDebugTracingEnabled = bEnable;
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.DebugTraceSet - " + ex.Message);
            }
        }

        /// <summary>
        /// Routes every message to one of two sinks: with tracing on it goes to the Trace listeners
        /// with the "[spacedeskConsole]" prefix, otherwise to the console without a prefix, so
        /// messages are redirected rather than dropped.
        /// </summary>
        public static void DebugTrace(string message)
        {
            try
            {
                if (bIsDebugTracingEnabled)
                    Trace.WriteLine("[spacedeskConsole]  " + message);
                else
                    Console.WriteLine(message); 
            }
            catch (System.Exception ex2)
            {
                Trace.WriteLine("[spacedeskConsole]  EXCEPTION: SCUtil.DebugTraceGet - " + ex2.Message);
            }
        }

        /// <summary>
        /// Looks for another process with this process's name; the first one found with a different
        /// Id is brought to the foreground as a side effect. Returns true when such a process
        /// exists, but always false when bAllowMultipleInstance is set, even though the other
        /// instance is still activated.
        /// </summary>
        public static bool IsAlreadyRunning(bool bAllowMultipleInstance = false)
        {
            bool bRunning = false;
            
            try
            {
                // get running process
                Process proc = Process.GetCurrentProcess(); 
                // get running process name
                string strProcessName = proc.ProcessName;

                // Matching is by process name only, so any process sharing the executable's name
                // counts as another instance.
                Process[] processes = Process.GetProcessesByName(strProcessName);
                foreach (Process p in processes)
                {
                    // Skips the current process itself; only a different Id counts as an existing
                    // instance.
                    if (p.Id != proc.Id)
                    {
                        // MainWindowHandle can be zero when that process has no main window, and
                        // that value is passed on unchanged.
                        IntPtr hWnd = p.MainWindowHandle;
                        SCUtil.CurrentWindowShow(hWnd);
                        bRunning = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.IsAlreadyRunning - " + ex.Message);
            }

            // Checked after the scan, so the other instance is activated before the
            // multiple-instance setting discards the result.
            if (bAllowMultipleInstance)
                return false;

            return bRunning;
        }

        /// <summary>
        /// Reads SystemType from the first Win32_ComputerSystem instance and maps it to an
        /// architecture. Returns true whenever the query completes, even when no keyword matches,
        /// in which case arch stays X64; returns false only after an exception, also with arch left
        /// at X64.
        /// </summary>
        public static bool MachineSystemTypeGet(out SConsole.Enum.spcdskArchitecture arch)
        {
            arch = SConsole.Enum.spcdskArchitecture.X64; // default

            try
            {
                // Stays empty if the query yields no instances, which matches no keyword below and
                // keeps the X64 default.
                string strSystemType = string.Empty;
                
                using System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_ComputerSystem");
                using System.Management.ManagementObjectCollection moc = mc.GetInstances();
                // Only the first instance is read; each enumerated object is disposed by the using
                // block, and the loop breaks after one pass.
                foreach (System.Management.ManagementObject mo in moc)
                using (mo)
                {
                    // If the property or its value is null, either this line or the ToLower call
                    // below throws, which ends in the catch and returns false.
                    strSystemType = mo.Properties["SystemType"]?.Value.ToString();
                    break;
                }

                // Case-insensitive substring tests checked in order x64, arm64, x86: "x64-based
                // PC" gives X64, "ARM64-based PC" gives Arm64 (its lowercase text holds "m64", not
                // "x64"), and "X86-based PC" gives X86.
                if (strSystemType.ToLower().Contains("x64"))
                    arch = SConsole.Enum.spcdskArchitecture.X64;
                else if (strSystemType.ToLower().Contains("arm64"))
                    arch = SConsole.Enum.spcdskArchitecture.Arm64;
                else if (strSystemType.ToLower().Contains("x86"))
                    arch = SConsole.Enum.spcdskArchitecture.X86;

                return true;
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.MachineSystemTypeGet - " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// True only when the monitor nearest the window reports flags exactly equal to 1. If
        /// GetMonitorInfo fails, dwFlags stays 0 and the result is false.
        /// </summary>
        public static bool IsWindowInPrimary(Window wWnd)
        {
            try
            {
                WIN32.Struct.MonitorInfoEx monitorInfo = GetMonitorInfo(wWnd);
                return (1 == monitorInfo.dwFlags); /* MONITORINFOF_PRIMARY = 1 */
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.IsWindowInPrimary - " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Fills a MonitorInfoEx for the monitor holding the window, choosing the nearest monitor
        /// when the window lies on none. It also sets the window's ResizeMode to NoResize as a side
        /// effect. On failure the struct comes back with only cbSize set and every other field at
        /// its default.
        /// </summary>
        public static WIN32.Struct.MonitorInfoEx GetMonitorInfo(Window window)
        {
            WIN32.Struct.MonitorInfoEx info = new WIN32.Struct.MonitorInfoEx();
            // cbSize must hold the struct's marshalled size before the native call, which reads it
            // to tell which monitor-info layout it is filling.
            info.cbSize = Marshal.SizeOf(info);

            try
            {
                window.ResizeMode = ResizeMode.NoResize;
                System.Windows.Interop.WindowInteropHelper wihelper = new System.Windows.Interop.WindowInteropHelper(window);

                IntPtr hmonitor = WIN32.Win32Wrapper.MonitorFromWindow(wihelper.Handle, /* MONITOR_DEFAULTTONEAREST */ 2);

                // HandleRef ties the window object to the monitor handle so the window stays alive
                // for the duration of the native call.
                if (!WIN32.Win32Wrapper.GetMonitorInfo(new HandleRef(window, hmonitor), info))
                {
                    DebugTrace("GetMonitorInfo failed!");
                }
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.GetMonitorInfo - " + ex.Message);
            }

            return info;
        }

        /// <summary>
        /// Brings the given window to the front and then shows it in its normal state, restoring it
        /// if it was minimized; both calls receive the handle as given, including a zero handle.
        /// </summary>
        public static void CurrentWindowShow(IntPtr hWindow)
        {
            try
            {
                WIN32.Win32Wrapper.SetForegroundWindow(hWindow);
                WIN32.Win32Wrapper.ShowWindow(hWindow, 1 /* SW_SHOWNORMAL */);
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.CurrentWindowShow - " + ex.Message);
            }
        }
        /// <summary>
        /// Builds a multi-line text report on two components: a kernel-mode .sys in the system
        /// drivers folder, with its service status, service type and start type, and a user-mode
        /// .dll in the system folder, of which only presence and version are reported. If a query
        /// throws partway, the text built so far is still returned.
        /// </summary>
        public static string spacedeskLegacyDriverInfoGet()
        {
            string strInfo = "\nspacedesk DRIVERS\n------------------------- \n";
            using ServiceController sc = new ServiceController(CONST.DRIVER_NAME_SPACEDESK_HOOKKMODE);

            try
            {
                // Scratch text reused by all three switches below; its initial "not found!" is
                // what the missing-file branch prints.
                string strServiceStatus = "not found!";

                /* spacedeskHookKMode.sys driver */
                strInfo += "Driver name: " + CONST.DRIVER_NAME_SPACEDESK_HOOKKMODE + "\n";
                string sysFilePath = Environment.SystemDirectory + "\\drivers\\" + CONST.SYS_SPACEDESK_HOOKKMODE;
                // The service is queried only when the .sys file exists, so a missing file yields
                // just a "Status: not found!" line with no version or type.
                if (File.Exists(sysFilePath))
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(sysFilePath);

                    strInfo += "Description: " + fileVersionInfo.FileDescription + "\n";
                    strInfo += "Version: " + fileVersionInfo.FileVersion + "\n";

                    // Converts the status enum to text; the same pattern follows for the service
                    // type and the start type.
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Running:
                            strServiceStatus = "Running"; break;
                        case ServiceControllerStatus.Stopped:
                            strServiceStatus = "Stopped"; break;
                        case ServiceControllerStatus.StopPending:
                            strServiceStatus = "StopPending"; break;
                        case ServiceControllerStatus.StartPending:
                            strServiceStatus = "StartPending"; break;
                        case ServiceControllerStatus.ContinuePending:
                            strServiceStatus = "ContinuePending"; break;
                        case ServiceControllerStatus.PausePending:
                            strServiceStatus = "PausePending"; break;
                        case ServiceControllerStatus.Paused:
                            strServiceStatus = "Paused"; break;
                    }
                    strInfo += "Status: " + strServiceStatus + "\n";

                    switch (sc.ServiceType)
                    {
                        case ServiceType.KernelDriver:
                            strServiceStatus = "KernelDriver"; break;
                        case ServiceType.FileSystemDriver:
                            strServiceStatus = "FileSystemDriver"; break;
                        case ServiceType.Adapter:
                            strServiceStatus = "Adapter"; break;
                        case ServiceType.RecognizerDriver:
                            strServiceStatus = "RecognizerDriver"; break;
                        case ServiceType.Win32OwnProcess:
                            strServiceStatus = "Win32OwnProcess"; break;
                        case ServiceType.Win32ShareProcess:
                            strServiceStatus = "Win32ShareProcess"; break;
                        case ServiceType.InteractiveProcess:
                            strServiceStatus = "InteractiveProcess"; break;
                    }
                    strInfo += "Service Type: " + strServiceStatus + "\n";

                    switch (sc.StartType)
                    {
                        case ServiceStartMode.Boot:
                            strServiceStatus = "Boot"; break;
                        case ServiceStartMode.System:
                            strServiceStatus = "System"; break;
                        case ServiceStartMode.Automatic:
                            strServiceStatus = "Automatic"; break;
                        case ServiceStartMode.Manual:
                            strServiceStatus = "Manual"; break;
                        case ServiceStartMode.Disabled:
                            strServiceStatus = "Disabled"; break;
                    }
                    strInfo += "Start Type: " + strServiceStatus + "\n";
                }
                else
                {
                    strInfo += "Status: " + strServiceStatus + "\n";
                }

                /* spacedeskHookUMMode.dll driver */
                strInfo += "\nDriver name: " + CONST.DRIVER_NAME_SPACEDESK_HOOKUMODE + "\n";
                string dllFilePath = Environment.SystemDirectory + "\\" + CONST.DLL_SPACEDESK_HOOKUMODE;
                // The .dll is only checked for presence and version; no service is queried for it.
                if (File.Exists(dllFilePath))
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(dllFilePath);

                    strInfo += "Description: " + fileVersionInfo.FileDescription+ "\n";
                    strInfo += "Version: " + fileVersionInfo.FileVersion + "\n";
                    strInfo += "Status: found \n";
                }
                else
                {
                    strInfo += "Status: not found!\n";
                }
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.LegacyDriverStatusGet " + ex.Message);
            }

            return strInfo;
        }

        /// <summary>
        /// Returns the file's version text, or "---" when the file does not exist or reading its
        /// version throws.
        /// </summary>
        public static string FileVersionGet(string strPath)
        {
            try
            {
                if (File.Exists(strPath))
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(strPath);
                    return fileVersionInfo.FileVersion;
                }
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.FileVersionGet - " + ex.Message);
            }
            return "---";
        }

        /// <summary>
        /// Starts a hidden process and, when bWaitForExit is set, waits and returns its exit code
        /// as text, for example "0". Without waiting it returns an empty string, and after any
        /// exception it returns null, so callers can tell the three outcomes apart. Elevated runs
        /// go through the shell with the "runas" verb, which shows the elevation prompt.
        /// </summary>
        public static string CommandProcessExecute(string strFilename, string strArguments, bool bWaitForExit = true, bool bElevated = false)
        {
            string strProcessExitCode = "";

            try
            {
                Process proc = new System.Diagnostics.Process();

                // Output redirection requires UseShellExecute to be false, which is why it is
                // enabled only for the non-elevated case, where the shell is not used.
                ProcessStartInfo procStartInfo = new ProcessStartInfo()
                {
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    FileName = strFilename,
                    Arguments = strArguments,
                    UseShellExecute = bElevated,
                    Verb = bElevated ? "runas" : string.Empty,
                    CreateNoWindow = true,
                    RedirectStandardOutput = bElevated ? false : true,
                };

                proc.StartInfo = procStartInfo;
                // Only non-elevated runs have a redirected stream, so only they get the handler
                // that forwards each output line to DebugTrace.
                if (!bElevated)
                {
                    proc.OutputDataReceived += new DataReceivedEventHandler(OutputDataHandler);
                    proc.EnableRaisingEvents = true;
                }
                // start the process
                proc.Start();
                if(bWaitForExit)
                {
                    // Asynchronous reading starts before WaitForExit, so output lines are traced
                    // while the process runs instead of after it ends.
                    if(!bElevated)
                    proc.BeginOutputReadLine();
                    // wait for exit
                    proc.WaitForExit();
                    // ExitCode can only be read once the process has exited, hence after
                    // WaitForExit.
                    strProcessExitCode = proc.ExitCode.ToString();
                }
                // cleanup
                proc.Close();
                return strProcessExitCode;
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.CommandProcessExecute - " + ex.Message + " " + strFilename + "   " + strArguments);
            }
            return null;
        }

        /// <summary>
        /// Called once per output line of a process started by CommandProcessExecute; the final
        /// call carries null Data at end of stream, and it is skipped together with empty lines. An
        /// InvalidOperationException raised while tracing is ignored.
        /// </summary>
        public static void OutputDataHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            try
            {
                if(outLine != null && outLine.Data != null && 0 < outLine.Data.Length)
                    SCUtil.DebugTrace(outLine.Data);
            }
            catch(InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Returns true at the first process whose name matches strProcessName exactly
        /// (culture-aware, case-sensitive, without the .exe extension). When strWndTitle is given,
        /// the main window title must match too; a title mismatch keeps the scan going rather than
        /// stopping it.
        /// </summary>
        public static bool IsProcessRunning(string strProcessName, string strWndTitle = null)
        {
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (string.Compare(p.ProcessName, strProcessName) == 0)
                    {
                        if (strWndTitle != null)
                        {
                            if (string.Compare(p.MainWindowTitle, strWndTitle) == 0)
                                return true;
                        }
                        else
                            return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.IsProcessRunning - " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Scans every process and keeps the Id of the last one whose name and main window title
        /// both match exactly, so with several matches the later one in enumeration order wins.
        /// Returns 0 when none match or the scan throws.
        /// </summary>
        public static int ProcessIdGet(string strProcessName, string strWndTitle)
        {
            int id = 0;
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (string.Compare(p.ProcessName, strProcessName) == 0 &&
                        string.Compare(p.MainWindowTitle, strWndTitle) == 0)
                    {
                        id = p.Id;
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.ProcessIdGet - " + ex.Message);
            }

            return id;
        }

        /// <summary>
        /// Returns one line such as "MyService Status: Running \n" for the named service. A missing
        /// service makes reading Status throw InvalidOperationException, which is ignored, so the
        /// result is an empty string; other exceptions reach the caller after the finally block
        /// disposes the controller.
        /// </summary>
        public static string ServiceStatusCheck(string strServiceName)
        {
            ServiceController sc = null;
            string strServiceStatus = string.Empty;

            try
            {
                sc = new ServiceController(strServiceName);

                if(sc != null)
                { 
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Stopped:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: Stopped \n";
                            break;
                        case ServiceControllerStatus.StartPending:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: StartPending \n";
                            break;
                        case ServiceControllerStatus.StopPending:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: StopPending \n";
                            break;
                        case ServiceControllerStatus.Running:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: Running \n";
                            break;
                        case ServiceControllerStatus.ContinuePending:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: ContinuePending \n";
                            break;
                        case ServiceControllerStatus.PausePending:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: PausePending \n";
                            break;
                        case ServiceControllerStatus.Paused:
                            strServiceStatus = strServiceStatus + strServiceName + " Status: Paused \n";
                            break;
                    }
                }
            }
            catch (System.InvalidOperationException)
            {
            }
            finally
            {
                // Runs on every path, including exceptions that are not caught here, so the
                // controller is always released.
                if(sc != null)
                    sc.Dispose();
            }
            return strServiceStatus;
        }

        /// <summary>
        /// Asks Yes/No; on Yes it relaunches the current executable elevated with Args and shuts
        /// the WPF application down, returning true. There is no catch here, so an exception from
        /// Process.Start, such as when the elevation prompt is cancelled, reaches the caller before
        /// Shutdown and the app keeps running.
        /// </summary>
        public static bool ServiceTryRestartAsAdmin(string strMessageBox, string Args)
        {
            if (MessageBoxResult.Yes == MessageBox.Show(strMessageBox, "INFO", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                ProcessStartInfo procInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName);
                procInfo.Verb = "runas"; // Elevate the Process
                procInfo.Arguments = Args;
                Process.Start(procInfo);
                System.Windows.Application.Current.Shutdown();
                return true;
            }            

            return false;
        }

        /// <summary>
        /// Colors the status circle light green when enabled and dim gray otherwise, and sets the
        /// label text. The controls belong to the WPF UI thread, so a call from another thread
        /// throws, and that exception is only traced.
        /// </summary>
        public static void StatusBarSet(ref System.Windows.Controls.Label LabelStatus, ref System.Windows.Shapes.Ellipse StatusCircle, bool bIsEnabled, string strMessage)
        {
            try
            {
                Brush bStatus = new SolidColorBrush(bIsEnabled ? Colors.LightGreen : Colors.DimGray);
                StatusCircle.Fill = bStatus;
                LabelStatus.Content = strMessage;
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.StatusBarSet - " + ex.Message);
            }
        }

        /// <summary>
        /// Shows a setting from the local machine's settings key in the text box, reading
        /// RegistryKeyName as a subkey when it is non-empty: ("Sub", "Port") reads value Port under
        /// the settings path plus "\Sub". The box is cleared when the value is missing, and the
        /// result tells whether a value was found; a null key name throws and returns false.
        /// </summary>
        public static bool SettingsTextBoxUpdate(string RegistryKeyName, string RegistryValueName, System.Windows.Controls.TextBox WndTextBox)
        {
            object value = null;
            try
            {
                if(0 == RegistryKeyName.Length)
                    value = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, RegistryValueName);
                else
                    value = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + RegistryKeyName, RegistryValueName);

                WndTextBox.Text = ((value == null) ? string.Empty : value.ToString());
            }
            catch (System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.SettingsTextBoxUpdate - " + ex.Message);
            }

            return (value != null);
        }

        /// <summary>
        /// Deletes the file when it exists; a failed delete, for example on a locked file, is only
        /// traced.
        /// </summary>
        public static void FileCleanup(string strFileName)
        { 
            try
            {
                if (File.Exists(strFileName))
                    File.Delete(strFileName);
            }
            catch(System.Exception ex)
            {
                DebugTrace("EXCEPTION: SCUtil.FileCleanup - " + ex.Message);
            }
        }

        /// <summary>
        /// Copies by running "/c copy /Y" through the command prompt process: a source of "C:\a
        /// b\x.sys" becomes /c copy /Y "C:\a b\x.sys" "target". Surrounding quotes are trimmed
        /// first so already-quoted paths are not quoted twice, and /Y overwrites without prompting.
        /// The exit code is not checked, so a failed copy goes unreported.
        /// </summary>
        public static void CopyFile(string strSourceFile, string strTargetPath)
        {
            try
            {
                // copy /Y driver\x64\* c:\windows\system32\drivers
                string strCopyCommand = "/c copy /Y \"" + strSourceFile.Trim('"') + "\" \"" + strTargetPath.Trim('"') + "\"";
                SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strCopyCommand);
            }
            catch(System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.CopyFile " + strSourceFile + " to " + strTargetPath + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the content to a script file, runs it with waiting enabled (elevated when asked),
        /// then deletes it. True means the script was written and run; the script's own exit code
        /// is not checked.
        /// </summary>
        public static bool CommandTempExecute(string strTempCmdFilename, string strCmdFileContent, bool bIsElevated = false)
        {
            try
            {
                File.WriteAllText(strTempCmdFilename, strCmdFileContent);
                if (File.Exists(strTempCmdFilename))
                {
                    SCUtil.CommandProcessExecute(strTempCmdFilename, "", true, bIsElevated);
                    // Deletion comes after the wait, so the script file is not removed while it is
                    // still running.
                    FileCleanup(strTempCmdFilename);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.CommandTempExecute " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Opens a file with its associated program through the shell's start command, doing
        /// nothing when the file does not exist.
        /// </summary>
        public static void FileAutoStart(string strFilePath)
        {
            try
            {
            if (File.Exists(strFilePath))
                {
                    String buffer;
                    buffer = strFilePath;
                    // The empty quoted argument fills start's window-title slot, so the quoted
                    // path is treated as the file to open rather than as a title. Because start
                    // returns without waiting, the wait in CommandProcessExecute does not block on
                    // the opened program.
                    string strAutoStartCommand = "/c start \"\" \"" + buffer + "\"";
                    SCUtil.CommandProcessExecute(CONST.PROC_NAME_COMMAND_PROMPT, strAutoStartCommand);
                }

            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.FileAutoStart " + ex.Message);
            }
        }
        /// <summary>
        /// Parses text shaped "{low,high}" into a LUID: "{12345,0}" splits into "{12345" and "0}",
        /// the braces are stripped, and the result is LowPart 12345, HighPart 0. An empty string
        /// gives an all-zero LUID. Text without a comma or with non-numbers throws and is traced;
        /// because HighPart is parsed before LowPart, a bad low part leaves HighPart already set.
        /// </summary>
        public static CCD.Struct.LUID ConvertAsLuid(string strLuid)
        {
            CCD.Struct.LUID luid = new CCD.Struct.LUID();
            luid.HighPart = 0;
            luid.LowPart = 0;
            try
            {
                if(0<strLuid.Length)
                {
                    char[] separator = { ',' };
                    var luidInfo = strLuid.Split(separator);

                    string strLow = luidInfo[0]; 
                    string strHigh = luidInfo[1];

                    strLow = strLow.Replace("{", string.Empty);
                    strLow = strLow.Replace(",", string.Empty);

                    strHigh = strHigh.Replace("}", string.Empty);
                    strHigh = strHigh.Replace(",", string.Empty);

                    luid.HighPart = uint.Parse(strHigh);
                    luid.LowPart = uint.Parse(strLow);
                }
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.ConvertAsLuid " + ex.Message);
            }
            return (luid);
        }
        /// <summary>
        /// Maps a display rotation to a label: Identity is "Landscape", Rotate90 is "Portrait",
        /// Rotate180 and Rotate270 are the flipped forms, Zero has its own "None" label, and any
        /// other value is "Unknown Rotation".
        /// </summary>
        public static string DisplayOrientationGet(CCD.Enum.DisplayConfigRotation rotation)
        {
            string idxOrientation = string.Empty;
            try
            {
                switch (rotation)
                {
                   case CCD.Enum.DisplayConfigRotation.Zero:
                       idxOrientation = "None"; break;
                   case CCD.Enum.DisplayConfigRotation.Identity:
                       idxOrientation = "Landscape"; break;
                   case CCD.Enum.DisplayConfigRotation.Rotate90:
                       idxOrientation = "Portrait"; break;
                   case CCD.Enum.DisplayConfigRotation.Rotate180:
                       idxOrientation = "Landscape (flipped)"; break;
                   case CCD.Enum.DisplayConfigRotation.Rotate270:
                       idxOrientation = "Portrait (flipped)"; break;
                   default:
                       idxOrientation = "Unknown Rotation"; break;
                }
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.DisplayOrientationGet " + ex.Message);
            }
            return(idxOrientation);
        }

        /// <summary>
        /// Parses the code as a decimal integer and returns the matching device problem
        /// description, each ending with its code number. An unlisted number gives "Unknown Error
        /// Code"; text that is not a number makes Int32.Parse throw, so the result is an empty
        /// string.
        /// </summary>
        public static string ErrorCodeToString(string code)
        {
            string strErrorCode = string.Empty;
            try
            {
                switch (Int32.Parse(code))
                {
                    case 0:
                        strErrorCode = "This device is working properly."; break;
                    case 1:
                        strErrorCode = "This device is not configured correctly. (Code 1)"; break;
                    case 3:
                        strErrorCode = "The driver for this device might be corrupted, or your system may be running low on memory or other resources. (Code 3)"; break;
                    case 9:
                        strErrorCode = "Windows cannot identifythis hardware because it does not have a valid hardware identification number. For assistance, contact the hardware manufacturer. (Code 9)"; break;
                    case 10:
                        strErrorCode = "This device cannot start. Try upgrading the device drivers for this device. (Code 10)"; break;
                    case 12:
                        strErrorCode = "This device cannot find enough free resources that it can use. If you want to use this device, you will need to disable one of the other devices on this system. (Code 12)"; break;
                    case 14:
                        strErrorCode = "This device cannot work properly until you restart your computer. To restart your computer now, click Restart Computer. (Code 14)"; break;
                    case 16:
                        strErrorCode = "Windows cannot identify all the resources this device uses. To specify additional resources for this device, click the Resources tab and fill in the missing settings. Check your hardware documentation to find out what settings to use. (Code 16)"; break;
                    case 18:
                        strErrorCode = "Reinstall the drivers for this device. (Code 18)"; break;
                    case 19:
                        strErrorCode = "Windows cannot start this hardware device because its configuration information (in the registry) is incomplete or damaged.  (Code 19)"; break;
                    case 21:
                        strErrorCode = "Windows is removing this device. (Code 21)"; break;
                    case 22:
                        strErrorCode = "The device was disabled by the user in Device Manager. (Code 22)"; break;
                    case 24:
                        strErrorCode = "This device is not present, is not working properly, or does not have all its drivers installed. (Code 24)"; break;
                    case 28:
                        strErrorCode = "The drivers for this deviceare not installed. (Code 28)"; break;
                    case 29:
                        strErrorCode = "This device is disabled because the firmware of the device did not give it the required resources. (Code 29)"; break;
                    case 31:
                        strErrorCode = "This device is not working properly because Windows cannot load the drivers required for this device. (Code 31)"; break;
                    case 32:
                        strErrorCode = "A driver (service) for this device has been disabled. An alternate driver may be providing this functionality. (Code 32)"; break;
                    case 33:
                        strErrorCode = "Windows cannot determine which resources are required for this device. (Code 33)"; break;
                    case 34:
                        strErrorCode = "Windows cannot determine the settings for this device. Consult the documentation that came with this device and use the Resource tab to set the configuration. (Code 34)"; break;
                    case 35:
                        strErrorCode = "Your computer's system firmware does not include enough information to properly configure and use this device. To use this device, contact your computer manufacturer to obtain a firmware or BIOS update. (Code 35)"; break;
                    case 36:
                        strErrorCode = "This device is requesting a PCI interrupt but is configured for an ISA interrupt (or vice versa). Please use the computer's system setup program to reconfigure the interrupt for this device. (Code 36)"; break;
                    case 37:
                        strErrorCode = "Windows cannot initialize the device driver for this hardware. (Code 37)"; break;
                    case 38:
                        strErrorCode = "Windows cannot load the device driver for this hardware because a previous instance of the device driver is still in memory. (Code 38)"; break;
                    case 39:
                        strErrorCode = "Windows cannot load the device driver for this hardware. The driver may be corrupted or missing. (Code 39)"; break;
                    case 40:
                        strErrorCode = "Windows cannot access this hardware because its service key information in the registry is missing or recorded incorrectly. (Code 40)"; break;
                    case 41:
                        strErrorCode = "Windows successfully loaded the device driver for this hardware but cannot find the hardware device. (Code 41)"; break;
                    case 42:
                        strErrorCode = "Windows cannot load the device driver for this hardware because there is a duplicate device already running in the system. (Code 42)"; break;
                    case 43:
                        strErrorCode = "Windows has stopped this device because it has reported problems. (Code 43)"; break;
                    case 44:
                        strErrorCode = "An application or service has shut down this hardware device. (Code 44)"; break;
                    case 45:
                        strErrorCode = "Currently, this hardware deviceis not connected to the computer. To fix this problem, reconnect this hardware device to the computer. (Code 45)"; break;
                    case 46:
                        strErrorCode = "Windows cannot gain access to this hardware device because the operating system is in the processof shutting down. The hardware device should work correctly next time you start your computer. (Code 46)"; break;
                    case 47:
                        strErrorCode = "Windows cannot use this hardware device because it has been prepared for safe removal, but it has not been removed from the computer. To fix this problem, unplug this device from your computer and then plug it in again. (Code 47)"; break;
                    case 48:
                        strErrorCode = "The software for this device has been blocked from starting because it is known to have problems with Windows. Contact the hardware vendor for a new driver. (Code 48)"; break;
                    case 49:
                        strErrorCode = "Windows cannot start new hardware devices because the system hive is too large (exceeds the Registry Size Limit). (Code 49)"; break;
                    case 50:
                        strErrorCode = "Windows cannot apply all of the properties for this device. Device properties may include information that describes the device's capabilities and settings (such as security settings for example). To fix this problem, you can try reinstalling this device. However,we recommend that you contact the hardware manufacturer for a new driver. (Code50)"; break;
                    case 51:
                        strErrorCode = "This device is currently waiting on another device or set of devices to start. (Code 51)."; break;
                    case 52:
                        strErrorCode = "Windows cannot verify the digital signature for the drivers required for this device. A recent hardware or software change might have installed a file that is signed incorrectly or damaged, or that might be malicious software from an unknown source. (Code 52)"; break;
                    case 53:
                        strErrorCode = "This device has been reserved for use by the Windows kernel debugger for the duration of this boot session. (Code 53)"; break;
                    case 54:
                        strErrorCode = "This device has failed and is undergoing a reset. (Code 54)"; break;
                    default:
                        strErrorCode = "Unknown Error Code"; break;
                }
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.ErrorCodeToString " + ex.Message);
            }
            return (strErrorCode);
        }

        /// <summary>
        /// Checks whether the current process token is in the built-in Administrators role; for an
        /// administrator account running without elevation under UAC this is false. Any failure
        /// also returns false.
        /// </summary>
        public static bool IsAdministrator()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();  
                WindowsPrincipal principal = new WindowsPrincipal(identity);  
                return (principal.IsInRole(WindowsBuiltInRole.Administrator));
            }
            catch(System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.IsAdministrator " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Aborts a live thread and clears the caller's variable through ref. A null or already
        /// finished thread is left alone, so a finished thread's reference is not cleared. If Abort
        /// throws, the exception is traced and tr keeps its value.
        /// </summary>
        public static void ThreadTerminate(ref Thread tr)
        {
            try
            {
                if ((null != tr) && (tr.IsAlive))
                {
                    tr.Abort();
                    tr = null;
                }
            }
            catch(System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.ThreadTerminate - " + ex.Message);
            }
        }

        /// <summary>
        /// Asks PowerShell for the package, redirects the listing to a temporary file in the public
        /// folder, reads it, deletes it, and reports true only when the listing holds an Ok status.
        /// A missing file, empty output or any exception gives false.
        /// </summary>
        public static bool IsAppXPackageInstalled(string PackageNamePartial)
        {
            bool bIsInstalled = false;

            try
            {
                lock (_lockObj)
                {
                    // temporary output file
                    string strOutputFilePath = CONST.SP_PATH_PUBLIC + "spAppxpackageinstalled.txt";
                    // keep only characters valid in a package name (and wildcards)
                    string strPackageName = new string((PackageNamePartial ?? string.Empty).Where(ch => char.IsLetterOrDigit(ch) || ch == '.' || ch == '-' || ch == '_' || ch == '*').ToArray());
                    // Get-AppXPackage -Name "Microsoft.ZuneMusic"   |   Microsoft.ZuneMusic_11.2106.3.0_x64__8wekyb3d8bbwe       Microsoft.ZuneMusic               11.2106.3.0            Microsoft.ZuneMusic_hwx43t4a7sweh    Status                  : NotChecked
                    string arg = "/c Get-AppXPackage -Name " + strPackageName + " > \"" + strOutputFilePath + "\"";
                    SCUtil.CommandProcessExecute("powershell.exe", arg);

                    string strOutput = string.Empty;
                    // The file is read and then deleted, so no output from this call is left
                    // behind for later ones.
                    if (System.IO.File.Exists(strOutputFilePath))
                    {
                        strOutput += System.IO.File.ReadAllText(strOutputFilePath);
                        // cleanup upon retrieving the content
                        FileCleanup(strOutputFilePath);
                    }

                    if (!string.IsNullOrEmpty(strOutput))
                    {
                        // All whitespace is removed so that a column-aligned "Status      : Ok"
                        // line matches the compact text "Status:Ok".
                        var strStatus = new string(strOutput.Where(c => !char.IsWhiteSpace(c)).ToArray());
                        bIsInstalled = strStatus.Contains("Status:Ok");
                    }
                }
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: IsAppXPackageInstalled - " + ex.Message);
            }
            return bIsInstalled;
        }

        public static string GetVersionString(string sText)
        {
            string strVersionInfo = String.Empty;
            try
            {
                Regex r = new Regex(@"\d+(\.\d+){2,3}");
                strVersionInfo = r.Match(sText).Value;
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: GetVersionString - " + ex.Message);
            }
            return strVersionInfo;
        }

        /// <summary>
        /// Compares the first version number found in each text, e.g. the download page against
        /// the installed file version; false when either text holds none.
        /// </summary>
        public static bool IsVersionNewer(string strText, string strThanText)
        {
            try
            {
                string strVersion = GetVersionString(strText);
                string strThanVersion = GetVersionString(strThanText);
                // Both texts must contain a version, otherwise the result is false.
                if ((0 < strVersion.Length) && (0 < strThanVersion.Length))
                    return (new Version(strVersion) > new Version(strThanVersion));
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: IsVersionNewer - " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the download URL constant matching the machine architecture, or an empty string
        /// when the architecture query fails.
        /// </summary>
        public static string DownloadURLGet()
        {
            string DownloadURL = string.Empty;
            try
            {
                SConsole.Enum.spcdskArchitecture arch;
                if (!SCUtil.MachineSystemTypeGet(out arch))
                {
                    SCUtil.DebugTrace("DownloadURLGet - MachineSystemTypeGet failed! ");
                    return DownloadURL;
                }

                // Because MachineSystemTypeGet reports X64 for any system type it does not
                // recognize, such machines get the 64-bit URL here.
                if (SConsole.Enum.spcdskArchitecture.X64 == arch)
                    DownloadURL = CONST.URL_SPACEDESK_DOWNLOAD_64;
                else if (SConsole.Enum.spcdskArchitecture.Arm64 == arch)
                    DownloadURL = CONST.URL_SPACEDESK_DOWNLOAD_ARM64;
                else if (SConsole.Enum.spcdskArchitecture.X86 == arch)
                    DownloadURL = CONST.URL_SPACEDESK_DOWNLOAD_32;
            }
            catch (System.Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: DownloadURLGet - " + ex.Message);
            }
            return DownloadURL;
        }
    }
}
