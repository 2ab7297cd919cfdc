/*
 * Shows the network page of the console's right panel and picks one of three tabs from the
 * selected tree leaf: host information, the interface list, or one adapter's details. An adapter's
 * details come from the adapter list passed to the constructor. Its active connections are built
 * by pairing TCP connections on that adapter's address with connected clients whose registry
 * description contains the remote address. Each matched pair adds one or two tree items and is
 * removed from both work lists before the scan starts over. Errors are caught inside the methods
 * and written to the console instead of being raised.
 */
namespace spacedeskConsole
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using SConsole.Struct;

    public partial class SCRightPanelNetwork : System.Windows.Controls.Page
    {
        /// <summary>
        /// Owning window; the host view writes its Windows 10 flag onto it.
        /// </summary>
        private MainWindow m_MainWindow = null;
        /// <summary>
        /// Adapters searched by name when an adapter leaf is shown; the constructor replaces this
        /// empty list with the caller's list.
        /// </summary>
        private List<NetworkAdapterInfo> m_ListNetworkAdapter = new List<NetworkAdapterInfo>();
        /// <summary>
        /// A negative value means the operating system has not been queried yet.
        /// </summary>
        private int m_OSBuildVersion = -1;

        public SCRightPanelNetwork(MainWindow MainWnd, List<NetworkAdapterInfo> ListNetworkAdapter, string strSelectedLeaf)
        {
            try
            {
                this.m_MainWindow = MainWnd;
                this.m_ListNetworkAdapter = ListNetworkAdapter;
                this.InitializeComponent();

                // The three tab items are hidden, and which tab shows is set only through
                // SelectedIndex in Load.
                this.TabItemNetworkRoot.Visibility = System.Windows.Visibility.Hidden;
                this.TabItemNetworkSubRoot.Visibility = System.Windows.Visibility.Hidden;
                this.TabItemNetworkLeaf.Visibility = System.Windows.Visibility.Hidden;
                
                // Load must follow InitializeComponent, because it uses the named controls.
                this.Load(strSelectedLeaf);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork - {0}", ex.Message));
            }
        }        

        /// <summary>
        /// Maps the leaf name to a tab: the main network leaf gives tab 0 with host info, the
        /// interfaces leaf gives tab 1 with nothing refreshed, and any other name is treated as an
        /// adapter name for tab 2.
        /// </summary>
        public void Load(string strSelectedLeaf)
        {
            try
            {
                if (string.Compare(SConsole.CONST.LEAF_MAIN_NETWORK, strSelectedLeaf) == 0)
                {
                    this.TabNetworkInterfaces.SelectedIndex = 0;
                    this.PrivateNetworkHostInfoShow();
                }
                else if (string.Compare(SConsole.CONST.LEAF_SUB_NETWORK_INTERFACES, strSelectedLeaf) == 0)
                {
                    this.TabNetworkInterfaces.SelectedIndex = 1;
                }
                else
                {
                    // An unknown name still selects tab 2; if no adapter matches, the fields keep
                    // whatever they showed before.
                    this.TabNetworkInterfaces.SelectedIndex = 2;
                    this.PrivateNetworkInterfaceInfoShow(strSelectedLeaf);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.Load - {0}", ex.Message));
            }
        }

        private void PrivateNetworkHostInfoShow()
        {
            try
            {
                this.LbNetworkHostName.Content = Environment.MachineName;

                // On the first call the value is -1, so the WMI query runs and stores a build
                // number; later calls skip it, so the system text is filled once while the host
                // name is refreshed every time.
                if (0 > this.m_OSBuildVersion)
                {
                    this.TbSystemInfo.Text = SCWmiQuery.OperatingSystemInfo(out this.m_OSBuildVersion);

                    // A build at or above the constant counts as Windows 10; any lower build does
                    // not.
                    this.m_MainWindow.bIsWindows10 = (SConsole.CONST.WINDOWS10_BUILD_14393_VER_1607_RS1 > this.m_OSBuildVersion) ? false : true;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.PrivateNetworkHostInfoShow - {0}", ex.Message));
            }
        }

        private void PrivateNetworkInterfaceInfoShow(string strSelectedLeaf)
        {
            try
            {
                // Every adapter with a matching name is applied in turn, so with duplicate names
                // the last one's values stay shown.
                for (int idx = 0; idx < this.m_ListNetworkAdapter.Count; idx++)
                {
                    NetworkAdapterInfo NetworkAdapterInfo = this.m_ListNetworkAdapter.ElementAt(idx);
                    if (string.Compare(strSelectedLeaf, NetworkAdapterInfo.strName) == 0)
                    {
                        this.TbNetAdapterName.Text = NetworkAdapterInfo.strName;
                        this.LbInterfaceName.Content = NetworkAdapterInfo.strDesc;
                        this.LbInterfaceType.Content = NetworkAdapterInfo.strNetworkInterfaceType;
                        this.LbIPAddress.Content = NetworkAdapterInfo.strIPAddress;

                        // Integer division truncates: 54,000,000 gives 54 Mbps, and any value
                        // under one million gives 0 Mbps.
                        long Speed = (NetworkAdapterInfo.NetworkSpeed / 1000000);
                        this.LbNetSpeed.Content = Speed.ToString() + " Mbps";

                        this.LbNetProfile.Content = NetworkAdapterInfo.strProfile;

                        // Text and tree are cleared first so that connections of a previously
                        // shown adapter do not remain; the count line is set only when at least
                        // one item was added.
                        this.TbActiveTCPConnections.Text = string.Empty;
                        if (0 < this.TreeTcpConnection.Items.Count)
                        {
                            this.TreeTcpConnection.Items.Clear();
                        }

                        this.PrivateActiveConnectionsListViewGet(NetworkAdapterInfo.strIPAddress);
                        if (0 < this.TreeTcpConnection.Items.Count)
                        {
                            this.TbActiveTCPConnections.Text = "Active Connections: " + this.TreeTcpConnection.Items.Count.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.PrivateNetworkInterfaceInfoShow - {0}", ex.Message));
            }
        }

        /// <summary>
        /// Pairs TCP connections on the given local address with connected clients and adds tree
        /// items for each pair.
        /// </summary>
        private void PrivateActiveConnectionsListViewGet(string strSelectedLocalIP)
        {
            try
            {
                List<TcpConnectionInformation> ListTCPConnection = new List<TcpConnectionInformation>();
                // Fills the working list that the loop below consumes; entries are removed as they
                // are matched or rejected.
                SCNetworkInterface.ActiveTCPConnectionUpdate(ListTCPConnection);
                int TotalCountTCP = ListTCPConnection.Count;

                List<string> ListConnectedClient = this.PrivateClientConnectedListGet();

                int idxTCP = 0;
                int idxClient = 0;
                // Ends as soon as either list is empty, so with no connected clients nothing is
                // shown even when TCP connections exist.
                while ((0 < ListTCPConnection.Count) && (0 < ListConnectedClient.Count))
                {
                    if (idxTCP >= ListTCPConnection.Count)
                    {
                        break;
                    }

                    TcpConnectionInformation TcpConnectionInfo = ListTCPConnection.ElementAt(idxTCP);
                    // Skips entries whose local address is not the selected one. If the scan runs
                    // past the end, TcpConnectionInfo still holds the last, non-matching entry, so
                    // the check below fails and the next outer pass breaks at the index test.
                    while (string.Compare(strSelectedLocalIP, TcpConnectionInfo.LocalEndPoint.Address.ToString()) != 0)
                    {
                        idxTCP++;
                        if (idxTCP >= ListTCPConnection.Count)
                        {
                            break;
                        }

                        TcpConnectionInfo = ListTCPConnection.ElementAt(idxTCP);
                    }

                    if (string.Compare(strSelectedLocalIP, TcpConnectionInfo.LocalEndPoint.Address.ToString()) == 0)
                    {
                        string strClientConnected = ListConnectedClient.ElementAt(idxClient);
                        // Clients are tried in list order. If none has a description containing
                        // this remote address, the TCP entry is dropped and both indexes return to
                        // 0, because RemoveAt shifts later entries. The check below then fails,
                        // since the last client tried did not match.
                        while (!this.IsClientIPAndRemoteIPMatched(strClientConnected, TcpConnectionInfo.RemoteEndPoint.Address.ToString()))
                        {
                            idxClient++;
                            if (idxClient >= ListConnectedClient.Count)
                            {
                                ListTCPConnection.RemoveAt(idxTCP);
                                idxTCP = 0;
                                idxClient = 0;
                                break;
                            }

                            strClientConnected = ListConnectedClient.ElementAt(idxClient);
                        }

                        if (this.IsClientIPAndRemoteIPMatched(strClientConnected, TcpConnectionInfo.RemoteEndPoint.Address.ToString()))
                        {
                            // The client's registry key name is the same string used for the match
                            // above.
                            bool IsAudioConnected = SCClient.IsAudioConnected(strClientConnected);
                            // Endpoint text includes the port, giving address:port <==>
                            // address:port.
                            string strTCPAddress = TcpConnectionInfo.LocalEndPoint + " <==> " + TcpConnectionInfo.RemoteEndPoint;
                            object ObjectHeaderAudio = SCTreeView.IconCreate((IsAudioConnected) ? SConsole.CONST.PATH_ICON_CLIENT_AUDIO : SConsole.CONST.PATH_ICON_CLIENT_CONNECTED, strTCPAddress);

                            // An audio client holds a second connection. The entry after it in the
                            // list is taken as the display connection and shown with the plain
                            // connected icon; with no entry after it, it is shown alone.
                            if (IsAudioConnected && idxTCP + 1 < ListTCPConnection.Count)
                            {
                                // Removing the audio entry moves the next one into idxTCP, so the
                                // removal after this branch deletes that display entry; one audio
                                // client thus consumes two TCP entries.
                                ListTCPConnection.RemoveAt(idxTCP);
                                TcpConnectionInfo = ListTCPConnection.ElementAt(idxTCP);
                                strTCPAddress = TcpConnectionInfo.LocalEndPoint + " <==> " + TcpConnectionInfo.RemoteEndPoint;
                                object ObjectHeader = SCTreeView.IconCreate(SConsole.CONST.PATH_ICON_CLIENT_CONNECTED, strTCPAddress);

                                // With version 1.2 only the display connection is listed;
                                // otherwise the display connection is listed first and the audio
                                // one after it.
                                if (SCSettings.IsSpacedeskCurrentVersion1_2())
                                {
                                    this.TreeTcpConnection.Items.Add(this.PrivateTreeViewItemSet(ObjectHeader));
                                }
                                else
                                {
                                    this.TreeTcpConnection.Items.Add(this.PrivateTreeViewItemSet(ObjectHeader));
                                    this.TreeTcpConnection.Items.Add(this.PrivateTreeViewItemSet(ObjectHeaderAudio));
                                }
                            }
                            else
                            {
                                this.TreeTcpConnection.Items.Add(this.PrivateTreeViewItemSet(ObjectHeaderAudio));
                            }

                            // Removes the consumed TCP entry and the matched client, then restarts
                            // from index 0 because removal shifts indexes. Example: with entries A
                            // and B on the selected address and a single client matching A without
                            // audio, A and the client are removed, the client list is empty, and
                            // the loop ends with B not shown.
                            ListTCPConnection.RemoveAt(idxTCP);
                            ListConnectedClient.RemoveAt(idxClient);
                            idxClient = 0;
                            idxTCP = 0;
                        } 
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.ListViewActiveConnectionsGet - {0}", ex.Message));
            }
        }

        /// <summary>
        /// Wraps a header in a tree item with fixed padding; a null header still yields an item,
        /// just without a header.
        /// </summary>
        private TreeViewItem PrivateTreeViewItemSet(Object ObjectHeader)
        {
            TreeViewItem TreeViewItem = new TreeViewItem();
            TreeViewItem.Padding = new System.Windows.Thickness(0, 1, 5, 0);

            try
            {
                if (null != ObjectHeader)
                {
                    TreeViewItem.Header = ObjectHeader;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.PrivateTreeViewItemSet - {0}", ex.Message));
            }

            return TreeViewItem;
        }

        /// <summary>
        /// Reads the client's description value from its subkey under the settings path and checks
        /// whether it contains the remote address text. Matching is by substring; a missing value
        /// or a read error gives false.
        /// </summary>
        private bool IsClientIPAndRemoteIPMatched(string Client, string IP)
        {
            try
            {
                string strClientRegPath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + Client;
                object objDesc = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, strClientRegPath, SConsole.CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION);
                if (null != objDesc)
                {
                    return (objDesc.ToString().Contains(IP)) ? true : false;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.IsClientIPAndRemoteIPMatched - {0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Lists the names of settings subkeys that SCClient reports as connected, in the order the
        /// registry returns them. An error while reading stops the scan and returns the names
        /// gathered so far, possibly none, which ends the caller's pairing loop at once.
        /// </summary>
        private List<string> PrivateClientConnectedListGet()
        {
            List<string> ListClientConnected = new List<string>();

            try
            {
                RegistryKey RegKeySettings = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                string[] arrClientSettings = RegKeySettings.GetSubKeyNames();
                
                foreach (string client in arrClientSettings)
                {
                    if (SCClient.IsConnected(client))
                    {
                        ListClientConnected.Add(client);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Exception: SCRightPanelNetwork.ClientConnectedListGet - {0}", ex.Message));
            }

            return ListClientConnected;
        }
    }
}
