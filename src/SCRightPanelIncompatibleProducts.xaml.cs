namespace spacedeskConsole
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SCRightPanelIncompatibleProducts.xaml
    /// </summary>
    public partial class SCRightPanelIncompatibleProducts : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SCRightPanelIncompatibleProducts"/> class.
        /// </summary>
        public SCRightPanelIncompatibleProducts()
        {
            // Construction never throws: a failure in building or loading the page is only traced,
            // which can leave the page partly filled.
            try
            {
                this.InitializeComponent();
                this.Load();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts - " + ex.Message);
            }
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        private void Load()
        {
            // Load sets the messages first, so the text still shows if a status check throws part
            // way through.
            try
            {
                this.TbIncompatibleDriverMessage.Text = "If any of these products are present on your machine, please uninstall/remove then reboot.";
                this.TbIncompatibleProductsMessage.Text = "If this product is enabled/installed on your machine, please disable/uninstall it.";

                // A non-empty status string is taken to mean the service or driver is registered.
                // The button is enabled only when at least one of the names it would delete is
                // present.
                this.BtnUninstallsplashtop.IsEnabled = (!string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_SPLASHTOP1)) ||
                                                        !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_SPLASHTOP2)));
                this.BtnUninstallMCT.IsEnabled = (!string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_MCT)) ||
                                                  !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_MCT1)) ||
                                                  !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_MCT2)));
                this.BtnUninstallFresco.IsEnabled = (!string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_FRESCOLOGIC)));

                // Each tick mirrors its button's enabled state, so a row is ticked exactly when
                // its Uninstall button can be used.
                this.CheckBoxsplashtop.IsChecked = this.BtnUninstallsplashtop.IsEnabled;
                this.CheckBoxMCT.IsChecked = this.BtnUninstallMCT.IsEnabled;
                this.CheckBoxFresco.IsChecked = this.BtnUninstallFresco.IsEnabled;

                // ShadowPlay is detected from a running process rather than a service, so it is
                // ticked only while that process is active.
                this.CheckBoxShadowPlay.IsChecked = SCUtil.IsProcessRunning(SConsole.CONST.SERVICE_NVIDIASHADOWPLAY, null);
                this.CheckBoxCHProducts.IsChecked = (!string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_CHPRODUCT)));
                this.CheckBoxSamsungUSB.IsChecked = (!string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_SAMSUNGMOBILECONN)) ||
                                                     !string.IsNullOrEmpty(SCUtil.ServiceStatusCheck(SConsole.CONST.SERVICE_SAMSUNGMOBILECONN2)));
                string statusUSBAmyuni = SCUtil.ServiceStatusCheck(SConsole.CONST.DRIVER_AMYUNI_USB);
                // Unlike the other rows, Amyuni is ticked only when the status text reports it as
                // running, not merely when the service exists. This line throws if the status
                // check returns null, and the catch below then leaves every later assignment in
                // Load undone.
                this.CheckBoxUSBAmyuni.IsChecked = statusUSBAmyuni.Contains("Status: Running");
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts.Load - " + ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnUninstallsplashtop control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnUninstallsplashtop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both Splashtop drivers are deleted with one script, matching the either-one test
                // that enables this button.
                string strCommand = SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.DRIVER_SPLASHTOP1 + "\n" +
                                    SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.DRIVER_SPLASHTOP2;
                this.PrivateUninstall(strCommand);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts.BtnUninstallsplashtop1_Click - " + ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnUninstallMCT control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnUninstallMCT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The service is stopped before it is deleted, and its two drivers are deleted
                // afterwards. Lines are joined with "\n" so the script runs one command per line.
                string strCommand = SConsole.CONST.SP_CMD_SC_STOP + SConsole.CONST.SERVICE_MCT + "\n" +
                                    SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.SERVICE_MCT + "\n" +
                                    SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.DRIVER_MCT1 + "\n" +
                                    SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.DRIVER_MCT2;
                this.PrivateUninstall(strCommand);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts.BtnUninstallMCT_Click - " + ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnUninstallFresco control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnUninstallFresco_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strCommand = SConsole.CONST.SP_CMD_SC_DELETE + SConsole.CONST.DRIVER_FRESCOLOGIC;
                this.PrivateUninstall(strCommand);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts.BtnUninstallFresco_Click - " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the given uninstall commands and asks for a reboot.
        /// </summary>
        /// <param name="strCommand">The string command.</param>
        private void PrivateUninstall(string strCommand)
        {
            try
            {
                // The commands are written to a fixed-name script in the user's own temporary folder
                // and then run. The message and refresh follow only when this call returns true;
                // otherwise the click does nothing visible.
                if (SCUtil.CommandTempExecute(SConsole.CONST.SP_PATH_TEMP + "TempUninstallIncompatibleProduct.cmd", strCommand, true))
                {
                    MessageBoxImage image = MessageBoxImage.Asterisk;
                    MessageBoxButton buttons = MessageBoxButton.OK;
                    // The page refreshes only after the user confirms with OK, so the ticks are
                    // rechecked against the current service state.
                    if (MessageBoxResult.OK == MessageBox.Show("Please reboot to apply the changes.",
                                                               "Incompatible Product Uninstall", buttons, image))
                    {
                        this.Load();
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCRightPanelIncompatibleProducts.PrivateUninstall - " + ex.Message);
            }
        }
    }
}
