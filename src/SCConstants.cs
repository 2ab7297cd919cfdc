using System.IO;

namespace spacedeskConsole
{
    class SCConstants
    {
        // Item constants
        public static double SC_CONST_GRID_WIDTH_MIN = 200.0;
        /// <summary>
        /// Upper bound for a wall index read from or written to the WallIndex registry value.
        /// </summary>
        public static int SC_CONST_WALL_INDEX_MAX = 100;
        public static double SP_CONST_VALUE_DEFAULT_WALL_WIDTH = 3840;
        public static double SP_CONST_VALUE_DEFAULT_WALL_HEIGHT = 2160;
        public static double SP_CONST_VALUE_DEFAULT_RECT_WALL_WIDTH = 344;
        public static double SP_CONST_VALUE_DEFAULT_RECT_WALL_HEIGHT = 188;

        /// <summary>
        /// Windows 10 build numbers compared against the running OS build to gate features.
        /// </summary>
        public static int SC_CONST_WINDOWS10_BUILD_14393_VER_1607_RS1 = 14393;
        public static int SC_CONST_WINDOWS10_BUILD_16299_VER_1709_RS3 = 16299;

        public static string SP_CONST_URL_SPACEDESK_WEBSITE = @"https://displayserver.example";
        public static string SP_CONST_URL_SPACEDESK_DOWNLOAD_WEBSITE = SP_CONST_URL_SPACEDESK_WEBSITE + @"/#download";
        /// <summary>
        /// Subkey paths without a hive; the caller chooses the base key when opening them.
        /// </summary>
        public static string SP_CONST_REGISTRY_PATH_SOFTWARE_ZENMELIX = @"SOFTWARE\zenmelix";
        public static string SP_CONST_REGISTRY_PATH_SPACEDESK_SETTINGS = @"SOFTWARE\zenmelix\spacedesk";
        public static string SP_CONST_REGISTRY_PATH_SPACEDESKSERVICE = @"SYSTEM\CurrentControlSet\Services\spacedeskService";
        public static string SP_CONST_REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK = @"SOFTWARE\zenmelix\spcdsk";
        public static string SP_CONST_REGISTRY_PATH_SOFTWARE_CONNECTORS_V3DDK = @"SOFTWARE\zenmelix\v3DDK";

