/*
 * Collects in one static class the fixed names and commands the console shares: registry keys and
 * value names, service, driver, file and device names, tree labels, icon paths, diagnostic and
 * service-control command lines, file locations, download addresses, UI texts and the numeric
 * disconnect reasons. Most members are static fields, initialized once in declaration order when
 * the class is first used. Fields built from others must therefore stay below what they read:
 * paths from the public or Downloads folder, trace commands from log file names, addresses from
 * the site root. The four members written as properties are recomputed on every read from the
 * system and Windows folders. Names that recur in several strings, such as the service name, the
 * trace session names and the vendor key, must be changed everywhere together.
 */
using System.IO;

namespace SConsole
{
    /// <summary>
    /// Fields are static but neither const nor readonly, so the ones built from runtime values
    /// (user profile, temp path) can be computed at type initialization; any code can also assign
    /// them, and later readers then see the new value.
    /// </summary>
    class CONST
    {
        // Item constants
        public static double GRID_WIDTH_MIN = 200.0;
        public static int WALL_INDEX_MAX = 100;
        /// <summary>
        /// 3840 divided by 2160 gives the 16:9 shape of the default wall; the rect defaults, 344 by
        /// 188, are a separate pair and not in that ratio (about 1.83 to 1).
        /// </summary>
        public static double VALUE_DEFAULT_WALL_WIDTH = 3840;
        public static double VALUE_DEFAULT_WALL_HEIGHT = 2160;
        public static double VALUE_DEFAULT_RECT_WALL_WIDTH = 344;
        public static double VALUE_DEFAULT_RECT_WALL_HEIGHT = 188;

        /// <summary>
        /// Ascending build thresholds, 14393 &lt; 16299 &lt; 18362; a running build of 17763, for
        /// example, is at or above the first two and below the third, so a &gt;= test passes
        /// exactly the thresholds up to the newest one it reaches.
        /// </summary>
        public static int WINDOWS10_BUILD_14393_VER_1607_RS1 = 14393;
        public static int WINDOWS10_BUILD_16299_VER_1709_RS3 = 16299;
        public static int WINDOWS10_BUILD_18362_VER_1903_RS3 = 18362;

        /// <summary>
        /// End of the beta period; SCSettings.spacedeskHasExpired compares today against it.
        /// </summary>
        public static int SPACEDESK_EXPIRY_YEAR = 2024;
        public static int SPACEDESK_EXPIRY_MONTH = 6;
        public static int SPACEDESK_EXPIRY_DAY = 30;
        /// <summary>
        /// Connection loss delay in seconds written when the setting is missing.
        /// </summary>
        public static int SPACEDESK_DEFAULT_DISCONNECT_DELAY = 10;
        /// <summary>
        /// Kept as text because it is matched inside "address:port" end point strings.
        /// </summary>
        public static string SPACEDESK_TCP_PORT = "28252";

        public static string URL_SPACEDESK_WEBSITE = @"https://displayserver.example";
        /// <summary>
        /// Static initializers run top to bottom, so the site root must stay declared above this
        /// line; otherwise the concatenation would see null and yield only the fragment.
        /// </summary>
        public static string URL_SPACEDESK_DOWNLOAD_WEBSITE = URL_SPACEDESK_WEBSITE + @"/#download";
        /// <summary>
        /// Subkey paths without a hive prefix, to be opened under HKEY_LOCAL_MACHINE; the settings
        /// key is a child of the vendor key, and the service, server and connector keys below sit
        /// under the same parent.
        /// </summary>
        public static string REGISTRY_PATH_SOFTWARE_ZENMELIX = @"SOFTWARE\zenmelix";
        public static string REGISTRY_PATH_SPACEDESK_SETTINGS = @"SOFTWARE\zenmelix\spacedesk";
        /// <summary>
        /// The settings the service reads and the server's start type sit beside the client
        /// settings, outside the tree the console watches, which it rewrites on each page load.
        /// </summary>
        public static string REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE = REGISTRY_PATH_SOFTWARE_ZENMELIX + @"\spacedeskService";
        /// <summary>
        /// Built from REGISTRY_PATH_SOFTWARE_ZENMELIX like the service settings key above it, so
        /// both follow that field if it changes.
        /// </summary>
        public static string REGISTRY_PATH_SPACEDESK_SETTINGS_SERVER = REGISTRY_PATH_SOFTWARE_ZENMELIX + @"\spacedeskServer";
        /// <summary>
        /// Same subkey as the machine settings, opened under HKEY_CURRENT_USER for per-user options.
        /// </summary>
        public static string REGISTRY_PATH_CURRENTUSER_SPACEDESK_SETTINGS = REGISTRY_PATH_SPACEDESK_SETTINGS;
        /// <summary>
        /// The service's own key under the Services list; the debug trace scripts write their
        /// DebugLevel values into this same key in REG form (HKLM\ plus this path), so a rename
        /// must touch both.
        /// </summary>
        public static string REGISTRY_PATH_SPACEDESKSERVICE = @"SYSTEM\CurrentControlSet\Services\spacedeskService";
        public static string REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK = @"SOFTWARE\zenmelix\spcdsk";
        public static string REGISTRY_PATH_SOFTWARE_CONNECTORS_V3DDK = @"SOFTWARE\zenmelix\v3DDK";

