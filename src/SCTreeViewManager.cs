/*
 * Builds the console's navigation tree and shows, in the window's right-hand frame, the page for
 * whichever node is selected. The fixed group nodes are created once. After that, single nodes are
 * rebuilt in place whenever a setting, driver, adapter or client changes, and their headers carry
 * status or count text that selection later matches by prefix. Registry reads and driver queries
 * may run on worker tasks, which hand their tree changes to the WPF dispatcher; the rebuild steps
 * rely on its first-in-first-out order. A right-click builds a context menu from registry state,
 * and the menu handlers act on whatever node is currently selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace spacedeskConsole
{
    /// <summary>
    /// Holds the group nodes it created so that later rebuilds can replace or clear them. Client
    /// and adapter leaves live only in the TreeView and are found again by scanning Uids.
    /// </summary>
    public class SCTreeViewManager
    {
        /// <summary>
        /// The window supplies the TreeView, the right-hand Frame that pages are navigated in, the
        /// pending event type, the restart-with-diagnostics flag, the troubleshooter page and the
        /// status bar update.
        /// </summary>
        MainWindow          m_MainWindow;
        /// <summary>
        /// Held as object and cast to TreeViewItem wherever a property is needed. The status
        /// updates replace these references with newly built nodes, so code must read a field at
        /// the moment it runs rather than keep an earlier copy; the dispatcher actions do this by
        /// reading the field through this.
        /// </summary>
        object              m_LeafRootControl;
        object              m_LeafItemCommunicationInterfaces;
        object              m_LeafItemNetAdapters;
        object              m_LeafItemAndroidUsbCable;
        object              m_LeafItemIOSUsbCable;
        object              m_LeafItemConnections;
        object              m_LeafItemConnectedUSB;
        object              m_LeafItemConnectedLAN;
        object              m_LeafItemDisconnected;
        object              m_LeafItemVideowall;
        /// <summary>
        /// Not created by PrivateTreeNodesInitialize: PrivateConnectionsUpdate builds a new
        /// Unassigned node under the Video Wall node on every pass, always after the walls.
        /// </summary>
        object              m_LeafItemUnassigned;
        object              m_LeafItemDiagnostics;
        object              m_LeafItemSystemInformation;
        object              m_LeafItemIncompatibleProducts;
        object              m_LeafItemFirewallroducts;
        object              m_LeafItemTroubleshoot;

        /// <summary>
        /// Set after the first expansion pass in PrivateTreeviewItemExpandedPropertySet, so the
        /// Video Wall node's expansion is decided once for the life of this manager.
        /// </summary>
        bool                _bVideowallInit = false;
        /// <summary>
        /// Stays false until the dispatcher runs the setter queued at the end of the first Update.
        /// While it is false, Update builds the tree from scratch and PrivateClientConnectionUpdate
        /// performs its once-only registry cleanup.
        /// </summary>
        bool                m_bInitialized = false;
        /// <summary>
        /// The control, connections and communication-interface pages are created on first
        /// selection and then reused through Load. The video wall and diagnostics pages are built
        /// new on each selection.
        /// </summary>
        SCRightPanelControl m_ControlSettings;
        SCRightPanelConnections m_ClientConnections;
        SCRightPanelCommunicationInterface m_CommunicationInterface;

        public TreeView                     TreeViewMain;
        /// <summary>
        /// Cleared and filled only inside dispatcher actions queued by
        /// PrivateNetworkInterfaceUpdate, in step with the adapter leaves. It is handed to the
        /// communication-interface page when that page is created or reloaded.
        /// </summary>
        System.Collections.Generic.List<SConsole.Struct.NetworkAdapterInfo> m_ListNetworkAdapter = new System.Collections.Generic.List<SConsole.Struct.NetworkAdapterInfo>();
        /// <summary>
        /// Holds the selected node's Uid after SCClient.ClipPrefix. It is written by Update, by
        /// PrivateConnectionsUpdate before it rebuilds, and by the adapter branch of
        /// PrivateOnItemSelect.
        /// </summary>
        public string                       m_PreviousSelectedItem = string.Empty;

        /// <summary>
        /// m_bInitialized is still false here, so constructing the manager builds every fixed node
        /// and starts the first driver, adapter and connection scans. Any exception is only traced.
        /// </summary>
        public SCTreeViewManager(MainWindow WndMain)
        {
            try
            {
                m_MainWindow    = WndMain;
                TreeViewMain    = m_MainWindow.TreeViewMain;

                Update();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager " + Ex.Message);

            }
        }

        /// <summary>
        /// Every selection is routed to PrivateOnItemSelect by the node's Uid. A null SelectedItem,
        /// as when the selection is cleared, does nothing.
        /// </summary>
        public void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem   item;

                item = (TreeViewItem)TreeViewMain.SelectedItem;
                if (item != null)
                {
                    PrivateOnItemSelect(item.Uid);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.TreeViewItem_Selected " + Ex.Message);
            }
        }

        /// <summary>
        /// Pressing Delete hands the selected node's Uid to SCClientManager.Delete as it stands.
        /// With nothing selected, the resulting exception is caught and traced.
        /// </summary>
        public void TreeViewItem_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Delete)
                {
                    SCClientManager.Delete((TreeViewMain.SelectedItem as TreeViewItem).Uid);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.TreeViewItem_Selected " + Ex.Message);
            }
        }

        /// <summary>
        /// The preview event reaches each node on the path to the clicked one. A node rejected by
        /// SCClient.IsValidForContextMenu gets neither selection nor menu.
        /// </summary>
        public void TreeViewItem_RightClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TreeViewItem   item;

                item = (TreeViewItem)sender;

                // The preview event tunnels down through the parent nodes first; a click that lies
                // within one of this node's children is left to that child's handler.
                if (item != null && null == ItemsControl.ContainerFromElement(item, e.OriginalSource as DependencyObject))
                {
                    if (!SCClient.IsValidForContextMenu(item.Uid))
                    {
                        return;
                    }
                    // Selecting first matters: the context-menu builder and every RightClick_
                    // handler read TreeViewMain.SelectedItem, not the node that was clicked.
                    // Setting IsSelected also opens that node's page through the selection
                    // handler.
                    item.IsSelected = true;
                    PrivateContextMenuShow(item.Uid);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.TreeViewItem_RightClick " + Ex.Message);
            }
        }

        /// <summary>
        /// The client is the selected node's Uid, passed without ClipPrefix. The wall is the
        /// clicked menu item's Tag with its first four characters removed, so a tag of "Wall3"
        /// would pass "3".
        /// </summary>
        public void RightClick_ClientAssign(object sender, EventArgs e)
        {
            try
            {
                TreeViewItem   item = (TreeViewItem)TreeViewMain.SelectedItem;
                MenuItem       menuItem = (MenuItem)sender;

                if (item.Uid != null)
                {
                    SCVideowallManager.Assign(item.Uid, menuItem.Tag.ToString().Substring(4));
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientAssign " + Ex.Message);
            }
        }

        /// <summary>
        /// Unassigns whichever node is selected, passing its Uid without ClipPrefix.
        /// </summary>
        public void RightClick_ClientUnassign(object sender, EventArgs e)
        {
            try
            {
                TreeViewItem   item = (TreeViewItem)TreeViewMain.SelectedItem;

                SCVideowallManager.Unassign(item.Uid);
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientUnassign " + Ex.Message);
            }
        }

        /// <summary>
        /// Deletes by the selected node's Uid, then refreshes the TreeView's item view.
        /// </summary>
        public void RightClick_ClientDelete(object sender, EventArgs e)
        {
            try
            {
                SCClientManager.Delete((TreeViewMain.SelectedItem as TreeViewItem).Uid);
                TreeViewMain.Items.Refresh();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientDelete " + Ex.Message);
            }
        }

        /// <summary>
        /// No node is passed to SCClientManager.DeleteAll. The menu offers this entry only on the
        /// Previous and Unassigned group nodes.
        /// </summary>
        public void RightClick_ClientDeleteAll(object sender, RoutedEventArgs e)
        {
            try
            {
                SCClientManager.DeleteAll();
                TreeViewMain.Items.Refresh();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientDeleteAll " + Ex.Message);
            }
        }

        /// <summary>
        /// Offered only from the Video Wall node's menu, when a wall exists and the node has
        /// children.
        /// </summary>
        public void RightClick_WallDeleteAll(object sender, RoutedEventArgs e)
        {
            try
            {
                SCVideowallManager.Clear();
                TreeViewMain.Items.Refresh();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_WallDeleteAll " + Ex.Message);
            }
        }

        /// <summary>
        /// true asks SCTreeView.Sort for the A to Z order named in the menu label. With no
        /// selection, only the refresh runs.
        /// </summary>
        public void RightClick_ClientSortAZ(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem   item = (TreeViewItem)TreeViewMain.SelectedItem;

                if (item != null)
                {
                    SCTreeView.Sort(item, true);
                }
                TreeViewMain.Items.Refresh();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientSortAZ " + Ex.Message);
            }
        }

        /// <summary>
        /// false asks SCTreeView.Sort for the Z to A order; otherwise this matches the A to Z
        /// handler.
        /// </summary>
        public void RightClick_ClientSortZA(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem   item = (TreeViewItem)TreeViewMain.SelectedItem;

                if (item != null)
                {
                    SCTreeView.Sort(item, false);
                }
                TreeViewMain.Items.Refresh();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.RightClick_ClientSortZA " + Ex.Message);
            }
        }

        /// <summary>
        /// Task.Run returns at once, so this catch only sees a failure to start the task.
        /// Exceptions inside the task are caught by each Private method's own try/catch.
        /// </summary>
        public void CommunicationInterfacesLeavesUpdate()
        {
            try
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Rebuilds the adapter leaves along with the header's status.
                    PrivateNetworkInterfaceUpdate();

                    PrivateAndroidUsbDriverStatusUpdate();
                    PrivateiOSUsbCableDriverUpdate();
                });
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.CommunicationInterfaceLeavesUpdate " + Ex.Message);
            }
        }

        /// <summary>
        /// Handles one pending event per call, read from m_MainWindow.m_EventType and reset to None
        /// at the end so that a later call does not repeat it. The first call also builds the tree.
        /// Whatever the event, the selected node's page is reloaded afterwards.
        /// </summary>
        public void Update()
        {
            try
            {
                //first time load, set up all nodes
                if (false == m_bInitialized)
                {
                    // The nodes must exist before the status updates run, because those replace
                    // nodes at fixed positions under the parents built here.
                    // PrivateConnectionsUpdate and PrivateDiagnosticsTreeItemStatusUpdate only
                    // queue their work. The driver and adapter scans run on tasks.
                    PrivateTreeNodesInitialize();
                    PrivateConnectionsUpdate();
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateAndroidUsbDriverStatusUpdate();
                    });
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateiOSUsbCableDriverUpdate();
                    });
                    PrivateDiagnosticsTreeItemStatusUpdate();
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateNetworkInterfaceUpdate();
                    });
                }

                //event based update
                if (SConsole.Enum.EventNotificationType.NetworkChange == m_MainWindow.m_EventType)
                {
                    // A network change rescans only the adapters and the adapter header.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateNetworkInterfaceUpdate();
                    });
                } 
                else if (SConsole.Enum.EventNotificationType.RegistryChange == m_MainWindow.m_EventType)
                {
                    // A registry change can touch clients, walls and settings, so this worker task
                    // refreshes the connections, the diagnostics header and the status bar. When
                    // the video wall setting is off, it closes the wall preview window and then
                    // calls SCClientManager.ListOnXmlpdate.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateConnectionsUpdate();
                        PrivateDiagnosticsTreeItemStatusUpdate();
                        m_MainWindow.StatusBarUpdate();

                        if (false == SCSettings.IsVideowallEnabled())
                        {
                            SCVideowallManager.WallPreviewWindowClose();
                        }
                        SCClientManager.ListOnXmlpdate();
                    });
                }
                else if (SConsole.Enum.EventNotificationType.DisplaySettingsChange == m_MainWindow.m_EventType)
                {
                    // Runs on the calling thread. It changes no node; it only asks SCClient to
                    // refresh each client's display status.
                    PrivateClientDisplayStatusUpdate();
                }
                else if (SConsole.Enum.EventNotificationType.DeviceStatusChange == m_MainWindow.m_EventType)
                {
                    // Only the Android USB node is refreshed; the method queues its work on the
                    // dispatcher.
                    PrivateAndroidUsbDriverStatusUpdate();
                }
                else if (SConsole.Enum.EventNotificationType.ServiceStatusChange == m_MainWindow.m_EventType)
                {
                    // A service change can alter both USB cable states and the status bar, so all
                    // three are refreshed on a worker task.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        PrivateAndroidUsbDriverStatusUpdate();
                        PrivateiOSUsbCableDriverUpdate();
                        m_MainWindow.StatusBarUpdate();
                    });
                }

                // Re-runs PrivateOnItemSelect for the current selection so its page reloads with
                // current data. Work queued above may not have run yet when this happens.
                TreeViewItem   item = TreeViewMain.SelectedItem as TreeViewItem;
                if (item != null)
                {
                    m_PreviousSelectedItem = SCClient.ClipPrefix(item.Uid);

                    PrivateOnItemSelect(item.Uid);
                }
                
                // A restart that asked to show diagnostics selects that node once, so its page
                // opens through the selection and later updates reload it; the flag is cleared.
                if (m_MainWindow.m_bRestartAsAdminArgShowDiag)
                {
                    // If the queued PrivateDiagnosticsTreeItemStatusUpdate replaces this node
                    // later, it reads IsSelected from this node and carries the selection over to
                    // the new one.
                    TreeViewItem diagnostics = m_LeafItemDiagnostics as TreeViewItem;

                    diagnostics.IsSelected = true;

                    m_MainWindow.m_bRestartAsAdminArgShowDiag = false;
                }               

                TreeViewMain.Items.Refresh();
                m_MainWindow.m_EventType = SConsole.Enum.EventNotificationType.None;
                // Queued behind the work PrivateConnectionsUpdate queued, so the first pass in
                // PrivateClientConnectionUpdate still sees false and does its one-time cleanup.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() => { m_bInitialized = true; }));
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.Update " + Ex.Message);
            }
        }

        /// <summary>
        /// Returns before the Android node changes, because PrivateAndroidUsbDriverStatusUpdate
        /// only queues its work on the dispatcher.
        /// </summary>
        public void AndroidUsbUpdateStatus()
        {
            try
            {
                PrivateAndroidUsbDriverStatusUpdate();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.AndroidUsbUpdateStatus " + Ex.Message);
            }
        }

        /// <summary>
        /// The awaited task only starts PrivateiOSUsbCableDriverUpdate's own inner task, so the
        /// await can finish before the iOS header is rebuilt. Errors in that inner work are traced
        /// there, not here.
        /// </summary>
        public async void iOSUsbUpdateStatus()
        {
            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    PrivateiOSUsbCableDriverUpdate();
                });
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.iOSUsbUpdateStatus " + Ex.Message);
            }
        }

        /// <summary>
        /// The adapter count and enumeration run on the caller's thread. Only the changes to the
        /// tree and to m_ListNetworkAdapter are queued on the dispatcher.
        /// </summary>
        public void NetworkAdapterUpdateStatus()
        {
            try
            {
                PrivateNetworkInterfaceUpdate();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.NetworkAdapterUpdateStatus " + Ex.Message);
            }
        }

        /// <summary>
        /// The diagnostics setting is read now; the node rebuild is queued on the dispatcher.
        /// </summary>
        public void DiagnosticsUpdateStatus()
        {
            try
            {
                PrivateDiagnosticsTreeItemStatusUpdate();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.DiagnosticsUpdateStatus " + Ex.Message);
            }
        }

        public void VideowallUpdateStatus()
        {
            try
            {
                // Rebuilds the walls and Unassigned under the Video Wall node along with its status.
                PrivateConnectionsUpdate();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.VideowallUpdateStatus " + Ex.Message);
            }
        }

        /// <summary>
        /// Closes the wall preview window and leaves the tree untouched.
        /// </summary>
        public void OnClose()
        {
            try
            {
                SCVideowallManager.WallPreviewWindowClose();
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.OnClose " + Ex.Message);
            }
        }

        /// <summary>
        /// Maps a node's Uid, after SCClient.ClipPrefix, to a right-hand page by testing the
        /// branches in order; the first match wins. Exact compares serve nodes whose header never
        /// changes. Prefix compares, where string.Compare covers only the constant's length, serve
        /// nodes whose header gains a status or count suffix. Client Uids are tested only after all
        /// the fixed group names.
        /// </summary>
        void PrivateOnItemSelect(string SelectedItem)
        {
            try
            {
                string strSelectedItem = SCClient.ClipPrefix(SelectedItem);

                if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_CONTROL, strSelectedItem))
                {
                    // The first selection creates the control page. Later selections call Load on
                    // the same instance so it reloads.
                    if (null == m_ControlSettings)
                    {
                        m_ControlSettings = new SCRightPanelControl(m_MainWindow);
                    }
                    else
                    {
                        m_ControlSettings.Load(m_MainWindow);
                    }
                    m_MainWindow.FrameRight.Navigate(m_ControlSettings);
                }
                else if (0 == string.Compare(SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS, 0, strSelectedItem, 0, SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_ANDROID_USB, 0, strSelectedItem, 0, SConsole.CONST.LEAF_SUB_ANDROID_USB.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_IOS_USB, 0, strSelectedItem, 0, SConsole.CONST.LEAF_SUB_IOS_USB.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_MAIN_COMM_INTERFACES, strSelectedItem))
                {
                    // Reached for the communication nodes. A node built as
                    // LEAF_SUB_NETWORK_ADAPTERS + " (ON)" still matches, because only
                    // LEAF_SUB_NETWORK_ADAPTERS.Length characters are compared; the same holds for
                    // the "(ON)", "(OFF)" and "(UNAVAILABLE)" forms of the Android and iOS nodes.
                    if (null == m_CommunicationInterface)
                    {
                        m_CommunicationInterface = new SCRightPanelCommunicationInterface(m_MainWindow, m_ListNetworkAdapter, strSelectedItem);
                    }
                    else
                    {
                        m_CommunicationInterface.Load(m_ListNetworkAdapter, strSelectedItem);
                    }
                    m_MainWindow.FrameRight.Navigate(m_CommunicationInterface);
                }
                else if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_CONNECTIONS, strSelectedItem)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, strSelectedItem, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, strSelectedItem, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strSelectedItem))
                {
                    // The USB and LAN nodes carry a count suffix such as "( 2 connected)", so they
                    // are matched by prefix. The Connections root and Previous never change and
                    // are matched exactly.
                    PrivateConnectionsPageLoad(strSelectedItem);
                }
                else if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_VIDEOWALL, 0, strSelectedItem, 0, SConsole.CONST.LEAF_MAIN_VIDEOWALL.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_VIDEOWALLS, 0, strSelectedItem, 0, 10)//10 is the length of SConsole.CONST.LEAF_SUB_VIDEOWALLS which are all the same for all future subwalls
                    || 0 == string.Compare("Wall", 0, strSelectedItem, 0, 4)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, strSelectedItem))
                {
                    // The walls group is compared over a fixed 10 characters, and any Uid starting
                    // with "Wall" also lands here. The page is created new with the clipped Uid.
                    PrivateVideowallPageLoad(strSelectedItem);
                }
                else if (SCClient.IsValid(strSelectedItem))
                {
                    // A client has two leaves: one under a connection group and one under a wall
                    // or Unassigned. Its parent's Uid decides which page opens, and a parent
                    // matching neither set opens nothing.
                    var parent = TreeViewMain.SelectedItem as TreeViewItem;
                    string parentUid = PrivateTreeViewItemParentUidGet(parent);

                    if (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, parentUid, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length)
                        || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, parentUid, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length)
                        || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, parentUid))
                    {
                        PrivateConnectionsPageLoad(strSelectedItem);
                    }
                    else if (0 == string.Compare(SConsole.CONST.LEAF_SUB_VIDEOWALLS, 0, parentUid, 0, 10)//10 is the length of SConsole.CONST.LEAF_SUB_VIDEOWALLS which are all the same for all future subwalls
                        || 0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, parentUid))
                    {
                        PrivateVideowallPageLoad(strSelectedItem);
                    }
                }
                else if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_DIAGNOSTICS, 0, strSelectedItem, 0, SConsole.CONST.LEAF_MAIN_DIAGNOSTICS.Length)
                   || 0 == string.Compare(SConsole.CONST.LEAF_SUB_SYSTEM_INFORMATION, strSelectedItem)
                   || 0 == string.Compare(SConsole.CONST.LEAF_SUB_INCOMPATIBLE_PRODUCTS, strSelectedItem)
                   || 0 == string.Compare(SConsole.CONST.LEAF_SUB_FIREWALL_PRODUCTS, strSelectedItem))
                {
                    // A new diagnostics page is built for each selection and told which
                    // diagnostics node was chosen.
                    SCRightPanelDiagnostics RPPanel = new SCRightPanelDiagnostics(m_MainWindow, strSelectedItem);
                    m_MainWindow.FrameRight.Navigate(RPPanel);
                }
                else if (0 == string.Compare(SConsole.CONST.LEAF_SUB_TROUBLESHOOT, strSelectedItem))
                {
                    // The troubleshooter page is kept on the main window across selections. Run is
                    // called on every selection, including the reselection that Update performs.
                    if (m_MainWindow.m_Troubleshooter == null)
                    {
                        m_MainWindow.m_Troubleshooter = new SCRightPanelTroubleshoot();

                    }
                    m_MainWindow.m_Troubleshooter.Run();

                    m_MainWindow.FrameRight.Navigate(m_MainWindow.m_Troubleshooter);

                }
                else
                {
                    // Remaining nodes: an adapter leaf, whose Uid has the form "ip | name", opens
                    // the communication-interface page with that Uid. Any other node opens
                    // nothing, but its clipped Uid is still recorded.
                    var parent = TreeViewMain.SelectedItem as TreeViewItem;
                    string parentUid = PrivateTreeViewItemParentUidGet(parent);

                    if (0 == string.Compare(SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS, 0, parentUid, 0, SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS.Length))
                    {
                        if (null == m_CommunicationInterface)
                        {
                            m_CommunicationInterface = new SCRightPanelCommunicationInterface(m_MainWindow, m_ListNetworkAdapter, strSelectedItem);
                        }
                        else
                        {
                            m_CommunicationInterface.Load(m_ListNetworkAdapter, strSelectedItem);
                        }
                        m_MainWindow.FrameRight.Navigate(m_CommunicationInterface);
                    }
                    m_PreviousSelectedItem = strSelectedItem;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateOnItemSelect! " + Ex.Message);
            }
        }

        /// <summary>
        /// Reuses one connections page, loading it with the chosen group or client Uid.
        /// </summary>
        void PrivateConnectionsPageLoad(string strSelectedItem)
        {
            try
            {
                if (null == m_ClientConnections)
                {
                    m_ClientConnections = new SCRightPanelConnections(strSelectedItem);
                }
                else
                {
                    m_ClientConnections.Load(strSelectedItem);
                }
                m_MainWindow.FrameRight.Navigate(m_ClientConnections);
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateConnectionsPageLoad! " + Ex.Message);
            }
        }

        /// <summary>
        /// Built new on each call, so no page state carries over between selections.
        /// </summary>
        void PrivateVideowallPageLoad(string strSelectedItem)
        {
            try
            {
                SCRightPanelVideowall RPPanel = new SCRightPanelVideowall(m_MainWindow, strSelectedItem);
                m_MainWindow.FrameRight.Navigate(RPPanel);
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateVideowallPageLoad! " + Ex.Message);
            }
        }

        /// <summary>
        /// Returns empty when the item's Parent is not a TreeViewItem, as for root nodes whose
        /// logical parent is the TreeView itself. It also returns empty when item is null, after
        /// tracing the exception.
        /// </summary>
        string PrivateTreeViewItemParentUidGet(TreeViewItem item)
        {
            string strParentUid = string.Empty;
            try
            {
                var parent = item.Parent as TreeViewItem;

                if (null != parent)
                {
                    strParentUid = parent.Uid;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateTreeViewItemParentUidGet! " + Ex.Message);
            }
            return strParentUid;
        }

        /// <summary>
        /// Other methods depend on this order. Root positions 0 to 4 are control, communication
        /// interfaces, connections, diagnostics and video wall. The sub-node positions are the
        /// indexes later passed to SCTreeView.ItemUpdate: adapters 0, Android 1 and iOS 2; USB 0
        /// and LAN 1. Those indexes must keep agreeing with this order. Returns false only after
        /// tracing an exception.
        /// </summary>
        bool PrivateTreeNodesInitialize()
        {
            try
            {
                // Clearing first means that any call starts from an empty tree.
                TreeViewMain.Items.Clear();

                m_LeafRootControl = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_COMPUTER, SConsole.CONST.LEAF_MAIN_CONTROL, false, false);
                SCTreeView.ItemAdd(this, null, m_LeafRootControl, null, true);

                m_LeafItemCommunicationInterfaces   = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_NETWORK, SConsole.CONST.LEAF_MAIN_COMM_INTERFACES, false, false);
                SCTreeView.ItemAdd(this, null, m_LeafItemCommunicationInterfaces, null, true);
                {
                    m_LeafItemNetAdapters = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_NETWORK, SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemCommunicationInterfaces, m_LeafItemNetAdapters, null, false);

                    m_LeafItemAndroidUsbCable   = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB, SConsole.CONST.LEAF_SUB_ANDROID_USB, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemCommunicationInterfaces, m_LeafItemAndroidUsbCable, null, false);

                    m_LeafItemIOSUsbCable       = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB, SConsole.CONST.LEAF_SUB_IOS_USB, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemCommunicationInterfaces, m_LeafItemIOSUsbCable, null, false);
                }

                m_LeafItemConnections = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_COMPUTER, SConsole.CONST.LEAF_MAIN_CONNECTIONS, false, false);
                SCTreeView.ItemAdd(this, null, m_LeafItemConnections, null, true);
                {
                    // The connection groups start without counts.
                    // PrivateTreeviewItemCountConnectedSet replaces them with counted headers on
                    // each connections pass.
                    m_LeafItemConnectedUSB = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, true, false);
                    SCTreeView.ItemAdd(this, m_LeafItemConnections, m_LeafItemConnectedUSB, null, false);

                    m_LeafItemConnectedLAN = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_WIFI, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, true, false);
                    SCTreeView.ItemAdd(this, m_LeafItemConnections, m_LeafItemConnectedLAN, null, false);

                    m_LeafItemDisconnected = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DISCONNECTED, SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, true, false);
                    SCTreeView.ItemAdd(this, m_LeafItemConnections, m_LeafItemDisconnected, null, false);
                }

                m_LeafItemDiagnostics = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_MAIN_DIAGNOSTICS, false, false);
                SCTreeView.ItemAdd(this, null, m_LeafItemDiagnostics, null, true);
                {
                    // PrivateDiagnosticsTreeItemStatusUpdate adds these four children again each
                    // time it replaces the Diagnostics node.
                    m_LeafItemSystemInformation    = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_SYSTEM_INFORMATION,    false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemSystemInformation, null, false);

                    m_LeafItemFirewallroducts      = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_FIREWALL_PRODUCTS,      false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemFirewallroducts, null, false);

                    m_LeafItemIncompatibleProducts = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_INCOMPATIBLE_PRODUCTS, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemIncompatibleProducts, null, false);

                    m_LeafItemTroubleshoot         = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_TROUBLESHOOT,          false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemTroubleshoot, null, false);
                }

                // The Video Wall node starts without status text or children.
                // PrivateConnectionsUpdate supplies both, including Unassigned.
                m_LeafItemVideowall = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_WALL, SConsole.CONST.LEAF_MAIN_VIDEOWALL, true, false);
                SCTreeView.ItemAdd(this, null, m_LeafItemVideowall, null, true);

                TreeViewMain.Items.Refresh();

                return true;
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateTreeNodesInitialize - " + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on whatever thread calls it: a task from Update or
        /// CommunicationInterfacesLeavesUpdate, or the caller of NetworkAdapterUpdateStatus.
        /// Adapter queries run on that thread. Every change to the tree and to m_ListNetworkAdapter
        /// is posted to the dispatcher, which runs the posts in order: clear, then header rebuild,
        /// then one add per adapter.
        /// </summary>
        void PrivateNetworkInterfaceUpdate()
        {
            try
            {
                bool    bHasAdapter = false;

                //clear all first, exclude USBs
                int length = SCNetworkInterface.CountGet();
                // Queued rather than done here, so the clear runs before the adds queued below and
                // the list and the leaves are rebuilt together.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    SCTreeView.ClearItems(m_LeafItemNetAdapters);
                    m_ListNetworkAdapter.Clear();
                }));

                // The profile output is fetched once and handed to every Enumerate call.
                string profile = SCNetworkInterface.NetProfileOutputGet();

                // Walks from the last index down to 0, so with three adapters the adds are queued
                // for indexes 2, 1 and 0 in that order.
                for (int i = length - 1; -1 < i; i--)
                {
                    string strIPAddress;
                    string strName;
                    string strDesc;
                    string strInterfaceType;
                    long speed;
                    string strProfile;
                    SCNetworkInterface.Enumerate(i, out strName, out strDesc, out strIPAddress, out strInterfaceType, out speed, out strProfile, profile);

                    // Indexes that yield no name are skipped and get no leaf or list entry.
                    if (false == string.IsNullOrEmpty(strName))
                    {
                        // The first named adapter triggers the " (ON)" or " (OFF)" header rebuild
                        // exactly once. That rebuild is queued ahead of the adapter's add, so the
                        // add goes under the new node.
                        if (!bHasAdapter)
                        {
                            bHasAdapter = true;
                            PrivateUpdateNetworkAdapterLeaf(bHasAdapter);
                        }

                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            string item = strIPAddress + " | " + strName;
                            var tvNetworkAdapters = m_LeafItemNetAdapters as TreeViewItem;
                            if (false == PrivateTreeViewStringFind(item, tvNetworkAdapters))
                            {
                                object leafNetworkAdapter = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_WIFI, item, false, false);
                                SCTreeView.ItemAdd(this, m_LeafItemNetAdapters, leafNetworkAdapter, strName, false);
                                m_ListNetworkAdapter.Add(new SConsole.Struct.NetworkAdapterInfo(strName, strDesc, strIPAddress, strInterfaceType, speed, strProfile));
                            }
                        }));
                    }
                }

                // With no named adapter, the header shows " (UNAVAILABLE)".
                if (!bHasAdapter)
                {
                    PrivateUpdateNetworkAdapterLeaf(bHasAdapter);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateNetworkInterfaceUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// The LAN setting is read on the calling thread, and the node swap happens on the
        /// dispatcher. The new node is built selected when the current selection's Uid contains
        /// LEAF_SUB_NETWORK_ADAPTERS, whatever suffix the old header had. Index 0 is its place
        /// under Communication Interfaces. This suffix starts with a space, unlike the USB headers.
        /// </summary>
        void PrivateUpdateNetworkAdapterLeaf(bool bAvailable)
        {
            string strLAN;

            try
            {
                strLAN = " (UNAVAILABLE)";
                if (bAvailable)
                {
                    strLAN = SCSettings.IsLocalAreaNetworkEnabled() ? " (ON)" : " (OFF)";
                }

                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    bool selected = false;
                    TreeViewItem tvi = TreeViewMain.SelectedItem as TreeViewItem;
                    if(null != tvi)
                    {
                        selected = tvi.Uid.Contains(SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS);
                    }

                    m_LeafItemNetAdapters = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_NETWORK, SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS + strLAN, false, selected);
                    SCTreeView.ItemUpdate(this, m_LeafItemCommunicationInterfaces, m_LeafItemNetAdapters, 0, true);
                }));
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateUpdateNetworkAdapterLeaf - " + Ex.Message);
            }
        }

        /// <summary>
        /// A linear search of tv's direct children by exact Uid. It returns false for a node with
        /// no children, and also when tv is null or a child is not a TreeViewItem, because those
        /// exceptions are traced and bFound stays false.
        /// </summary>
        private bool PrivateTreeViewStringFind(string strStringToFind, TreeViewItem tv)
        {
            bool bFound = false;

            try
            {
                if (0 >= tv.Items.Count)
                {
                    return false;
                }

                foreach ( object item in tv.Items )
                {
                    TreeViewItem  tv1 = item as TreeViewItem;
                    if ( 0 == string.Compare(tv1.Uid, strStringToFind) )
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateTreeViewStringFind - " + Ex.Message);
            }
            return bFound;
        }

        /// <summary>
        /// Rebuilds the connection groups and the video wall subtree inside one dispatcher action,
        /// so no other queued tree work runs between its clear and re-add steps. Order matters: the
        /// headers are replaced first (counts, wall status), then children are cleared, walls are
        /// attached before Unassigned, then clients, and finally expansion is set.
        /// </summary>
        void PrivateConnectionsUpdate()
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    {//save previous selected item
                        TreeViewItem selectedItem = TreeViewMain.SelectedItem as TreeViewItem;
                        if (selectedItem != null)
                        {
                            m_PreviousSelectedItem = SCClient.ClipPrefix(selectedItem.Uid);
                        }
                    }

                    // The LAN node is about to be replaced by a counted copy, so its selection is
                    // read from the old node now and restored on the new node after the clients
                    // are attached.
                    bool    bIsLanSelected = (m_LeafItemConnectedLAN as TreeViewItem).IsSelected;
                    {
                        PrivateTreeviewItemCountConnectedSet();

                        // The video wall rebuild gets the old selection and reloads the wall page
                        // when it was selected. That reload happens before the walls and clients
                        // below are rebuilt.
                        bool bIsSelected = (m_LeafItemVideowall as TreeViewItem).IsSelected;
                        PrivateVideowallTreeItemStatusUpdate(bIsSelected);
                    }

                    {
                        //clear nodes first, they will be reattached in the logic below
                        SCTreeView.ClearItems(m_LeafItemConnectedUSB);
                        SCTreeView.ClearItems(m_LeafItemConnectedLAN);
                        SCTreeView.ClearItems(m_LeafItemDisconnected);

                        // By now m_LeafItemVideowall names the newly built node.
                        // m_LeafItemUnassigned still names the previous pass's node and is
                        // replaced below.
                        SCTreeView.ClearItems(m_LeafItemVideowall);
                        SCTreeView.ClearItems(m_LeafItemUnassigned);
                    }

                    {
                        bool bIsWallConnected;
                        // Wall leaves go first, because assigned clients are later placed under
                        // the wall leaf that matches their index.
                        PrivateVideowallConnectionUpdate(out bIsWallConnected, m_LeafItemVideowall);

                        //always add unassigned after the walls
                        m_LeafItemUnassigned = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_COMPUTER, SConsole.CONST.LEAF_SUB_UNASSIGNED, true, false);
                        SCTreeView.ItemAdd(this, m_LeafItemVideowall, m_LeafItemUnassigned, null, false);

                        bool bIsAnyUnassignedConnected;
                        // Each client gets a leaf under its connection group and another under its
                        // wall or Unassigned. bIsAnyUnassignedConnected comes back true only when
                        // a connected client landed under Unassigned.
                        PrivateClientConnectionUpdate(m_LeafItemConnectedUSB, m_LeafItemConnectedLAN, m_LeafItemDisconnected,
                                                      m_LeafItemVideowall, m_LeafItemUnassigned, out bIsAnyUnassignedConnected);

                        if (bIsLanSelected)
                        {
                            (m_LeafItemConnectedLAN as TreeViewItem).IsSelected = true;
                        }

                        PrivateTreeviewItemExpandedPropertySet(m_LeafItemDisconnected, m_LeafItemVideowall, bIsWallConnected, m_LeafItemUnassigned, bIsAnyUnassignedConnected);
                    }
                }));
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateConnectionsUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// The header is LEAF_MAIN_VIDEOWALL plus " (ON)" or " (OFF)", placed at root position 4.
        /// When the old node was selected, the new one is built selected and its page reloaded
        /// through PrivateOnItemSelect, whose prefix compare on LEAF_MAIN_VIDEOWALL ignores the
        /// suffix.
        /// </summary>
        void PrivateVideowallTreeItemStatusUpdate(bool bIsSelected)
        {
            string strVideowallHeaderWithStatus;

            try
            {
                //update Videowall item status
                SCSettings.IsVideowallEnabled();
                var isVidEnabled = SCSettings.IsVideowallEnabled() ? " (ON)" : " (OFF)";
                strVideowallHeaderWithStatus = SConsole.CONST.LEAF_MAIN_VIDEOWALL + isVidEnabled;

                m_LeafItemVideowall = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_WALL, strVideowallHeaderWithStatus, false, bIsSelected);
                SCTreeView.ItemUpdate(this, null, m_LeafItemVideowall, 4, true);

                if (true == bIsSelected)
                {
                    TreeViewItem vw = m_LeafItemVideowall as TreeViewItem;
                    PrivateOnItemSelect(vw.Uid);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateVideowallTreeItemStatusUpdate - " + Ex.Message);
            }
        }


        /// <summary>
        /// The diagnostics setting is read on the calling thread. The dispatcher action then reads
        /// the selection from the old node before building the replacement, so the selection
        /// survives the swap.
        /// </summary>
        void PrivateDiagnosticsTreeItemStatusUpdate()
        {
            try
            {
                string strDiagnosticsStatus;
                string strDiagnosticsHeaderWithStatus;

                strDiagnosticsStatus = SCSettings.IsDiagnosticEnabled() ? " (ON)" : " (OFF)";
                strDiagnosticsHeaderWithStatus = SConsole.CONST.LEAF_MAIN_DIAGNOSTICS + strDiagnosticsStatus;

                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                { 
                    var isSelected = (m_LeafItemDiagnostics as TreeViewItem).IsSelected;
                    m_LeafItemDiagnostics = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, strDiagnosticsHeaderWithStatus, false, isSelected);
                    // Position 3 among the root nodes; replacing the node drops its children, so
                    // the four sub-nodes are added again below.
                    SCTreeView.ItemUpdate(this, null, m_LeafItemDiagnostics, 3, true);

                    m_LeafItemSystemInformation = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_SYSTEM_INFORMATION, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemSystemInformation, null, false);

                    m_LeafItemFirewallroducts = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_FIREWALL_PRODUCTS, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemFirewallroducts, null, false);

                    m_LeafItemIncompatibleProducts = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_INCOMPATIBLE_PRODUCTS, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemIncompatibleProducts, null, false);

                    m_LeafItemTroubleshoot = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_DIAGNOSTIC, SConsole.CONST.LEAF_SUB_TROUBLESHOOT, false, false);
                    SCTreeView.ItemAdd(this, m_LeafItemDiagnostics, m_LeafItemTroubleshoot, null, false);

                    if (isSelected)
                    {
                        // Selecting the new node and then calling PrivateOnItemSelect reopens the
                        // diagnostics page with the new header.
                        TreeViewItem diag = m_LeafItemDiagnostics as TreeViewItem;
                        diag.IsSelected = true;
                        PrivateOnItemSelect(diag.Uid);
                    }
                }));
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateDiagnosticsTreeItemStatusUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// Both count nodes are replaced at fixed positions under Connections: LAN at 1, USB at 0.
        /// With two LAN clients, the LAN header becomes LEAF_SUB_CONNECTIONS_LAN + "( 2 connected)"
        /// and the node is expanded; with zero clients, expansion is not touched here.
        /// </summary>
        void PrivateTreeviewItemCountConnectedSet()
        {
            try
            {
                int iCntConnectedLAN;
                // With false only the clients that are not on USB are counted.
                iCntConnectedLAN = SCClientManager.ConnectionCountGet(null, false);//LAN count
                m_LeafItemConnectedLAN = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_WIFI, 
                                                                            SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN + "( " + iCntConnectedLAN.ToString() + " connected)",
                                                                            true, false);
                SCTreeView.ItemUpdate(this, m_LeafItemConnections, m_LeafItemConnectedLAN, 1, true);
                if ( 0 < iCntConnectedLAN )
                {
                    (m_LeafItemConnectedLAN as TreeViewItem).IsExpanded = true;
                }

                int iCntConnectedUSB;
                iCntConnectedUSB = SCClientManager.ConnectionCountGet(null, true);//usb only
                m_LeafItemConnectedUSB = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB,
                                                                            SConsole.CONST.LEAF_SUB_CONNECTIONS_USB + "( " + iCntConnectedUSB.ToString() + " connected)",
                                                                            true, false);
                SCTreeView.ItemUpdate(this, m_LeafItemConnections, m_LeafItemConnectedUSB, 0, true);
                if (0 < iCntConnectedUSB )
                {
                    (m_LeafItemConnectedUSB as TreeViewItem).IsExpanded = true;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateClientConnectionsUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// Makes sure default walls exist, then attaches a leaf "Video " + subkey name for each
        /// settings subkey equal to STR_WALL plus an index from 0 to the maximum that
        /// WallIndexMaxGet reports. bIsConnected is raised when such a leaf is attached and
        /// SCClient reports that subkey as connected.
        /// </summary>
        void PrivateVideowallConnectionUpdate(out bool bIsConnected, object ParentItemVideowall)
        {
            bIsConnected = false;

            try
            {
                //if no subwall is setup, add the default subwall
                if (!SCVideowall.HasWall())
                {
                    PrivateDefaultCreativeWallCreate(ParentItemVideowall, "Wall0");
                    PrivateDefaultCreativeWallCreate(ParentItemVideowall, "Wall1");
                }

                string[] clients = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames();
                foreach (string strClient in clients)
                {
                    // When IsSpacedeskCurrentVersion1_2 is true, the loop ends at the first
                    // subkey, so only walls attached above get leaves.
                    if (SCSettings.IsSpacedeskCurrentVersion1_2()) break;

                    // The whole index range is walked for every subkey. With 5 subkeys and a
                    // maximum index of 2, that is 15 comparisons, and at most one index can equal
                    // a given subkey name.
                    int wallCnt;
                    SCVideowall.WallIndexMaxGet(out wallCnt);
                    for (int wallIdx = 0; wallIdx <= wallCnt; ++wallIdx)
                    {
                        // Indexes 0 and 1 recreate Wall0 and Wall1 if they are missing, so these
                        // two walls are restored during any pass that reaches the index loop.
                        if (0 == wallIdx && !SCVideowall.IsWallIndexExists("Wall0"))
                        {
                            PrivateDefaultCreativeWallCreate(ParentItemVideowall, "Wall0");
                        }
                        if (1 == wallIdx && !SCVideowall.IsWallIndexExists("Wall1"))
                        {
                            PrivateDefaultCreativeWallCreate(ParentItemVideowall, "Wall1");
                        }

                        string vw = SConsole.CONST.STR_WALL + wallIdx.ToString();
                        if (0 == string.Compare(vw, strClient))
                        {
                            // PrivateClientLeafAttach refuses a leaf already under the parent and
                            // returns false, and then the connection test is not made for it.
                            if (PrivateClientLeafAttach(ParentItemVideowall, "Video " + strClient, true))
                            {
                                if (SCClient.IsConnected(strClient))
                                {
                                    bIsConnected = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateVideowallConnectionUpdate - " + Ex.Message);
            }
        }
        
        /// <summary>
        /// Creates the HKLM settings subkey strWall. Only when SCUtilRegistry reports success is a
        /// wall leaf with header "Video " + strWall attached.
        /// </summary>
        void PrivateDefaultCreativeWallCreate(object ParentNode, string strWall)
        {
            try
            {
                if (SCUtilRegistry.RegistrySubKeyCreate(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strWall))
                {
                    PrivateClientLeafAttach(ParentNode, "Video " + strWall, true);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateDefaultCreativeWallCreate - " + Ex.Message);
            }
        }

        /// <summary>
        /// For each valid settings subkey that is not a wall: a connected USB client goes to the
        /// USB group, any other connected client to LAN, and a client that is not connected to
        /// Previous. The order of GetSubKeyNames sets the order of the leaves.
        /// </summary>
        void PrivateClientConnectionUpdate(object ParentItemConnectedUSB, object ParentItemConnectedLAN, object ParentItemDisconnected,
                                           object ParentItemVideowall, object ParentItemUnassigned, out bool bIsAnyUnassignedConnected)
        {
            bIsAnyUnassignedConnected = false;

            try
            {
                string[] clients = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames();

                foreach (string strClientMacIp in clients)
                {
                    if ( SCClient.IsValid(strClientMacIp) && !SCClient.IsVideowall(strClientMacIp))
                    {
                        bool isConnected = SCClient.IsConnected(strClientMacIp);
                        object connected = SCClient.IsUSB(strClientMacIp) ? ParentItemConnectedUSB : ParentItemConnectedLAN;
                        object parentItem = isConnected ? connected : ParentItemDisconnected;

                        PrivateClientLeafAttach( parentItem, strClientMacIp, false);

                        //assigned videowall, add it to the node
                        bool bIsAssignedToWall = SCClient.IsAssignedToWall(strClientMacIp);
                        if (bIsAssignedToWall)
                        {
                            // The wall leaf is found by the Uid "Video Wall" plus the index
                            // SCVideowall.WallIndexGet returns. If no leaf has that Uid, the
                            // client is not shown under any wall.
                            string strWallName = "Video Wall" + SCVideowall.WallIndexGet(strClientMacIp);
                            var item = ParentItemVideowall as TreeViewItem;
                            foreach ( object obj in item.Items )
                            {
                                TreeViewItem tvItem = obj as TreeViewItem;
                                if ( 0 == string.Compare(tvItem.Uid, strWallName) )
                                {
                                    PrivateClientLeafAttach( tvItem, strClientMacIp, false );
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //not belong to any videowalls, attach directly to Unassigned node
                            PrivateClientLeafAttach( ParentItemUnassigned, strClientMacIp, false );
                            // Only a connected unassigned client sets the flag, and the flag later
                            // decides whether Unassigned is expanded.
                            if (isConnected)
                            {
                                //indicate which LEAF has connection for auto-expand in the future
                                bIsAnyUnassignedConnected = isConnected;
                            }
                        }

                        if (false == m_bInitialized)//only delete ONCE
                        {
                            string keyPath = SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientMacIp;
                            if (null != SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine,
                                                                                   keyPath,
                                                                                   SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS0))
                            {
                                //issue: first time starter cannot see client display selection thumbnail however 2nd time runner has issue in showing thumb nail
                                //solution: delete regkey, name:status0 so that it can get new status about whether display is on or off
                                SCUtilRegistry.RegistryValueDelete(Microsoft.Win32.RegistryHive.LocalMachine,
                                                                   keyPath,
                                                                   SConsole.CONST.REGISTRY_VALUE_CLIENT_DESKTOP_STATUS0);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateClientConnectionUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// Runs on the calling thread and changes no node. Invalid names and wall entries are
        /// skipped.
        /// </summary>
        void PrivateClientDisplayStatusUpdate()
        {
            try
            {
                string[] clients = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS).GetSubKeyNames();
                foreach (string strClientMacIp in clients)
                {
                    if (!SCClient.IsValid(strClientMacIp)) continue;

                    if (SCClient.IsVideowall(strClientMacIp))
                        continue;

                    SCClient.DisplayStatusUpdate(strClientMacIp);
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateClientDisplayStatusUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// After each rebuild, Previous is collapsed. Unassigned expands only when some client is
        /// connected, the video wall setting is on, and an unassigned client is connected. On the
        /// first pass only, Video Wall expands when Unassigned does; otherwise, under the same
        /// condition, it expands when a wall is connected. For example, with the setting on, a
        /// client connected, no unassigned client connected and bIsWallConnected true, Unassigned
        /// stays collapsed and Video Wall expands.
        /// </summary>
        void PrivateTreeviewItemExpandedPropertySet(object TVItemDisconnected, object TVItemVideowall, bool bIsWallConnected, object TVItemUnassigned, bool bIsAnyUnassignedConnected)
        {
            try
            {
                var item = TVItemDisconnected as TreeViewItem;
                item.IsExpanded = false;
                
                var unassigned = TVItemUnassigned as TreeViewItem;
                var cond = SCSettings.HasClientConnected() && SCSettings.IsVideowallEnabled();
                unassigned.IsExpanded = cond ? bIsAnyUnassignedConnected : false;
                
                //only expand first time
                if (false == _bVideowallInit)
                {
                    var videowall = TVItemVideowall as TreeViewItem;
                    cond = SCSettings.HasClientConnected() && SCSettings.IsVideowallEnabled();
                    videowall.IsExpanded = unassigned.IsExpanded ? unassigned.IsExpanded : (cond ? bIsWallConnected : false);
                    _bVideowallInit = true;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateTreeviewItemExpandedPropertySet - " + Ex.Message);
            }
        }

        /// <summary>
        /// The whole body, including the driver query, runs inside the dispatcher action, so the
        /// driver check runs on the UI thread. The node goes at index 1 under Communication
        /// Interfaces, and its suffix has no leading space.
        /// </summary>
        void PrivateAndroidUsbDriverStatusUpdate()
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    string strHeaderWithStatus = "(UNAVAILABLE)";
                    bool bIsDriverAvailable;
                    string strDriverName;
                    bIsDriverAvailable = SCSettings.IsAndroidUsbCableDriverAvailable(out strDriverName);
                    if (bIsDriverAvailable)
                    {
                        strHeaderWithStatus = SCSettings.IsAndroidUsbCableEnabled() ? "(ON)" : "(OFF)";
                    }

                    var selected = false;
                    var item = TreeViewMain.SelectedItem as TreeViewItem;
                    if (null != item)
                    {
                        selected = item.Uid.Contains(SConsole.CONST.LEAF_SUB_ANDROID_USB);
                    }

                    m_LeafItemAndroidUsbCable = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB, SConsole.CONST.LEAF_SUB_ANDROID_USB + strHeaderWithStatus, true, selected);
                    SCTreeView.ItemUpdate(this, m_LeafItemCommunicationInterfaces, m_LeafItemAndroidUsbCable, 1, true);
                }));
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateAndroidUsbCableDriverUpdate - " + Ex.Message);
            }
        }

        /// <summary>
        /// Driver availability is queried on a new task, and only the node swap is posted to the
        /// dispatcher. The method returns before either has run, and the node goes at index 2.
        /// </summary>
        void PrivateiOSUsbCableDriverUpdate()
        {
            try
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    string strTemp = "(UNAVAILABLE)";
                    string strName;
                    bool   bIsAvailable = SCSettings.IsAppleServiceAvailable(out strName);
                    if (bIsAvailable)
                    {
                        strTemp = SCSettings.IsIosUsbCableEnabled() ? "(ON)" : "(OFF)";
                    }

                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        var selected = false;
                        var item = TreeViewMain.SelectedItem as TreeViewItem;
                        if (null != item)
                        {
                            selected = item.Uid.Contains(SConsole.CONST.LEAF_SUB_IOS_USB);
                        }

                        m_LeafItemIOSUsbCable = SCTreeView.ItemInitialize(this, SConsole.CONST.PATH_ICON_USB, SConsole.CONST.LEAF_SUB_IOS_USB + strTemp, true, selected);
                        SCTreeView.ItemUpdate(this, m_LeafItemCommunicationInterfaces, m_LeafItemIOSUsbCable, 2, true);
                    }));
                });
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateiOSUsbCableDriverUpdate - " + Ex.Message);
            }
        }


        /// <summary>
        /// Builds a leaf and adds it unless it duplicates an existing one, returning true only when
        /// it was added; a null parent returns false. Walls get the wall icon and keep strItem as
        /// their header. Clients get the connected or plain client icon and a header from
        /// SCClient.Prepend.
        /// </summary>
        bool PrivateClientLeafAttach(object ParentItemForClient, string strItem, bool bIsWallItem)
        {
            try
            {
                if (null == ParentItemForClient)
                {
                    return false;
                }

                string      strHeader   = string.Empty;
                string      strIconPath = SConsole.CONST.PATH_ICON_CLIENT;

                if (SCClient.IsConnected(strItem))
                {
                    strIconPath = SConsole.CONST.PATH_ICON_CLIENT_CONNECTED;
                }

                if (bIsWallItem)
                {
                    strIconPath = SConsole.CONST.PATH_ICON_WALL;
                    strHeader   = strItem;
                }
                else
                {
                    strHeader = SCClient.Prepend(strItem);
                }

                // The first flag comes from SCClient.IsValidForContextMenu, the same test the
                // right-click handler uses before it opens a menu.
                object ClientLeaf = SCTreeView.ItemInitialize(this, strIconPath, strHeader, SCClient.IsValidForContextMenu(strItem), false);

                //an exception happends when mistakenly update with the same UID
                if (false == TreeViewMain.Items.Cast<TreeViewItem>().Any(TreeViewItem => TreeViewItem.Uid.ToString() == strItem)
                    && false == (ParentItemForClient as TreeViewItem).Items.Cast<TreeViewItem>().Any(TreeViewItem => TreeViewItem.Uid == strHeader))
                {
                    // Reached only when no root node has Uid strItem and the parent has no child
                    // with Uid strHeader. A child that is not a TreeViewItem makes Cast throw,
                    // which is traced and returns false.
                    SCTreeView.ItemAdd(this, ParentItemForClient, ClientLeaf, strHeader, false);
                    return true;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateClientLeafAttach - " + Ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Builds a new menu on each call from registry state and the current selection, and opens
        /// it only if at least one entry was added.
        /// </summary>
        public void PrivateContextMenuShow(string strTreeItem)
        {
            try
            {
                string strUidClientMacIp;

                strUidClientMacIp = SCClient.ClipPrefix(strTreeItem);
                ContextMenu menu = new ContextMenu();

                if (SCClient.IsValid(strUidClientMacIp))
                {
                    //populate assign list
                    if (SCSettings.IsVideowallEnabled())
                    {
                        // Wall assignment entries are offered only for clients that are not walls
                        // themselves, and only while the video wall setting is on.
                        if (false == SCClient.IsVideowall(strUidClientMacIp))
                        {
                            string strCurrentWallIndex = null;
                            // The current wall is STR_WALL plus the client's WALLINDEX registry
                            // value. For an unassigned client it stays null, and
                            // string.Compare(null, x) is never 0 for a non-null x, so every
                            // existing wall is offered.
                            if (SCClient.IsAssignedToWall(strUidClientMacIp))
                            {
                                strCurrentWallIndex = SConsole.CONST.STR_WALL + SCUtilRegistry.RegistryValueGet(Microsoft.Win32.RegistryHive.LocalMachine,
                                                                                                                SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strUidClientMacIp,
                                                                                                                SConsole.CONST.REGISTRY_VALUE_WALLINDEX).ToString();
                            }

                            int maxIdx;
                            SCVideowall.WallIndexMaxGet(out maxIdx);
                            // Only indexes whose settings subkey exists are offered. With indexes
                            // 0 to 2 registered and the client on index 1, the menu gets Assign
                            // entries for 0 and 2, plus Unassign.
                            for (int i = 0; i <= maxIdx; i++)
                            {
                                string strWallIndex = SConsole.CONST.STR_WALL + i.ToString();

                                if (SCUtilRegistry.IsSubKeyValid(Microsoft.Win32.RegistryHive.LocalMachine,
                                    SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strWallIndex))
                                {
                                    if (0 != string.Compare(strCurrentWallIndex, strWallIndex))
                                    {
                                        SCTreeView.ContextMenuItemAdd(menu, strUidClientMacIp, "Assign to " + strWallIndex, strWallIndex, RightClick_ClientAssign);
                                    }
                                }
                            }

                            //unassign option
                            if (SCClient.IsAssignedToWall(strUidClientMacIp))
                            {
                                SCTreeView.ContextMenuItemAdd(menu, strUidClientMacIp, "Unassign", strUidClientMacIp, RightClick_ClientUnassign);
                            }
                        }
                    }

                    //except connected
                    if (false == SCClient.IsConnected(strUidClientMacIp))
                    {
                        SCTreeView.ContextMenuItemAdd(menu, strUidClientMacIp, "Delete", strUidClientMacIp, RightClick_ClientDelete);
                    }
                }

                //delete all/sort a-z/z-a
                if (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, strTreeItem, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, strTreeItem, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strTreeItem)
                    || 0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, strTreeItem))
                {
                    // SelectedItem is the node the right-click handler just selected. Sort entries
                    // need at least two children, and Clear All Clients is added only for Previous
                    // and Unassigned.
                    var tvItem = TreeViewMain.SelectedItem as TreeViewItem;
                    if ( tvItem.HasItems && 1 < tvItem.Items.Count )
                    {
                        //sort
                        SCTreeView.ContextMenuItemAdd(menu, strTreeItem, "Sort A \u2192 Z",   strTreeItem, RightClick_ClientSortAZ);
                        SCTreeView.ContextMenuItemAdd(menu, strTreeItem, "Sort Z \u2192 A",   strTreeItem, RightClick_ClientSortZA);

                        //clear all
                        if (0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strTreeItem) 
                            || 0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, strTreeItem))
                        {
                            SCTreeView.ContextMenuItemAdd(menu, strTreeItem, "Clear All Clients", strTreeItem, RightClick_ClientDeleteAll);
                        }
                    }
                }

                //vw
                if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_VIDEOWALL, 0, strTreeItem, 0, SConsole.CONST.LEAF_MAIN_VIDEOWALL.Length))
                {
                    // Matched by prefix, so the Video Wall node gets this entry whatever its "
                    // (ON)" or " (OFF)" suffix.
                    if (SCVideowall.HasWall())
                    {
                        var tvItem = TreeViewMain.SelectedItem as TreeViewItem;
                        if (tvItem.HasItems)
                        {
                            //clear all
                            SCTreeView.ContextMenuItemAdd(menu, strTreeItem, "Clear All Video Walls", strTreeItem, RightClick_WallDeleteAll);
                        }
                    }
                }

                if (0 < menu.Items.Count)
                {
                    menu.IsOpen = true;
                }
            }
            catch (Exception Ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCTreeViewManager.PrivateContextMenuShow - " + Ex.Message);
            }
        }
    }
}