        /// <summary>
        /// Unlike the other registry paths this one carries the HKLM prefix, which suits REG
        /// command lines but not a relative subkey open.
        /// </summary>
        public static string SP_CONST_REGISTRY_PATH_GRAPHICSDRIVER = @"HKLM\SYSTEM\CurrentControlSet\Control\GraphicsDrivers";
        public static string SP_CONST_SPCDSK_CONNECTORS_ADAPTER0 = SP_CONST_REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK + @"\ConnectorsAdapter0";
        public static string SP_CONST_SERVICE_NAME_SPACEDESK = "spacedeskService";
        public static string SP_CONST_DRIVER_NAME_SPACEDESK_HOOKKMODE = "spacedeskHookKmode";
        public static string SP_CONST_DRIVER_NAME_SPACEDESK_HOOKUMODE = "spacedeskHookUmode";
        public static string SP_CONST_EXE_SPACEDESK_CONSOLE = "spacedeskConsole.exe";
        public static string SP_CONST_EXE_SPACEDESK_TRAY = "spacedeskServiceTray.exe";
        public static string SP_CONST_EXE_SPACEDESK_SERVICE = "spacedeskService.exe";
        public static string SP_CONST_DLL_SPACEDESK_IDDCX_10 = "spacedeskDisplayUmode1_0.dll";
        public static string SP_CONST_DLL_SPACEDESK_IDDCX_12 = "spacedeskDisplayUmode1_2.dll";
        public static string SP_CONST_DLL_SPACEDESK_HID = "spacedeskDriverHid.dll";
        public static string SP_CONST_SYS_SPACEDESK_BUS = "spacedeskDriverBus.sys";
        public static string SP_CONST_SYS_SPACEDESK_AUDIO = "spacedeskDriverAudio.sys";
        public static string SP_CONST_SYS_SPACEDESK_MOUSE = "spacedeskKtmInputMouse.sys";
        public static string SP_CONST_SYS_SPACEDESK_HOOKKMODE = "spacedeskHookKmode.sys";
        public static string SP_CONST_DLL_SPACEDESK_HOOKUMODE = "spacedeskHookUmode.dll";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_IDDCX = "spacedesk Graphics Adapter";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_BUS = "spacedesk virtual Bus";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_HID = "spacedesk virtual HID Device";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_MOUSE = "spacedesk Mouse";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_USB_DISPLAY = "spacedesk USB Display";
        public static string SP_CONST_SPACEDESK_DEVICE_NAME_AUDIO_RENDER = "spacedesk virtual Speaker";
        // Registry value names
        public static string SP_CONST_REGISTRY_VALUE_SERVER_START_TYPE = "ServerStartType";
        public static string SP_CONST_REGISTRY_VALUE_ANDROID_USB_CONTROL = "AndroidUsbControlEnabled";
        public static string SP_CONST_REGISTRY_VALUE_DIAGNOSTIC_ENABLED = "DiagnosticEnabled";
        public static string SP_CONST_REGISTRY_VALUE_VIDEOWALL_ENABLED = "VideoWallEnabled";
        public static string SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY = "VideoWallDisconnectDelay";
        public static string SP_CONST_REGISTRY_VALUE_DISCONNECT_DELAY = "DisconnectDelay";
        public static string SP_CONST_REGISTRY_VALUE_ADAPTER_LUID = "AdapterLUID";
        public static string SP_CONST_REGISTRY_VALUE_TARGET_ID = "VideoPresentTargetID";
        public static string SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS = "ClientConnected";
        public static string SP_CONST_REGISTRY_VALUE_WALLINDEX = "WallIndex";
        public static string SP_CONST_REGISTRY_VALUE_WIDTH = "Width";
        public static string SP_CONST_REGISTRY_VALUE_HEIGHT = "Height";
        public static string SP_CONST_REGISTRY_VALUE_ORIGIN_X = "OriginX";
        public static string SP_CONST_REGISTRY_VALUE_ORIGIN_Y = "OriginY";
        public static string SP_CONST_REGISTRY_VALUE_ROTATION = "Rotation";
        public static string SP_CONST_REGISTRY_VALUE_SUBSAMPLING = "CompressionSubSampling";
        public static string SP_CONST_REGISTRY_VALUE_CONTRAST = "Contrast";
        public static string SP_CONST_REGISTRY_VALUE_BRIGHTNESS = "Brightness";
        public static string SP_CONST_REGISTRY_VALUE_QUALITY = "CompressionQuality";
        public static string SP_CONST_REGISTRY_VALUE_CLIENT_DESCRIPTION = "ClientDescription";
        public static string SP_CONST_REGISTRY_VALUE_ENCODING_TYPE = "EncodingType";
        public static string SP_CONST_REGISTRY_VALUE_MIRRORFLIP = "MirrorFlip";
        public static string SP_CONST_REGISTRY_VALUE_FPS = "FramesPerSec";
        public static string SP_CONST_REGISTRY_VALUE_AUDIO_CLIENT_CONNECTED = "AudioClientConnected";
        public static string SP_CONST_REGISTRY_VALUE_NAME_DISCONNECT_REASON = "DisconnectReason";
        public static string SP_CONST_REGISTRY_VALUE_CONNECTED_DATE = "ConnectionDate";
        public static string SP_CONST_REGISTRY_VALUE_CONNECTED_TIME = "ConnectionTime";
        public static string SP_CONST_REGISTRY_VALUE_DISCONNECTED_TIME = "DisconnectionTime";

        /// <summary>
        /// Two value names describe desktop status; code reading it must know which of the two a
        /// given key carries.
        /// </summary>
        public static string SP_CONST_REGISTRY_VALUE_CLIENT_DESKTOP_STATUS = "DisplayMode";
        public static string SP_CONST_REGISTRY_VALUE_CLIENT_DESKTOP_STATUS0 = "DesktopStatus";