        /// <summary>
        /// Unlike the other key paths this one carries the HKLM\ prefix, the form REG.EXE expects,
        /// so it cannot be passed unchanged to OpenSubKey on Registry.LocalMachine.
        /// </summary>
        public static string REGISTRY_PATH_GRAPHICSDRIVER = @"HKLM\SYSTEM\CurrentControlSet\Control\GraphicsDrivers";
        /// <summary>
        /// One level below REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK: that path followed by
        /// \ConnectorsAdapter0.
        /// </summary>
        public static string SPCDSK_CONNECTORS_ADAPTER0 = REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK + @"\ConnectorsAdapter0";
        /// <summary>
        /// Must equal the key name at the end of REGISTRY_PATH_SPACEDESKSERVICE and the name
        /// written into the sc config commands, which spell it out instead of using this field.
        /// </summary>
        public static string SERVICE_NAME_SPACEDESK = "spacedeskService";
        /// <summary>
        /// Contains spaces, so wherever it goes into a command line it has to be quoted to stay one
        /// argument.
        /// </summary>
        public static string SERVICE_NAME_APPLE_MOBILE_DEVICE_SERVICE = "Apple Mobile Device Service";
        /// <summary>
        /// Process name without ".exe", as Process.ProcessName reports it.
        /// </summary>
        public static string PROCESS_NAME_APPLE_MOBILE_DEVICE = "AppleMobileDeviceProcess";
        public static string PACKAGE_NAME_APPLE_ITUNES = "AppleInc.iTunes";
        public static string PACKAGE_NAME_APPLE_DEVICES = "AppleInc.AppleDevices";
        /// <summary>
        /// Each driver name is its file name without the extension: the kernel-mode one pairs with
        /// the .sys file and the user-mode one with the .dll file declared below.
        /// </summary>
        public static string DRIVER_NAME_SPACEDESK_HOOKKMODE = "spacedeskHookKmode";
        public static string DRIVER_NAME_SPACEDESK_HOOKUMODE = "spacedeskHookUmode";
        /// <summary>
        /// Bare file names with no folder; where they are looked for is decided by the code that
        /// uses them.
        /// </summary>
        public static string EXE_SPACEDESK_CONSOLE = "spacedeskConsole.exe";
        public static string EXE_SPACEDESK_TRAY = "spacedeskServiceTray.exe";
        public static string EXE_SPACEDESK_SERVICE = "spacedeskService.exe";
        public static string DLL_SPACEDESK_IDDCX_10 = "spacedeskDisplayUmode1_0.dll";
        public static string DLL_SPACEDESK_IDDCX_12 = "spacedeskDisplayUmode1_2.dll";
        public static string DLL_SPACEDESK_IDDCX_14 = "spacedeskDisplayUmode1_4.dll";
        public static string DLL_SPACEDESK_HID = "spacedeskDriverHid.dll";
        public static string SYS_SPACEDESK_BUS = "spacedeskDriverBus.sys";
        public static string SYS_SPACEDESK_AUDIO = "spacedeskDriverAudio.sys";
        public static string SYS_SPACEDESK_MOUSE = "spacedeskKtmInputMouse.sys";
        public static string SYS_SPACEDESK_HOOKKMODE = "spacedeskHookKmode.sys";
        public static string DLL_SPACEDESK_HOOKUMODE = "spacedeskHookUmode.dll";
        /// <summary>
        /// Device names as plain text; a match against names Windows reports holds only while they
        /// agree character for character, including case under an ordinal comparison.
        /// </summary>
        public static string SPACEDESK_DEVICE_NAME_IDDCX = "spacedesk Graphics Adapter";
        public static string SPACEDESK_DEVICE_NAME_BUS = "spacedesk virtual Bus";
        public static string SPACEDESK_DEVICE_NAME_HID = "spacedesk virtual HID Device";
        public static string SPACEDESK_DEVICE_NAME_MOUSE = "spacedesk Mouse";
        public static string SPACEDESK_DEVICE_NAME_USB_DISPLAY = "spacedesk USB Display";
        public static string SPACEDESK_DEVICE_NAME_AUDIO_RENDER = "spacedesk virtual Speaker";
        public static string SPACEDESK_DEVICE_NAME_ANDROID_CONTROL = "spacedesk Android Control";
        public static string SPACEDESK_DEVICE_NAME_ANDROID_USB = "spacedesk Android USB";
        /// <summary>
        /// Manufacturer names the vendor's devices report through WMI, as the older console
        /// compared them.
        /// </summary>
        public static string ZENMELIX = "zenmelix";
        /// <summary>
        /// Compared as exact strings; this one contains a non-ASCII letter, so the source file's
        /// encoding must keep it intact for a comparison to succeed.
        /// </summary>
        public static string ZENMELIX_GMBH = "zenmelix UG (haftungsbeschränkt)";
        // Registry value names
        public static string REGISTRY_VALUE_SERVER_START_TYPE = "ServerStartType";
        public static string REGISTRY_VALUE_ANDROID_USB_CONTROL = "AndroidUsbControlEnabled";
        public static string REGISTRY_VALUE_IOS_USB_CONTROL = "IosUsbControlEnabled";
        public static string REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED = "NetworkConnectionEnabled";
        public static string REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED = "EncryptionSslEnabled";
        public static string REGISTRY_VALUE_ENCRYPTION_PASSWORD = "EncryptionPassword";
        public static string REGISTRY_VALUE_APP_DEBUG_TRACE_ENABLED = "AppDebugTraceEnabled";
        public static string REGISTRY_VALUE_DIAGNOSTIC_ENABLED = "DiagnosticEnabled";
        public static string REGISTRY_VALUE_VIDEOWALL_ENABLED = "VideoWallEnabled";
        public static string REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY = "VideoWallDisconnectDelay";
        public static string REGISTRY_VALUE_DISCONNECT_DELAY = "DisconnectDelay";
        /// <summary>
        /// The service reads the loss delay in milliseconds; the value in seconds under the old
        /// name is still written beside it.
        /// </summary>
        public static string REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS = "DisconnectDelayMs";
        /// <summary>
        /// Same string as REGISTRY_VALUE_DISCONNECT_DELAY, so both fields name one registry value;
        /// with the default delay of 10 seconds that value holds 10 while the millisecond value
        /// holds 10000.
        /// </summary>
        public static string REGISTRY_VALUE_CONNECTION_LOSS_DELAY_OLD_TO_BE_REMOVED = REGISTRY_VALUE_DISCONNECT_DELAY;
        /// <summary>
        /// A DWORD of 0xFFFFFFFF means no delay limit; .NET reads it back as -1.
        /// </summary>
        public static uint REGISTRY_VALUE_INFINITE_UNSIGNED = 0xFFFFFFFF;
        /// <summary>
        /// unchecked((int)0xFFFFFFFF) is -1 and unchecked((uint)-1) is 0xFFFFFFFF, so this pair
        /// describes one bit pattern seen through the two integer types.
        /// </summary>
        public static int REGISTRY_VALUE_INFINITE_SIGNED = -1;
        public static string REGISTRY_VALUE_ADAPTER_LUID = "AdapterLUID";
        public static string REGISTRY_VALUE_TARGET_ID = "VideoPresentTargetID";
        public static string REGISTRY_VALUE_CONNECTED_STATUS = "ClientConnected";
        public static string REGISTRY_VALUE_WALLINDEX = "WallIndex";
        public static string REGISTRY_VALUE_WIDTH = "Width";
        public static string REGISTRY_VALUE_HEIGHT = "Height";
        public static string REGISTRY_VALUE_ORIGIN_X = "OriginX";
        public static string REGISTRY_VALUE_ORIGIN_Y = "OriginY";
        public static string REGISTRY_VALUE_ROTATION = "Rotation";
        public static string REGISTRY_VALUE_SUBSAMPLING = "CompressionSubSampling";
        public static string REGISTRY_VALUE_CONTRAST = "Contrast";
        public static string REGISTRY_VALUE_BRIGHTNESS = "Brightness";
        public static string REGISTRY_VALUE_QUALITY = "CompressionQuality";
        public static string REGISTRY_VALUE_CLIENT_DESCRIPTION = "ClientDescription";
        public static string REGISTRY_VALUE_DEVICE_TYPE = "DeviceType";
        public static string REGISTRY_VALUE_CLIENT_OS_TYPE = "ClientOSType";
        public static string REGISTRY_VALUE_CLIENT_LICENSE_TYPE = "ClientLicenseType";
        public static string REGISTRY_VALUE_ENCODING_TYPE = "EncodingType";
        public static string REGISTRY_VALUE_MIRRORFLIP = "MirrorFlip";
        public static string REGISTRY_VALUE_FPS = "FramesPerSec";
        public static string REGISTRY_VALUE_AUDIO_CLIENT_CONNECTED = "AudioClientConnected";
        public static string REGISTRY_VALUE_NAME_DISCONNECT_REASON = "DisconnectReason";
        /// <summary>
        /// Also used as an element name in the connection history file.
        /// </summary>
        public static string REGISTRY_VALUE_NAME_DISCONNECT_TYPE = "DisconnectType";
        public static string REGISTRY_VALUE_NAME_DISCONNECT_INFO = "DisconnectInfo";
        public static string REGISTRY_VALUE_CONNECTED_DATE = "ConnectionDate";
        public static string REGISTRY_VALUE_CONNECTED_TIME = "ConnectionTime";
        public static string REGISTRY_VALUE_DISCONNECTED_TIME = "DisconnectionTime";

