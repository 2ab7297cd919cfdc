/*
 * Reads and writes the spacedesk settings kept under HKLM, queries and controls the spacedesk
 * Windows service, and checks what Android and iOS USB connections need. Every method is static
 * and stands alone. Most of them read one registry value through SCUtilRegistry and turn it into a
 * bool, string or int, each with its own default for a missing value. Several feature checks also
 * call IsSpacedeskServerRunning, so they report a feature as enabled only while the service runs.
 * Each method catches exceptions inside its try, logs them with SCUtil.DebugTrace and returns its
 * default value.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using SConsole.Enum;

namespace spacedeskConsole
{
    /// <summary>
    /// Holds no state, and nothing is cached, so each call reads the registry, service or file
    /// anew.
    /// </summary>
    class SCSettings
    {
        /*
        * Get volatile registry value
        */
        public static string VolatileValueGet(string strClientIdentification, string strValueName)
        {
            // Looks in the client's own Volatile subkey first; only if the value is missing there
            // does it look in the Volatile subkey of the wall the client belongs to, so the
            // client's own value wins over the wall's.
            try
            {
                string strClientMonitorRegistryPath, strClientWallRegistryPath;
                string strClientWallRegistryKey;
                object objValue;

                strClientMonitorRegistryPath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification + @"\Volatile";
                objValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, strClientMonitorRegistryPath, strValueName);

                if (null == objValue)
                {
                    // The wall index is read from the client's key itself, not from its Volatile
                    // subkey; a client without a wall index keeps a null result.
                    object objWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                    if (null != objWallIndex)
                    {
                        strClientWallRegistryKey = objWallIndex.ToString();
                        // The index is appended straight after STR_WALL with no separator: an
                        // index of 3 gives the settings path, a backslash, STR_WALL followed by
                        // "3", then "\Volatile".
                        strClientWallRegistryPath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + SConsole.CONST.STR_WALL + strClientWallRegistryKey + @"\Volatile";
                        objValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, strClientWallRegistryPath, strValueName);
                    }
                }

                // The adapter LUID is stored as a multi-string, so the object is cast to string[]
                // and only its first element is returned; every other value is returned through
                // ToString. An empty array or a value of another type throws, and the catch turns
                // that into an empty string.
                if (SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID == strValueName)
                    return null == objValue ? string.Empty : ((string[])objValue)[0].ToString();
                else
                    return null == objValue ? string.Empty : objValue.ToString();
            }
            catch (Exception exception)
            {
                // A missing value and a failed read both give string.Empty, so callers can't tell
                // them apart.
                SCUtil.DebugTrace("EXCEPTION: SCSettings.VolatileValueGet - " + exception.Message);
                return string.Empty;
            }
        }

        /*
        * Check spacedesk server state
        */
        public static bool IsSpacedeskServerRunning()
        {
            using ServiceController anyService = new ServiceController(SConsole.CONST.SERVICE_NAME_SPACEDESK);
            // The ServiceController is created before the try, so only the Status query is
            // guarded. A service that isn't installed makes Status throw, which is logged and
            // reported as not running; any state other than Running, StartPending included, also
            // gives false.
            try
            {
                if (ServiceControllerStatus.Running == anyService.Status)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsSpacedeskServerRunning - " + exception.Message);
            }
            return false;
        }


        /*
         * Check Android Connection Is Enabled
         */
        public static bool IsAndroidUsbCableEnabled()
        {
            // True needs both things: the Android USB control value must read exactly "1", and the
            // spacedesk service must be running. A missing value, any other value or a stopped
            // service gives false.
            bool bAndroidConnectionEnabled = false;
            try
            {

                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_ANDROID_USB_CONTROL);
                if (null != objValue)
                {
                    if (0 == string.Compare(objValue.ToString(), "1")) bAndroidConnectionEnabled = IsSpacedeskServerRunning();
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsAndroidUsbCableEnabled " + exception.Message);
            }
            return bAndroidConnectionEnabled;
        }

        public static bool IsIosUsbCableEnabled()
        {
            // Same rule as the Android check, using the iOS USB control value.
            bool isIosUsbEnabled = false;
            try
            {
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_IOS_USB_CONTROL);
                if (null != objValue)
                {
                    if (0 == string.Compare(objValue.ToString(), "1")) isIosUsbEnabled = IsSpacedeskServerRunning();
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsIosUsbCableEnabled " + exception.Message);
            }
            return isIosUsbEnabled;
        }

        public static bool IsLocalAreaNetworkEnabled()
        {
            // Starts at true, and only an exact "0" disables, so a missing value or a failed read
            // leaves the network enabled. IsNetworkConnectionEnabled reads the same value but
            // returns false when the read throws.
            bool bEnabled = true;
            try
            {

                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED);
                if (null != objValue)
                {
                    if (0 == string.Compare(objValue.ToString(), "0")) bEnabled = false;
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsLocalAreaNetworkEnabled " + exception.Message);
            }
            return bEnabled;
        }

        /*
        * Check Network Connection Driver
        */
        public static bool IsAndroidUsbCableDriverAvailable(out string strErrorCode)
        {
            bool bAvailable = false;
            strErrorCode = string.Empty;
            try
            {
                // The WMI status string goes back to the caller in strErrorCode whatever its
                // content, and only "0" counts as available. If the query throws, strErrorCode
                // keeps its empty start value and the method returns false.
                strErrorCode = SCWmiQuery.spacedeskDeviceDriverStatueGet(SConsole.CONST.SPACEDESK_DEVICE_NAME_ANDROID_CONTROL);
                if (0 == string.Compare("0", strErrorCode)) bAvailable = true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsAndroidUsbCableDriverAvailable " + exception.Message);
            }
            return bAvailable;
        }


        /*
        * Check if AppleMobileDeviceService service exist and running
        */
        public static bool IsAppleServiceAvailable(out string strErrorCode)
        {
            // The return value only says that the check ran without an exception. A stopped
            // process or service still returns true, with strErrorCode set to the matching stopped
            // text, so callers must test strErrorCode as well.
            bool bAvailable = false;
            strErrorCode = string.Empty;
            try
            {
                // The iTunes package is checked before the Apple Devices package. The Windows
                // service is checked only when neither package is installed.
                if (SCUtil.IsAppXPackageInstalled(SConsole.CONST.PACKAGE_NAME_APPLE_ITUNES))
                {
                    if (false == SCUtil.IsProcessRunning(SConsole.CONST.PROCESS_NAME_APPLE_MOBILE_DEVICE, null))
                        strErrorCode = SConsole.CONST.SP_IOS_USBINFO_PROCESS_TEXT_STOPPED;
                    // The trace logs an empty error when the process is running.
                    SCUtil.DebugTrace("INFO: IsAppleServiceAvailable - " + SConsole.CONST.PACKAGE_NAME_APPLE_ITUNES + " - Error: " + strErrorCode);
                }
                else if (SCUtil.IsAppXPackageInstalled(SConsole.CONST.PACKAGE_NAME_APPLE_DEVICES))
                {
                    if (false == SCUtil.IsProcessRunning(SConsole.CONST.PROCESS_NAME_APPLE_MOBILE_DEVICE, null))
                        strErrorCode = SConsole.CONST.SP_IOS_USBINFO_PROCESS_TEXT_STOPPED;
                    SCUtil.DebugTrace("INFO: IsAppleServiceAvailable - " + SConsole.CONST.PACKAGE_NAME_APPLE_DEVICES + " - Error: " + strErrorCode);
                }
                else
                {
                    using ServiceController amdController = new ServiceController(SConsole.CONST.SERVICE_NAME_APPLE_MOBILE_DEVICE_SERVICE);
                    // Status throws InvalidOperationException when the service doesn't exist; the
                    // first catch maps that to the uninstalled text and a false result.
                    if (ServiceControllerStatus.Running != amdController.Status)
                    {
                        strErrorCode = SConsole.CONST.SP_IOS_USBINFO_SERVICE_TEXT_STOPPED;
                    }
                }
                bAvailable = true;
            }
            catch (System.InvalidOperationException)
            {
                strErrorCode = SConsole.CONST.SP_IOS_USBINFO_TEXT_UNINSTALLED;
            }
            catch (Exception exception)
            {
                // Other failures return false, and strErrorCode keeps whatever was set before the
                // exception.
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsAppleServiceAvailable " + exception.Message);
            }
            return bAvailable;
        }

        /*
        * Start/Stop spacedeskService
        */
        public static void spacedeskServerStartStop(bool bStart)
        {
            // Acts only from a settled state: it starts the service only when it is Stopped and
            // stops it only when it is Running. A pending or paused service is left alone and the
            // call returns at once.
            try
            {
                using ServiceController anyService = new ServiceController(SConsole.CONST.SERVICE_NAME_SPACEDESK);
                if (true == bStart)
                {
                    if (ServiceControllerStatus.Stopped == anyService.Status)
                    {
                        anyService.Start();
                        // The wait uses the largest TimeSpan, so the calling thread blocks until
                        // the service reports Running or an exception is raised.
                        anyService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.MaxValue);
                    }
                }
                else
                {
                    if (ServiceControllerStatus.Running == anyService.Status)
                    {
                        anyService.Stop();
                        // Blocks the same way until the service reports Stopped.
                        anyService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.MaxValue);
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure is only logged and the method returns normally; the caller learns the
                // outcome only by querying the status again.
                SCUtil.DebugTrace("EXCEPTION: SCSettings.spacedeskServerStartStop bStart: " + bStart.ToString() + " - " + exception.Message);
            }
        }

        /*
        * Get spacedeskService start type
        */
        public static void spacedeskServerStartTypeGet(out string strStartTypeAutomatic)
        {
            // Receives the name of the ServiceStartMode value, such as "Automatic", "Manual" or
            // "Disabled", and stays empty when the read fails. As in IsSpacedeskServerRunning, the
            // controller is built before the try.
            strStartTypeAutomatic = string.Empty;
            using ServiceController anyService = new ServiceController(SConsole.CONST.SERVICE_NAME_SPACEDESK);
            try
            {
                strStartTypeAutomatic = anyService.StartType.ToString();
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.spacedeskServerStartTypeGet - " + exception.Message);
            }
        }


        /*
         * Check to see if any client has ever connected
         */
        public static bool HasClientConnected()
        {
            // Treats each subkey of the settings key as a client and counts those whose Volatile
            // subkey holds a connected status of exactly "1". The result is whether that count is
            // above zero, so it reflects the current volatile status. A key that can't be opened
            // or enumerated gives false through the catch.
            bool bConnected = false;
            try
            {
                using RegistryKey clientKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                int nConnectedClient = 0;
                var subKeys = clientKey.GetSubKeyNames();
                // Sized to the number of subkeys, so it can hold every subkey even if all of them
                // are connected.
                string[] strConnectedClient = new string[clientKey.SubKeyCount];
                foreach (var subKey in subKeys)
                {
                    string strVolatilePath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + subKey + "\\Volatile";
                    object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, strVolatilePath, SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);
                    if (null != objValue)
                    {
                        if ("1" == objValue.ToString())
                        {
                            strConnectedClient[nConnectedClient] = subKey;
                            nConnectedClient++;
                        }
                    }
                }                
                bConnected = 0 < nConnectedClient;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.HasClientConnected - " + exception.Message);
            }
            return bConnected;
        }

        public static bool HasiOSUSBClientConnected()
        {
            // Collects connected clients just as HasClientConnected does. It then returns true at
            // the first client that SCClient reports as valid, connected over USB and running iOS.
            bool hasiOSUSBClientConnected = false;
            try {
                using RegistryKey clientKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                int nConnectedClient = 0;
                var subKeys = clientKey.GetSubKeyNames();
                string[] strConnectedClient = new string[clientKey.SubKeyCount];
                foreach (var subKey in subKeys)
                {
                    string strVolatilePath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + subKey + "\\Volatile";
                    object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, strVolatilePath, SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);
                    if (null != objValue)
                    {
                        if ("1" == objValue.ToString())
                        {
                            // Identifiers fill the array from index 0. For example, three subkeys
                            // A, B and C with only B and C connected give {B, C, null}.
                            strConnectedClient[nConnectedClient] = subKey;
                            nConnectedClient++;
                        }
                    }
                }

                if (0 < nConnectedClient)
                {
                    foreach(string strIdentification in strConnectedClient)
                    {
                        if (SCClient.IsValid(strIdentification) && SCClient.IsUSB(strIdentification))
                        {
                            // A valid USB client of another OS sets the flag to false and the loop
                            // goes on; the break happens only on an iOS match.
                            hasiOSUSBClientConnected = SCClient.OSTypeGet(strIdentification) == ClientOSType.iOS;
                            if (hasiOSUSBClientConnected)
                                break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.HasiOSUSBClientConnected - " + exception.Message);
            }
            return hasiOSUSBClientConnected;
        }

        /*
         * Check Videowall Is Enabled
         */
        public static bool IsVideowallEnabled()
        {
            // Version 1.2 turns the video wall off before the registry is read. The check reads
            // the tray executable's file version on every call.
            if (SCSettings.IsSpacedeskCurrentVersion1_2()) return false;

            bool bEnabled = false;
            try
            {

                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED);
                if (null == objValue)
                    return bEnabled;
                
                // Otherwise the flag must be exactly "1" and the service must be running; a
                // missing flag returns false early.
                if (0 == string.Compare(objValue.ToString(), "1"))
                     bEnabled = IsSpacedeskServerRunning();
                
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsVideowallEnabled " + exception.Message);
            }
            return bEnabled;
        }

        /*
        * Check Diagnostic Feature Is Enabled
        */
        public static bool IsDiagnosticEnabled()
        {
            bool bEnabled = false;
            try
            {
                // This value lives under the general settings path, not the service subkey, and
                // only an exact "1" enables diagnostics.
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, SConsole.CONST.REGISTRY_VALUE_DIAGNOSTIC_ENABLED);
                if (null != objValue) bEnabled = (0 == string.Compare("1", objValue.ToString()));
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsDiagnosticEnabled " + exception.Message);
            }
            return bEnabled;
        }

        /*
         * Disconnect Reason String Get
         */
        public static string spacedeskDisconnectReasonStringGet(spacedeskDisconnectType DisconnectType, int Info)
        {
            // Info is read according to DisconnectType: as a client disconnect reason for Client,
            // as a server error code for Server, and not at all for ConnectionLoss and
            // ConnectionTimeOut.
            string strDisconnectReason = string.Empty;
            try
            {
                if (spacedeskDisconnectType.Client == DisconnectType)
                {
                    // Casting an int to an enum never throws, so an unlisted code falls to default
                    // and leaves the empty string, as any other disconnect type does.
                    switch ((spacedeskClientDisconnectReason)Info)
                    {
                        case spacedeskClientDisconnectReason.DisconnectedGracefully: strDisconnectReason = "Disconnected properly"; break;
                        case spacedeskClientDisconnectReason.DecoderH264InitFailed: strDisconnectReason = "Error: Viewer H264 decoder initialization failed"; break;
                        case spacedeskClientDisconnectReason.DecodingH264Failed: strDisconnectReason = "Error: Viewer H264 decoding failed"; break;
                        default: break;
                    }
                }
                else if(spacedeskDisconnectType.Server == DisconnectType)
                {
                    switch ((spacedeskErrorServer)Info)
                    {
                        case spacedeskErrorServer.None: strDisconnectReason = "Disconnected properly";  break;// Spacedesk was ended
                        case spacedeskErrorServer.GpuNoMemory: strDisconnectReason = "Error: Render graphics adapter is out of memory";  break;// GpuNoMemory
                        case spacedeskErrorServer.InvalidPacket: strDisconnectReason = "Error: Invalid packet received";  break;// illegal action
                        case spacedeskErrorServer.EncoderH264InitFailed: strDisconnectReason = "Error: H264 encoder initialization failed";  break;// h264 encoder failed
                        case spacedeskErrorServer.EncodingH264Failed: strDisconnectReason = "Error: H264 encoding failed"; break;// h264 encoding failed
                        default: break;
                    }
                }
                else if (spacedeskDisconnectType.ConnectionLoss == DisconnectType)
                {
                    strDisconnectReason = "Error: Connection Loss";
                }
                else if (spacedeskDisconnectType.ConnectionTimeOut == DisconnectType)
                {
                    strDisconnectReason = "Error: Connection Timed Out";
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.spacedeskDisconnectReasonStringGet " + exception.Message);
            }            
            return strDisconnectReason;
        }

        /*
         * Check Beta Periond is expired
         */
        public static bool spacedeskHasExpired()
        {
            bool bExpired = false;
            try
            {
                // DateTime.Today is local midnight, so the comparison uses whole dates, like the
                // expiry date built without a time.
                DateTime today = DateTime.Today;

                // A combination of constants that isn't a valid date throws here, and the catch
                // then reports false.
                DateTime expiryDate = new DateTime(SConsole.CONST.SPACEDESK_EXPIRY_YEAR, SConsole.CONST.SPACEDESK_EXPIRY_MONTH, SConsole.CONST.SPACEDESK_EXPIRY_DAY);
                int result = DateTime.Compare(today, expiryDate);
                // Compare is positive only when today is later than the expiry date, so the expiry
                // day itself still counts as valid, and the result turns true from the next day
                // on.
                if (0 < result)
                {
                    bExpired = true;
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.spacedeskHasExpired " + exception.Message);
            }
            return bExpired;
        }

        /*
         * Check spacedesk local version checking
         */
        public static string spacedeskLocalVersionGet()
        {
            try
            {
                // The tray executable is expected in the same folder as the running process: the
                // path is the folder of this process's main module, a backslash, and the tray file
                // name.
                string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\" + SConsole.CONST.EXE_SPACEDESK_TRAY;
                // Returns whatever version string SCUtil.FileVersionGet gives; the catch returns
                // an empty string if the process path can't be read.
                return SCUtil.FileVersionGet(path);
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.spacedeskLocalVersionGet " + exception.Message);
            }
            return string.Empty;
        }

        /*
         * Check if current spacedesk version 1_2
         */
        public static bool IsSpacedeskCurrentVersion1_2()
        {
            try
            {
                if (SCSettings.spacedeskLocalVersionGet().Substring(2).Contains("1.2.0"))
                    return true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.IsSpacedeskCurrentVersion1_2 " + exception.Message);
            }
            return false;
        }

        /*
        * Check spacedesk Encryption Feature Is Enabled
        */
        public static bool IsEncryptionEnabled()
        {
            bool bEnabled = false;
            try
            {
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED);
                // A missing value means disabled. Any present value other than exactly "0", such
                // as "1" or "2", means enabled.
                if (null != objValue) bEnabled = (0 != string.Compare("0", objValue.ToString()));
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtil.IsEncryptionEnabled " + exception.Message);
            }
            return bEnabled;
        }


        /*
        * Check spacedesk NetworkConnection Feature Is Enabled
        */
        public static bool IsNetworkConnectionEnabled()
        {
            bool bEnabled = false;
            try
            {
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED);
                // Reads the same value as IsLocalAreaNetworkEnabled: a missing value counts as
                // enabled and only "0" disables, but a failed read returns false here.
                if (null != objValue) bEnabled = (0 != string.Compare("0", objValue.ToString()));
                else bEnabled = true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsNetworkConnectionEnabled " + exception.Message);
            }
            return bEnabled;
        }

        /*
        * Check spacedesk DebugLevels Feature Is Enabled
        */
        public static bool IsDebugLevelsEnabled()
        {
            bool bEnabled = false;
            try
            {
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESKSERVICE, "DebugLevel");
                // Only the presence of the DebugLevel value under the service key matters; its
                // content, even "0", is not checked.
                if (null != objValue) bEnabled = true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsNetworkConnectionEnabled " + exception.Message);
            }
            return bEnabled;
        }

        /*
         * Clear spacedesk settings
         */
        public static void Clear()
        {
            // Removes the five feature values from the service settings key, so later reads fall
            // back to their defaults for a missing value: encryption, Android USB, iOS USB and
            // video wall off, network connection on. The delay values and the server start type
            // are not touched. If a delete throws, the deletes after it are skipped.
            try
            {
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_ANDROID_USB_CONTROL);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_IOS_USB_CONTROL);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED);
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.Clear " + exception.Message);
            }
        }

        /*
         * Get Network Connection Loss Delay
         */
        public static int ConnectionLossDelayGet(int nDefaultValue)
        {
            // A missing value is written back with the caller's default, in milliseconds, and that
            // default is returned unchanged.
            int intValue= nDefaultValue;
            try
            {
                // The registry stores milliseconds and the method returns seconds: a stored 5000
                // gives 5, and 1500 gives 1 because integer division drops the remainder. Either
                // infinite marker becomes -1.
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS);
                if (null != objValue)
                {
                    // TryParse sets intValue to 0 when parsing fails, so a value that can't be
                    // parsed returns 0, not nDefaultValue.
                    if (false == int.TryParse(objValue.ToString(), out intValue))
                        return intValue;

                    if (((uint)SConsole.CONST.REGISTRY_VALUE_INFINITE_UNSIGNED == intValue) || (SConsole.CONST.REGISTRY_VALUE_INFINITE_SIGNED == intValue))
                        intValue = -1;
                    else
                        intValue = intValue / 1000;
                }
                else
                {
                    // For example, a default of 10 is stored as 10000.
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS, nDefaultValue * 1000, RegistryValueKind.DWord, false);
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.ConnectionLossDelayGet " + exception.Message);
            }
            return intValue;
        }

        /*
         * Get Network Connection Close Delay Time
         */
        public static int ConnectionCloseDelayGet(int nDefaultValue)
        {
            // Unlike ConnectionLossDelayGet, this value lives under the general settings key and
            // is not scaled when read or written back; it is returned in the unit it is stored in.
            // The infinite markers still become -1.
            int intValue= nDefaultValue;
            try
            {
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY);
                if (null != objValue)
                {
                    // As in ConnectionLossDelayGet, a value that can't be parsed returns 0.
                    if (false == int.TryParse(objValue.ToString(), out intValue))
                        return intValue;

                    if (((uint)SConsole.CONST.REGISTRY_VALUE_INFINITE_UNSIGNED == intValue) || (SConsole.CONST.REGISTRY_VALUE_INFINITE_SIGNED == intValue))
                        intValue = -1;
                }
                else
                {
                    // A missing value is written back as nDefaultValue unchanged, and that default
                    // is returned.
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, nDefaultValue, RegistryValueKind.DWord, false);
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.ConnectionCloseDelayGet " + exception.Message);
            }
            return intValue;
        }

        /*
        * Check spacedesk Server Feature 'Automatic' on server side
        */
        public static bool IsSpacedeskStartTypeAutomatic()
        {
            bool bAuto = true;
            try
            {

                // Reads the server's own start-type setting, not the service configuration that
                // spacedeskServerStartTypeGet reports. Only an exact "1" means not automatic, so a
                // missing value or a failed read gives true.
                object objValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVER, SConsole.CONST.REGISTRY_VALUE_SERVER_START_TYPE);
                if (null != objValue)
                {
                    if (0 == string.Compare(objValue.ToString(), "1")) bAuto = false;
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCSettings.IsSpacedeskStartTypeAutomatic " + exception.Message);
            }
            return bAuto;
        }

    };
}
