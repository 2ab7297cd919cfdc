/*
 * Gathers diagnostic text and state for a display-sharing product from WMI, Windows services,
 * driver files and the product's registry settings, and can start processes and start or stop the
 * product service. Every method is static and shares no fields, so they can be called in any
 * order. The status builders return formatted text blocks, and their exceptions are mostly caught
 * and logged to the console. The registry helpers treat each subkey under the settings path as a
 * client or wall entry, and they read live state from that entry's "Volatile" child key.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace spacedeskConsole
{
    /// <summary>
    /// Static helpers that turn system, driver, service and registry state into strings or
    /// booleans. No instance state is kept between calls.
    /// </summary>
    class SCUtilConsole
    {
        /// <summary>
        /// Builds a text block from Win32_OperatingSystem and returns the build number as an int
        /// through the out parameter. For example, a build of "19045" gives OSBuildVersion 19045.
        /// An empty or non-numeric build leaves it at 0, because TryParse yields 0 on failure.
        /// </summary>
        public static string SystemInfoGet(out int OSBuildVersion)
        {
            string strBuildVersion = "";
            int iOSBuildVersion = 0;
            string _strSystemInfo = "";
            // Each WMI object is disposed after use. If the query returned several objects, their
            // text would be concatenated, and only the last build number would be kept.
            using (var searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
            using (var results = searcher.Get())
            foreach ( var os in results)
            using (os)
            {
                // The layout is name, then caption, then "arch Build: N (version)", with a final
                // extra newline added on return. A missing property prints as "not found!".
                _strSystemInfo += PrivateObjectToStringGet(os["CSName"]) + "\n";
                _strSystemInfo += PrivateObjectToStringGet(os["Caption"]) + " \n";
                _strSystemInfo += PrivateObjectToStringGet(os["OSArchitecture"]) + " ";
                _strSystemInfo += "Build: " + PrivateObjectToStringGet(os["BuildNumber"]) +" ";
                strBuildVersion = PrivateObjectToStringGet(os["BuildNumber"]);
                _strSystemInfo += "(" + PrivateObjectToStringGet(os["Version"]) + ")\n";
            }
            if (0 < strBuildVersion.Length)
            {
                Int32.TryParse(strBuildVersion, out iOSBuildVersion);
            }
            OSBuildVersion = iOSBuildVersion;
            return _strSystemInfo+"\n";
        }

        /// <summary>
        /// Lists the product's Plug and Play devices, grouped by device name in this order:
        /// graphics adapter, virtual bus, virtual HID, mouse, keyboard, USB display, then
        /// everything else. The flag controls both the section header and the PNPClass line.
        /// </summary>
        public static string DeviceDriverStatusGet(bool bIsWindows10)
        {
            // The header is added only when the flag is set. Without it, the output starts
            // directly with the first device block.
            string strDeviceStatus = bIsWindows10 ? "\nspacedesk DRIVERS\n------------------------- " : "";
            string strDeviceStatusBus = "";
            string strDeviceStatusHid = "";
            string strDeviceStatusMouse = "";
            string strDeviceStatusKeyboard = "";
            string strDeviceStatusUSB = "";
            string strDeviceStatusOther = "";
            try
            {
                string namespaceQuery = "select * from Win32_PnPEntity";
                using (var searcher = new ManagementObjectSearcher(namespaceQuery))
                using (var results = searcher.Get())
                foreach ( var os in results )
                using (os)
                {
                    // Holds the block for the current device. It is appended to one of the group
                    // strings below, so devices with the same name end up together no matter what
                    // order WMI enumerates them in.
                    string _strDeviceStatus = "";
                    // Only devices whose Manufacturer exactly matches one of the two strings are
                    // reported. string.Compare is case-sensitive here, so a differently cased
                    // manufacturer is skipped.
                    if (0 == string.Compare("zenmelix", PrivateObjectToStringGet(os["Manufacturer"])) ||
                        0 == string.Compare("zenmelix UG (haftungsbeschränkt)", PrivateObjectToStringGet(os["Manufacturer"])))
                    {
                        _strDeviceStatus += "\nDevice Name : " + PrivateObjectToStringGet(os["Name"]) + "\n";
                        string sysDir = Environment.SystemDirectory;
                        // Only these three device names get a version line, read from the matching
                        // driver file under the system directory. FileVersionGet returns "---"
                        // when that file is absent.
                        if (0 == string.Compare("spacedesk Graphics Adapter", PrivateObjectToStringGet(os["Name"])))
                        {
                            _strDeviceStatus += "Version: " + FileVersionGet(sysDir + "\\drivers\\UMDF\\spacedeskDisplayUmode1_2.dll") + "\n";
                        }
                        else if (0 == string.Compare("spacedesk virtual Bus", PrivateObjectToStringGet(os["Name"])) )
                        {
                            _strDeviceStatus += "Version: " + FileVersionGet(sysDir + "\\drivers\\spacedeskDriverBus.sys") + "\n";
                        }
                        else if (0 == string.Compare("spacedesk virtual HID Device", PrivateObjectToStringGet(os["Name"])))
                        {
                            _strDeviceStatus += "Version: " + FileVersionGet(sysDir + "\\drivers\\UMDF\\spacedeskDriverHid.dll") + "\n";
                        }
                        _strDeviceStatus += "Device ID : " + PrivateObjectToStringGet(os["DeviceID"]) + "\n";
                        _strDeviceStatus += "Status : " + PrivateObjectToStringGet(os["Status"]) + "\n";
                        _strDeviceStatus += "Error Code : " + PrivateObjectToStringGet(os["ConfigManagerErrorCode"]) + "\n";
                        if (bIsWindows10)
                        {
                            _strDeviceStatus += "PNPClass : " + PrivateObjectToStringGet(os["PNPClass"]) + "\n";
                        }
                        _strDeviceStatus += "Service : " + PrivateObjectToStringGet(os["Service"]) + "\n";


                        // HardwareID is a WMI string array and is printed as one indexed line per
                        // entry, for example "HardwareID[0] : ...". A null property adds no lines.
                        object hardwareId = os["HardwareID"];
                        if (hardwareId != null)
                        {
                            string[] strHardwareIDs = (string[])hardwareId;
                            for (int i = 0; i < strHardwareIDs.Length; i++)
                            {
                                _strDeviceStatus += "HardwareID[" + i.ToString() + "] : " + strHardwareIDs[i] + "\n";
                            }
                        }
                        // The name chain here must match the order of the group strings that are
                        // concatenated after the loop, so that each device lands in its intended
                        // section.
                        if (0 == string.Compare("spacedesk Graphics Adapter", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatus += _strDeviceStatus;
                        }
                        else if (0 == string.Compare("spacedesk virtual Bus", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatusBus += _strDeviceStatus;
                        }
                        else if (0 == string.Compare("spacedesk virtual HID Device", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatusHid += _strDeviceStatus;
                        }
                        else if (0 == string.Compare("spacedesk Mouse", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatusMouse += _strDeviceStatus;
                        }
                        else if (0 == string.Compare("spacedesk Keyboard", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatusKeyboard += _strDeviceStatus;
                        }
                        else if (0 == string.Compare("spacedesk USB Display", PrivateObjectToStringGet(os["Name"])))
                        {
                            strDeviceStatusUSB += _strDeviceStatus;
                        }
                        else
                        {
                            strDeviceStatusOther += _strDeviceStatus;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends the enumeration early. The groups collected so far are still
                // assembled and returned below.
                Console.WriteLine("ERROR: PrivateDeviceDriverStatusGet exception! {0} \n", e.Message);
            }
       
            // Appends the groups after the graphics adapter text, which already sits in
            // strDeviceStatus. Empty groups add nothing.
            strDeviceStatus += strDeviceStatusBus;
            strDeviceStatus += strDeviceStatusHid;
            strDeviceStatus += strDeviceStatusMouse;
            strDeviceStatus += strDeviceStatusKeyboard;
            strDeviceStatus += strDeviceStatusUSB;
            strDeviceStatus += strDeviceStatusOther;

            return strDeviceStatus;
        }

        /// <summary>
        /// Reports the kernel-mode and user-mode hook components. Description, version and service
        /// status, type and start mode are shown for the kernel driver, and description, version
        /// and presence for the user-mode DLL.
        /// </summary>
        public static string LegacyDriverStatusGet()
        {
            string strDeviceStatus = "\nspacedesk DRIVERS\n------------------------- \n";
            using ServiceController serviceController = new ServiceController("spacedeskHookKmode");
            try
            {
                // Reused as the text for each of the three switches below. A value that matches no
                // case, such as a combined ServiceType flag value, leaves it holding the text from
                // the previous switch.
                string _status = "not found!";

                strDeviceStatus += "Driver name: spacedeskHookKmode\n";

                string _strPath = Environment.SystemDirectory + "\\drivers\\spacedeskHookKmode.sys";
                // The service is queried only when the driver file exists. Otherwise only "Status:
                // not found!" is written for the kernel driver.
                if (File.Exists(_strPath))
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(_strPath);
                    strDeviceStatus += "Description: " + myFileVersionInfo.FileDescription + "\n";
                    strDeviceStatus += "Version: " + myFileVersionInfo.FileVersion + "\n";


                    // Reading Status throws if no service with this name exists. The catch then
                    // returns the text built so far, and the user-mode section is skipped.
                    switch (serviceController.Status)
                    {
                        case ServiceControllerStatus.Running:
                            _status = "Running";
                            break;
                        case ServiceControllerStatus.Stopped:
                            _status = "Stopped";
                            break;
                        case ServiceControllerStatus.StopPending:
                            _status = "StopPending";
                            break;
                        case ServiceControllerStatus.StartPending:
                            _status = "StartPending";
                            break;
                        case ServiceControllerStatus.ContinuePending:
                            _status = "ContinuePending";
                            break;
                        case ServiceControllerStatus.PausePending:
                            _status = "PausePending";
                            break;
                        case ServiceControllerStatus.Paused:
                            _status = "Paused";
                            break;
                    }
                    strDeviceStatus += "Status: " + _status + "\n";

                    switch (serviceController.ServiceType)
                    {
                        case ServiceType.KernelDriver:
                            _status = "KernelDriver";
                            break;
                        case ServiceType.FileSystemDriver:
                            _status = "FileSystemDriver";
                            break;
                        case ServiceType.Adapter:
                            _status = "Adapter";
                            break;
                        case ServiceType.RecognizerDriver:
                            _status = "RecognizerDriver";
                            break;
                        case ServiceType.Win32OwnProcess:
                            _status = "Win32OwnProcess";
                            break;
                        case ServiceType.Win32ShareProcess:
                            _status = "Win32ShareProcess";
                            break;
                        case ServiceType.InteractiveProcess:
                            _status = "InteractiveProcess";
                            break;
                    }
                    strDeviceStatus += "Service Type: " + _status + "\n";

                    switch (serviceController.StartType)
                    {
                        case ServiceStartMode.Boot:
                            _status = "Boot";
                            break;
                        case ServiceStartMode.System:
                            _status = "System";
                            break;
                        case ServiceStartMode.Automatic:
                            _status = "Automatic";
                            break;
                        case ServiceStartMode.Manual:
                            _status = "Manual";
                            break;
                        case ServiceStartMode.Disabled:
                            _status = "Disabled";
                            break;
                    }
                    strDeviceStatus += "Start Type: " + _status + "\n";
                }
                else
                {
                    strDeviceStatus += "Status: " + _status + "\n";
                }

                strDeviceStatus += "\nDriver name: spacedeskHookUmode\n";
                // The user-mode component is checked by file presence alone in the system
                // directory, without any service query.
                _strPath = Environment.SystemDirectory + "\\spacedeskHookUmode.dll";
                if (File.Exists(_strPath))
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(_strPath);

                    strDeviceStatus += "Description: " + myFileVersionInfo.FileDescription + "\n";
                    strDeviceStatus += "Version: " + myFileVersionInfo.FileVersion + "\n";
                    strDeviceStatus += "Status: found \n";
                }
                else
                {
                    strDeviceStatus += "Status: not found!\n";
                }
            }
            catch
            {
                Console.WriteLine("ERROR: LegacyDriverStatusGet exception! \n");
            }

            return strDeviceStatus;
        }

        /// <summary>
        /// Starts a process and returns "" when not waiting, the exit code as a string when
        /// bWaitForExit is true, or null if starting or waiting throws. For example, a waited
        /// process that exits with 3 returns "3".
        /// </summary>
        public static string CommandProcessExecute(string strFilename, string strArguments, bool bCmdWindowHidden=true, bool bWaitForExit=false , bool bElevated = false)
        {
            try
            {
                string _strRetValue = "";

                Process        proc    = new Process();
                ProcessStartInfo procInfo = new ProcessStartInfo();

                procInfo.WindowStyle     = bCmdWindowHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
                procInfo.FileName        = strFilename;
                procInfo.Arguments       = strArguments;
                // Elevation needs shell execute with the "runas" verb. Non-elevated runs start the
                // executable directly with an empty verb.
                procInfo.UseShellExecute = bElevated;
                procInfo.Verb = bElevated ? "runas" : string.Empty;

                // A hidden window is requested both through WindowStyle and CreateNoWindow. Which
                // of the two applies depends on whether shell execute is in use.
                procInfo.CreateNoWindow  = bCmdWindowHidden;
                procInfo.RedirectStandardOutput = false;
                proc.StartInfo = procInfo;


                proc.Start();
                if ( bWaitForExit )
                {
                    proc.WaitForExit();
                    _strRetValue = proc.ExitCode.ToString();
                }
                // Close only releases this Process object's handle. A process that was not waited
                // for keeps running.
                proc.Close();
                return _strRetValue;
            }
            catch
            {
                Console.WriteLine("PrivateCommandProcessExecute exception!" + strFilename + "   " + strArguments + " \n");
                return null;        
            }
        }

        /// <summary>
        /// Strings of 38 characters or fewer, and null, are returned unchanged. Longer strings lose
        /// everything up to and including the first " | ". For example, "Tablet | " followed by a
        /// 36-character id returns just the id.
        /// </summary>
        public static string ClientIDStringGetWithoutPrefix(string strClient)
        {
            string _strClientWithoutPrefix = strClient;
            if (null != strClient && 38 < strClient.Length)
            {
                int i = strClient.IndexOf(" | ");
                _strClientWithoutPrefix = strClient.Substring(i + 3);
            }

            return _strClientWithoutPrefix;
        }


        /// <summary>
        /// Converts a WMI or registry value to text and maps null to the literal "not found!" used
        /// throughout the reports.
        /// </summary>
        private static string PrivateObjectToStringGet(object MgmtObj)
        {
            if (null != MgmtObj)
            {
                return MgmtObj.ToString();
            }
            else return "not found!";
        }

        /// <summary>
        /// Names starting with "Wall" are resolved by wall index across all settings subkeys. Any
        /// other name is checked directly through its Volatile connected-status value.
        /// </summary>
        public static bool IsDisplayConnected(string strClientIdentification)
        {
            bool _bIsConnected = false;
            if (0 == string.Compare("Wall", 0,
                                     strClientIdentification, 0, 4))
            {
                // The text after "Wall" must be an integer. For example, "Wall2" gives 2. A
                // non-numeric suffix makes Int32.Parse throw, and nothing in this method catches
                // it.
                int clientWallIndex = Int32.Parse(strClientIdentification.Substring(4));
                // The settings key is opened twice, once for the names and once for the count. The
                // loop assumes both describe the same set of subkeys.
                string[] strSubKeyNames = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).GetSubKeyNames();
                int subKeyCount = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).SubKeyCount;

                for (int i = 0; i < subKeyCount; i++)
                {
                    // Subkeys whose names do not start with "Wall" are the ones examined. Each
                    // one's wall index is compared with the requested index, and the first match
                    // whose Volatile status reads "1" ends the search with true.
                    if (0 != string.Compare("Wall", 0, strSubKeyNames[i], 0, 4))
                    {
                        object obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyNames[i], SCConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                        if ((null != obj) && (clientWallIndex == Int32.Parse(obj.ToString())))
                        {
                            object obj2 = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyNames[i] + "\\Volatile", SCConstants.SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS);
                            if ((null != obj2) && ("1" == obj2.ToString()))
                            {
                                _bIsConnected = true;
                                break;
                            }
                        }
                    }
                }

            }
            else
            {
                string _strConnected =        VolatileValueGet (strClientIdentification, SCConstants.SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS);
                // Only "0" and an empty result count as disconnected. VolatileValueGet returns ""
                // for a missing value, so any other text, such as "1", means connected.
                _bIsConnected =               ("0" == _strConnected || "" == _strConnected) ? false : true;
            }
            return _bIsConnected;
        }

        /// <summary>
        /// Reads a value from the client's Volatile subkey. If it is absent, the client's wall
        /// index is used to try "Wall&lt;index&gt;\Volatile" instead. The result is "" when nothing
        /// is found or anything throws.
        /// </summary>
        public static string VolatileValueGet(string strClientIdentification, string strValueName)
        {
            try
            {
                string subKeyName = strClientIdentification + "\\Volatile";
                object obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + subKeyName, strValueName);
                if (null == obj)
                {
                    object objWall = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientIdentification, SCConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                    if (null != objWall)
                    {
                        //try one more for wall
                        string strWallClient = "Wall" + objWall.ToString() + "\\Volatile";
                        obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strWallClient, strValueName);
                    }
                }


                // The adapter LUID value is read as a string array and only its first element is
                // returned. Any other value is returned through ToString.
                if (SCConstants.SP_CONST_REGISTRY_VALUE_ADAPTER_LUID == strValueName)
                {
                    return (null == obj) ? "" : ((string[])obj)[0].ToString();
                }
                else
                {
                    return (null == obj) ? "" : obj.ToString();
                }
            }
            catch
            {
                Console.WriteLine("SVSettings.PrivateVolatileValueGet exception!");
                return "";
            }
        }

        /// <summary>
        /// True only when the settings subkey named after the prefix-stripped client id has a
        /// non-empty client description value.
        /// </summary>
        public static bool IsClientIDString(string strSubKeyName)
        {
            string strClientIdentification = ClientIDStringGetWithoutPrefix(strSubKeyName);
            object obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientIdentification, SCConstants.SP_CONST_REGISTRY_VALUE_CLIENT_DESCRIPTION);
            if ((null != obj) && (0 < obj.ToString().Length))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A subkey is accepted if it is a client id, one of the two connection leaf names, or a
        /// key holding both width and height values. Names are compared case-sensitively.
        /// </summary>
        public static bool IsSubItemValid(string strSubKeyName)
        {
            if (SCUtilConsole.IsClientIDString(strSubKeyName) ||
                ( 0 == string.Compare(SCConstants.SP_CONST_LEAF_CONNECTIONS_ACTIVE,   strSubKeyName) ) ||
                ( 0 == string.Compare(SCConstants.SP_CONST_LEAF_CONNECTIONS_INACTIVE, strSubKeyName) ))
            {
                return true;
            }
            else
            {
                if (null != SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyName, SCConstants.SP_CONST_REGISTRY_VALUE_WIDTH) &&
                    null != SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyName, SCConstants.SP_CONST_REGISTRY_VALUE_HEIGHT))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Scans every settings subkey for Volatile\ClientConnected equal to "1". Returns true if
        /// at least one matches, and false if none match or an exception occurs.
        /// </summary>
        public static bool HasClientConnected()
        {
            bool _bIsConnected = false;
            try
            { 
                int subKeyCount = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).SubKeyCount; 
                int connectedCount = 0;

                string[] strSubKeyNames = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).GetSubKeyNames();
                // Sized to the subkey count, which is the largest possible number of connected
                // entries.
                string[] strConnectedTable = new string[subKeyCount];

                for (int i = 0; i < subKeyCount; i++)
                {
                    string subKeyName = SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyNames[i] + "\\Volatile";
                    object obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, subKeyName, "ClientConnected");
                    if ((null  != obj) && ("1" == obj.ToString()))
                    {
                        strConnectedTable[connectedCount] = strSubKeyNames[i];
                        connectedCount++;
                    }
                }
                _bIsConnected = (0 < connectedCount) ? true : false;
            }
            catch
            {
                Console.WriteLine("ERROR: PrivateClientConnectionGet exception!");
            }
            return _bIsConnected; 
        }

        /// <summary>
        /// Produces "Connection Count: N" followed by one indented line per connected client, such
        /// as "Tablet  (1920 x 1080)". On an exception, the text built so far is returned.
        /// </summary>
        public static string ClientConnectionStringListGet()
        {
            string strConnectionState = "";
            try
            {
                int subKeyCount = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).SubKeyCount;
                int connectedCount = 0;

                string[] strSubKeyNames = SCUtilRegistry.RegistryKeyGet(SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, true).GetSubKeyNames();
                string[] strConnectedTable = new string[subKeyCount];

                for (int i = 0; i < subKeyCount; i++)
                {
                    string subKeyName = SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strSubKeyNames[i] + "\\Volatile";
                    object obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, subKeyName, "ClientConnected");
                    if ((null != obj) && ("1" == obj.ToString()))
                    {
                        strConnectedTable[connectedCount] = strSubKeyNames[i];
                        connectedCount++;
                    }
                }
                
                // The count includes every client whose ClientConnected value is "1". Clients
                // missing a description, width or height are counted here but have no line below.
                strConnectionState += "Connection Count: " + connectedCount.ToString() + "\n";

                for (int i = 0; i < connectedCount; i++)
                {
                    string subKeyName = SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strConnectedTable[i];
                    object objDesc      = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, subKeyName, "ClientDescription");
                    object objW         = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, subKeyName, "Width");
                    object objH         = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, subKeyName, "Height");
                    if ((null != objDesc) && (null != objW) && (null != objH))
                    {
                        strConnectionState += "        " + objDesc.ToString() + "  (" + objW.ToString() + " x " + objH.ToString() + ")\n";
                    }
                }
            }
            catch
            {
                Console.WriteLine("ERROR: ClientConnectionStringListGet exception!");
            }
            return strConnectionState;
        }

        /// <summary>
        /// True only when the service reports Running. Pending states, a missing service, or any
        /// exception give false.
        /// </summary>
        public static bool IsSpacedeskServerStarted()
        {
            bool bIsStarted = false;
            using ServiceController serviceController = new ServiceController("spacedeskService");
            try
            {
                if (ServiceControllerStatus.Running == serviceController.Status)
                {
                    bIsStarted = true;
                }
            }
            catch
            {
                Console.WriteLine("ERROR: IsSpacedeskServerStarted exception! \n");
            }

            return bIsStarted;
        }

        /// <summary>
        /// Starts the service only from Stopped and stops it only from Running, so calls made in
        /// any other state do nothing. Each transition waits up to 2000 ms.
        /// </summary>
        public static void spacedeskServerStartStop(bool bStart)
        {
            try
            {
                using ServiceController serviceController = new ServiceController("spacedeskService");
                if (bStart)
                {
                    if (ServiceControllerStatus.Stopped == serviceController.Status)
                    {
                        var timeout = TimeSpan.FromMilliseconds(2000);
                        serviceController.Start();
                        // WaitForStatus throws if the state is not reached within the timeout. The
                        // catch below logs this and returns, and the service may still finish the
                        // transition later.
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                }
                else
                {
                    if (ServiceControllerStatus.Running == serviceController.Status)
                    {
                        var timeout = TimeSpan.FromMilliseconds(2000);
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                }
            }
            catch
            {
                Console.WriteLine("ERROR: spacedeskServerStartStop exception! \n");
            }
        }

        /// <summary>
        /// Returns the file's version resource string, or "---" when the path does not exist.
        /// </summary>
        public static string FileVersionGet(string strPath)
        {
            if (File.Exists(strPath))
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(strPath);
                return myFileVersionInfo.FileVersion;
            }
            return "---";
        }

        /// <summary>
        /// Returns one line, "&lt;name&gt; Status: &lt;state&gt; \n", for the named service. If
        /// reading its status throws, for example because no such service exists, it returns "".
        /// </summary>
        public static string IncompatibleDisplayHookDriverCheck(string strIncompatibleDriverName)
        {
            string strStatus = "";
            try
            {
                using ServiceController serviceController = new ServiceController(strIncompatibleDriverName);
                if (null != serviceController)
                {
                    switch (serviceController.Status)
                    {
                        case ServiceControllerStatus.Stopped:
                            strStatus += strIncompatibleDriverName + " Status: Stopped \n";
                            break;
                        case ServiceControllerStatus.StartPending:
                            strStatus += strIncompatibleDriverName + " Status: StartPending \n";
                            break;
                        case ServiceControllerStatus.StopPending:
                            strStatus += strIncompatibleDriverName + " Status: StopPending \n";
                            break;
                        case ServiceControllerStatus.Running:
                            strStatus += strIncompatibleDriverName + " Status: Running \n";
                            break;
                        case ServiceControllerStatus.ContinuePending:
                            strStatus += strIncompatibleDriverName + " Status: ContinuePending \n";
                            break;
                        case ServiceControllerStatus.PausePending:
                            strStatus += strIncompatibleDriverName + " Status: PausePending \n";
                            break;
                        case ServiceControllerStatus.Paused:
                            strStatus += strIncompatibleDriverName + " Status: Paused \n";
                            break;
                    }
                }
                return strStatus;
            }
            catch
            {
                return strStatus;
            }
        }

        /// <summary>
        /// Shows a registry value in a WPF text box. An empty key name reads from the settings
        /// root, and a non-empty one reads from that subkey. The return value tells whether the
        /// value existed, and the box is cleared when it did not.
        /// </summary>
        public static bool SettingsTextBoxUpdate(string RegistryKeyName, string RegistryValueName, System.Windows.Controls.TextBox WndTextBox)
        {
            object obj=null;
            if (0 == RegistryKeyName.Length)
            {
                obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS, RegistryValueName);
            }
            else
            {
                obj = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SCConstants.SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + RegistryKeyName, RegistryValueName);
            }

            WndTextBox.Text = (null == obj) ? "" : obj.ToString();
            
            return (null == obj) ? false : true;
        }
    }

    /// <summary>
    /// Kinds of change notification. The numeric values are explicit and 2 is not assigned, so code
    /// that stores or compares these as numbers must use the values listed here.
    /// </summary>
    public enum ChangeNotifierType
    {
        RegistryChange = 0,
        NetworkChange = 1,
        ServerStatusChange = 3,
        None = 4
    }
}