        /// <summary>
        /// Field names and stored names cross here: ..._STATUS is the value DisplayMode and
        /// ..._STATUS0 is DesktopStatus, so go by the string, not the field name.
        /// </summary>
        public static string REGISTRY_VALUE_CLIENT_DESKTOP_STATUS = "DisplayMode";
        public static string REGISTRY_VALUE_CLIENT_DESKTOP_STATUS0 = "DesktopStatus";

        // Mode
        public static string MODE_EXTENSION = "Extension";
        public static string MODE_DUPLICATION = "Duplication";
        public static string MODE_DETACHED = "Detached";
        /// <summary>
        /// Begins with STR_WALL, so this text would pass a "Wall" prefix test if it were ever used
        /// as tree text.
        /// </summary>
        public static string MODE_VIDEOWALL = "Wall mode";
        public static string MODE_DISCONNECTED = "Disconnected";

        // Backup/Restore settings
        public static string REGISTRY_EXPORTED_FILE_NAME = "spacedeskConnectionSettings.reg";
        /// <summary>
        /// Full hive form of REGISTRY_PATH_SOFTWARE_ZENMELIX, so one export covers the settings,
        /// service, server and connector keys beneath it; REGISTRY_PATH_SPACEDESKSERVICE lies under
        /// SYSTEM and is not included. Change both fields together.
        /// </summary>
        public static string REGISTRY_EXPORT_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\zenmelix";

