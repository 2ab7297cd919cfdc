/*
 * Shows the communication-interface settings page: LAN, Android USB and iOS USB switches, plus
 * details and matched TCP connections for one network adapter. Load looks at the prefix of the
 * selected tree leaf. For the interface leaves it runs StatusUpdate_, which reads settings and
 * driver state into the switches. For any other leaf it treats the leaf as an adapter name and
 * fills the adapter tab. Each switch click writes a DWORD under LocalMachine, reads the setting
 * back into a cached flag, and starts the main window's progress bar with pbBar_ValueChanged
 * hooked. When the bar reaches 100, that handler unhooks itself, runs PrivateToggleHandler to
 * refresh the tree entry named by _LastToggleSwitched, and stops and restarts the server.
 */
using SConsole;
using SConsole.Struct;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace spacedeskConsole
{
    public partial class SCRightPanelCommunicationInterface : System.Windows.Controls.Page
    {
        /// <summary>
        /// Owner of the progress bar, tree view manager, status bar and iOS notification calls that
        /// the toggle methods drive; set once in the constructor.
        /// </summary>
        private readonly MainWindow m_MainWindow;

        // MySettings
        private bool m_CurrentSettingsUsbAndroid;
        /// <summary>
        /// Together with m_CurrentSettingsUsbAndroid, these cache the last setting read back for
        /// each interface. The switch handlers act only when a click differs from the cached value,
        /// and they store the toggle's read-back result here.
        /// </summary>
        private bool m_CurrentSettingsUsbIos;
        private bool m_CurrentSettingsLan;
        // Apple connect event handling
        private bool m_bHasClientConnected_iOS;

        /// <summary>
        /// Replaced by the caller's list on each Load; NetworkInterfaceStatusUpdate_ searches it by
        /// adapter name.
        /// </summary>
        private List<NetworkAdapterInfo> m_ListNetworkAdapter = new List<NetworkAdapterInfo>();
        /// <summary>
        /// Readonly, so only the constructor can clear it; it stays true while the first Load runs,
        /// and the click handlers return early while it is true.
        /// </summary>
        private readonly bool m_bIsOnInit = true;
        /// <summary>
        /// Set to "Android" or "Apple" by the USB toggles and read by PrivateToggleHandler once the
        /// progress bar completes. LanSwitchToggle leaves it unchanged, so the LAN branch there
        /// runs only while it holds neither word.
        /// </summary>
        private string _LastToggleSwitched = string.Empty;

        #region Init
        /// <summary>
        /// Any exception here is logged and swallowed, so the page can still be returned even if
        /// Load did not finish.
        /// </summary>
        public SCRightPanelCommunicationInterface(MainWindow MainWnd, List<NetworkAdapterInfo> ListNetworkAdapter, string strSelectedLeaf)     
        {
            try
            {
                this.m_MainWindow = MainWnd;

                this.InitializeComponent();
                // Starts hidden; iOSTextChange_Handler shows it only for the uninstalled-driver
                // text.
                this.BtniTunesDownload.Visibility = System.Windows.Visibility.Collapsed;

                // The network tab headers are collapsed, so the visible tab is chosen only through
                // SelectedIndex in Load.
                this.TabItemNetworkRoot.Visibility = System.Windows.Visibility.Collapsed;
                this.TabItemNetworkSubRootNetAdapters.Visibility = System.Windows.Visibility.Collapsed;
                this.TabItemNetworkSubRootAndroidUsbCable.Visibility = System.Windows.Visibility.Collapsed;
                this.TabItemNetworkLeaf.Visibility = System.Windows.Visibility.Collapsed;

                // Runs while m_bIsOnInit is still true. StatusUpdate_ inside it is async and not
                // awaited, so work after its first await can finish after this constructor
                // returns.
                this.Load(ListNetworkAdapter, strSelectedLeaf);
                this.m_bIsOnInit = false;
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface - " + exd.Message);
            }
        }

        /// <summary>
        /// Public so the page can be refilled for another leaf. Example: a leaf starting with
        /// LEAF_SUB_ANDROID_USB selects tab 0 and shows only the Android panel. A leaf starting
        /// with LEAF_MAIN_COMM_INTERFACES shows all three panels. A leaf matching none of the four
        /// prefixes selects tab 3 and is looked up as an adapter name.
        /// </summary>
        public void Load(List<NetworkAdapterInfo> ListNetworkAdapter, string strSelectedLeaf)
        {
            try
            {

                // Stores the caller's list reference; the adapter lookup reads it later.
                this.m_ListNetworkAdapter = ListNetworkAdapter;

                this.TbUsbAndroidInfoText.Text = CONST.SP_ANDROID_USBINFO_TEXT;
                this.TbUsbAppleInfoText.Text = CONST.SP_APPLE_USBINFO_TEXT;

                // Read settings values

                this.m_CurrentSettingsUsbAndroid = SCSettings.IsAndroidUsbCableEnabled();
                // These cached values gate the switch handlers. StatusUpdate_ later overwrites the
                // Android and iOS flags, but only when the matching driver or service check
                // succeeds.
                this.m_CurrentSettingsLan = SCSettings.IsNetworkConnectionEnabled();
                this.m_CurrentSettingsUsbIos = SCSettings.IsIosUsbCableEnabled();

                if (strSelectedLeaf.StartsWith(CONST.LEAF_MAIN_COMM_INTERFACES) || strSelectedLeaf.StartsWith(CONST.LEAF_SUB_NETWORK_ADAPTERS) || strSelectedLeaf.StartsWith(CONST.LEAF_SUB_ANDROID_USB) || strSelectedLeaf.StartsWith(CONST.LEAF_SUB_IOS_USB))
                {
                    this.TabCommInterfaces.SelectedIndex = 0;
                    // Fire-and-forget: the async void call returns at its first await and the rest
                    // runs later on the UI thread.
                    this.StatusUpdate_();
                    SelectedPanelVisibilitySet_(strSelectedLeaf.StartsWith(CONST.LEAF_MAIN_COMM_INTERFACES), strSelectedLeaf.StartsWith(CONST.LEAF_SUB_NETWORK_ADAPTERS), strSelectedLeaf.StartsWith(CONST.LEAF_SUB_ANDROID_USB), strSelectedLeaf.StartsWith(CONST.LEAF_SUB_IOS_USB));
                }
                else
                {
                    this.TabCommInterfaces.SelectedIndex = 3;
                    // The leaf string itself is the adapter name compared in the lookup.
                    this.NetworkInterfaceStatusUpdate_(strSelectedLeaf);
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.Load - " + exd.Message);
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive name comparison over the whole list. If no adapter
        /// matches, the labels keep whatever they showed before. If several match, the last one's
        /// values remain on screen.
        /// </summary>
        private void NetworkInterfaceStatusUpdate_(string strSelectedLeaf)
        {
            try
            {
                int nCount = this.m_ListNetworkAdapter.Count;
                for(int i = 0; i < nCount; i++)
                {
                    NetworkAdapterInfo struNetworkAdapterInfo = this.m_ListNetworkAdapter.ElementAt(i);
                    if (strSelectedLeaf == struNetworkAdapterInfo.strName)
                    {
                        // Fill Struct Information
                        this.TbNetAdapterName.Text = struNetworkAdapterInfo.strName;
                        this.LbInterfaceName.Content = struNetworkAdapterInfo.strDesc;
                        this.LbInterfaceType.Content = struNetworkAdapterInfo.strNetworkInterfaceType;
                        this.LbIPAddress.Content = struNetworkAdapterInfo.strIPAddress;
                        // Integer division truncates. Example: 1000000000 shows "1000 Mbps", while
                        // 500000 shows "0 Mbps".
                        long lNetworkSpeed = struNetworkAdapterInfo.NetworkSpeed / 1000000;
                        this.LbNetSpeed.Content = lNetworkSpeed.ToString() + " Mbps";
                        this.LbNetProfile.Content = struNetworkAdapterInfo.strProfile;
                        this.TbActiveTCPConnections.Text = string.Empty;

                        //Reset TreeView
                        if (0 < this.TreeTcpConnection.Items.Count)
                        {
                            this.TreeTcpConnection.Items.Clear();
                        }
                        this.ActiveConnectionsListViewGet_(struNetworkAdapterInfo.strIPAddress);
                        // The count line is written only when at least one row was added;
                        // otherwise it stays empty from above.
                        if (0 < this.TreeTcpConnection.Items.Count)
                        {
                            this.TbActiveTCPConnections.Text = "Active Connections: " + this.TreeTcpConnection.Items.Count.ToString();
                        }
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.NetworkInterfaceStatusUpdate_ - " + exd.Message);
            }
        }

        private void ActiveConnectionsListViewGet_(string strSelectedLocalIP)
        {
            try
            {
                List<TcpConnectionInformation> listConnections = new List<TcpConnectionInformation>();
                // The empty list is passed in and read afterwards as the connection table.
                SCNetworkInterface.ActiveTCPConnectionUpdate(listConnections);

                // Each client is removed once paired, so a client is shown at most once per
                // refresh.
                List<string> listClients = ClientConnectedListGet_();
                int nClientIndex = 0, nListConnectIndex = 0;
                while (0 < listConnections.Count && 0 < listClients.Count)
                {
                    if (nListConnectIndex >= listConnections.Count)
                        break;
                    TcpConnectionInformation struTcpConnectionInformation = listConnections.ElementAt(nListConnectIndex);
                    // Skips connections whose local address is not the selected adapter's IP; the
                    // index can run past the end, which the check below handles.
                    while (strSelectedLocalIP != struTcpConnectionInformation.LocalEndPoint.Address.ToString())
                    {
                        nListConnectIndex++;
                        if (nListConnectIndex >= listConnections.Count)
                            break;
                        struTcpConnectionInformation = listConnections.ElementAt(nListConnectIndex);
                    }
                    if (strSelectedLocalIP == struTcpConnectionInformation.LocalEndPoint.Address.ToString())
                    {
                        string strComputerName = listClients.ElementAt(nClientIndex);
                        // Scans clients from the current index for one whose description contains
                        // the remote address as a substring.
                        while (false == SCClient.DescriptionGet(strComputerName).Contains(struTcpConnectionInformation.RemoteEndPoint.Address.ToString()))
                        {
                            nClientIndex++;
                            if (nClientIndex >= listClients.Count)
                            {
                                // No client matched this connection, so it is dropped and both
                                // searches restart from the top of the shortened lists.
                                listConnections.RemoveAt(nListConnectIndex);
                                nListConnectIndex = 0;
                                nClientIndex = 0;
                                break;
                            }
                            strComputerName = listClients.ElementAt(nClientIndex);
                        }
                        // Repeated because the scan above can exit through its break without a
                        // match.
                        if (SCClient.DescriptionGet(strComputerName).Contains(struTcpConnectionInformation.RemoteEndPoint.Address.ToString()))
                        {
                            // The audio flag chooses the icon and whether a second connection is
                            // taken for this client below.
                            bool bAudio = SCClient.IsAudioConnected(strComputerName);
                            string strIndexKey = struTcpConnectionInformation.LocalEndPoint.ToString() + " <==> " + struTcpConnectionInformation.RemoteEndPoint.ToString();
                            object objHeader = SCTreeView.IconCreate(bAudio ? CONST.PATH_ICON_CLIENT_AUDIO : CONST.PATH_ICON_CLIENT_CONNECTED, strIndexKey);
                            // An audio client holds a second connection. After the audio
                            // connection is removed, the entry that slides into the same index is
                            // taken as that client's other connection, so this relies on the two
                            // lying next to each other in the list; with none after it, the one
                            // connection is shown alone.
                            if (bAudio && nListConnectIndex + 1 < listConnections.Count)
                            {
                                listConnections.RemoveAt(nListConnectIndex);
                                struTcpConnectionInformation = listConnections.ElementAt(nListConnectIndex);
                                strIndexKey = struTcpConnectionInformation.LocalEndPoint.ToString() + " <==> " + struTcpConnectionInformation.RemoteEndPoint.ToString();
                                object objHeaderAudio = SCTreeView.IconCreate(CONST.PATH_ICON_CLIENT_CONNECTED, strIndexKey);
                                // For 1_2 only the following connection's row is added; otherwise
                                // both rows are added, the following connection first.
                                if (SCSettings.IsSpacedeskCurrentVersion1_2())
                                {
                                    this.TreeTcpConnection.Items.Add(this.TreeViewItemSet_(objHeaderAudio));
                                }
                                else
                                {
                                    this.TreeTcpConnection.Items.Add(this.TreeViewItemSet_(objHeaderAudio));
                                    this.TreeTcpConnection.Items.Add(this.TreeViewItemSet_(objHeader));
                                }

                            }
                            else
                            {
                                this.TreeTcpConnection.Items.Add(this.TreeViewItemSet_(objHeader));
                            }
                            // In the audio case this removes the following connection, because the
                            // first was already removed above.
                            listConnections.RemoveAt(nListConnectIndex);
                            listClients.RemoveAt(nClientIndex);
                            nClientIndex = 0;
                            nListConnectIndex = 0;

                        }
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.ListViewActiveConnectionsGet - " + exd.Message);
            }
        }

        /// <summary>
        /// Wraps a header in a padded TreeViewItem; a null header leaves the item without one.
        /// </summary>
        private TreeViewItem TreeViewItemSet_(object ObjectHeader)
        {
            TreeViewItem objTreeViewItem = new TreeViewItem() { Padding = new Thickness(0, 1, 5, 0) };
            try
            {
                if (null != ObjectHeader)
                    objTreeViewItem.Header = ObjectHeader;                
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.TreeViewItemSet_ - " + exd.Message);
            }            
            return objTreeViewItem;
        }

        /// <summary>
        /// Treats each subkey name under the settings key as a client and keeps the ones SCClient
        /// reports as connected. Any exception, including one from opening the key, ends the scan,
        /// and the names gathered so far are returned, possibly none.
        /// </summary>
        private System.Collections.Generic.List<string> ClientConnectedListGet_()
        {
            System.Collections.Generic.List<string> strArrayClients = new System.Collections.Generic.List<string>();
            try
            {
                string[] strArrayAll = SCUtilRegistry.RegistryKeyGet(CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames();
                
                foreach (string strTemp in strArrayAll)
                {
                    if (SCClient.IsConnected(strTemp))
                    {
                        strArrayClients.Add(strTemp);
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.ClientConnectedListGet - " + exd.Message);
            }
            return strArrayClients;
        }
        #endregion

        #region Event Handlers
        #region LAN Event Handlers
        /// <summary>
        /// IsChecked == true sends an indeterminate (null) state down the OFF path. This handler
        /// reads sender, while the USB handlers read e.Source.
        /// </summary>
        private void OnClickedLAN(object sender, RoutedEventArgs e)
        {
            if (this.m_bIsOnInit)
                return;
            try
            {
                CheckBox objCheckBox = sender as CheckBox;
                if (objCheckBox.IsChecked == true)
                    OnLanSwitchedON(ref objCheckBox);
                else
                    OnLanSwitchedOFF(ref objCheckBox);
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnClickedLAN! " + exd.Message);
            }
        }

        /// <summary>
        /// The ref parameter lets the handler set the box to the read-back value. Example: if the
        /// write fails and the setting stays off, the box is unchecked again.
        /// </summary>
        private void OnLanSwitchedON(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnLanSwitchedON");
            try
            {
                // Acts only when the cached setting is off, so a click that matches the cache does
                // nothing.
                if (false == this.m_CurrentSettingsLan)
                {                    
                    this.m_CurrentSettingsLan = LanSwitchToggle(true);
                    _chkbox.IsChecked = this.m_CurrentSettingsLan;
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnLanSwitchedON! " + exd.Message);
            }
        }

        private void OnLanSwitchedOFF(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnLanSwitchedOFF");
            try
            {
                if (true == this.m_CurrentSettingsLan)
                {                    
                    this.m_CurrentSettingsLan = LanSwitchToggle(false);
                    _chkbox.IsChecked = this.m_CurrentSettingsLan;
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnLanSwitchedOFF! " + exd.Message);
            }
        }

        /// <summary>
        /// The default result is the opposite of the request, so a failure before the read-back
        /// reports the setting as unchanged. The order is: write the registry value, hook the bar
        /// handler, start the bar, read back, then refresh the adapter tree status.
        /// </summary>
        private bool LanSwitchToggle(bool bEnable)
        {
            bool bReturn = !bEnable;
            try
            {
                SCUtilRegistry.RegistryValueSet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE,
                    CONST.REGISTRY_VALUE_NETWORK_CONNECTION_ENABLED, bEnable ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord, true);

                // Hooked before ProgressBarStart so no value change from this run is missed;
                // pbBar_ValueChanged removes it when the value reaches 100.
                this.m_MainWindow.pbarServer.ValueChanged += pbBar_ValueChanged;

                this.m_MainWindow.ProgressBarStart(0, 100, 5);

                bReturn = SCSettings.IsNetworkConnectionEnabled();
                this.m_MainWindow.m_TreeViewManager.NetworkAdapterUpdateStatus();
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.LanSwitchToggle! " + exd.Message);
            }
            return bReturn;
        }
        #endregion

        #region USB Android Event Handlers
        private void OnClickedUSBAndroid(object sender, RoutedEventArgs e)
        {            
            if (this.m_bIsOnInit)
                return;
            try
            {
                CheckBox objCheckBox = e.Source as CheckBox;
                if (objCheckBox.IsChecked == true)
                    OnUSBAndroidSwitchedON(ref objCheckBox);
                else
                    OnUSBAndroidSwitchedOFF(ref objCheckBox);
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnClickedUSBAndroid! " + exd.Message);
            }
        }

        /// <summary>
        /// Unlike the LAN handler, the box is corrected only when enabling failed; a successful
        /// read-back leaves it checked as clicked.
        /// </summary>
        private void OnUSBAndroidSwitchedON(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnUSBAndroidSwitchedON");
            try
            {
                if (false == this.m_CurrentSettingsUsbAndroid)
                {
                    // Toggle USB Android Switch
                    this.m_CurrentSettingsUsbAndroid = USBAndroidToggle(true);
                    if (false == this.m_CurrentSettingsUsbAndroid)
                    {
                        _chkbox.IsChecked = false;
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnUSBAndroidSwitchedON! " + exd.Message);
            }
        }

        private void OnUSBAndroidSwitchedOFF(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnUSBAndroidSwitchedOFF");
            try
            {
                // Acts only when the cached setting is on; the box is re-checked only if the
                // setting still reads as enabled.
                if (true == this.m_CurrentSettingsUsbAndroid)
                {
                    // Toggle USB Android Switch
                    this.m_CurrentSettingsUsbAndroid = USBAndroidToggle(false);
                    if (true == this.m_CurrentSettingsUsbAndroid)
                    {
                        _chkbox.IsChecked = true;
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnUSBAndroidSwitchedOFF! " + exd.Message);
            }
        }

        /// <summary>
        /// Reads back before the progress bar starts and leaves the tree refresh to
        /// PrivateToggleHandler after the bar completes.
        /// </summary>
        private bool USBAndroidToggle(bool bEnable)
        {
            bool bReturn = !bEnable;
            try
            {
                SCUtilRegistry.RegistryValueSet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE,
                    CONST.REGISTRY_VALUE_ANDROID_USB_CONTROL, bEnable ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord, true);

                bReturn = SCSettings.IsAndroidUsbCableEnabled();
                this._LastToggleSwitched = "Android";

                this.m_MainWindow.pbarServer.ValueChanged += pbBar_ValueChanged;
                this.m_MainWindow.ProgressBarStart(0, 100, 5);

                // Runs on the thread pool and is not awaited, so exceptions from it are not caught
                // by this try.
                Task.Run(()=>{ m_MainWindow.StatusBarUpdate(); });
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.USBAndroidToggle! " + exd.Message);
            }
            return bReturn;
        }
        #endregion

        #region USB Apple Event Handlers
        private void OnClickedUSBApple(object sender, RoutedEventArgs e)
        {
            if (this.m_bIsOnInit)
                return;
            try
            {
                CheckBox objCheckBox = e.Source as CheckBox;
                if (objCheckBox.IsChecked == true)
                    OnUSBAppleSwitchedON(ref objCheckBox);
                else
                    OnUSBAppleSwitchedOFF(ref objCheckBox);
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnClickedUSBApple! " + exd.Message);
            }
        }

        private void OnUSBAppleSwitchedON(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnUSBAppleSwitchedON");
            try
            {
                if (false == this.m_CurrentSettingsUsbIos)
                {
                    // Toggle USB iOS Switch
                    this.m_CurrentSettingsUsbIos = USBAppleToggle(true);
                    if (false == this.m_CurrentSettingsUsbIos)
                    {
                        _chkbox.IsChecked = false;
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnUSBAppleSwitchedON! " + exd.Message);
            }
        }

        private void OnUSBAppleSwitchedOFF(ref CheckBox _chkbox)
        {
            SCUtil.DebugTrace("SCRightPanelCommunicationInterface.OnUSBAppleSwitchedOFF");
            try
            {
                if (true == this.m_CurrentSettingsUsbIos)
                {
                    // Toggle USB iOS Switch
                    this.m_CurrentSettingsUsbIos = USBAppleToggle(false);
                    if (true == this.m_CurrentSettingsUsbIos)
                    {
                        _chkbox.IsChecked = true;
                    }
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.OnUSBAppleSwitchedOFF! " + exd.Message);
            }
        }

        /// <summary>
        /// Same sequence as the Android toggle. In addition, when the read-back is false, the main
        /// window's iOS notification handling is called with false and five seconds.
        /// </summary>
        private bool USBAppleToggle(bool bEnable)
        {
            bool bReturn = !bEnable;

            try
            {
                SCUtilRegistry.RegistryValueSet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE,
                    CONST.REGISTRY_VALUE_IOS_USB_CONTROL, bEnable ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord, true);

                bReturn = SCSettings.IsIosUsbCableEnabled();

                this._LastToggleSwitched = "Apple";
                this.m_MainWindow.pbarServer.ValueChanged += pbBar_ValueChanged;

                this.m_MainWindow.ProgressBarStart(0, 100, 5);
                if (false == bReturn)
                    this.m_MainWindow.AppleProcessNotificationSubscribe(false, new TimeSpan(0, 0, 5));
                Task.Run(()=> { m_MainWindow.StatusBarUpdate(); });
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.USBAppleToggle! " + exd.Message);
            }
            return bReturn;
        }

        /// <summary>
        /// Runs once the progress bar completes. It refreshes only the tree entry for the last USB
        /// interface toggled and logs the matching check box state.
        /// </summary>
        private void PrivateToggleHandler()
        {
            try
            {
                string strCableStatus = string.Empty;

                if (this._LastToggleSwitched.Contains("Apple"))
                {
                    strCableStatus = string.Format("iOS USB status: {0} ", this.CbUsbCableApple.IsChecked);
                    this.m_MainWindow.m_TreeViewManager.iOSUsbUpdateStatus();
                }
                else if (this._LastToggleSwitched.Contains("Android"))
                {
                    strCableStatus = string.Format("Android USB status: {0} ", this.CbUsbCableAndroid.IsChecked);
                    this.m_MainWindow.m_TreeViewManager.AndroidUsbUpdateStatus();
                }
                else
                    strCableStatus = string.Format("LAN status: {0} ", this.CbLocalAreaNetwork.IsChecked);
                SCUtil.DebugTrace(strCableStatus);
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.PrivateToggleHandler! " + exd.Message);
            }
        }

        /// <summary>
        /// Acts only when the value equals exactly 100. Any other value marks the main window's
        /// progress bar as active. The handler unhooks itself first, so the reset calls below that
        /// change the bar's value do not re-enter it. The server is then stopped and started after
        /// every completed toggle.
        /// </summary>
        private void pbBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                System.Windows.Controls.ProgressBar pbBarServer = (System.Windows.Controls.ProgressBar)sender;
                if (100 == pbBarServer.Value)
                {
                    pbBarServer.ValueChanged -= pbBar_ValueChanged;
                    this.m_MainWindow.ProgressBarStart(0, 0, 1);
                    this.m_MainWindow.IsHitTestVisible = true;
                    Mouse.OverrideCursor = null;

                    this.m_MainWindow.m_bProgressBarInControlIsActive = false;

                    PrivateToggleHandler();                    
                    SCSettings.spacedeskServerStartStop(false);
                    SCSettings.spacedeskServerStartStop(true);
                    // Reset after unhooking, so this change does not reach this handler.
                    pbBarServer.Value = 0;
                }
                else
                {
                    this.m_MainWindow.m_bProgressBarInControlIsActive = true;
                }         
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.pbBar_ValueChanged! " + exd.Message);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Colors and enables the three switches by whether the server is running, then loads their
        /// checked states and driver messages. The driver checks run on the thread pool. Their out
        /// strings are written to captured locals and read only after the awaits.
        /// </summary>
        private async void StatusUpdate_()
        {
            try
            {
                bool bIsServerOnline = SCSettings.IsSpacedeskServerRunning();
                SolidColorBrush brushTextActive = bIsServerOnline ?
                    new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.Gray);
                SolidColorBrush brushBorderActive = bIsServerOnline ?
                    new SolidColorBrush(System.Windows.Media.Colors.Green) : new SolidColorBrush(System.Windows.Media.Colors.Gray);


                //LAN
                this.CbLocalAreaNetwork.Foreground = brushTextActive;
                this.CbLocalAreaNetwork.BorderBrush = brushBorderActive;
                this.CbLocalAreaNetwork.IsEnabled = bIsServerOnline;

                //Android
                this.CbUsbCableAndroid.Foreground = brushTextActive;
                this.CbUsbCableAndroid.BorderBrush = brushBorderActive;
                this.CbUsbCableAndroid.IsEnabled = bIsServerOnline;
                this.TbAndroidUsbStatusMessage.Text = string.Empty;

                //Apple
                this.CbUsbCableApple.Foreground = brushTextActive;
                this.CbUsbCableApple.BorderBrush = brushBorderActive;
                this.CbUsbCableApple.IsEnabled = bIsServerOnline;
                this.TbiOSUsbStatusMessage.Text = string.Empty;

                //TextBlocks
                this.TbAndroidUsbSamsungStatusMessage.Foreground =
                    this.TbAndroidUsbStatusMessage.Foreground =
                    this.TbiOSUsbStatusMessage.Foreground =
                    this.TbUsbAndroidInfoText.Foreground =
                    this.TbUsbAppleInfoText.Foreground = brushTextActive;
                // Get Settings Values

                // Settings LAN
                bool bIsLanEnabled = SCSettings.IsNetworkConnectionEnabled();
                bool bIsAndroidCableEnabled = SCSettings.IsAndroidUsbCableEnabled();
                bool bIsAppleCableEnabled = SCSettings.IsIosUsbCableEnabled();

                this.CbLocalAreaNetwork.IsChecked = bIsLanEnabled;

                // Settings Android
                string sAndroidUSBStatus = string.Empty;
                // The out value lands in the captured local, which is valid to read once the task
                // has been awaited.
                Task<bool> bIsAndroidUSBDriverAvailable = Task<bool>.Run(() => SCSettings.IsAndroidUsbCableDriverAvailable(out sAndroidUSBStatus));
                
                // The Android switch and its cache are updated only when the driver is available;
                // otherwise the switch keeps its previous state and a status message is shown.
                if (await bIsAndroidUSBDriverAvailable)
                {
                    this.CbUsbCableAndroid.IsChecked = bIsAndroidCableEnabled;
                    this.m_CurrentSettingsUsbAndroid = (bool)this.CbUsbCableAndroid.IsChecked;
                }
                else
                {
                    // An empty status string means the driver is absent; otherwise the code is
                    // passed to SCUtil.ErrorCodeToString.
                    this.TbAndroidUsbStatusMessage.Text = string.IsNullOrEmpty(sAndroidUSBStatus) ?
                        CONST.SPACEDESK_DEVICE_NAME_ANDROID_CONTROL + ": Not Installed!" : CONST.SPACEDESK_DEVICE_NAME_ANDROID_CONTROL + ": " + SCUtil.ErrorCodeToString(sAndroidUSBStatus);
                }

               // Check if USB Samsung driver is installed
                bool bIsSamsungUSBDriverAvailable = !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(CONST.SERVICE_SAMSUNGMOBILECONN));
                bIsSamsungUSBDriverAvailable = bIsSamsungUSBDriverAvailable || !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(CONST.SERVICE_SAMSUNGMOBILECONN2));
                this.TbAndroidUsbSamsungStatusMessage.Text = bIsSamsungUSBDriverAvailable ? CONST.SP_ANDROID_SAMSUNGUSB_TEXT : string.Empty;

                // Settings iOS
                this.CbUsbCableApple.IsChecked = bIsAppleCableEnabled;
                string sAppleUSBStatus = string.Empty;
                Task<bool> bIsAppleUSBDriverAvailable = Task<bool>.Run(() => SCSettings.IsAppleServiceAvailable(out sAppleUSBStatus));

                if (await bIsAppleUSBDriverAvailable)
                {
                    this.m_CurrentSettingsUsbIos = (bool)this.CbUsbCableApple.IsChecked;
                } // Apple service available
                // Awaiting the same finished task again gives the same result. Example: with the
                // cable enabled, the service unavailable and an empty status, the text becomes
                // empty, and the icon below stays hidden.
                if ((bIsAppleCableEnabled && !await bIsAppleUSBDriverAvailable) || ((await bIsAppleUSBDriverAvailable) && (sAppleUSBStatus.Length > 5)))
                {
                    this.TbiOSUsbStatusMessage.Text = sAppleUSBStatus;
                }
                // Notification handling for iOS clients is started only while the iOS cable
                // setting is on.
                if (bIsAppleCableEnabled)
                    this.PrivateAppleProcessNotificationSubscribe();

                //Status Issue Icon Visibility
                this.SPAndroidUsbStatusMessage.Visibility = 5 < this.TbAndroidUsbStatusMessage.Text.Length ?
                    System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                this.SPAndroidUsbSamsungStatusMessage.Visibility = bIsSamsungUSBDriverAvailable ?
                    System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                // The non-short-circuit & evaluates both sides, but on bools it gives the same
                // result as &&.
                this.SPiOSStatusMessage.Visibility =
                    (5<this.TbiOSUsbStatusMessage.Text.Length & bIsAppleCableEnabled) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                // The warning icons mirror their message panels.
                this.WarningIconAndroidUSB.Visibility = this.SPAndroidUsbStatusMessage.Visibility;
                this.WarningIconAppleUSB.Visibility = this.SPiOSStatusMessage.Visibility;
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.StatusUpdate_! " + exd.Message);
            }
        }
        
        /// <summary>
        /// Compares the current iOS USB client state with the value stored on the previous call.
        /// Newly connected: calls with false, then true, using 30 seconds. Newly disconnected:
        /// calls with false, then true, using 10 seconds. Never connected: calls with true only,
        /// using 10 seconds. Still connected: makes no call. The current state is then stored for
        /// the next comparison.
        /// </summary>
        private void PrivateAppleProcessNotificationSubscribe()
        {
            try
            {
                TimeSpan timestamp = new TimeSpan(0, 0, 10);
                // iOS connected event handling
                bool bHasConnection = SCSettings.HasiOSUSBClientConnected();
                if (bHasConnection)
                {
                    if (false == this.m_bHasClientConnected_iOS)
                    {
                        timestamp = new TimeSpan(0, 0, 30);
                        this.m_MainWindow.AppleProcessNotificationSubscribe(false, timestamp);
                        this.m_MainWindow.AppleProcessNotificationSubscribe(true, timestamp);
                    }
                }
                else
                {
                    if (true == this.m_bHasClientConnected_iOS)
                    {
                        this.m_MainWindow.AppleProcessNotificationSubscribe(false, timestamp);
                    }
                    this.m_MainWindow.AppleProcessNotificationSubscribe(true, timestamp);
                }
                this.m_bHasClientConnected_iOS = bHasConnection;
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.PrivateAppleProcessNotificationSubscribe! " + exd.Message);
            }
        }

        private void BtniTunesDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the named process with CONST.URL_ITUNES_DOWNLOAD_LINK as its argument; a
                // failure to start is only logged.
                Process.Start(new ProcessStartInfo("iexplore.exe", CONST.URL_ITUNES_DOWNLOAD_LINK));
            }
            catch(Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.BtniTunesDownload_Click! " + exd.Message);
            }
        }

        private void iOSTextChange_Handler(object sender, TextChangedEventArgs e)
        {
            try
            {
                // If the named field is still null, a new Button that is not in the page is
                // created so the visibility assignment below has a target.
                if (null == BtniTunesDownload)
                    BtniTunesDownload = new Button();
                // Equals is an ordinal, case-sensitive comparison, so only the exact constant text
                // shows the button.
                if(((TextBox)sender).Text.Equals(CONST.SP_IOS_USBINFO_TEXT_UNINSTALLED))
                {
                    BtniTunesDownload.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    BtniTunesDownload.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception exd)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.iOSTextChange_Handler! " + exd.Message);
            }
        }

        /// <summary>
        /// The root interfaces leaf shows all three panels; otherwise only the panel whose flag is
        /// set is shown. Example: (false, false, true, false) shows the Android USB panel alone.
        /// </summary>
        private void SelectedPanelVisibilitySet_(bool bIsCommInterface, bool bIsLan, bool bIsUsbAndroid, bool bIsUsbApple)
        {
            this.PanelCommInterfaceLan.Visibility = (bIsCommInterface || bIsLan) ? Visibility.Visible: Visibility.Collapsed;
            this.PanelCommInterfaceUSBAndroid.Visibility = (bIsCommInterface || bIsUsbAndroid) ? Visibility.Visible : Visibility.Collapsed;
            this.PanelCommInterfaceUSBApple.Visibility = (bIsCommInterface || bIsUsbApple) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
