/*
 * Keeps a per-client history in an XML file, one record per client under a single root element.
 * Load must run first: it creates the file if needed and parses it into the in-memory document
 * that every other method uses. Each record is a ClientID element whose first child is the ID
 * text, followed in fixed order by adapter LUID, target ID, connection flag, connected time,
 * disconnected time, disconnect reason and display status. The lookups reach fields by counting
 * siblings from that text node. Calling FindByClientID(ClientID) just before Update makes Update
 * replace that record instead of appending a duplicate.
 */
namespace spacedeskConsole
{
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    internal class SCUtilXml
    {
        /// <summary>
        /// Creates an empty file when none exists. If the file cannot be parsed, all history files
        /// are deleted and an empty list is kept in memory, which the next Update saves.
        /// </summary>
        public void Load()
        {
            try
            {
                // PrivateXmlFileCreate swallows its own errors, so if it fails, the Load below
                // throws and the catch path takes over.
                if (!File.Exists(SConsole.CONST.XML_FILE_PATH))
                {
                    PrivateXmlFileCreate();
                }

                m_XmlDocument = new XmlDocument();
                m_XmlDocument.Load(SConsole.CONST.XML_FILE_PATH);
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.Load " + e.Message);
                Delete();
                m_XmlDocument = new XmlDocument();
                m_XmlDocument.AppendChild(m_XmlDocument.CreateElement("DisplayClientList"));
            }
        }

        /// <summary>
        /// Removes the current history file and the files at both other paths through
        /// SCUtil.FileCleanup; the in-memory document is left as it is.
        /// </summary>
        public void Delete()
        {
            SCUtil.FileCleanup(SConsole.CONST.XML_OLDFILE_PATH);
            SCUtil.FileCleanup(SConsole.CONST.XML_OLDFILE_PATH2);
            SCUtil.FileCleanup(SConsole.CONST.XML_FILE_PATH);
        }

        /// <summary>
        /// Find By Client ID
        /// </summary>
        public bool FindByClientID(string ClientID, out string AdapterLUID, out string TargetID)
        {
            // Returns the adapter LUID and target ID of the first record whose ID text equals
            // ClientID exactly. With no match the out values end up null, not empty, because the
            // null locals are copied out after the loop. Only an exception leaves them as
            // string.Empty.
            bool bRet = false;
            AdapterLUID = string.Empty;
            TargetID = string.Empty;

            try
            {
                string adapterLUID = null;
                string targetID = null;

                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    // FirstChild is the text node that Update writes before any child element, so
                    // its InnerText is the client ID alone.
                    if (string.Compare(node.FirstChild.InnerText, ClientID) == 0)
                    {
                        XmlNode temp = node.ChildNodes.Item(0);
                        bRet = true;
                        // The first and second siblings after the ID text are the adapter LUID and
                        // target ID, in the order Update appends them.
                        adapterLUID = temp.NextSibling.InnerText;
                        targetID = temp.NextSibling.NextSibling.InnerText;
                        break;
                    }
                }

                AdapterLUID = adapterLUID;
                TargetID = targetID;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindByClientID 1 " + ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Find By Client ID - AdapterLUID, TargetID 가 필요 없을 때
        /// </summary>
        public bool FindByClientID(string ClientID)
        {
            // Besides reporting a match, this remembers the matching record in m_NodeToReplace for
            // Update to replace. A miss leaves it null, so the next Update appends.
            bool bRet = false;

            try
            {
                // Cleared first so a node from an earlier search is never replaced when this ID is
                // absent.
                m_NodeToReplace = null;

                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    if (string.Compare(node.FirstChild.InnerText, ClientID) == 0)
                    {
                        XmlNode temp = node.ChildNodes.Item(0);
                        m_NodeToReplace = node;
                        bRet = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindByClientID 2 " + ex.Message);
            }

            return bRet;
        }

        public string FindConnectedTimeByClientID(string ClientID)
        {
            string connectedTime = string.Empty;

            try
            {
                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    if (string.Compare(node.FirstChild.InnerText, ClientID) == 0)
                    {
                        // The fourth sibling after the ID text is the connected-time element.
                        // Returns empty when no record matches or the record has too few children
                        // to reach it.
                        connectedTime = node.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindConnectedTimeByClientID " + ex.Message);
            }

            return connectedTime;
        }

        public string FindDisconnectedTimeByClientID(string ClientID)
        {
            string disconnectedTime = string.Empty;

            try
            {
                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    if (string.Compare(node.FirstChild.InnerText, ClientID) == 0)
                    {
                        // The fifth sibling after the ID text holds the disconnected time.
                        disconnectedTime = node.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindDisconnectedTimeByClientID " + ex.Message);
            }

            return disconnectedTime;
        }

        /// <summary>
        /// Looks for records whose adapter LUID and target ID both match. SelectedIndexFromTable is
        /// a position among all records, not among matches. If records 0, 2 and 3 match, index 2
        /// returns record 2's ID, while index 1 keeps scanning and returns record 3's, the last
        /// match. Returns empty when nothing matches.
        /// </summary>
        public string FindClientIDByLUIDandTargetID(string AdapterLUID, string TargetID, int SelectedIndexFromTable)
        {
            string ClientID = string.Empty;

            try
            {
                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    if ((node != null) &&
                        (string.Compare(AdapterLUID, node.ChildNodes.Item(0).NextSibling.InnerText) == 0) &&
                        (string.Compare(TargetID, node.ChildNodes.Item(0).NextSibling.NextSibling.InnerText) == 0))
                    {
                        ClientID = node.FirstChild.InnerText;

                        if (SelectedIndexFromTable == i)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindClientIDByLUIDandTargetID " + ex.Message);
            }

            return ClientID;
        }

        public bool FindStatusByClientID(string ClientID)
        {
            bool bConnected = false;

            try
            {
                XmlNodeList elemList = m_XmlDocument.GetElementsByTagName(m_strClientID);
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlNode node = elemList.Item(i);
                    // True only when IsConnected is "1".
                    if (string.Compare(ClientID, node.FirstChild.InnerText) == 0)
                    {
                        // This is the third sibling after the ID text. Only the first record with
                        // this ID is examined, and any value other than "1" ends the search with
                        // false.
                        string status = node.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.InnerText;
                        if (string.Compare("1", status) != 0)
                        {
                            break;
                        }
                        else
                        {
                            bConnected = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.FindStatusByClientID " + ex.Message);
            }

            return bConnected;
        }

        /// <summary>
        /// Rebuilds the whole record for ClientID from the arguments, the previous record in
        /// m_NodeToReplace and the client's registry values, then saves the entire document. Only
        /// the time belonging to a status change is refreshed through SCClient.ConnectionTimeGet. A
        /// client going from disconnected to connected gets a new connected time and a disconnected
        /// time of "0", while one staying connected keeps its old connected time. Without a
        /// preceding FindByClientID match, copied times become "0" and the record is appended.
        /// </summary>
        public void Update(string ClientID, string AdapterLUID,
                           string TargetID, bool bIsConnected,
                                            bool bIsConnectedPrevious)
        {
            try
            {
                XmlElement xmlclientID = m_XmlDocument.CreateElement(m_strClientID);
                // Setting InnerText before appending children makes the ID text the first child
                // node, which every lookup relies on.
                xmlclientID.InnerText = ClientID;

                XmlNode xmlAdapterLUID = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID, null);
                xmlAdapterLUID.InnerText = AdapterLUID;
                // Children are appended in a fixed order; the lookups address fields by sibling
                // position, so reordering or inserting elements here breaks them.
                xmlclientID.AppendChild(xmlAdapterLUID);

                XmlNode xmltargetID = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_TARGET_ID, null);
                xmltargetID.InnerText = TargetID;
                xmlclientID.AppendChild(xmltargetID);

                XmlNode xmlConnectStatus = m_XmlDocument.CreateNode(XmlNodeType.Element, "IsConnected", null);
                xmlConnectStatus.InnerText = (bIsConnected == true) ? "1" : "0";
                xmlclientID.AppendChild(xmlConnectStatus);

                bool bStatusChanged = (bIsConnectedPrevious != bIsConnected);

                if (bIsConnected == false)
                {
                    XmlNode xmlConnectedTime = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_CONNECTED_TIME, null);
                    // A disconnected record keeps the connected time from the record being
                    // replaced, or "0" when there is none.
                    xmlConnectedTime.InnerText = (m_NodeToReplace != null) ? m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.InnerText : "0";
                    xmlclientID.AppendChild(xmlConnectedTime);

                    XmlNode xmlDisconnectedTime = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_DISCONNECTED_TIME, null);
                    if (bStatusChanged == true)
                    {
                        // 새로 Disconnected 된 경우이다.
                        xmlDisconnectedTime.InnerText = SCClient.ConnectionTimeGet(ClientID, SConsole.CONST.REGISTRY_VALUE_DISCONNECTED_TIME);
                    }
                    else
                    {
                        // 이전부터 Disconnected 인 상황에서 다른 정보들만 갱신되는 경우이다.
                        xmlDisconnectedTime.InnerText = (m_NodeToReplace != null) ? m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText : "0";
                    }
                    xmlclientID.AppendChild(xmlDisconnectedTime);
                }
                else
                {
                    XmlNode xmlConnectedTime = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_CONNECTED_TIME, null);
                    if (bStatusChanged == true)
                    {
                        // 새로 Connected 된 경우이다.
                        xmlConnectedTime.InnerText = SCClient.ConnectionTimeGet(ClientID, SConsole.CONST.REGISTRY_VALUE_CONNECTED_TIME);
                    }
                    else
                    {
                        // 이전부터 Connected 인 상황에서 다른 정보들만 갱신되는 경우이다.
                        xmlConnectedTime.InnerText = (m_NodeToReplace != null) ? m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.InnerText : "0";
                    }
                    xmlclientID.AppendChild(xmlConnectedTime);

                    XmlNode xmlDisconnectedTime = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_DISCONNECTED_TIME, null);
                    // A connected record always carries "0" as its disconnected time.
                    xmlDisconnectedTime.InnerText = "0";
                    xmlclientID.AppendChild(xmlDisconnectedTime);
                }

                string strDisconnectReason = string.Empty;
                object objDisconnectType = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientID, SConsole.CONST.REGISTRY_VALUE_NAME_DISCONNECT_TYPE);
                object objDisconnectInfo = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientID, SConsole.CONST.REGISTRY_VALUE_NAME_DISCONNECT_INFO);
                if ((objDisconnectType != null) && (objDisconnectInfo != null))
                {
                    // Both values are read from the client's subkey under the settings path, and
                    // both casts expect DWORD values boxed as int. Any other kind throws, and the
                    // catch abandons the update. The file then stays unchanged, because nothing
                    // has been attached to the document yet.
                    strDisconnectReason = SCSettings.spacedeskDisconnectReasonStringGet((SConsole.Enum.spacedeskDisconnectType)objDisconnectType, (int)objDisconnectInfo);
                }
                else
                {
                    strDisconnectReason = "--";
                }
                XmlNode xmlItemDisconnectType = m_XmlDocument.CreateNode(XmlNodeType.Element, SConsole.CONST.REGISTRY_VALUE_NAME_DISCONNECT_TYPE, null);
                xmlItemDisconnectType.InnerText = strDisconnectReason;
                xmlclientID.AppendChild(xmlItemDisconnectType);

                object desktopStatus = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientID, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS);
                XmlNode xmlItemDesktopStatus = m_XmlDocument.CreateNode(XmlNodeType.Element, "DisplayStatus", null);
                // Stores the value's string form, or "--" when the client has no such value.
                xmlItemDesktopStatus.InnerText = (desktopStatus == null ? "--" : desktopStatus.ToString());
                xmlclientID.AppendChild(xmlItemDesktopStatus);

                XmlElement root = m_XmlDocument.DocumentElement;
                if (root != null)
                {
                    // Replacing consumes m_NodeToReplace, so a later Update without a new search
                    // appends instead of overwriting this record.
                    if (m_NodeToReplace != null)
                    {
                        root.ReplaceChild(xmlclientID, m_NodeToReplace);
                        m_NodeToReplace = null;
                    }
                    else
                    {
                        root.AppendChild(xmlclientID);
                    }
                }

                // Save rewrites the complete file on every update.
                m_XmlDocument.Save(SConsole.CONST.XML_FILE_PATH);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.Update " + ex.Message);
            }
        }

        /// <summary>
        /// Writes a new file holding only the XML declaration and an empty root element, after
        /// removing the files at the two other history paths. Close completes the still-open root
        /// element.
        /// </summary>
        private void PrivateXmlFileCreate()
        {
            try
            {
                SCUtil.FileCleanup(SConsole.CONST.XML_OLDFILE_PATH);
                SCUtil.FileCleanup(SConsole.CONST.XML_OLDFILE_PATH2);

                XmlTextWriter writer = new XmlTextWriter(SConsole.CONST.XML_FILE_PATH, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");

                writer.WriteStartElement("DisplayClientList");

                writer.Flush();
                writer.Close();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilXml.PrivateXmlFileCreate " + ex.Message);
            }
        }

        /// <summary>
        /// Null until Load runs; every lookup and Update work on this in-memory copy.
        /// </summary>
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Set by FindByClientID(string) and consumed by Update; the other lookups leave it
        /// untouched.
        /// </summary>
        private XmlNode m_NodeToReplace ;
        /// <summary>
        /// Tag name of each record element.
        /// </summary>
        private string m_strClientID = "ClientID";
    }
}