        // Leaf names
        public static string LEAF_MAIN_CONTROL = "CONTROL";
        public static string LEAF_MAIN_NETWORK = "NETWORK";
        public static string LEAF_MAIN_DIAGNOSTICS = "DIAGNOSTICS";
        public static string LEAF_MAIN_COMM_INTERFACES = "COMMUNICATION INTERFACES";
        public static string LEAF_MAIN_CONNECTIONS = "CONNECTIONS";
        /// <summary>
        /// Must not begin with LEAF_SUB_VIDEOWALLS or STR_WALL, which mark the wall leaves.
        /// </summary>
        public static string LEAF_MAIN_VIDEOWALL = "VIDEO WALL";
        public static string LEAF_SUB_NETWORK_ADAPTERS = "Network Adapters";
        /// <summary>
        /// The status, e.g. "(ON)", is appended to these two without a space.
        /// </summary>
        public static string LEAF_SUB_ANDROID_USB = "Android USB Cable ";
        public static string LEAF_SUB_IOS_USB = "iOS USB Cable ";
        /// <summary>
        /// The connected count, e.g. "( 2 connected)", is appended to these two.
        /// </summary>
        public static string LEAF_SUB_CONNECTIONS_USB = "USB Connections ";
        public static string LEAF_SUB_CONNECTIONS_LAN = "LAN Connections ";
        public static string LEAF_SUB_UNASSIGNED = "Unassigned";
        public static string LEAF_SUB_SYSTEM_INFORMATION = "System Information";
        public static string LEAF_SUB_NETWORK_INTERFACES = "Adapter Interfaces";
        public static string LEAF_SUB_CONNECTIONS_ACTIVE = "Connections Active ";
        public static string LEAF_SUB_CONNECTIONS_PREVIOUS = "Connections Previous (disconnected)";
        /// <summary>
        /// Differs from LEAF_MAIN_VIDEOWALL only in letter case; a case-insensitive StartsWith
        /// would find "VIDEO WALL" beginning with "Video Wall", so prefix tests on these labels
        /// have to stay case-sensitive.
        /// </summary>
        public static string LEAF_SUB_VIDEOWALLS = "Video Wall";
        public static string LEAF_SUB_INCOMPATIBLE_PRODUCTS = "Incompatible Software";
        public static string LEAF_SUB_FIREWALL_PRODUCTS = "Third Party Security Products";
        public static string LEAF_SUB_TROUBLESHOOT = "Troubleshoot";