        // Mode
        public static string SP_CONST_MODE_EXTENSION = "Extension";
        public static string SP_CONST_MODE_DUPLICATION = "Duplication";
        public static string SP_CONST_MODE_DETACHED = "Detached";
        /// <summary>
        /// Display text for the mode, compared as a string, so changing wording changes matching
        /// too.
        /// </summary>
        public static string SP_CONST_MODE_VIDEOWALL = "Wall mode";
        public static string SP_CONST_MODE_DISCONNECTED = "Disconnected";

        // Backup/Restore settings
        public static string SP_CONST_REGISTRY_EXPORTED_FILE_NAME = "spacedeskConnectionSettings.reg";
        /// <summary>
        /// Full hive name as the REG EXPORT command expects, not a path relative to a base key.
        /// </summary>
        public static string SP_CONST_REGISTRY_EXPORT_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\zenmelix";

        // Leaf names
        public static string SP_CONST_LEAF_MAIN_CONTROL = "CONTROL";
        public static string SP_CONST_LEAF_MAIN_NETWORK = "NETWORK";
        public static string SP_CONST_LEAF_MAIN_DIAGNOSTICS = "DIAGNOSTICS";
        public static string SP_CONST_LEAF_SUB_NETWORK_INTERFACES = "Adapter Interfaces";
        /// <summary>
        /// The trailing space is part of the leaf text, so comparisons against this string must
        /// keep it.
        /// </summary>
        public static string SP_CONST_LEAF_SUB_CONNECTIONS_ACTIVE = "Connections Active ";
        public static string SP_CONST_LEAF_SUB_CONNECTIONS_PREVIOUS = "Connections Previous (disconnected)";
        public static string SP_CONST_LEAF_SUB_VIDEOWALLS = "Video Wall";
        public static string SP_CONST_LEAF_SUB_INCOMPATIBLE_PRODUCTS = "Incompatible Software";
        public static string SP_CONST_LEAF_SUB_FIREWALL_PRODUCTS = "Third Party Security Products";
        public static string SP_CONST_LEAF_SUB_TROUBLESHOOT = "Troubleshoot";

        public static string SP_CONST_PATH_ICON_COMPUTER = "Images/computerlogo.png";
        public static string SP_CONST_PATH_ICON_CLIENT = "Images/extension_logo.png";
        public static string SP_CONST_PATH_ICON_CLIENT_CONNECTED = "Images/connected_extension_logo.png";
        public static string SP_CONST_PATH_ICON_WALL = "Images/wall_logo.png";
        public static string SP_CONST_PATH_ICON_DISCONNECTED = "Images/disconnected.png";
        public static string SP_CONST_PATH_ICON_WIFI = "Images/wifi-logo.png";
        public static string SP_CONST_PATH_ICON_NETWORK = "Images/network-interface.png";
        public static string SP_CONST_PATH_ICON_DIAGNOSTIC = "Images/diagnostic.png";
        public static string SP_CONST_PATH_ICON_CLIENT_AUDIO = "Images/speaker-logo.png";

        // Debug Option Commands - Start
        public static string SP_CMD_SERVER_DEBUG_TRACE_ON =
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelAL /t REG_DWORD /d 3 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSE /t REG_DWORD /d 131 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSN /t REG_DWORD /d 67 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSC /t REG_DWORD /d 1114883 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevel /t REG_DWORD /d 1 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelST /t REG_DWORD /d 17 /f\n" +
            "REG ADD HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSLI /t REG_DWORD /d 1 /f\n";
        /// <summary>
        /// Must delete exactly the value names added by the trace-on command, or leftover debug
        /// levels stay under the service key.
        /// </summary>
        public static string SP_CMD_SERVER_DEBUG_TRACE_OFF =
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelAL /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSE /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSN /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSC /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevel /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelST /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Services\\spacedeskService /v DebugLevelSLI /f\n";

