/*
 * Connects the main window to MainMVCModel: it reports whether the spacedesk server is running and
 * whether a start or stop is still in progress, and it runs server start/stop and adapter
 * enumeration on thread-pool tasks. It also fills a tree view node with one child per network
 * adapter. The model's IsTogglePending flag is set here before the background start/stop and
 * cleared on the UI thread afterwards. While it is set, the UI can show a busy state and further
 * requests are dropped. Adapter data flows from the model's locked list into
 * OnModelUpdatedNetwork, which reads it one item at a time.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace spacedeskConsole
{
    public class MainMVCController
    {
        private MainMVCModel        _model = new MainMVCModel();

        public void ViewInfoGet(out Boolean bIsServerTunning, out Boolean bIsTogglePending)
        {
            bIsServerTunning = _model.IsServerRunningGet();
            bIsTogglePending = _model.IsTogglePending;
        }
        public void ServerStopStart(Boolean bStart)
        {
            try
            {
                // A request made while another is running is dropped, not queued; clicking start
                // twice in a row starts the server once.
                if (_model.IsTogglePending)
                { return; }
                // The flag is set on the calling thread before the task is queued, so any call
                // arriving while the task runs already sees it.
                _model.IsTogglePending = true;
                Task.Run(() =>
                {
                    SCSettings.spacedeskServerStartStop(bStart);
                    // The pending flag is cleared through the dispatcher, so it is only written
                    // back on the UI thread; the status bar then shows the server's state again.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        _model.IsTogglePending = false;
                        (Application.Current.MainWindow as MainWindow).StatusBarUpdate();
                    }));
                });
            }   catch( Exception ex )    {    SCUtil.DebugTrace( "EXCEPTION: MainMVCController.ServerStopStart - " + ex.Message );    }
        }
        public void OnNetworkChange()
        {
            try
            {
                Task.Run(() => {
                    // This only rebuilds the model's list; the tree is refreshed separately
                    // through OnModelUpdatedNetwork.
                    _model.NetworkAdapterListUpdate();
                });
            }   catch( Exception ex )    {    SCUtil.DebugTrace( "EXCEPTION: MainMVCController.OnNetworkChange - " + ex.Message );    }
        }
        public void OnModelUpdatedNetwork(TreeViewItem treeviewItemNetAdapter, RoutedEventHandler OnSelectedItemEventHandler)
        {
            try
            {
                SCTreeView.ClearItems(treeviewItemNetAdapter);
                // The index runs from 0 until the model reports it is past the last entry; with an
                // empty list, no child is added and the node stays cleared.
                for(Int32 AdapterListItemIndex = 0;/*break when no more*/;AdapterListItemIndex++) 
                {
                    String strAdapterItem;
                    if (!_model.NetworkAdapterListItemStringGet(AdapterListItemIndex, out strAdapterItem))
                    {   break;  }
                    // Uid holds the same "IP | name" text that is shown in the header next to the
                    // icon.
                    TreeViewItem treeviewItemAdapter = new TreeViewItem
                    {
                        Header = SCTreeView.IconCreate(SConsole.CONST.PATH_ICON_WIFI, strAdapterItem),
                        Uid = strAdapterItem,
                        Padding = new Thickness(0, 2, 5, 2),
                        Style = Application.Current.FindResource("TreeViewItemStyle1") as Style
                    };
                    treeviewItemAdapter.Selected += OnSelectedItemEventHandler;
                    treeviewItemNetAdapter.Items.Add(treeviewItemAdapter);
                }
            }   catch( Exception ex )    {    SCUtil.DebugTrace( "EXCEPTION: MainMVCController.OnNetworkChange - " + ex.Message );    }
        }
    }
}