        /// <summary>
        /// Relative paths with forward slashes, usable as relative URIs; each file must exist under
        /// Images with exactly this name.
        /// </summary>
        public static string PATH_ICON_COMPUTER = "Images/computerlogo.png";
        public static string PATH_ICON_CLIENT = "Images/extension_logo.png";
        public static string PATH_ICON_CLIENT_CONNECTED = "Images/connected_extension_logo.png";
        public static string PATH_ICON_WALL = "Images/wall_logo.png";
        public static string PATH_ICON_DISCONNECTED = "Images/disconnected.png";
        public static string PATH_ICON_WIFI = "Images/wifi-logo.png";
        public static string PATH_ICON_NETWORK = "Images/network-interface.png";
        public static string PATH_ICON_DIAGNOSTIC = "Images/diagnostic.png";
        public static string PATH_ICON_CLIENT_AUDIO = "Images/speaker-logo.png";
        public static string PATH_ICON_USB = "Images/usb-logo.png";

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
        /// Deletes exactly the seven value names the ON script adds, one REG line each with /f so
        /// REG does not prompt; a level added to one script has to be added to the other.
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
        /// <summary>
        /// The user's own folders: what the console downloads and then runs, and the scripts it
        /// writes and then runs, stay where no other user can change them in between.
        /// </summary>
        public static string SP_PATH_DOWNLOAD_DEFAULT = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + @"\Downloads";
        /// <summary>
        /// Path.GetTempPath returns a path ending in a separator, so a file name can be appended to
        /// SP_PATH_TEMP without adding one.
        /// </summary>
        public static string SP_PATH_TEMP = Path.GetTempPath();
        public static string SP_PATH_DEBUGVIEW_EXE = SP_PATH_DOWNLOAD_DEFAULT + @"\DebugView\Dbgview.exe";
        public static string SP_PATH_DEBUGVIEW_LOG = SP_PATH_DOWNLOAD_DEFAULT + @"\Debugview.log";
        /// <summary>
        /// SP_PATH_PUBLIC ends in a backslash, so file names are appended bare, giving
        /// C:\Users\Public\ followed directly by the list file name.
        /// </summary>
        public static string XML_FILE_PATH = SP_PATH_PUBLIC + @"spacedesklist.xml";
        public static string XML_OLDFILE_PATH = SP_PATH_PUBLIC + @"sp_videowall.xml";
        public static string XML_OLDFILE_PATH2 = SP_PATH_PUBLIC + @"sp_connectionlist.xml";
        /// <summary>
        /// Trace output goes to fixed .etl files in the public folder; the trace commands below
        /// embed these paths after -o, so renaming one changes where logman writes.
        /// </summary>
        public static string SP_WPP_LOGFILE_NAME_IDDCX = SP_PATH_PUBLIC + @"spacedeskIddCxDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_IDDCX_WIN = SP_PATH_PUBLIC + @"WindowsIddCxDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_BUS = SP_PATH_PUBLIC + @"spacedeskBUSDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_HID = SP_PATH_PUBLIC + @"spacedeskHIDDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_AUDIO = SP_PATH_PUBLIC + @"spacedeskAudioDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_ANDROIDCONTROL = SP_PATH_PUBLIC + @"spacedeskAndroidControlDriver.etl";
        public static string SP_WPP_LOGFILE_NAME_ANDROIDUSB = SP_PATH_PUBLIC + @"spacedeskAndroidUsbDriver.etl";
        public static string SP_LOGFILE_SPACEDESKSETUP = SP_PATH_PUBLIC + @"spacedeskSetup.log";
        public static string SP_SPACEDESK_WIN10_MSI_NAME = @"spacedesk_driver_Win_10_XX_vYYYY_BETA.msi";
        /// <summary>
        /// Bare file names, unlike the .etl and setup log paths above; the folder they go into is
        /// chosen where they are written.
        /// </summary>
        public static string SP_LOGFILE_SPACEDESK_DIAG = "spacedeskDiag.txt";
        public static string SP_LOGFILE_PNPUTIL_DIAG = "pnputilDiag.txt";
        /// <summary>
        /// Kept in SP_PATH_PUBLIC across a restart as administrator, then read back and deleted.
        /// </summary>
        public static string SP_LOGFILE_SPACEDESK_CONSOLE_RUNTIME = "spacedeskConsoleRuntime.log";
        /// <summary>
        /// The LocalSystem account's profile lives under system32\config\systemprofile, so this is
        /// the crash dump folder of processes running as that account; built from SystemDirectory,
        /// it follows the system's drive.
        /// </summary>
        public static string SP_PATH_SPACEDESK_CONFIG_DUMP = System.Environment.SystemDirectory + @"\config\systemprofile\AppData\Local\CrashDumps";