        // PATH
        public static string SP_PATH_PUBLIC = @"C:\Users\Public\";
        public static string SP_PATH_DOWNLOAD_DEFAULT = SP_PATH_PUBLIC + @"Downloads";
        public static string SP_PATH_DEBUGVIEW_EXE = SP_PATH_DOWNLOAD_DEFAULT + @"\DebugView\Dbgview.exe";
        public static string SP_PATH_DEBUGVIEW_LOG = SP_PATH_DOWNLOAD_DEFAULT + @"\Debugview.log";
        public static string SP_CONST_XML_FILE_PATH = SP_PATH_PUBLIC + @"spacedesklist.xml";
        public static string SP_CONST_XML_OLDFILE_PATH = SP_PATH_PUBLIC + @"sp_videowall.xml";
        public static string SP_CONST_XML_OLDFILE_PATH2 = SP_PATH_PUBLIC + @"sp_connectionlist.xml";
        public static string SP_WPP_LOGFILE_NAME_IDDCX = SP_PATH_PUBLIC + @"spacedeskIddCxDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_IDDCX_WIN = SP_PATH_PUBLIC + @"WindowsIddCxDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_BUS = SP_PATH_PUBLIC + @"spacedeskBUSDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_HID = SP_PATH_PUBLIC + @"spacedeskHIDDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_AUDIO = SP_PATH_PUBLIC + @"spacedeskAudioDriver.etl";
        public static string SP_LOGFILE_SPACEDESKSETUP = SP_PATH_PUBLIC + @"spacedeskSetup.log";
        /// <summary>
        /// XX and YYYY are placeholder text within the file name, not substituted here.
        /// </summary>
        public static string SP_SPACEDESK_WIN10_MSI_NAME = @"spacedesk_driver_Win_10_XX_vYYYY_BETA.msi";
        public static string SP_LOGFILE_SPACEDESK_DIAG = "spacedeskDiag.txt";

        /// <summary>
        /// The drive root is taken from the system directory, so on a machine installed to D: this
        /// yields D:\Windows\system32\logman.exe; it assumes the Windows folder sits directly under
        /// that root.
        /// </summary>
        public static string SP_BIN_LOGMAN = Path.GetPathRoot(System.Environment.SystemDirectory) + @"Windows\system32\logman.exe";
        public static string SP_BIN_DXDIAG = Path.GetPathRoot(System.Environment.SystemDirectory) + @"Windows\system32\dxdiag.exe";
        public static string SP_LOG_PATH_SETUPAPIDEV = Path.GetPathRoot(System.Environment.SystemDirectory) + @"Windows\INF\setupapi.dev.log";
        public static string SP_PATH_MINIDUMP = Path.GetPathRoot(System.Environment.SystemDirectory) + @"Windows\Minidump";

        // Windows event trace for spacedesk driver use wpp
        public static string SP_CMD_WPP_TRACE_ON_IDDCX = @"create trace IDDCXTrace -o " + SP_WPP_LOGFILE_NAME_IDDCX + " -ets -ow -mode sequential -p {5ddc8611-bcd7-49f6-a44e-29ddc9e028a4} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_IDDCX_WIN = @"create trace WinIDDCXTrace -o " + SP_WPP_LOGFILE_NAME_IDDCX_WIN + " -ets -ow -mode sequential -p {D92BCB52-FA78-406F-A9A5-2037509FADEA} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_BUS = @"create trace BUSTrace -o " + SP_WPP_LOGFILE_NAME_BUS + " -ets -ow -mode sequential -p {06387C06-0B22-47DB-A877-A90CC880EF07} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_HID = @"create trace HIDTrace -o " + SP_WPP_LOGFILE_NAME_HID + " -ets -ow -mode sequential -p {453bf499-835f-42ca-8a67-a9aa549a185b} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_AUDIO = @"create trace AudioTrace -o " + SP_WPP_LOGFILE_NAME_AUDIO + " -ets -ow -mode sequential -p {0F037BF4-C7C2-4A49-BECC-7B8DF2BE6739} 0xFFFFFFFF 0xFF";

        /// <summary>
        /// Each stop command must name the same session as its create command, so renaming a trace
        /// session means changing both strings together.
        /// </summary>
        public static string SP_CMD_WPP_TRACE_OFF_IDDCX = @"-stop IDDCXTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_IDDCX_WIN = @"-stop WinIDDCXTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_BUS = @"-stop BUSTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_HID = @"-stop HIDTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_AUDIO = @"-stop AudioTrace -ets";
        // Debug Option Commands - End

