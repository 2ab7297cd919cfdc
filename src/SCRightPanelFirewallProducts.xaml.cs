/*
 * Fills the page's text box with the third-party antivirus, firewall and antispyware products that
 * SCWmiQuery reports. The text is built once on construction, and Load can be called again to
 * refresh it. Exceptions are written to the console, not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for SCRightPanelFirewallProducts.xaml
    /// </summary>
    public partial class SCRightPanelFirewallProducts : Page
    {
        /// <summary>
        /// InitializeComponent creates TbFirewallList, so it must run before Load writes to it.
        /// </summary>
        public SCRightPanelFirewallProducts()
        {
            try
            {
                InitializeComponent();

                Load();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: SCRightPanelFirewallProducts - {0}", ex.Message);
            }
        }

        public void Load()
        {
            try
            {
                TbFirewallList.Text = FirewallProductsGet();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: SCRightPanelFirewallProducts.Load - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Static, so callable without a page; each query adds its text and a blank line. If one
        /// throws, the earlier text is returned, e.g. only the antivirus block when the firewall
        /// query fails.
        /// </summary>
        public static string FirewallProductsGet()
        {
            string finaltext = string.Empty;

            try
            {
                finaltext += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_ANTIVIRUS, "No Third Party Antivirus software detected!", false) + "\n\n";

                finaltext += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_FIREWALL, "No Third Party Firewall software detected!", false) + "\n\n";

                finaltext += SCWmiQuery.SecurityProducts(SConsole.CONST.STR_ANTISPYWARE, "No Third Party AntiSpyware software detected!", false) + "\n\n";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: SCRightPanelFirewallProducts.PrivateFirewallProductsGet - {0}", ex.Message);
            }

            return finaltext;
        }
    }
}