        /// <summary>
        /// Taken from the system and Windows folders, so on a machine installed to D:\WINNT this
        /// yields D:\WINNT\system32\logman.exe.
        /// </summary>
        public static string SP_BIN_LOGMAN { get { return System.Environment.SystemDirectory + @"\logman.exe"; } }
        public static string SP_BIN_DXDIAG { get { return System.Environment.SystemDirectory + @"\dxdiag.exe"; } }
        /// <summary>
        /// Taken from the Windows folder rather than SystemDirectory: with Windows at C:\Windows
        /// this gives C:\Windows\INF\setupapi.dev.log, and the minidump folder below gives
        /// C:\Windows\Minidump.
        /// </summary>
        public static string SP_LOG_PATH_SETUPAPIDEV { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows) + @"\INF\setupapi.dev.log"; } }
        public static string SP_PATH_MINIDUMP { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows) + @"\Minidump"; } }

        // Windows event trace for spacedesk driver use wpp
        public static string SP_CMD_WPP_TRACE_ON_IDDCX = @"create trace IDDCXTrace -o " + SP_WPP_LOGFILE_NAME_IDDCX + " -ets -ow -mode sequential -p {5ddc8611-bcd7-49f6-a44e-29ddc9e028a4} 0xFFFFFFFF 0xFF";
        /// <summary>
        /// Arguments for SP_BIN_LOGMAN without the program name: a session name, the output file
        /// after -o, -ets to act on the live event trace session, -ow to overwrite the old file,
        /// sequential mode, then a provider GUID with its flags and level.
        /// </summary>
        public static string SP_CMD_WPP_TRACE_ON_IDDCX_WIN = @"create trace WinIDDCXTrace -o " + SP_WPP_LOGFILE_NAME_IDDCX_WIN + " -ets -ow -mode sequential -p {D92BCB52-FA78-406F-A9A5-2037509FADEA} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_BUS = @"create trace BUSTrace -o " + SP_WPP_LOGFILE_NAME_BUS + " -ets -ow -mode sequential -p {06387C06-0B22-47DB-A877-A90CC880EF07} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_HID = @"create trace HIDTrace -o " + SP_WPP_LOGFILE_NAME_HID + " -ets -ow -mode sequential -p {453bf499-835f-42ca-8a67-a9aa549a185b} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_AUDIO = @"create trace AudioTrace -o " + SP_WPP_LOGFILE_NAME_AUDIO + " -ets -ow -mode sequential -p {0F037BF4-C7C2-4A49-BECC-7B8DF2BE6739} 0xFFFFFFFF 0xFF";
        /// <summary>
        /// The provider GUIDs must equal the WPP control GUIDs of the two Android drivers.
        /// </summary>
        public static string SP_CMD_WPP_TRACE_ON_ANDROIDCONTROL = @"create trace AndroidControlTrace -o " + SP_WPP_LOGFILE_NAME_ANDROIDCONTROL + " -ets -ow -mode sequential -p {8E1F3A52-6C0B-4D47-9A1E-2B7C5D9F0E31} 0xFFFFFFFF 0xFF";
        public static string SP_CMD_WPP_TRACE_ON_ANDROIDUSB = @"create trace AndroidUsbTrace -o " + SP_WPP_LOGFILE_NAME_ANDROIDUSB + " -ets -ow -mode sequential -p {3D6B9E07-21F4-4C8A-B5D3-7E0A1C64F982} 0xFFFFFFFF 0xFF";

        /// <summary>
        /// Seven stop commands, one for each session created above; each name here must match its
        /// create line exactly, or the session keeps running.
        /// </summary>
        public static string SP_CMD_WPP_TRACE_OFF_IDDCX = @"-stop IDDCXTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_IDDCX_WIN = @"-stop WinIDDCXTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_BUS = @"-stop BUSTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_HID = @"-stop HIDTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_AUDIO = @"-stop AudioTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_ANDROIDCONTROL = @"-stop AndroidControlTrace -ets";
        public static string SP_CMD_WPP_TRACE_OFF_ANDROIDUSB = @"-stop AndroidUsbTrace -ets";
        // Debug Option Commands - End

        // Command line
        public static string SP_CMD_DISPLAY_SETTINGS_CLEAR =
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers\\Connectivity /f\n" +
            "REG DELETE HKLM\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers\\Configuration /f\n";

        /// <summary>
        /// Both set the service's start type; demand is the sc keyword for a manual start.
        /// </summary>
        public static string SP_CMD_SERVER_STARTMODE_AUTO = @"sc config spacedeskService start=auto";
        public static string SP_CMD_SERVER_STARTMODE_MANUAL = @"sc config spacedeskService start=demand";
        /// <summary>
        /// End in a space so a service name can be appended: SP_CMD_SC_STOP +
        /// SERVICE_NAME_SPACEDESK gives sc stop followed by that name. A name with spaces needs
        /// quotes added.
        /// </summary>
        public static string SP_CMD_SC_STOP = @"sc stop ";
        public static string SP_CMD_SC_DELETE = @"sc delete ";

        /// <summary>
        /// Passed to the console when it restarts itself as administrator; a single word each, so
        /// it comes back as one command-line argument.
        /// </summary>
        public static string APP_ARG_RESTART_AS_ADMIN_SHOW_DEFAULT = "/RestartAsAdminShowDefault";
        public static string APP_ARG_RESTART_AS_ADMIN_SHOW_DIAG = "/RestartAsAdminShowDiagnostics";


        // OEM Bypass.
        public static string DRIVER_SPLASHTOP1 = "lci_proxykmd";
        /// <summary>
        /// Registered short names of third-party drivers and services, with the one above; the
        /// DRIVER_ or SERVICE_ prefix says which kind each is, and a lookup by name needs the short
        /// name, not the display name.
        /// </summary>
        public static string DRIVER_SPLASHTOP2 = "lci_proxywddm";
        public static string DRIVER_OSBASE = "ddkmd";
        public static string SERVICE_OSBASE = "ddmgr";
        public static string SERVICE_MCT = "MCTDesktopSvr";
        public static string DRIVER_MCT1 = "mctkmd";
        public static string DRIVER_MCT2 = "mctkmdldr";
        public static string DRIVER_FRESCOLOGIC = "FLxHCIv";
        public static string SERVICE_DISPLAYLINK = "DisplayLinkService";
        public static string DRIVER_DISPLAYLINK1 = "dlkmd";
        public static string DRIVER_DISPLAYLINK2 = "dlkmdldr";
        public static string SERVICE_NVIDIASHADOWPLAY = "nvsphelper64";
        public static string SERVICE_VIRTUALDESKTOP = "VirtualDesktop.Streamer";
        public static string SERVICE_DEBUGVIEW = "Dbgview";
        public static string DRIVER_CHPRODUCT = "CHProducts";
        public static string DRIVER_AMYUNI_USB = "usbmmIdd";
        public static string SERVICE_SAMSUNGMOBILECONN = "dg_ssudbus";
        public static string SERVICE_SAMSUNGMOBILECONN2 = "ssudmdm";
        // Process Names
        public static string PROC_NAME_DBGVIEW = "Dbgview.exe";
        /// <summary>
        /// The extracted executable is looked for in Downloads\DebugView, a folder named like this
        /// archive without its .zip extension.
        /// </summary>
        public static string FOLDERNAME_ZIP_DEBUGVIEW = "DebugView.zip";

        public static string STR_WALL = "Wall";

        /// <summary>
        /// cmd.exe keeps its extension, the form for a program to start; explorer has none, the
        /// form Process.ProcessName and GetProcessesByName use.
        /// </summary>
        public static string PROC_NAME_COMMAND_PROMPT = "cmd.exe";
        public static string PROC_NAME_EXPLORER = "explorer";

        /// <summary>
        /// Class names of the Windows Security Center products in WMI; the firewall panel passes
        /// each one to SCWmiQuery.SecurityProducts in turn.
        /// </summary>
        public static string STR_ANTIVIRUS = "AntivirusProduct";
        public static string STR_FIREWALL = "FirewallProduct";
        public static string STR_ANTISPYWARE = "AntiSpywareProduct";

        // URLs
        public static string URL_SPACEDESK_DOWNLOAD_PAGE = URL_SPACEDESK_WEBSITE + @"/downloads/";
        public static string URL_SYSINTERNALS_DOWNLAOD_PATH = @"https://download.sysinternals.com/files/";
        public static string URL_DEBUGVIEW_DOWNLOAD = @"https://docs.microsoft.com/en-us/sysinternals/downloads/debugview";
        /// <summary>
        /// Setup packages offered on the download page, one per machine architecture.
        /// </summary>
        public static string URL_SPACEDESK_DOWNLOAD_64 = URL_SPACEDESK_DOWNLOAD_PAGE + @"spacedesk_driver_Win_10_64.msi";
        /// <summary>
        /// URL_SPACEDESK_DOWNLOAD_PAGE ends in a slash, so each package file name is appended
        /// directly; like every field built from another, these must stay below it.
        /// </summary>
        public static string URL_SPACEDESK_DOWNLOAD_32 = URL_SPACEDESK_DOWNLOAD_PAGE + @"spacedesk_driver_Win_10_32.msi";
        public static string URL_SPACEDESK_DOWNLOAD_ARM64 = URL_SPACEDESK_DOWNLOAD_PAGE + @"spacedesk_driver_Win_10_ARM64.msi";
        public static string URL_ITUNES_DOWNLOAD_LINK = @"https://www.apple.com/itunes/";

        // UI texts
        public static string SP_ANDROID_USBINFO_TEXT = "Connect an Android device with a USB cable to use it as a display without a network.";
        public static string SP_ANDROID_SAMSUNGUSB_TEXT = "Samsung USB Driver for Mobile Phones is installed. If the Android USB connection fails, uninstall it and reconnect the device.";
        public static string SP_APPLE_USBINFO_TEXT = "Connect an iOS device with a USB cable. This needs the Apple Mobile Device Service, which comes with iTunes.";
        /// <summary>
        /// Shown in the iOS status box; the uninstalled text also brings up the iTunes button.
        /// </summary>
        public static string SP_IOS_USBINFO_TEXT_UNINSTALLED = "Apple Mobile Device Service is not installed. Please install iTunes.";
        /// <summary>
        /// Stopped service and stopped process get separate messages, matching the separate service
        /// and process name constants above.
        /// </summary>
        public static string SP_IOS_USBINFO_SERVICE_TEXT_STOPPED = "Apple Mobile Device Service is not running.";
        public static string SP_IOS_USBINFO_PROCESS_TEXT_STOPPED = "Apple Mobile Device process is not running.";

        /// <summary>
        /// Numbers are pinned explicitly, so a stored int converts back by value;
        /// DisconnectReasonMax takes the next number, 12, so a value v names a known reason when 0
        /// &lt;= v &lt; 12, and a new reason must go before Max.
        /// </summary>
        public enum spacedeskDisconnectReason : int
        {
            /// <summary>
            /// Zero, so default(spacedeskDisconnectReason) and a zeroed field both read as None.
            /// </summary>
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


        /// <summary>
        /// Every member is static and the enum is a nested type, so an instance adds nothing;
        /// callers go through the type name, as in SConsole.CONST.STR_ANTIVIRUS in the firewall
        /// panel.
        /// </summary>
        public CONST()
        {

        }
    }
}
