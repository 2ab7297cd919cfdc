/*
 * Collects Windows Management Instrumentation data as readable text for diagnostics output. Each
 * public method runs its own WMI query against Win32_OperatingSystem, Win32_PnPEntity or a
 * SecurityCenter2 class. It walks the returned objects and builds a newline-separated report or
 * status string, and no state is kept between calls. Every property read goes through
 * PrivateObjectToStringGet, so a missing property appears as the text "not found!" rather than
 * null, and that text also takes part in the name and manufacturer comparisons. Failures are
 * caught inside each method and traced through SCUtil.DebugTrace instead of reaching the caller.
 */
using System;
using System.Linq;

using System.Management;
using System.Globalization;
using System.Text.RegularExpressions;

namespace spacedeskConsole
{
    /// <summary>
    /// Static helpers only; each call opens and disposes its own ManagementObjectSearcher.
    /// </summary>
    class SCWmiQuery
    {
        #region Public, Static Methods...
        /// <summary>
        /// Builds a multi-line OS summary (machine name, caption, architecture, build and version,
        /// UI language, system directory) and hands back the numeric build through OSBuildVersion,
        /// which is set to 0 first so it is defined even when the query throws.
        /// </summary>
        public static string OperatingSystemInfo(out int OSBuildVersion)
        {
            string strSystemInformation = string.Empty;
            OSBuildVersion = 0;
            try
            {
                string osBuildVersion = "";
                int iBuildNumer = 0;
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                    {
                        strSystemInformation += "Machine Name: " + PrivateObjectToStringGet(managementObject["CSName"]) + "\n";
                        strSystemInformation += "Operating System: " + PrivateObjectToStringGet(managementObject["Caption"]) + " \n";
                        strSystemInformation += "Architecture: " + PrivateObjectToStringGet(managementObject["OSArchitecture"]) + "\n";
                        strSystemInformation += "Build: " + PrivateObjectToStringGet(managementObject["BuildNumber"]) + " ";
                        osBuildVersion = PrivateObjectToStringGet(managementObject["BuildNumber"]);
                        strSystemInformation += "(" + PrivateObjectToStringGet(managementObject["Version"]) + ")\n";
                        // Language comes from CultureInfo.InstalledUICulture, not from the WMI
                        // object.
                        strSystemInformation += "Language: " + CultureInfo.InstalledUICulture.EnglishName + " \n";
                        strSystemInformation += "SystemDirectory: " + PrivateObjectToStringGet(managementObject["SystemDirectory"]) + " \n";
                    }
                }

                // Parses only when a build string was captured: "19045" becomes 19045, while an
                // empty string or "not found!" leaves iBuildNumer at 0.
                if (0 < osBuildVersion.Length)
                {
                    Int32.TryParse(osBuildVersion, out iBuildNumer);
                }
                OSBuildVersion = iBuildNumer;
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("Eexception: SCWmiQuery.OperatingSystemInfo " + e.Message);
            }
            return strSystemInformation;
        }

