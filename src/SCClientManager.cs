/*
 * Manages client entries stored as subkeys of the spacedesk settings registry key. It deletes them
 * in bulk or one at a time, counts connected clients from each subkey's Volatile values, and
 * formats a diagnostic listing. ListOnXmlpdate mirrors each valid client's adapter, target and
 * connection state into an XML record on the UI dispatcher, and deletes that record once no
 * subkeys remain. DiagConnectionListGet calls ConnectionCountGet twice, first for USB clients and
 * then for the rest, to collect client names. Registry failures inside the methods are caught and
 * traced, so they produce empty, partial or zero results rather than errors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace spacedeskConsole
{
    class SCClientManager
    {
        /// <summary>
        /// Removes every client subkey, including the videowall and connected entries that
        /// DeleteAll leaves in place.
        /// </summary>
        public static void Clear()
        {
            try
            {
                int count = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).SubKeyCount;
                // The subkey count is read again after each pass, and the loop ends only when it
                // reaches zero. Subkeys still present after one pass are deleted again on the
                // next.
                while (count > 0)
                {
                    foreach (string subkey in SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames())
                    {
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, subkey);
                    }

                    count = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).SubKeyCount;
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClientManager.ClearAll - " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes only subkeys whose names parse as a GUID and that are neither videowall entries
        /// nor currently connected. All other subkeys stay.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                foreach (string subkey in SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames())
                {
                    Guid clientID;
                    if (SCClient.IsVideowall(subkey))
                        continue;
                    if (SCClient.IsConnected(subkey))
                        continue;

                    // clientID is not used after parsing; TryParse only decides whether the subkey
                    // name is a client GUID.
                    if (Guid.TryParse(subkey, out clientID))
                    {
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, subkey);
                        System.Threading.Thread.Sleep(50);
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, subkey);
                        SCUtil.DebugTrace("Client: " + subkey + " deleted!\n");
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClientManager.DeleteAllClients - " + ex.Message);
            }
        }

        /// <summary>
        /// Strips any prefix from the given name and returns early if the result is not a valid
        /// client. It then deletes the subkey whose name matches exactly. String.Compare here is
        /// case-sensitive, so a subkey that differs only in case is left alone.
        /// </summary>
        public static void Delete(string strClient)
        {
            try
            {
                strClient = SCClient.ClipPrefix(strClient);
                if (!(SCClient.IsValid(strClient)))
                    return;

                foreach (string subkey in SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames())
                {
                    if (0 == String.Compare(subkey, strClient))
                    {
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, subkey);
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, subkey);
                        SCUtil.DebugTrace("Client: " + strClient + " deleted!");
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClientManager.Delete " + strClient + " - " + ex.Message);
            }
        }

        public static void ListOnXmlpdate()
        {
            // The work is queued on the UI dispatcher and the method returns at once; the registry
            // scan and XML update run later on the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SCUtilXml connectedClientXml = new SCUtilXml();

                    foreach (string subkey in SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames())
                    {
                        if (SCClient.IsValid(subkey))
                        {
                            string vadapterLUID = SCSettings.VolatileValueGet(subkey, SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID);
                            string vidpnTargetID = SCClient.VidPnTargetIDFromConnectorsAdapterGet(subkey);
                            bool currentStatus = SCClient.IsConnected(subkey);

                            // The XML is reloaded before each client lookup, so the previous
                            // status is read fresh for every subkey.
                            connectedClientXml.Load();
                            bool previousStatus = connectedClientXml.FindStatusByClientID(subkey);

                            // An entry is written only when the client is missing from the XML or
                            // its connected state changed, e.g. previous true and current false.
                            // Unchanged clients cause no write.
                            if (false == connectedClientXml.FindByClientID(subkey) ||
                                currentStatus != previousStatus)
                            {
                                connectedClientXml.Update(subkey, vadapterLUID, vidpnTargetID, currentStatus, previousStatus);
                            }
                        }
                    }

                    // This counts all subkeys, not just valid clients, so the XML is removed only
                    // when the settings key is completely empty.
                    if (0 == SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).SubKeyCount)
                        connectedClientXml.Delete();

                }
                catch (Exception ex)
                {
                    SCUtil.DebugTrace("EXCEPTION: SCClientManager.ConnectionListOnXMLUpdate " + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Counts clients whose Volatile connected-status value reads "1". When bUSBClientOnly is
        /// true only USB clients count, otherwise only non-USB clients, so one call never counts
        /// both kinds. Matching names are appended to ClientConnectedRegKey when it is given; the
        /// list is not cleared first. On an exception, the count reached so far is returned.
        /// </summary>
        public static int ConnectionCountGet(System.Collections.Generic.List<string> ClientConnectedRegKey = null, bool bUSBClientOnly = false)
        {
            int clientCount = 0;
            try
            {
                foreach (string subkey in SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames())
                {
                    string subplate = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + subkey + "\\" + "Volatile";
                    //connect status = 1 is connected
                    object val = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, subplate, SConsole.CONST.REGISTRY_VALUE_CONNECTED_STATUS);

                    // A missing value (null) counts as disconnected, and so does any value other
                    // than "1", such as "0".
                    if (null != val && "1" == val.ToString())
                    {
                        if (bUSBClientOnly && SCClient.IsUSB(subkey))
                        {
                            if (null != ClientConnectedRegKey)
                                ClientConnectedRegKey.Add(subkey);
                            ++clientCount;
                        }
                        else if (!bUSBClientOnly && !SCClient.IsUSB(subkey))
                        {
                            if (null != ClientConnectedRegKey)
                                ClientConnectedRegKey.Add(subkey);
                            ++clientCount;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClientManager.ConnectionCountGet exception - " + ex.Message);
            }

            return clientCount;
        }

        public static string DiagConnectionListGet()
        {
            string strList = "";
            try
            {
                // USB clients are gathered first and network clients second, so the listing shows
                // USB entries first. The scratch list is cleared between the calls because
                // ConnectionCountGet only appends.
                System.Collections.Generic.List<string> connectedClientRegKey = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> subKeyList = new System.Collections.Generic.List<string>();
                ConnectionCountGet(subKeyList, true);
                connectedClientRegKey.AddRange(subKeyList);
                subKeyList.Clear();

                ConnectionCountGet(subKeyList, false);
                connectedClientRegKey.AddRange(subKeyList);

                strList = strList + "Connection Count: " + connectedClientRegKey.Count + "\n";

                foreach (string subkey in connectedClientRegKey)
                {
                    object val = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + subkey, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);

                    string strFrom = (SCClient.IsUSB(subkey) ? "[USB" : "[Network");

                    string strClientInfo = strFrom + " - " + SCClient.OSTypeGet(subkey).ToString() + " - License:" + SCClient.LicenseTypeGet(subkey).ToString() + "] ";

                    string strDisplayMode = SCClient.DisplayModeGet(subkey, true);

                    // Each line reads "   => [USB - <OS type> - License:<license type>]
                    // <description> | <subkey> (<display mode>)". A null description concatenates
                    // as nothing, leaving the bracket followed directly by the bar.
                    strList = strList + "   => " + strClientInfo + val + " | " + subkey + " (" + strDisplayMode + ")" + "\n";
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCClientManager.ConnectionListGet exception - " + ex.Message);
            }

            return strList;
        }
    }
}
