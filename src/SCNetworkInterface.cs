/*
 * Collects adapter and connection details for diagnostics. Enumerate reads one adapter by index
 * and reports its first DNS-eligible IPv4 address. StringListGet walks all adapters with it and
 * attaches each adapter's network category, which NetProfileGet parses from the text that
 * NetProfileOutputGet captures from PowerShell. IsVPNActive walks the adapters again to flag
 * point-to-point and tunnel types, and ActiveTCPConnectionUpdate refills a caller's list with
 * established TCP connections on the spacedesk port. Failures are traced and leave empty or zero
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace spacedeskConsole
{
    class SCNetworkInterface
    {
        /// <summary>
        /// All outputs start empty or zero and stay that way unless the adapter has a DNS-eligible
        /// IPv4 address, so an empty strName tells callers to skip the adapter. A bad index is
        /// caught and also yields empties. Note that strName receives the adapter Description and
        /// strDesc receives its Name.
        /// </summary>
        public static void Enumerate(int index, out string strName, out string strDesc, out string strIPAddress, out string strInterfaceType, out long speed, out string strProfile, string strNetConnectionProfile = null)
        {
            strName = string.Empty;
            strDesc = string.Empty;
            strIPAddress = string.Empty;
            strInterfaceType = string.Empty;
            speed = 0;
            strProfile = string.Empty;

            try
            {
                NetworkInterface ni_ = NetworkInterface.GetAllNetworkInterfaces()[index];

                foreach (UnicastIPAddressInformation ip in ni_.GetIPProperties().UnicastAddresses)
                {
                    if (ip.IsDnsEligible && AddressFamily.InterNetwork == ip.Address.AddressFamily)
                    {
                        strName = ni_.Description;
                        strDesc = ni_.Name;
                        strIPAddress = ip.Address.ToString();
                        strInterfaceType = ni_.NetworkInterfaceType.ToString();
                        speed = ni_.Speed;
                        // The profile is parsed only when the profile text contains this adapter's
                        // name somewhere; NetProfileGet then requires an exact alias line.
                        if (null != strNetConnectionProfile && strNetConnectionProfile.Contains(ni_.Name))
                            strProfile = NetProfileGet(strNetConnectionProfile, ni_.Name);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.Enumerate - " + ex.Message);
            }
        }

        public static void ActiveTCPConnectionUpdate(System.Collections.Generic.List<TcpConnectionInformation> spacedeskConnectionList)
        {
            try
            {
                // The caller's list is emptied first and then refilled with connections in the
                // Established state whose local endpoint text contains the spacedesk port string.
                spacedeskConnectionList.Clear();
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                foreach (TcpConnectionInformation information in properties.GetActiveTcpConnections())
                {
                    if ((information.LocalEndPoint.ToString().Contains(SConsole.CONST.SPACEDESK_TCP_PORT)) &&
                        (TcpState.Established == information.State) &&
                        (false == spacedeskConnectionList.Contains(information)))
                    {
                        spacedeskConnectionList.Add(information);
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.ActiveTCPConnectionUpdate - " + ex.Message);
            }
        }
        public static int CountGet()
        {
            try
            {
                // On failure this returns 0, so the loops in StringListGet and IsVPNActive do not
                // run.
                return NetworkInterface.GetAllNetworkInterfaces().Length;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.CountGet - " + ex.Message);
            }

            return 0;
        }

        public static string StringListGet()
        {
            string strList = ("\nNetwork Adapter Interfaces \n");
            try
            {
                string strProfile = NetProfileOutputGet();

                // Adapters are listed from the highest index down. Each kept line reads "
                // -<description>/<IPv4>/<type>/<speed> Mbps/<category>".
                for (int i = CountGet() - 1; i > -1; i--)
                {
                    string strName, strDesc, strIPAddress, strInterfaceType, strNetConnectionProfile;
                    long speed;
                    Enumerate(i, out strName, out strDesc, out strIPAddress, out strInterfaceType, out speed, out strNetConnectionProfile, strProfile);
                    if (String.IsNullOrEmpty(strName))
                        continue;
                    // Speed is in bits per second and integer division truncates, e.g. 1000000000
                    // becomes 1000 and 54000000 becomes 54. Zero or negative values are printed
                    // unchanged.
                    speed = speed > 0 ? speed / 1000000 : speed;
                    strList = strList + " -" + strName + "/" + strIPAddress + "/" + strInterfaceType + "/" + speed + " Mbps/" + strNetConnectionProfile + "\n";
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.StringListGet - " + ex.Message);
            }

            return strList + "\n";
        }

        public static string NetProfileOutputGet()
        {
            string strOutput = "Network Connection Profile";
            try
            {
                // PowerShell redirects its table to a temporary file in the public path, which is
                // read and then removed. If no file appears, only the heading string is returned.
                string strTmpFilePath = SConsole.CONST.SP_PATH_PUBLIC + "netconnectionprofile.txt";
                string strFileName = "powershell.exe";
                string strArguments = "/c Get-NetConnectionProfile > \"" + strTmpFilePath + "\"";

                SCUtil.CommandProcessExecute(strFileName, strArguments, true, false);
                if (System.IO.File.Exists(strTmpFilePath))
                {
                    strOutput += System.IO.File.ReadAllText(strTmpFilePath);
                    SCUtil.FileCleanup(strTmpFilePath);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.NetProfileGet - " + ex.Message);
            }

            return strOutput;
        }

        public static string NetProfileGet(string strConnectionProfileList, string strInterfaceAlias)
        {
            string strProfile = string.Empty;
            try
            {
                string strList = strConnectionProfileList;
                // The whole alias on its line, so "Ethernet 2" listed first is not taken for "Ethernet".
                Match AliasLine = Regex.Match(strList, @"^InterfaceAlias\s*: " + Regex.Escape(strInterfaceAlias) + @"[ \t]*\r?$", RegexOptions.Multiline);
                if (AliasLine.Success)
                {
                    // The NetworkCategory search starts at the matched alias line, so it takes the
                    // first category that follows that alias. The value then starts after the next
                    // ": ".
                    int ifindex = AliasLine.Index;
                    string strNetCat = "NetworkCategory";
                    ifindex = strList.IndexOf(strNetCat, ifindex);
                    ifindex = strList.IndexOf(": ", ifindex);

                    // The category runs to the end of its line, e.g. "Public" or "DomainAuthenticated".
                    strProfile = strList.Substring(ifindex + 2).Split('\r', '\n')[0].Trim();
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.NetProfileGet - " + ex.Message);
            }
            return strProfile;
        }

        /// <summary>
        /// Returns true if any adapter with an IPv4 address has a PPP or tunnel type, or a type
        /// whose ToString yields the digits "53". strVPNInfo gets "VPN:
        /// &lt;description&gt;|&lt;IPv4&gt;" appended for each match, with no separator between
        /// entries. No profile text is passed, so no profiles are looked up.
        /// </summary>
        public static bool IsVPNActive(out string strVPNInfo)
        {
            strVPNInfo = string.Empty;
            bool bVpnExist = false;
            try
            {
                for (int i = CountGet() - 1; i > -1; i--)
                {
                    string strName, strDesc, strIPAddress, strInterfaceType, strNetConnectionProfile;
                    long speed;
                    Enumerate(i, out strName, out strDesc, out strIPAddress, out strInterfaceType, out speed, out strNetConnectionProfile);

                    if (String.IsNullOrEmpty(strName))
                        continue;

                    if (0 == String.Compare("Ppp", strInterfaceType) ||
                        0 == String.Compare("Tunnel", strInterfaceType) ||
                        0 == String.Compare("53", strInterfaceType))
                    {
                        strVPNInfo = strVPNInfo + "VPN: " + strName + "|" + strIPAddress;
                        bVpnExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCNetworkInterface.IsVPNActive " + ex.Message);
            }

            return bVpnExist;
        }
    }
}