        // Command line
        public static string SP_CMD_DISPLAY_SETTINGS_CLEAR =
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers\\Connectivity /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers\\Configuration /f\n";

        public static string SP_CMD_SERVER_STARTMODE_AUTO = @"sc config spacedeskService start=auto";
        public static string SP_CMD_SERVER_STARTMODE_MANUAL = @"sc config spacedeskService start=demand";
        /// <summary>
        /// The trailing space is required because a service name is appended to this prefix.
        /// </summary>
        public static string SP_CMD_SC_STOP = @"sc stop ";
        /// <summary>
        /// The trailing space is required because a service name is appended to this prefix.
        /// </summary>
        public static string SP_CMD_SC_DELETE = @"sc delete ";


        // OEM Bypass.
        public static string SP_CONST_DRIVER_SPLASHTOP1 = "lci_proxykmd";
        public static string SP_CONST_DRIVER_SPLASHTOP2 = "lci_proxywddm";
        public static string SP_CONST_DRIVER_OSBASE = "ddkmd";
        public static string SP_CONST_SERVICE_OSBASE = "ddmgr";
        public static string SP_CONST_SERVICE_MCT = "MCTDesktopSvr";
        public static string SP_CONST_DRIVER_MCT1 = "mctkmd";
        public static string SP_CONST_DRIVER_MCT2 = "mctkmdldr";
        public static string SP_CONST_DRIVER_FRESCOLOGIC = "FLxHCIv";
        public static string SP_CONST_SERVICE_DISPLAYLINK = "DisplayLinkService";
        public static string SP_CONST_DRIVER_DISPLAYLINK1 = "dlkmd";
        public static string SP_CONST_DRIVER_DISPLAYLINK2 = "dlkmdldr";
        public static string SP_CONST_SERVICE_NVIDIASHADOWPLAY = "nvsphelper64";
        public static string SP_CONST_SERVICE_VIRTUALDESKTOP = "VirtualDesktop.Streamer";
        public static string SP_CONST_SERVICE_DEBUGVIEW = "Dbgview";
        // Process Names
        public static string SP_CONST_PROC_NAME_DBGVIEW = "Dbgview.exe";

        public static string SP_CONST_STR_WALL = "Wall";

        public static string SP_CONST_PROC_NAME_COMMAND_PROMPT = "cmd.exe";
        public static string SP_CONST_PROC_NAME_EXPLORER = "explorer";

        /// <summary>
        /// WMI class names of security products, passed to the query that lists installed products
        /// by category.
        /// </summary>
        public static string SP_CONST_STR_ANTIVIRUS = "AntivirusProduct";
        public static string SP_CONST_STR_FIREWALL = "FirewallProduct";
        public static string SP_CONST_STR_ANTISPYWARE = "AntiSpywareProduct";

        // URLs
        public static string SP_URL_SPACEDESK_DOWNLOAD_PAGE = SP_CONST_URL_SPACEDESK_WEBSITE + @"/downloads/";
        public static string SP_URL_SYSINTERNALS_DOWNLAOD_PATH = @"https://download.sysinternals.com/files/";
        public static string SP_URL_DEBUGVIEW_DOWNLOAD = @"https://docs.microsoft.com/en-us/sysinternals/downloads/debugview";

        /// <summary>
        /// Numeric values are stored under the DisconnectReason registry value, so existing numbers
        /// must not be renumbered; new reasons go before DisconnectReasonMax, which stays one past
        /// the last real value.
        /// </summary>
        public enum spacedeskDisconnectReason : int
        {
            None                           = 0,
            DisconnectedGracefully         = 1,
            ConnectionLost                 = 2,
            ConnectionTimedOut             = 3,
            ConnectionFailed               = 4,
            DriverUnavailable              = 5,
            IncompatibleProductDetected    = 6,
            MonitorPlugFailed              = 7,
            MonitorAdditionalUnsupported   = 8,
            AudioPlugFailed                = 9,
            ProtocolVersionMismatch        = 10,
            SystemPowerManagement          = 11,
            DisconnectReasonMax
        }


        public SCConstants()
        {

        }
    }
}
