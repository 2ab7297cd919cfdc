/*
 * Holds the state the main window shows: a pending flag for server start/stop and a list of
 * network adapters. NetworkAdapterListUpdate can run on a worker thread while
 * NetworkAdapterListItemStringGet reads from the UI thread. For that reason, the list reference is
 * only swapped or read under _lockObj. A list is filled completely before it is published and is
 * not changed afterwards.
 */
using SConsole;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace spacedeskConsole
{
    public class MainMVCModel
    {
        /// <summary>
        /// Written by the controller without a lock; it is true from a start/stop request until the
        /// UI-thread callback that follows the server call.
        /// </summary>
        public Boolean                                      IsTogglePending;
        List<SConsole.Struct.NetworkAdapterInfo>            m_ListNetworkAdapter = new List<SConsole.Struct.NetworkAdapterInfo>();
        private readonly Object                             _lockObj = new Object();

        public Boolean IsServerRunningGet()
        {
            return SCSettings.IsSpacedeskServerRunning();
        }
        public void NetworkAdapterListUpdate()
        {
            // The new list is built aside and swapped in under the lock, which the reads in
            // NetworkAdapterListItemStringGet take too.
            List<SConsole.Struct.NetworkAdapterInfo> listNetworkAdapter = new List<SConsole.Struct.NetworkAdapterInfo>();
            // Walks the indices from highest to lowest, so with three interfaces the list holds 2,
            // 1, 0 in that order.
            for (int i = (SCNetworkInterface.CountGet() - 1); i > -1; i--)
            {
                String  strName;
                String  strGuid;
                String  strIPAddress;
                String  strIPMask;
                Int64   i64Status;
                String  strMacAddress;
                SCNetworkInterface.Enumerate(  i, 
                                                    out  strName, 
                                                    out  strGuid, 
                                                    out  strIPAddress, 
                                                    out  strIPMask, 
                                                    out  i64Status, 
                                                    out  strMacAddress,
                                                    null );
                // Interfaces that report a null or empty name are left out of the list.
                if (String.IsNullOrEmpty(strName)) continue;
                listNetworkAdapter.Add( new SConsole.Struct.NetworkAdapterInfo(strName,strGuid,strIPAddress,strIPMask,i64Status,strMacAddress));
            }
            lock (_lockObj){    m_ListNetworkAdapter = listNetworkAdapter;   }
        }
        public Boolean NetworkAdapterListItemStringGet(Int32 AdapterListIndex, out String strItemName)
        {
            strItemName = String.Empty;
            SConsole.Struct.NetworkAdapterInfo    struct_adapter;
            lock (_lockObj)
            {
                // Any index past the end returns false and leaves the name empty; the controller
                // uses this to end its loop.
                if (AdapterListIndex > m_ListNetworkAdapter.Count - 1) return false;
                struct_adapter = m_ListNetworkAdapter.ElementAtOrDefault(AdapterListIndex);
            }
            strItemName = struct_adapter.strIPAddress + " | " + struct_adapter.strName;
            return true;
        }
    }
}
