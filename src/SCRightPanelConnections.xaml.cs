/*
 * Fills a WPF connections page whose tab control is driven only by the tree item passed in. The
 * constructor hides the tab headers and hands the item to Load. Load matches the item against the
 * known leaf names and picks a tab. For a client item it fills the client labels from SCClient and
 * the statistics labels from registry values stored under that client's key. Each method catches
 * its own exceptions and only traces them, so a failure leaves the labels it had not yet reached
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SConsole;

//--------------------------------------------
// 
// File:      SCRightPanelConnections.xaml.cs
//
// Summary:   Provide UI for TAB Active / inactive and client connections
//
//--------------------------------------------

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for SCRightPanelConnections.xaml
    /// </summary>
    public partial class SCRightPanelConnections : Page
    {
        public SCRightPanelConnections(string strSelectedItem)
        {
            try
            {
                this.InitializeComponent();

                // All four tab headers are collapsed, so the user cannot pick a tab by header; the
                // shown tab changes only through SelectedIndex set in Load.
                this.TabItemConnectionsRoot.Visibility = Visibility.Collapsed;
                this.TabItemConnectionsActive.Visibility = Visibility.Collapsed;
                this.TabItemConnectionsInactive.Visibility = Visibility.Collapsed;
                this.TabItemConnectionsClient.Visibility = Visibility.Collapsed;

                Load(strSelectedItem);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelConnections - " + ex.Message);
            }
        }

        public void Load (string strSelectedItem)
        {
            try
            {
                // The checks run in order and the first match wins. An item matching none of them
                // leaves SelectedIndex as it was, because Load is public and may be called again
                // on the same page.
                if (String.Compare(CONST.LEAF_MAIN_CONNECTIONS, strSelectedItem) == 0)
                {
                    // MAIN CONNECTIONS TAB
                    //
                    this.TabConnections.SelectedIndex = 0;
                }
                else if (String.Compare(CONST.LEAF_SUB_CONNECTIONS_LAN, 0, strSelectedItem, 0, CONST.LEAF_SUB_CONNECTIONS_LAN.Length) == 0 ||
                         String.Compare(CONST.LEAF_SUB_CONNECTIONS_USB, 0, strSelectedItem, 0, CONST.LEAF_SUB_CONNECTIONS_USB.Length) == 0)
                {
                    // ACTIVE CONNECTIONS TAB
                    //
                    this.TabConnections.SelectedIndex = 1;
                }
                else if (String.Compare(CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strSelectedItem) == 0)
                {
                    // PREVIOUS CONNECTIONS TAB
                    //
                    this.TabConnections.SelectedIndex = 2;
                }
                else if (SCClient.IsValid(strSelectedItem))
                {
                    // CLIENT INFORMATION TAB
                    //
                    this.TabConnections.SelectedIndex = 3;

                    // The prefix is clipped before the lookup. ClientInfoUpdate checks validity
                    // again on the clipped string and does nothing if it fails.
                    ClientInfoUpdate(SCClient.ClipPrefix(strSelectedItem));
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelConnections.Load - " + ex.Message);
            }
        }

        /// <summary>
        /// updates the available client information 
        /// </summary>
        /// <param name="ClientIdentification"></param>
        private void ClientInfoUpdate(string ClientIdentification)
        {
            try
            {
                // For an invalid identification no label is touched, so any values shown earlier
                // stay on screen.
                if (SCClient.IsValid(ClientIdentification))
                {
                    string config_encoding;
                    string config_mode;
                    string config_type;
                    string config_description;
                    string config_client_type;
                    string config_target_id;
                    string config_adapter_id;
                    string config_license_type;

                    SCClient.InfoGet(ClientIdentification, 
                                     out config_description, 
                                     out config_target_id,
                                     out config_adapter_id,
                                     out config_encoding, 
                                     out config_mode, 
                                     out config_type,
                                     out config_client_type,
                                     out config_license_type);

                    // The ID label shows the clipped identification in upper case, while the
                    // lookups below use it unchanged.
                    this.LbClientID.Content = ClientIdentification.ToUpper();
                    this.LbDescription.Content = config_description;
                    this.LbTargetID.Content = config_target_id;
                    this.LbAdapterLUID.Content = config_adapter_id;
                    this.LbEncodingType.Content = config_encoding;
                    this.LbDisplayMode.Content = config_mode;
                    this.LbConnectionType.Content = config_type;
                    this.LbClientType.Content = config_client_type;
                    this.LbLicenseType.Content = config_license_type;

                    // Statistics are filled only after all the info labels are set, so an
                    // exception inside InfoGet leaves the statistics labels unchanged too.
                    PrivateClientStatisticsUpdate(ClientIdentification);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelConnections.SettingsClientUpdate - " + ex.Message);
            }
        }

        private void PrivateClientStatisticsUpdate(string ClientIdentification)
        {
            try
            {
                // The connection state is read once and decides the duration text and the
                // stop-time label.
                bool connected = SCClient.IsConnected(ClientIdentification);

                this.LbConnectionTime.Content = (connected == true) ? "connection ongoing" : "--";
                // These placeholders are set first, so they remain if a later registry read
                // throws.
                this.LbConnectionDate.Content = "--";

                // All per-client values are read from the settings path joined with the client
                // identification, under HKEY_LOCAL_MACHINE.
                Object objRead = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientIdentification, CONST.REGISTRY_VALUE_CONNECTED_DATE);

                this.LbConnectionDate.Content = (objRead == null) ? "--" : objRead.ToString();

                string strConnected = SCClient.ConnectionTimeGet(ClientIdentification, CONST.REGISTRY_VALUE_CONNECTED_TIME);
                string strDisconnected = SCClient.ConnectionTimeGet(ClientIdentification, CONST.REGISTRY_VALUE_DISCONNECTED_TIME);

                this.LbConnectionTimeStart.Content = strConnected;
                // The stop time is shown only when the client is not connected; while connected it
                // shows "--".
                this.LbConnectionTimeStop.Content = (connected == true) ? "--" : strDisconnected;

                // A duration is computed only when both times are present and neither is "0". For
                // example, a stored connect time of 10:00:00 and a disconnect time of 10:30:15
                // give 00:30:15.
                if (String.IsNullOrEmpty(strConnected) == false &&
                    String.IsNullOrEmpty(strDisconnected) == false)
                {
                    if ((String.Compare("0", strConnected) != 0) &&
                        (String.Compare("0", strDisconnected) != 0))
                    {
                        // Convert.ToDateTime parses with the current culture. A string it cannot
                        // parse throws, which skips the disconnect reason below as well.
                        DateTime timeConnected = Convert.ToDateTime(strConnected);
                        DateTime timeDisconnected = Convert.ToDateTime(strDisconnected);

                        TimeSpan timeConnecting = timeDisconnected.Subtract(timeConnected);

                        // A connected client still shows "connection ongoing" even when both times
                        // are stored, since the stored disconnect time then belongs to an earlier
                        // session.
                        this.LbConnectionTime.Content = (connected == true) ? "connection ongoing" : timeConnecting.ToString();
                    }
                }

                objRead = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientIdentification, CONST.REGISTRY_VALUE_NAME_DISCONNECT_TYPE);
                Object objInfo = SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + ClientIdentification, CONST.REGISTRY_VALUE_NAME_DISCONNECT_INFO);

                // Both values must exist before the reason text is built. The casts throw if the
                // stored values are not the matching boxed types, and the exception is caught
                // below.
                if ((objRead != null) && (objInfo != null))
                {
                    this.TbDisconnectReason.Text = SCSettings.spacedeskDisconnectReasonStringGet((SConsole.Enum.spacedeskDisconnectType) objRead, (Int32) objInfo);
                }
                else
                {
                    this.TbDisconnectReason.Text = "--";
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, and the labels already set by this method keep their new
                // values.
                SCUtil.DebugTrace("EXCEPTION: PrivateClientStatisticsUpdate " + ex.Message);
            }
        }
    }
}