        /// <summary>
        /// Lists every Plug and Play device whose Manufacturer equals either manufacturer constant,
        /// sorts each device's block into a section by device name, and returns the sections
        /// joined. bIsWindows10 adds a heading and a PNPClass line per device.
        /// </summary>
        public static string spacedeskDeviceDriverInfo(bool bIsWindows10)
        {
            string strDeviceVersion = bIsWindows10 ? "\nspacedesk DRIVERS\n------------------------- " : "";
            string strIddCxInfo         = string.Empty;
            string strSpacedeskBusInfo  = string.Empty;
            string strSpacedeskHidInfo  = string.Empty;
            string strSpacedeskMouseInfo = string.Empty;
            string strSpacedeskAndroidControlInfo = string.Empty;
            string strSpacedeskAndroidUsbInfo = string.Empty;
            string strSpacedeskAudioInfo = string.Empty;
            string strSpacedeskOtherInfo = string.Empty;

            string strGPUSearchQuery = @"select * from Win32_PnPEntity";

            try
            {
                using (ManagementObjectSearcher managementGPUObjectSearcher = new ManagementObjectSearcher(strGPUSearchQuery))
                {
                    foreach (ManagementObject managementGPUObject in managementGPUObjectSearcher.Get())
                    {
                        string strDeviceInfo = string.Empty;
                        // A device with no Manufacturer compares as "not found!" here.
                        if (string.Compare(SConsole.CONST.ZENMELIX, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0 ||
                            string.Compare(SConsole.CONST.ZENMELIX_GMBH, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0)
                        {
                            strDeviceInfo += "\nDevice Name : " + PrivateObjectToStringGet(managementGPUObject["Name"]) + "\n";
                            // The IddCx driver DLL depends on the OS build: below the
                            // WINDOWS10_BUILD_18362 constant the _10 DLL is read, otherwise the
                            // _14 DLL, both under the UMDF drivers folder. OperatingSystemInfo
                            // runs a second WMI query for this, and only its build number is used.
                            if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_IDDCX, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                int iOSBuildNumer;
                                OperatingSystemInfo(out iOSBuildNumer);
                                if (iOSBuildNumer < SConsole.CONST.WINDOWS10_BUILD_18362_VER_1903_RS3)
                                {
                                    strDeviceInfo += "Version: " + SCUtil.FileVersionGet(Environment.SystemDirectory + "\\drivers\\UMDF\\" + SConsole.CONST.DLL_SPACEDESK_IDDCX_10) + "\n";
                                }
                                else
                                {
                                    strDeviceInfo += "Version: " + SCUtil.FileVersionGet(Environment.SystemDirectory + "\\drivers\\UMDF\\" + SConsole.CONST.DLL_SPACEDESK_IDDCX_14) + "\n";
                                }
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_BUS, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                // The bus driver's .sys file is read from the drivers folder
                                // itself, not from UMDF.
                                strDeviceInfo += "Version: " + SCUtil.FileVersionGet(Environment.SystemDirectory + "\\drivers\\" + SConsole.CONST.SYS_SPACEDESK_BUS) + "\n";
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_HID, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strDeviceInfo += "Version: " + SCUtil.FileVersionGet(Environment.SystemDirectory + "\\drivers\\UMDF\\" + SConsole.CONST.DLL_SPACEDESK_HID) + "\n";
                            }

                            // These lines are written for every matching device, including those
                            // that got no version line.
                            strDeviceInfo += "Device ID : " + PrivateObjectToStringGet(managementGPUObject["DeviceID"]) + "\n";
                            strDeviceInfo += "Status : " + PrivateObjectToStringGet(managementGPUObject["Status"]) + "\n";
                            strDeviceInfo += "Error Code : " + PrivateObjectToStringGet(managementGPUObject["ConfigManagerErrorCode"]) + "\n";
                            if (bIsWindows10)
                            {
                                strDeviceInfo += "PNPClass : " + PrivateObjectToStringGet(managementGPUObject["PNPClass"]) + "\n";
                            }
                            strDeviceInfo += "Service : " + PrivateObjectToStringGet(managementGPUObject["Service"]) + "\n";

                            // HardwareID is a string array; two IDs give "HardwareID[0]" and
                            // "HardwareID[1]" lines, and a null property adds none.
                            Object objHardwareID = managementGPUObject["HardwareID"];
                            if (null != objHardwareID)
                            {
                                string[] strHardwardID = (string[])objHardwareID;
                                for (int iIdx = 0; iIdx < strHardwardID.Length; iIdx++)
                                {
                                    strDeviceInfo += "HardwareID[" + iIdx.ToString() + "] : " + strHardwardID[iIdx] + "\n";
                                }
                            }
                            // The finished block is routed by name into its section; names
                            // matching no constant go to strSpacedeskOtherInfo, so no matched
                            // device is dropped.
                            if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_IDDCX, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strIddCxInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_BUS, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskBusInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_HID, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskHidInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_MOUSE, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskMouseInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_ANDROID_CONTROL, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskAndroidControlInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_ANDROID_USB, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskAndroidUsbInfo += strDeviceInfo;
                            }
                            else if (0 == string.Compare(SConsole.CONST.SPACEDESK_DEVICE_NAME_AUDIO_RENDER, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strSpacedeskAudioInfo += strDeviceInfo;
                            }
                            else
                            {
                                strSpacedeskOtherInfo += strDeviceInfo;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.spacedeskDeviceDriverInfo - " + e.Message);
            }

            // Sections are joined in a fixed order that differs from the routing order: audio
            // follows HID, ahead of mouse and the Android entries, and unmatched devices come
            // last. Because this runs after the catch, blocks collected before a failure are still
            // returned.
            strDeviceVersion += strIddCxInfo;
            strDeviceVersion += strSpacedeskBusInfo;
            strDeviceVersion += strSpacedeskHidInfo;
            strDeviceVersion += strSpacedeskAudioInfo;
            strDeviceVersion += strSpacedeskMouseInfo;
            strDeviceVersion += strSpacedeskAndroidControlInfo;
            strDeviceVersion += strSpacedeskAndroidUsbInfo;
            strDeviceVersion += strSpacedeskOtherInfo;

            return strDeviceVersion;
        }

        /// <summary>
        /// Reports whether any device from either manufacturer constant, or any device whose
        /// PNPClass is Display, has Status "Error". On a hit it returns true and fills
        /// strDeviceWithError with a heading, then one name line and one decoded error line per
        /// failing device; when none fail it returns false with an empty string.
        /// </summary>
        public static bool spacedeskDeviceDriverWithError(out string strDeviceWithError)
        {
            bool     bIsErrorWithDevice = false;
            string   strErrorDeviceCode = string.Empty;

            string   strGPUSearchQuery = @"select * from Win32_PnPEntity";
            try
            {
                using (ManagementObjectSearcher managementGPUObjectSearcher = new ManagementObjectSearcher(strGPUSearchQuery))
                {
                    string strErrorInfo = string.Empty;
                    foreach (ManagementObject managementGPUObject in managementGPUObjectSearcher.Get())
                    {
                        if (string.Compare(SConsole.CONST.ZENMELIX, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0 ||
                            string.Compare(SConsole.CONST.ZENMELIX_GMBH, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0 ||
                            string.Compare("Display", PrivateObjectToStringGet(managementGPUObject["PNPClass"])) == 0)
                        {
                            if (0 == string.Compare(PrivateObjectToStringGet(managementGPUObject["Status"]), "Error"))
                            {
                                strErrorInfo += "  => " + PrivateObjectToStringGet(managementGPUObject["Name"]) + "\n";
                                // ConfigManagerErrorCode is passed as text to
                                // SCUtil.ErrorCodeToString for a readable form.
                                strErrorInfo += "        Error - " + SCUtil.ErrorCodeToString(PrivateObjectToStringGet(managementGPUObject["ConfigManagerErrorCode"])) + "\n";

                                bIsErrorWithDevice = true;
                            }
                        }
                    }
                    // The heading is built after the loop, so it appears once above all collected
                    // entries.
                    if (bIsErrorWithDevice)
                    {
                        strErrorDeviceCode =  "Detected: Error in spacedesk and/or GPU Device/s.\n";
                        strErrorDeviceCode += strErrorInfo;
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.spacedeskDeviceDriverWithError - " + e.Message);
            }
            strDeviceWithError = strErrorDeviceCode;
            return bIsErrorWithDevice;
        }

        /// <summary>
        /// Returns the ConfigManagerErrorCode, as text, of the device from either manufacturer
        /// whose Name equals strspacedeskDeviceName. With several matches the last one enumerated
        /// wins, with none or on failure the result is empty, and a match lacking the property
        /// yields "not found!".
        /// </summary>
        public static string spacedeskDeviceDriverStatueGet(string strspacedeskDeviceName)
        {
            string strDeviceConfigErrorCode = string.Empty;

            string strGPUSearchQuery = @"select * from Win32_PnPEntity";
            try
            {
                using (ManagementObjectSearcher managementGPUObjectSearcher = new ManagementObjectSearcher(strGPUSearchQuery))
                {
                    foreach (ManagementObject managementGPUObject in managementGPUObjectSearcher.Get())
                    {
                        if (string.Compare(SConsole.CONST.ZENMELIX, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0 ||
                            string.Compare(SConsole.CONST.ZENMELIX_GMBH, PrivateObjectToStringGet(managementGPUObject["Manufacturer"])) == 0)
                        {
                            if (0 == string.Compare(strspacedeskDeviceName, PrivateObjectToStringGet(managementGPUObject["Name"])))
                            {
                                strDeviceConfigErrorCode = PrivateObjectToStringGet(managementGPUObject["ConfigManagerErrorCode"]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.spacedeskDeviceDriverStatueGet - " + e.Message);
            }
            return strDeviceConfigErrorCode;
        }

        /// <summary>
        /// Queries a Security Center class such as AntiVirusProduct or FirewallProduct on the local
        /// machine. Full mode gives each product's display name, instance GUID and signed
        /// executable path under a header with the product count, showing strDefaultMessage when
        /// nothing is registered. Name-only mode returns just "  =&gt; Class : name" lines, with no
        /// header, and returns empty when there are none.
        /// </summary>
        public static string SecurityProducts(string strProductClass, string strDefaultMessage, bool bGetProductNameOnly = false)
        {
            string strSecurityProducts = string.Empty;
            try
            {
                // The class name is pasted into the WQL text, so it must look like an identifier
                // (a letter or underscore, then letters, digits or underscores). Anything else,
                // including null, returns an empty string without querying.
                if (false == Regex.IsMatch(strProductClass ?? string.Empty, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.SecuritySoftwareListGet - invalid product class");
                    return strSecurityProducts;
                }
                string wmipathstr = @"\\" + Environment.MachineName + @"\root\SecurityCenter2";
                string strQuery = @"SELECT * FROM " + strProductClass;
                using ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(wmipathstr, strQuery);
                using ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                // iproductCount starts at the raw instance count and drops by one for each
                // duplicate skipped below; 3 instances with one repeated display name give 2.
                int iproductCount = managementObjectCollection.Count;
                if (0 < managementObjectCollection.Count)
                {
                    foreach (ManagementObject managementObject in managementObjectCollection)
                    {
                        if (bGetProductNameOnly)
                        {
                            string strProductName = "  => " + strProductClass.Replace("Product"," ") + ": " + PrivateObjectToStringGet(managementObject["displayName"]) + "\n";
                            // Duplicates are found by searching the text built so far for the
                            // exact formatted line, so products sharing a display name collapse
                            // into one entry.
                            if (false == strSecurityProducts.Contains(strProductName))
                            {
                                strSecurityProducts += strProductName;
                            }
                            else
                            {
                                iproductCount--;
                            }
                        }
                        else
                        {
                            string strProductInfo = "\n\nProduct: " + PrivateObjectToStringGet(managementObject["displayName"]);
                            // The key is only the "Product: name" text, so a second product with
                            // the same display name but another GUID or path is dropped too.
                            if (false == strSecurityProducts.Contains(strProductInfo))
                            {
                                strSecurityProducts += strProductInfo;
                                strSecurityProducts += "\nGUID: " + PrivateObjectToStringGet(managementObject["instanceGuid"]);
                                strSecurityProducts += "\nPath: " + PrivateObjectToStringGet(managementObject["pathToSignedProductExe"]);
                            }
                            else
                            {
                                iproductCount--;
                            }
                        }
                    }
                    // The header is prepended after the loop because the distinct count is known
                    // only then. For example, "AntiVirusProduct" with 2 distinct products gives
                    // "AntiVirus Product: 2" and a dash line, followed by the product blocks, each
                    // starting with a blank line.
                    if (false == bGetProductNameOnly)
                    {
                        string strIncludetitle = strProductClass.Replace("Product", " Product") + ": " + iproductCount.ToString() + "\n";
                        strIncludetitle += "----------------------------- ";
                        strSecurityProducts = strSecurityProducts.Insert(0, strIncludetitle);
                    }
                }
                else
                {
                    // With no instances, full mode still prints a header with count 0 and
                    // strDefaultMessage below it.
                    if (false == bGetProductNameOnly)
                    {
                        strSecurityProducts += "\n\n" + strDefaultMessage;
                        string strIncludetitle = strProductClass.Replace("Product", " Product") + ": " + iproductCount.ToString() + "\n";
                        strIncludetitle += "----------------------------- ";
                        strSecurityProducts = strSecurityProducts.Insert(0, strIncludetitle);
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.SecuritySoftwareListGet - " + e.Message);
            }
            return strSecurityProducts;
        }
        #endregion
        #region Private, Static Methods
        /// <summary>
        /// Turns a WMI property value into text; null becomes "not found!", and a ToString that
        /// throws is traced and yields the same text.
        /// </summary>
        private static string PrivateObjectToStringGet(object MgmtObj)
        {
            try
            {
                if (null != MgmtObj)
                {
                    return MgmtObj.ToString();
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWmiQuery.PrivateObjectToStringGet " + e.Message);
            }
            return "not found!";
        }
        #endregion
    }
}
