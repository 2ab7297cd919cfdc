/*
 * Checks two SCNetworkInterface helpers: one reads the network category out of connection profile
 * text, and one keeps only the live TCP connections on the server port. The second test opens a
 * real loopback listener and client on that port, so the port must be free on the machine that
 * runs it.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using spacedeskConsole;
using Xunit;

namespace SConsole.Tests
{
    public class SCNetworkInterfaceTests : TestBase
    {
        [Fact]
        public void ProfileIsTheWholeNetworkCategoryOfTheAdapterWithTheWholeAlias()
        {
            // Profiles are blocks of "Name : value" lines separated by blank lines. The alias must
            // match in full, so "Ethernet" does not pick the "Ethernet 2" block, and an alias with
            // no block gives an empty string.
            string strProfiles = "Network Connection Profile\r\n\r\n"
                + "Name             : Hotel\r\nInterfaceAlias   : Ethernet 2\r\nInterfaceIndex   : 7\r\nNetworkCategory  : Public\r\nIPv4Connectivity : Internet\r\n\r\n"
                + "Name             : Office\r\nInterfaceAlias   : Ethernet\r\nInterfaceIndex   : 12\r\nNetworkCategory  : DomainAuthenticated\r\nIPv4Connectivity : Internet\r\n";

            Assert.Equal("DomainAuthenticated", SCNetworkInterface.NetProfileGet(strProfiles, "Ethernet"));
            Assert.Equal("Public", SCNetworkInterface.NetProfileGet(strProfiles, "Ethernet 2"));
            Assert.Equal(string.Empty, SCNetworkInterface.NetProfileGet(strProfiles, "Bluetooth"));
        }

        [Fact]
        public void ActiveConnectionsAreThoseOnTheServerPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(CONST.SPACEDESK_TCP_PORT));
            listener.Start();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, int.Parse(CONST.SPACEDESK_TCP_PORT));
                using (TcpClient accepted = listener.AcceptTcpClient())
                {
                    List<TcpConnectionInformation> listConnections = new List<TcpConnectionInformation>();
                    // ActiveTCPConnectionUpdate fills the list passed in. Every entry must show
                    // the server port in its local endpoint, and the accepted end of this loopback
                    // connection must be among them, with the client's local endpoint as its
                    // remote endpoint.
                    SCNetworkInterface.ActiveTCPConnectionUpdate(listConnections);

                    Assert.All(listConnections, c => Assert.Contains(CONST.SPACEDESK_TCP_PORT, c.LocalEndPoint.ToString()));
                    Assert.Contains(listConnections, c => c.LocalEndPoint.Port == int.Parse(CONST.SPACEDESK_TCP_PORT) && c.RemoteEndPoint.Equals(client.Client.LocalEndPoint));
                }
            }
            listener.Stop();
        }
    }
}
