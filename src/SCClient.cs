/*
 * Formats, validates and queries the client devices listed under the settings registry path. Most
 * methods read values under the client's subkey, or its Volatile subkey, through SCUtilRegistry
 * and SCSettings. Prepend builds a display label of the form "description (type) | wall | id", and
 * ClipPrefix takes that prefix off again. DisplayModeGet takes the target ID and adapter LUID from
 * TargetIdandLuidGet, then asks the display configuration API whether that target is detached,
 * extended or duplicated. InfoGet gathers these results for one client and may write the computed
 * mode back to the registry. Every public method catches its own exceptions, traces them and
 * returns its default value.
 */
using System;
using System.Linq;

namespace spacedeskConsole
{
	/// <summary>
	/// Client device settings and related utilities.
	/// </summary>
    class SCClient
    {
        /// <summary>
        /// Builds "description (type) | " only when a description value exists, then adds a wall
        /// column only while the video wall is enabled. For example, description "Tab" with device
        /// type 0 and wall index 2 gives "Tab (Display) | " + STR_WALL + "2 | " + client. An
        /// unassigned client gets "---- | " in the wall column. ClipPrefix undoes this by keeping
        /// the text after the last " | ". On an exception, whatever prefix was built so far is
        /// still returned in front of the client name.
        /// </summary>
        public static string Prepend(string strClient)
        {
            string strReturn = string.Empty;
            try
            {
                object descriptionValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);
                if (null != descriptionValue)
                {
                    strReturn += descriptionValue.ToString() + " ";
                    string strDevice = DeviceTypeStringGet(SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_DEVICE_TYPE));
                    strReturn += strDevice + " | ";
                }

                if (IsAssignedToWall(strClient))
                {
                    // The WallIndex value is unboxed straight to int. IsAssignedToWall has just
                    // confirmed the value exists, but a value of another registry type would throw
                    // here and cut the label short.
                    int nWallIndex = (int)SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                    strReturn += SCSettings.IsVideowallEnabled() ? SConsole.CONST.STR_WALL + nWallIndex.ToString() + " | " : "";
                }
                else
                {
                    strReturn += SCSettings.IsVideowallEnabled() ? "---- | " : "";
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.Prepend - " + e.Message);
            }
            return (strReturn + strClient);
        }

        /// <summary>
        /// Maps the stored device-type number to a bracketed label: 0 gives Display, 3 gives
        /// Microphone and 4 gives Camera. Any other number, such as 1 or 2, gives "(Unidentified)".
        /// A null value returns an empty string, and text that int.Parse rejects is caught and also
        /// returns empty.
        /// </summary>
        public static string DeviceTypeStringGet(object oDeviceType)
        {
            string strResult = string.Empty;
            try
            {
                if (null == oDeviceType)
                    return strResult;

                // The value goes through ToString, so a numeric DWORD and a numeric string value
                // both parse.
                int nDevice = int.Parse(oDeviceType.ToString());
                if (0 == nDevice)
                    strResult = "(Display)";
                else if (3 == nDevice)
                    strResult = "(Microphone)";
                else if(4 == nDevice)
                    strResult = "(Camera)";
                else
                    strResult = "(Unidentified)";
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.GetCleintDeviceTypeString - " + e.Message);
            }
            return strResult;
        }

