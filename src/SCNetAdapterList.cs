/*
 * Reads network state for the console. Enumerate and AdapterCountGet use the same adapter array
 * from NetworkInterface.GetAllNetworkInterfaces, so a caller loops indexes 0 to count-1.
 * ActiveTCPConnectionUpdate refills a list owned by the caller with established TCP connections
 * matched on the local endpoint text.
 */
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Net.Sockets;

namespace spacedeskConsole
{
    class SCNetAdapterList
    {
        /// <summary>
        /// The index must be within 0..AdapterCountGet()-1, or array indexing throws. The outputs
        /// stay empty when the adapter has no DNS-eligible IPv4 address; if several qualify, the
        /// last one wins.
        /// </summary>
        public static void Enumerate(int index, out string strNameDescription, out string strIPAddress, out string strInterfaceType)
        {
            strNameDescription = string.Empty;
            strIPAddress = string.Empty;
            strInterfaceType = string.Empty;
            NetworkInterface selectedinterface = NetworkInterface.GetAllNetworkInterfaces()[index];
            IPInterfaceProperties adapterProperties = selectedinterface.GetIPProperties();

            foreach (UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses)
            {
                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (ip.IsDnsEligible)
                    {
                        strNameDescription = selectedinterface.Description;
                        strIPAddress = ip.Address.ToString();
                        strInterfaceType = selectedinterface.NetworkInterfaceType.ToString();
                    }
                }
            }
        }

        public static void ActiveTCPConnectionUpdate(List<TcpConnectionInformation> spacedeskConnectionList)
        {
            spacedeskConnectionList.Clear();
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            foreach (TcpConnectionInformation t in properties.GetActiveTcpConnections())
            {
                if (t.LocalEndPoint.ToString().Contains("28252") && (t.State == TcpState.Established) && !spacedeskConnectionList.Contains(t))
                {
                    spacedeskConnectionList.Add(t);
                }
            }
        }

        public static int AdapterCountGet()
        {
            int count = NetworkInterface.GetAllNetworkInterfaces().Length;
            return count;
        }
    }
}