        /// <summary>
        ///     Clip Client Identification from VideoWall, Device type texts
        /// </summary>
        /// <param name="strClient"></param>
        /// <returns>Clean Client Identification</returns>
        public static string ClipPrefix(string strClient)
        {
            string strReturn = strClient;
            try
            {
                if (null != strClient)
                {
                    // The length test alone never changes the result. When there is no " | ",
                    // LastIndexOf returns -1 and the input is kept as it is.
                    if ((38 < strClient.Length) || (true == strClient.Contains(" | ")))
                    {
                        int n = strClient.LastIndexOf(" | ");
                        if (-1 < n)
                        {
                            // Adding 3 skips the " | " separator itself, so "Tab (Display) | ----
                            // | X" becomes "X".
                            strReturn = strClient.Substring(n + 3);
                        }
                    }
                    // This check runs on the original input, not on the result of the separator
                    // clipping above, so a match here overrides that result. The comparison is
                    // case-sensitive and covers the first 10 characters; a shorter input never
                    // matches.
                    if (0 == string.Compare("Video Wall", 0, strClient, 0, 10))
                    {
                        // Keeps everything after the first "Video ", so "Video Wall3" becomes
                        // "Wall3".
                        strReturn = strClient.Substring(strClient.IndexOf("Video ") + 6);
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.ClipPrefix " + strClient + " - " + e.Message);
            }
            return strReturn;
        }

        /// <summary>
        /// Reports whether a client is connected. A wall identification counts as connected when
        /// any client assigned to that wall index is connected.
        /// </summary>
        public static bool IsConnected(string strClientIdentification)
        {
            bool bReturn = false;
            try
            {
                // This comparison ignores case and looks at the first four characters. The rest of
                // the identification must parse as the wall index, or the exception leaves the
                // result false.
                if (0 == string.Compare(SConsole.CONST.STR_WALL, 0, strClientIdentification, 0, 4, true))
                {
                    int nWallIndex = int.Parse(strClientIdentification.Substring(4));
                    using Microsoft.Win32.RegistryKey settingsKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                    string[] subKeyNames = settingsKey.GetSubKeyNames();
                    foreach (var strSubKeyName in subKeyNames)
                    {
                        // Subkeys that start with the wall prefix are skipped, so only client
                        // subkeys are checked for a matching WallIndex.
                        if (0 != string.Compare(SConsole.CONST.STR_WALL, 0, strSubKeyName, 0, 4))
                        {
                            object srv = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strSubKeyName, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                            if ((null != srv) && (nWallIndex == int.Parse(srv.ToString())))
                            {
                                object oDeviceConnectedStatus = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strSubKeyName + @"\Volatile", SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);
                                // Only the exact text "1" counts as connected here. The non-wall
                                // branch below is looser, treating anything except "0" or empty as
                                // connected.
                                if ((null != oDeviceConnectedStatus) && ("1" == oDeviceConnectedStatus.ToString()))
                                {
                                    bReturn = true;
                                    break;  // return as soon as found
                                }
                            }
                        }
                    }
                }
                else
                {
                    string strConnected = SCSettings.VolatileValueGet(strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);
                    // A missing value is expected to come back as "", which counts as disconnected
                    // just as "0" does.
                    bReturn = ((("0" == strConnected) || ("" == strConnected)) ? false : true);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsConnected - " + e.Message);
            }
            return bReturn;
        }

        /// <summary>
        /// Any stored audio-connected value other than the text "0" counts as connected. A missing
        /// value counts as not connected.
        /// </summary>
        public static bool IsAudioConnected(string strClient)
        {
            bool bResult = false;
            try
            {
                object oAudioAvail = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_AUDIO_CLIENT_CONNECTED);
                if(null != oAudioAvail)
                    bResult = (0 != string.Compare("0", oAudioAvail.ToString()));
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCCLient.IsAudioConnected - " + e.Message);
            }
            return bResult;
        }

        /// <summary>
        /// Decides whether a tree item name should get a context menu. Valid clients and the fixed
        /// tree leaves pass, the latter matched by prefix or by exact name. Any other name passes
        /// only if its settings subkey has both a width and a height value.
        /// </summary>
        public static bool IsValidForContextMenu(string strSubKeyName)
        {
            try
            {
                if(IsValid(strSubKeyName)
                || (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, strSubKeyName, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length))
                || (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, strSubKeyName, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length))
                || (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strSubKeyName))
                || (0 == string.Compare(SConsole.CONST.LEAF_MAIN_CONTROL, strSubKeyName))
                || (0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, strSubKeyName))
                || (0 == string.Compare(SConsole.CONST.LEAF_MAIN_VIDEOWALL, 0, strSubKeyName, 0, SConsole.CONST.LEAF_MAIN_VIDEOWALL.Length))
                || (0 == string.Compare(SConsole.CONST.LEAF_SUB_VIDEOWALLS, 0, strSubKeyName, 0, 10)))
                {
                    // These two exact names are rejected even though they match the video wall
                    // leaf prefixes above. Other "Video Wall" names still pass.
                    if((0 == string.Compare("Video Wall0", strSubKeyName)) || (0 == string.Compare("Video Wall1", strSubKeyName)))
                    {
                        return (false);
                    }
                    return (true);
                }

                // This fallback accepts settings subkeys that have display dimensions but neither
                // a description nor a Volatile connected status.
                if (null != SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strSubKeyName, SConsole.CONST.REGISTRY_VALUE_WIDTH)
                && null != SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strSubKeyName, SConsole.CONST.REGISTRY_VALUE_HEIGHT))
                {
                    return (true);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsValid " + strSubKeyName + " - " + e.Message);
            }
            return (false);
        }

        /// <summary>
        /// Takes any prefix off the name with ClipPrefix first, so a labelled tree item such as
        /// "Tab (Display) | ---- | X" is checked as "X". The name is valid if it has a non-empty
        /// description or if its Volatile subkey holds a connected-status value of any content.
        /// </summary>
        public static bool IsValid(string strSubKeyName)
        {
            try
            {
                string strCleanClient = ClipPrefix(strSubKeyName);
                object oDescription = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strCleanClient, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);
                if (null != oDescription && 0 < oDescription.ToString().Length)
                {
                    return (true);
                }

                oDescription = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strCleanClient  + @"\Volatile", SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);
                if (null != oDescription)
                {
                    return (true);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsValid " + strSubKeyName + " - " + e.Message);
            }
            return (false);
        }

        /// <summary>
        /// Matches names longer than three characters whose first four characters equal STR_WALL,
        /// comparing case-sensitively. A null name throws inside the try and returns false.
        /// </summary>
        public static bool IsVideowall(string strClient)
        {
            try
            {
                if ((3 < strClient.Length) && (0 == string.Compare(strClient, 0, SConsole.CONST.STR_WALL, 0, 4)))
                {
                    return (true);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsVideowall " + strClient + " - " + e.Message);
            }
            return (false);
        }

        /// <summary>
        /// Only the presence of a WallIndex value counts here, not its number. A client whose index
        /// value exists is treated as assigned even when the video wall is disabled; callers check
        /// IsVideowallEnabled themselves.
        /// </summary>
        public static bool IsAssignedToWall(string strTreeItem)
        {
            try
            {
                object wallindex = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strTreeItem, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                if (null != wallindex)
                {
                    return (true);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsAssignedToWall " + e.Message);
            }
            return (false);
        }

        /// <summary>
        /// Returns the raw stored text when it is "0". Any other text is parsed as a date and time
        /// in the current culture and formatted as a 12-hour clock time with an AM/PM mark.
        /// </summary>
        public static string ConnectionTimeGet(string ClientIdentification, string ConnectionRegistryValue)
        {
            string strResult = string.Empty;
            try
            {
                object oSysUpTime = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientIdentification, ConnectionRegistryValue);
                if (null != oSysUpTime)
                {
                    // The raw text is assigned before the parse, so text that Convert.ToDateTime
                    // rejects is still returned unchanged after the exception is traced.
                    strResult = oSysUpTime.ToString();
                    if (0 != string.Compare("0", oSysUpTime.ToString()))
                        strResult = System.Convert.ToDateTime(oSysUpTime.ToString()).ToString("hh:mm:ss tt");
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.ConnectionTimeGet - " + e.Message);
            }
            return (strResult);
        }

        public static string DescriptionGet(string ClientIdentification)
        {
            string strResult = string.Empty;
            try
            {
                // IsValid checks the clipped name, but the read below uses the identification as
                // given. A prefixed name can therefore pass the check and still return an empty
                // description.
                if (IsValid(ClientIdentification))
                {
                    object oDescription = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);
                    strResult = ((null != oDescription) ? oDescription.ToString() : string.Empty);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.DescriptionGet - " + e.Message);
            }
            return (strResult);
        }

        /// <summary>
        /// Scans connector slots 0 through 15 under the first adapter's connectors key and returns
        /// the video present target ID of the first slot whose client device ID matches exactly.
        /// The scan stops at the first slot with no client device ID, so slots after a gap are
        /// never read.
        /// </summary>
        public static string VidPnTargetIDFromConnectorsAdapterGet(string ClientIdentification)
        {
            string strResult = string.Empty;
            try
            {
                for(int nIterator = 0; nIterator < 16; nIterator++)
                {
                    string strClientKeyName = "ConnectorXX_ClientDeviceID";
                    string strTargetIdKeyName = "ConnectorXX_VideoPresentTargetID";
                    // For example, slot 3 reads "Connector3_ClientDeviceID" and
                    // "Connector3_VideoPresentTargetID".
                    strClientKeyName = strClientKeyName.Replace("XX", nIterator.ToString());
                    strTargetIdKeyName = strTargetIdKeyName.Replace("XX", nIterator.ToString());
                    object oClientId = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.SPCDSK_CONNECTORS_ADAPTER0, strClientKeyName);
                    if (null == oClientId)
                        break;

                    if (0 == string.Compare(oClientId.ToString(), ClientIdentification))
                    {
                        object oTargetId = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.SPCDSK_CONNECTORS_ADAPTER0, strTargetIdKeyName);
                        // A matching slot with no target ID does not end the scan, so a later slot
                        // with the same client ID can still supply one.
                        if (null != oTargetId)
                        {
                            strResult = oTargetId.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.VidPnTargetIDFromConnectorsAdapterGet - " + e.Message);
            }
            return (strResult);
        }

        /// <summary>
        /// The adapter LUID always comes from the client's own Volatile subkey. The target ID is
        /// taken from the "Wall" + index Volatile subkey instead whenever the client is assigned to
        /// a wall and the video wall is enabled. Both outputs start empty, so an exception leaves
        /// whatever was read up to that point.
        /// </summary>
        public static void TargetIdandLuidGet(string strClientIdentification, out string strTargetID, out string strAdapterLuid)
        {
            strTargetID = string.Empty;
            strAdapterLuid = string.Empty;
            try
            {
                strTargetID = SCSettings.VolatileValueGet(strClientIdentification, SConsole.CONST.REGISTRY_VALUE_TARGET_ID);
                if (IsAssignedToWall(strClientIdentification) && SCSettings.IsVideowallEnabled())
                {
                    string strTargetIdKeyName = "Wall";
                    // The unboxing cast to int throws if the value is missing or is not a DWORD,
                    // so the null check after it only ever sees a boxed int.
                    object oWallIndex = (int)SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                    if (null != oWallIndex)
                    {
                        strTargetIdKeyName += oWallIndex.ToString();
                        strTargetID = SCSettings.VolatileValueGet(strTargetIdKeyName, SConsole.CONST.REGISTRY_VALUE_TARGET_ID);
                    }
                }
                strAdapterLuid = SCSettings.VolatileValueGet(strClientIdentification, SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID);
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.TargetIdandLuidGet - " + e.Message);
            }
        }

        /// <summary>
        /// Returns two spaces when the target ID or LUID is missing. The detached check runs first,
        /// then extended, then duplicated, and each check runs its own display configuration query.
        /// A detached result is not marked known, so for a disconnected client it falls back to two
        /// spaces, while a connected client still shows the detached text. A connected client that
        /// matches none of the three states gets an empty string.
        /// </summary>
        public static string DisplayModeGet(string strClientIdentification, bool bDiagnostics = false)
        {
            string strClientStatus = "  ";
            try
            {
                string strVideoPresentTargetId;
                string strAdapterLuid;

                TargetIdandLuidGet(strClientIdentification, out strVideoPresentTargetId, out strAdapterLuid);

                if (string.IsNullOrEmpty(strVideoPresentTargetId) || string.IsNullOrEmpty(strAdapterLuid))
                    return strClientStatus;

                string strClientMode = string.Empty;
                bool bKnown = false;
                bool bIsVideowall = IsAssignedToWall(strClientIdentification) && SCSettings.IsVideowallEnabled();
                string strDisplayInfo = string.Empty;
                if (IsDetached(strVideoPresentTargetId, strAdapterLuid))
                {       // Precedence!
                    strClientMode = SConsole.CONST.MODE_DETACHED;
                }
                else if (IsExtended(strVideoPresentTargetId, strAdapterLuid, out strDisplayInfo))
                {
                    // The suffix is " mode" for an ordinary client and " (" + MODE_VIDEOWALL + ")"
                    // for a client on an enabled wall. With diagnostics on, the display info from
                    // the query is added after it.
                    strClientMode = SConsole.CONST.MODE_EXTENSION + (bIsVideowall ? " (" + SConsole.CONST.MODE_VIDEOWALL + ")" : " mode");
                    if (bDiagnostics)
                        strClientMode += " " + strDisplayInfo;
                    bKnown = true;
                }
                else if (IsDuplicated(strVideoPresentTargetId, strAdapterLuid, out strDisplayInfo))
                {
                    strClientMode = SConsole.CONST.MODE_DUPLICATION + (bIsVideowall ? " (" + SConsole.CONST.MODE_VIDEOWALL + ")" : " mode");
                    if (bDiagnostics)
                        strClientMode += " " + strDisplayInfo;
                    bKnown = true;
                }

                if (false == IsConnected(strClientIdentification))
                {
                    strClientStatus = (bKnown) ? strClientMode : "  "; // reset
                }
                else
                {
                    strClientStatus = strClientMode;
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.DisplayModeGet - " + e.Message);
            }
            return (strClientStatus);
        }

        /// <summary>
        /// Runs only for clients whose stored connected date is today. It rewrites the
        /// desktop-status value only when that value already exists and differs from the computed
        /// mode; it never creates the value.
        /// </summary>
        public static void DisplayStatusUpdate(string strClientIdentification)
        {
            try
            {
                if (IsRecentlyConnected(strClientIdentification))
                {
                    string strClientMode = DisplayModeGet(strClientIdentification, false);

                    object oDisplayMode = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS);
                    if ((null != oDisplayMode) && (0 != string.Compare(oDisplayMode.ToString(), strClientMode)))
                        SCUtilRegistry.RegistryValueSet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS, strClientMode, Microsoft.Win32.RegistryValueKind.String, false);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.DisplayStatusUpdate - " + e.Message);
            }
        }

        /// <summary>
        /// Parses the target ID as an unsigned integer and the LUID through SCUtil.ConvertAsLuid,
        /// then asks the active display paths whether this target is extended. Null or unparsable
        /// input, or a failed query, makes the result false.
        /// </summary>
        public static bool IsExtended(string strVideoPresentTargetId, string strAdapterLuid, out string strDisplayInfo)
        {
            bool bExtended = false;
            strDisplayInfo = string.Empty;
            try
            {
                if ((0 < strVideoPresentTargetId.Length) && (0 < strAdapterLuid.Length))
                {
                    uint unVideoPresentTargetId = uint.Parse(strVideoPresentTargetId);
                    CCD.Struct.LUID stAdapterLuid = SCUtil.ConvertAsLuid(strAdapterLuid);
                    SCCcdApi displayConfigSet = new SCCcdApi();
                    if (null == displayConfigSet)
                        return (false);

                    // The query is limited to active paths, so a target without an active path is
                    // not reported as extended.
                    if (false == displayConfigSet.Query(CCD.Enum.QueryDisplayFlags.OnlyActivePaths, CCD.Enum.QueryDisplayFlags.Zero))
                    {
                        SCUtil.DebugTrace("IsExtended DisplayConfig.Query (2) failed!");
                        return (false);
                    }

                    bExtended = displayConfigSet.TargetIsExtended(unVideoPresentTargetId, stAdapterLuid, out strDisplayInfo);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsExtended " + e.Message);
            }
            return (bExtended);
        }

        /// <summary>
        /// Follows the same steps as IsExtended but asks whether the target is duplicated. The
        /// display info comes from that check, and it is left empty on any failure.
        /// </summary>
        public static bool IsDuplicated(string strVideoPresentTargetId, string strAdapterLuid, out string strDisplayInfo)
        {
            bool bDuplicated = false;
            strDisplayInfo = string.Empty;
            try
            {
                if ((0 < strVideoPresentTargetId.Length) && (0 < strAdapterLuid.Length))
                {
                    uint unVideoPresentTargetId = uint.Parse(strVideoPresentTargetId);
                    CCD.Struct.LUID stAdapterLuid = SCUtil.ConvertAsLuid(strAdapterLuid);
                    SCCcdApi displayConfigSet = new SCCcdApi();
                    if (null == displayConfigSet)
                        return (false);

                    if (false == displayConfigSet.Query(CCD.Enum.QueryDisplayFlags.OnlyActivePaths, CCD.Enum.QueryDisplayFlags.Zero))
                    {
                        SCUtil.DebugTrace("IsDuplicated DisplayConfig.Query (2) failed!");
                        return (false);
                    }

                    bDuplicated = displayConfigSet.TargetIsDuplicated(unVideoPresentTargetId, stAdapterLuid, out strDisplayInfo);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsDuplicated " + e.Message);
            }
            return (bDuplicated);
        }

        /// <summary>
        /// Follows the same steps as IsExtended but asks whether the target is detached, and
        /// returns no display info. DisplayModeGet gives this check precedence over the other two.
        /// </summary>
        public static bool IsDetached(string strVideoPresentTargetId, string strAdapterLuid)
        {
            bool bDetached = false;
            try
            {
                if ((0 < strVideoPresentTargetId.Length) && (0 < strAdapterLuid.Length))
                {
                    uint unVideoPresentTargetId = uint.Parse(strVideoPresentTargetId);
                    CCD.Struct.LUID stAdapterLuid = SCUtil.ConvertAsLuid(strAdapterLuid);
                    SCCcdApi displayConfigSet = new SCCcdApi();
                    if (null == displayConfigSet)
                        return (false);

                    if (false == displayConfigSet.Query(CCD.Enum.QueryDisplayFlags.OnlyActivePaths, CCD.Enum.QueryDisplayFlags.Zero))
                    {
                        SCUtil.DebugTrace("IsDetached DisplayConfig.Query (2) failed!");
                        return (false);
                    }

                    bDetached = displayConfigSet.TargetIsDetached(unVideoPresentTargetId, stAdapterLuid);
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsDetached " + e.Message);
            }
            return (bDetached);
        }

        /// <summary>
        /// Only Android, iOS and undefined clients can be reported as USB; every other OS type
        /// returns false.
        /// </summary>
        public static bool IsUSB(string strClient)
        {
            bool bResult = false;
            try
            {
                SConsole.Enum.ClientOSType deviceClientType = OSTypeGet(strClient);
                if ((SConsole.Enum.ClientOSType.Android == deviceClientType) ||     // android?
                    (SConsole.Enum.ClientOSType.iOS == deviceClientType) ||         // ios?
                    (SConsole.Enum.ClientOSType.Undefined == deviceClientType))     // unidentified?
                {
                    string strDescription = DescriptionGet(strClient);
                    // A description with at least four dot-separated parts and a colon counts as a
                    // network client, unless it contains the "\\?\USB#VID" device-path text. For
                    // example, "a.b.c.d:1" splits into four parts and has a colon, so the result
                    // is false. Anything else, including an empty description, counts as USB.
                    if ((4 <= strDescription.Split('.').Length) && (true == strDescription.Contains(":") && (false == strDescription.Contains("\\\\?\\USB#VID"))))
                    {
                        bResult = false;
                    }
                    else
                    {
                        bResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsUSBType " + e.Message);
            }
            return bResult;
        }

        /// <summary>
        /// Unboxes the stored value straight to the OS-type enum. If the value is missing,
        /// Undefined is returned; if the cast fails, the exception is caught and Undefined is
        /// returned as well.
        /// </summary>
        public static SConsole.Enum.ClientOSType OSTypeGet(string strClient)
        {
            SConsole.Enum.ClientOSType deviceClientType = SConsole.Enum.ClientOSType.Undefined;
            try
            {
                object oDeviceType = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_CLIENT_OS_TYPE);
                if(null != oDeviceType)
                    deviceClientType = (SConsole.Enum.ClientOSType)oDeviceType;
            }
            catch(Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.OSTypeGet " + e.Message);
            }
            return deviceClientType;
        }

        /// <summary>
        /// Reads the license type the same way as OSTypeGet does the OS type, with None as the
        /// default for a missing or unreadable value.
        /// </summary>
        public static SConsole.Enum.LicenseType LicenseTypeGet(string strClient)
        {
            SConsole.Enum.LicenseType clientLicenseType = SConsole.Enum.LicenseType.None;
            try
            {
                object oClientLicenseType = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_CLIENT_LICENSE_TYPE);
                if (null != oClientLicenseType)
                    clientLicenseType = (SConsole.Enum.LicenseType)oClientLicenseType;
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.LicenseTypeGet " + e.Message);
            }
            return clientLicenseType;
        }

        /// <summary>
        /// Builds today's date as year, month and day without zero padding, joined by " - ", and
        /// compares it exactly, case-sensitively, with the stored connected date. A missing value
        /// becomes "--", which never matches, so the result is true only for an exact string match
        /// with today.
        /// </summary>
        public static bool IsRecentlyConnected(string strClient)
        {
            bool bResult = false;
            try
            {
                DateTime date = DateTime.Now;
                string strToday = date.Year.ToString() + " - " + date.Month.ToString() + " - " + date.Day.ToString();

                object oConnectedDate = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_CONNECTED_DATE);
                string strConnectedDate = ((null != oConnectedDate) ? oConnectedDate.ToString() : "--");
                if((0 < strToday.Length) && (0 < strConnectedDate.Length))
                    bResult = (0 == string.Compare(strToday, strConnectedDate));
            }
            catch(Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.IsRecentlyConnected " + e.Message);
            }
            return bResult;
        }

        /// <summary>
        /// Every output starts empty, so an exception partway through leaves the outputs filled so
        /// far and empties the rest. The target ID and LUID reported here may come from the XML
        /// file, but DisplayModeGet reads its own values from the Volatile subkey through
        /// TargetIdandLuidGet.
        /// </summary>
        public static void InfoGet(string strClientIdentification, out string strDescription, 
                                    out string strTargetId, out string strLUID, out string strEncType, out string strDispMode,
                                    out string strConnectionType, out string ClientType, out string strLicenseType)
        {
            strDescription = string.Empty;
            strTargetId = string.Empty;
            strLUID = string.Empty;
            strEncType = string.Empty;
            strDispMode = string.Empty;
            strConnectionType = string.Empty;
            ClientType = string.Empty;
            strLicenseType = string.Empty;

            try
            {
                string strVolatileTargetId = SCSettings.VolatileValueGet(strClientIdentification, SConsole.CONST.REGISTRY_VALUE_TARGET_ID);
                string strVolatileAdapterLuid = SCSettings.VolatileValueGet(strClientIdentification, SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID);
                if (false == IsConnected(strClientIdentification))
                { // get last state from file if exists.
                    // not connected, active window LUID and Target ID contain stale values from last session
                    LUIDandTargetIDFromXMLGet(strClientIdentification, out strVolatileAdapterLuid, out strVolatileTargetId);
                }
                strTargetId = strVolatileTargetId;
                strLUID = strVolatileAdapterLuid;
                string strClientMode = DisplayModeGet(strClientIdentification, false);
                strDispMode = strClientMode;

                // DIAGNOSTIC
                object oDisplayMode = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS);
                // Unlike DisplayStatusUpdate, this also creates the desktop-status value when it
                // is missing, but only for a connected client. An existing value is overwritten
                // whenever it differs from the computed mode.
                if ((null == oDisplayMode && (true == IsConnected(strClientIdentification))) || ((null != oDisplayMode) && (0 != string.Compare(oDisplayMode.ToString(), strClientMode))))
                        SCUtilRegistry.RegistryValueSet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS, strClientMode, Microsoft.Win32.RegistryValueKind.String, false);

                object oDescriptionValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);
                strDescription = ((null != oDescriptionValue) ? oDescriptionValue.ToString() : "");

                oDescriptionValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_ENCODING_TYPE);
                if (null != oDescriptionValue)
                {
                    // The unboxing cast needs a DWORD value; any other type throws and skips every
                    // later output.
                    int nEncType = (int)oDescriptionValue;
                    string strEncDescr = "";
                    switch (nEncType)
                    {
                        case 0: strEncDescr = "UNKNOWN"; break;
                        case 1: strEncDescr = "RGB (Compression OFF)"; break;
                        case 4: strEncDescr = "Software"; break;
                        case 5: strEncDescr = "Hardware"; break;
                        // Codes with no case here, such as 2 or 3, leave the encoding text empty.
                        default: break;
                    }
                    strEncType = strEncDescr;
                }

                strConnectionType = (true == IsUSB(strClientIdentification)) ? "USB" : "Network";

                SConsole.Enum.ClientOSType clientOS = OSTypeGet(strClientIdentification);
                // Values at or above COUNT leave the client type empty.
                if(SConsole.Enum.ClientOSType.COUNT > clientOS)
                    ClientType = ((clientOS == SConsole.Enum.ClientOSType.HTML5) ? "HTML5" : clientOS.ToString());

                oDescriptionValue = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_CLIENT_LICENSE_TYPE);
                if (null != oDescriptionValue)
                {
                    SConsole.Enum.LicenseType clientLic = (SConsole.Enum.LicenseType)oDescriptionValue;
                    // These tests compare the enums by their numeric order. A client whose OS is
                    // Android or lower and whose license is iOS_BASIC or lower is FREE. A license
                    // from Android_COMMERCIAL through Android_WIFI_COMMERCIAL is COMMERCIAL, and
                    // any other license is NON-COMMERCIAL.
                    if((SConsole.Enum.ClientOSType.Android >= clientOS) && (SConsole.Enum.LicenseType.iOS_BASIC >= clientLic))
                        strLicenseType = "FREE";
                    else if((SConsole.Enum.LicenseType.Android_COMMERCIAL <= clientLic) && (SConsole.Enum.LicenseType.Android_WIFI_COMMERCIAL >= clientLic))
                        strLicenseType = "COMMERCIAL";
                    else
                        strLicenseType = "NON-COMMERCIAL";
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.InfoGet - " + e.Message);
            }
        }

        /// <summary>
        /// Loads the XML file and looks up the adapter LUID and target ID stored for this client.
        /// When the lookup fails, it only traces the failure, and the outputs keep whatever
        /// FindByClientID assigned.
        /// </summary>
        public static void LUIDandTargetIDFromXMLGet(string ClientID, out string strAdapterLUID, out string strTargetID)
        {
            strAdapterLUID = string.Empty;
            strTargetID = string.Empty;
            try
            {
                SCUtilXml spacedeskXMLFile = new SCUtilXml();
                spacedeskXMLFile.Load();
                if (false == spacedeskXMLFile.FindByClientID(ClientID, out strAdapterLUID, out strTargetID))
                    SCUtil.DebugTrace("LUIDandTargetIDFromXMLGet Unable to find Client ID: " + ClientID + " from XML file! \n");
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClient.LUIDandTargetIDFromXMLGet - " + e.Message);
            }
        }
    }
}
