/*
 * A WPF page for a videowall settings panel that reads and writes per-wall and per-client display
 * settings in HKEY_LOCAL_MACHINE registry keys. Load picks one of four hidden tabs from the tree
 * item text and fills it through SCSettings, SCClient and SCVideowallManager. The event handlers
 * then write edited values back as DWORD registry values. Switching videowall mode writes the
 * flag, runs the main window's progress bar, and restarts the server once that bar reaches 100.
 * The m_bOnInitialization flag is the shared state that keeps handlers from writing while the
 * constructor is still filling the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SConsole;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Animation;

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for SCRightPanelVideowall.xaml
    /// </summary>
    public partial class SCRightPanelVideowall : Page
    {
        /// <summary>
        /// True until the constructor has finished its first Load. The slider, combo box and
        /// checkbox handlers return early while it is set, so values put into the controls during
        /// construction are not written back to the registry.
        /// </summary>
        private bool m_bOnInitialization = true;
        /// <summary>
        /// Cached videowall-enabled state. The mode handlers compare against it, so a toggle whose
        /// target already matches this value never reaches the registry.
        /// </summary>
        private bool m_CurrentSettingsVideowall;
        private MainWindow m_MainWindow;

        /// <summary>
        /// Reads the current videowall flag before the XAML is built, so the mode handlers already
        /// have a value if they fire during InitializeComponent. It then loads the page for the
        /// given tree item.
        /// </summary>
        public SCRightPanelVideowall(MainWindow WndMain, string strSelectedItem)
        {
            try
            {
                m_MainWindow = WndMain;
                m_CurrentSettingsVideowall = SCSettings.IsVideowallEnabled();
                InitializeComponent();
                // The tab headers are hidden, so the page shown is chosen only through
                // TabVideowall.SelectedIndex in Load.
                TabItemVideowallMain.Visibility = Visibility.Collapsed;
                TabItemVideowallCreativeWalls.Visibility = Visibility.Collapsed;
                TabItemVideowallClients.Visibility = Visibility.Collapsed;
                TabItemVideowallUnassigned.Visibility = Visibility.Collapsed;
                Load(WndMain, strSelectedItem);
                // Cleared only after Load, so everything Load sets on the controls stays ignored
                // by the guarded handlers.
                m_bOnInitialization = false;
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall - " + e.Message); }
        }

        /// <summary>
        /// Maps the selected tree item text to one of four tabs. The tests run in order and the
        /// first match wins. If no test matches, the tab selection and control contents stay as
        /// they were.
        /// </summary>
        public void Load(MainWindow WndMain, string strSelectedItem)
        {
            try
            {
                // Prefix test: only the first LEAF_MAIN_VIDEOWALL.Length characters of the item
                // are compared, so longer item texts that start with that leaf name also match.
                if (String.Compare(CONST.LEAF_MAIN_VIDEOWALL, 0, strSelectedItem, 0, CONST.LEAF_MAIN_VIDEOWALL.Length) == 0)
                {
                    TabVideowall.SelectedIndex = 0;
                    PrivateVideowallMainPageLoad(WndMain);
                }
                else if (String.Compare(CONST.LEAF_SUB_VIDEOWALLS, 0, strSelectedItem, 0, 10) == 0 || String.Compare("Wall", 0, strSelectedItem, 0, 4) == 0)
                {
                    TabVideowall.SelectedIndex = 1;
                    SettingsWallUpdate(strSelectedItem);
                }
                else if (SCClient.IsValid(strSelectedItem))
                {
                    TabVideowall.SelectedIndex = 2;
                    // Hides the wall index error message left over from a failed assignment on an
                    // earlier client.
                    LbWallIndexInfo.Visibility = System.Windows.Visibility.Collapsed;
                    // The client identifier is passed with its prefix removed, and it ends up
                    // upper-cased in LbClientID. The client handlers below read it back from there
                    // as the registry subkey name.
                    ClientInfoUpdate(SCClient.ClipPrefix(strSelectedItem));
                    // Hidden, not collapsed, so the layout keeps the button's space when the
                    // client has no wall.
                    BtnWallPreview.Visibility = SCClient.IsAssignedToWall(strSelectedItem) ? Visibility.Visible : Visibility.Hidden;
                }
                else if (String.Compare(CONST.LEAF_SUB_UNASSIGNED, strSelectedItem) == 0)
                {
                    TabVideowall.SelectedIndex = 3;
                }
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.Load - " + e.Message); }
        }

        /// <summary>
        /// Shows the mode checkbox with the stored videowall flag. The box can be edited only while
        /// the server is running; otherwise it is greyed out.
        /// </summary>
        private void PrivateVideowallMainPageLoad(MainWindow WndMain)
        {
            try
            {
                bool bServerForDeviceRunning = SCSettings.IsSpacedeskServerRunning();
                CbVideowallMode.IsChecked = SCSettings.IsVideowallEnabled();
                // Keeps the cache in line with the checkbox just set, so the next user toggle is
                // compared against the stored state.
                m_CurrentSettingsVideowall = SCSettings.IsVideowallEnabled();
                CbVideowallMode.IsEnabled = bServerForDeviceRunning;
                CbVideowallMode.Foreground = bServerForDeviceRunning ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Gray);
                CbVideowallMode.BorderBrush = bServerForDeviceRunning ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Gray);

                WndMain.StatusBarUpdate();
                // When this check is true, the checkbox is removed from the page altogether.
                if (SCSettings.IsSpacedeskCurrentVersion1_2())
                {
                    CbVideowallMode.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.PrivateVideowallMainPageLoad - " + e.Message); }
        }

        /// <summary>
        /// An empty name clears the wall size fields. Otherwise, names longer than six characters
        /// lose their first six characters: a ten-character item "ABCDEF1234" looks up "1234",
        /// while "Wall01", at six characters, is passed whole. Any open wall preview window is
        /// closed in both cases.
        /// </summary>
        private void SettingsWallUpdate(string strWallSelected)
        {
            try
            {
                if (strWallSelected.Length <= 0)
                {
                    TbWallWidth.Text = "";
                    TbWallHeight.Text = "";
                }
                else
                {
                    string strWallAssigned = (strWallSelected.Length <= 6) ? strWallSelected : strWallSelected.Substring(6);

                    SCVideowallManager.WallSettingsUpdate(this, strWallAssigned);
                }
                SCVideowallManager.WallPreviewWindowClose();
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.SettingsWallUpdate - " + e.Message); }
        }

        /// <summary>
        /// Fills the client tab. Of the values InfoGet returns, only the description is shown
        /// directly. The per-client controls and the wall preview are filled by SCVideowallManager
        /// from the same identifier. Identifiers that fail SCClient.IsValid leave the tab
        /// unchanged.
        /// </summary>
        private void ClientInfoUpdate(string ClientIdentification)
        {
            try
            {
                if (SCClient.IsValid(ClientIdentification))
                {
                    string ClientDescription, ClientIP, ClientResolution;
                    string DisplayX, DisplayY, RotationAngle, AdapterLUID, TargetId;
                    SCClient.InfoGet(ClientIdentification, out ClientDescription, out ClientIP, out ClientResolution, out DisplayX, out DisplayY, out RotationAngle, out AdapterLUID, out TargetId);
                    LbClientID.Content = ClientIdentification.ToUpper();
                    LbDescription.Content = ClientDescription;
                    SCVideowallManager.SettingsPerClientUpdate(this, ClientIdentification);
                    SCVideowallManager.WallPreviewUpdate(ClientIdentification);
                }
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.ClientInfoUpdate - " + e.Message); }
        }

        /// <summary>
        /// Runs on a user check of the mode box. If the toggle does not end in the enabled state,
        /// the box is unchecked again. The reset is harmless because the cache stays false, so a
        /// second pass through these handlers makes no registry write.
        /// </summary>
        private void OnVideowallSwitchedON(System.Object sender, RoutedEventArgs e)
        {
            if (m_bOnInitialization)
                return;

            SCUtil.DebugTrace("SCRightPanelVideowall.OnVideowallSwitchedON");
            try
            {
                if (!m_CurrentSettingsVideowall)
                {
                    m_CurrentSettingsVideowall = VideowallModeToggle(true);
                    if (!m_CurrentSettingsVideowall)
                    {
                        ((System.Windows.Controls.CheckBox)e.Source).IsChecked = false;
                    }
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.OnVideowallSwitchedON - " + ex.Message); }
        }

        /// <summary>
        /// Mirror of the ON handler. If disabling fails and the stored state is still enabled, the
        /// box is checked again to match it.
        /// </summary>
        private void OnVideowallSwitchedOFF(System.Object sender, RoutedEventArgs e)
        {
            if (m_bOnInitialization)
                return;

            SCUtil.DebugTrace("SCRightPanelVideowall.OnVideowallSwitchedOFF");
            try
            {
                if (m_CurrentSettingsVideowall)
                {
                    m_CurrentSettingsVideowall = VideowallModeToggle(false);
                    if (m_CurrentSettingsVideowall)
                    {
                        ((System.Windows.Controls.CheckBox)e.Source).IsChecked = true;
                    }
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.OnVideowallSwitchedOFF - " + ex.Message); }
        }

        /// <summary>
        /// Returns the videowall state after the attempt. The default is !bEnable, the unchanged
        /// state, which is returned when the server is not running or an exception is thrown. When
        /// the server is running, both registry copies of the flag are written as 1 or 0, the
        /// progress bar starts, and the state is read back from the settings.
        /// </summary>
        private bool VideowallModeToggle(bool bEnable)
        {
            bool bSettings = !bEnable;

            try
            {
                if (SCSettings.IsSpacedeskServerRunning())
                {
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED, bEnable ? 1 : 0, RegistryValueKind.DWord, true);
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED, bEnable ? 1 : 0, RegistryValueKind.DWord, false);

                    // Attached before the bar starts so that its first value change is seen. The
                    // handler detaches itself when the bar reaches 100, so each toggle adds one
                    // subscription and removes it again.
                    this.m_MainWindow.pbarServer.ValueChanged += new RoutedPropertyChangedEventHandler<Double>(pbBar_ValueChanged);
                    this.m_MainWindow.ProgressBarStart(0, 100, 5);
                    bSettings = SCSettings.IsVideowallEnabled();
                    // Refreshes the tree so its videowall status matches the newly written flag.
                    m_MainWindow.m_TreeViewManager.VideowallUpdateStatus();
                    SCUtil.DebugTrace(String.Format("VideowallModeToggle: {0}", bSettings));
                }
            }
            catch (Exception e) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelVideowall.VideowallModeToggle - " + e.Message); }
            return bSettings;
        }

        /// <summary>
        /// Progress callback for a mode toggle. Every value other than exactly 100 marks the main
        /// window's progress state as active. At 100 the handler detaches itself, resets the bar,
        /// gives mouse input and the normal cursor back to the main window, clears the active flag,
        /// and restarts the server by stopping and then starting it.
        /// </summary>
        private void pbBar_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            try
            {
                ProgressBar pbBar = (ProgressBar)sender;
                // Exact comparison on a double: the restart happens only if the bar lands on 100
                // itself.
                if (100 == pbBar.Value)
                {
                    // Detached first, so the resets below (ProgressBarStart and Value = 0) cannot
                    // re-enter this handler.
                    pbBar.ValueChanged -= pbBar_ValueChanged;
                    m_MainWindow.ProgressBarStart(0, 0, 1);
                    m_MainWindow.IsHitTestVisible = true;
                    Mouse.OverrideCursor = null;
                    m_MainWindow.m_bProgressBarInControlIsActive = false;

                    SCSettings.spacedeskServerStartStop(false);
                    SCSettings.spacedeskServerStartStop(true);
                    pbBar.Value = 0;
                }
                else
                {
                    m_MainWindow.m_bProgressBarInControlIsActive = true;
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SCRightPanelCommunicationInterface.pbBar_ValueChanged! " + ex.Message); }
        }

        /// <summary>
        /// On Enter, stores the typed wall width under the subkey named by the full LabelVideoWall
        /// text, then reloads the wall settings. Text that is not an integer, such as "12a", writes
        /// nothing and reloads the stored value into the box. If the registry write fails, the
        /// typed text stays as entered. Unlike the client fields, this handler does not check the
        /// videowall flag first.
        /// </summary>
        private void TbWallWidth_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    int iWidth;
                    if (Int32.TryParse(TbWallWidth.Text, out iWidth))
                    {
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LabelVideoWall.Content.ToString(), CONST.REGISTRY_VALUE_WIDTH, iWidth, RegistryValueKind.DWord, false))
                        {
                            SettingsWallUpdate(LabelVideoWall.Content.ToString());
                        }
                    }
                    else
                    {
                        SettingsWallUpdate(LabelVideoWall.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: VideoWall Width: " + TbWallWidth.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbWallWidth_KeyDown - " + ex.Message); }
        }

        /// <summary>
        /// Same flow as the width field, using REGISTRY_VALUE_HEIGHT under the same wall subkey.
        /// </summary>
        private void TbWallHeight_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    int iHeight;
                    if (Int32.TryParse(TbWallHeight.Text, out iHeight))
                    {
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LabelVideoWall.Content.ToString(), CONST.REGISTRY_VALUE_HEIGHT, iHeight, RegistryValueKind.DWord, false))
                        {
                            SettingsWallUpdate(LabelVideoWall.Content.ToString());
                        }
                    }
                    else
                    {
                        SettingsWallUpdate(LabelVideoWall.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: VideoWall Width: " + TbWallHeight.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbWallHeight_KeyDown - " + ex.Message); }
        }

        /// <summary>
        /// Maps the combo index to a frame rate: index 0 gives 60, and any other index, including
        /// -1 for no selection, gives 30. The wall name is shortened with the same six-character
        /// rule as SettingsWallUpdate before it is used as the subkey.
        /// </summary>
        private void CbWallFPS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    string WallName = LabelVideoWall.Content.ToString();
                    WallName = (WallName.Length <= 6) ? WallName : WallName.Substring(6);
                    int fps = (CbWallFPS.SelectedIndex == 0) ? 60 : 30;
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + WallName, CONST.REGISTRY_VALUE_FPS, fps, RegistryValueKind.DWord, false);
                    SCUtil.DebugTrace("Set: Framerate " + fps.ToString());
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: CbWallFPS_SelectionChanged - " + ex.Message); }
        }

        /// <summary>
        /// Previews the selected client's wall. When the client label contains "{ 000 }", the wall
        /// label is used as the identifier instead.
        /// </summary>
        private void BtnWallPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String strWallId = LbClientID.Content.ToString();
                if (strWallId.Contains("{ 000 }"))
                {
                    strWallId = LabelVideoWall.Content.ToString();
                }
                SCVideowallManager.WallPreviewShow(this, strWallId);
                SCUtil.DebugTrace("Wall Preview Show");
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: BtnWallPreview_Click - " + ex.Message); }
        }

        /// <summary>
        /// On Enter, with videowall mode on, an empty box unassigns the client and hides the
        /// preview button. Any other text is handed to SCVideowallManager.Assign as the wall index.
        /// When videowall mode is off, Enter does nothing and the typed text is left in place.
        /// </summary>
        private void TbWallIndex_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    String strWallId = LbClientID.Content.ToString();
                    if ("" == TbWallIndex.Text)
                    {
                        SCVideowallManager.Unassign(strWallId);
                        BtnWallPreview.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        // On a rejected index, the box is cleared, the error message is shown, and
                        // the client tab is reloaded from stored values.
                        if (!SCVideowallManager.Assign(strWallId, TbWallIndex.Text))
                        {
                            TbWallIndex.Text = "";
                            LbWallIndexInfo.Visibility = System.Windows.Visibility.Visible;
                            ClientInfoUpdate(strWallId);
                        }
                        else
                        {
                            BtnWallPreview.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Wall Index: " + TbWallIndex.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbWallIndex_KeyDown - " + ex.Message); }
        }

        /// <summary>
        /// Pattern shared by the per-client fields below: Enter is ignored while videowall mode is
        /// off. A parsed integer is written under the client's subkey, and focus moves to the next
        /// control only if the write succeeds. Unparsable text reloads the whole client tab, which
        /// puts back the stored value.
        /// </summary>
        private void TbOriginX_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    int iValue;
                    if (Int32.TryParse(TbOriginX.Text, out iValue))
                    {
                        // The value is stored as entered; this handler applies no range check, so
                        // negative origins are written as they are.
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_ORIGIN_X, iValue, RegistryValueKind.DWord, false))
                        {
                            TbOriginX.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                    else
                    {
                        ClientInfoUpdate(LbClientID.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Position X: " + TbOriginX.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbOriginX_KeyDown - " + ex.Message); }
        }

        private void TbOriginY_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    int iValue;
                    if (Int32.TryParse(TbOriginY.Text, out iValue))
                    {
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_ORIGIN_Y, iValue, RegistryValueKind.DWord, false))
                        {
                            TbOriginY.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                    else
                    {
                        ClientInfoUpdate(LbClientID.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Position Y: " + TbOriginY.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbOriginY_KeyDown - " + ex.Message); }
        }


        /// <summary>
        /// Any integer is written as the angle, with no check that it is a multiple of 90 or in a
        /// given range.
        /// </summary>
        private void TbRotationAngle_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    int iValue;
                    if (Int32.TryParse(TbRotationAngle.Text, out iValue))
                    {
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_ROTATION, iValue, RegistryValueKind.DWord, false))
                        {
                            TbRotationAngle.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                    else
                    {
                        ClientInfoUpdate(LbClientID.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Rotation Angle: " + TbRotationAngle.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbRotationAngle_KeyDown - " + ex.Message); }
        }

        private void TbDisplayWidth_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    int iValue;
                    if (Int32.TryParse(TbDisplayWidth.Text, out iValue))
                    {
                        // Uses the same value name as the wall width, but under the client's
                        // subkey rather than the wall's.
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_WIDTH, iValue, RegistryValueKind.DWord, false))
                        {
                            TbDisplayWidth.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                    else
                    {
                         ClientInfoUpdate(LbClientID.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Width: " + TbDisplayWidth.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbDisplayWidth_KeyDown - " + ex.Message); }
        }

        private void TbDisplayHeight_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    int iValue;
                    if (Int32.TryParse(TbDisplayHeight.Text, out iValue))
                    {
                        if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_HEIGHT, iValue, RegistryValueKind.DWord, false))
                        {
                            TbDisplayHeight.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                    else
                    {
                        ClientInfoUpdate(LbClientID.Content.ToString());
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Height: " + TbDisplayHeight.Text);
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: TbDisplayHeight_KeyDown - " + ex.Message); }
        }

        private void CbFPS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    SCSettings.IsVideowallEnabled();
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: CbFPS_SelectionChanged - " + ex.Message); }
        }

        /// <summary>
        /// Writes only on mouse button release, not while dragging. The slider value is truncated
        /// to an int, so 47.8 is stored as 47. The label changes only when the write succeeds, so
        /// after a failure it keeps showing the previously stored value.
        /// </summary>
        private void SliderContrast_ButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }
                    if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_CONTRAST, (int)SliderContrast.Value, RegistryValueKind.DWord, false))
                    {
                        LbContrastValue.Content = ((int)SliderContrast.Value).ToString();
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Contrast: " + LbContrastValue.Content.ToString());
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SliderContrast_ButtonUp - " + ex.Message); }
        }

        /// <summary>
        /// Same release-time write and truncation as contrast, using the brightness value name.
        /// </summary>
        private void SliderBrightness_ButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }
                    if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_BRIGHTNESS, (int)SliderBrightness.Value, RegistryValueKind.DWord, false))
                    {
                        LbBrightnessValue.Content = ((int)SliderBrightness.Value).ToString();
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Brightness: " + LbBrightnessValue.Content.ToString());
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SliderBrightness_ButtonUp - " + ex.Message); }
        }

        /// <summary>
        /// Same release-time write and truncation as contrast, using the quality value name.
        /// </summary>
        private void SliderQuality_ButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }
                    if (SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_QUALITY, (int)SliderQuality.Value, RegistryValueKind.DWord, false))
                    {
                        LbQualityValue.Content = ((int)SliderQuality.Value).ToString();
                    }
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Quality: " + LbQualityValue.Content.ToString());
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: SliderQuality_ButtonUp - " + ex.Message); }
        }

        private void CheckBoxFlipped_Toggle(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!m_bOnInitialization)
                {
                    if (!SCSettings.IsVideowallEnabled())
                    {
                        return;
                    }

                    // IsChecked is a nullable bool, so an indeterminate box (null) is stored as 0,
                    // the same as unchecked.
                    int iFlipped = (CheckBoxFlipped.IsChecked == true) ? 1 : 0;
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + LbClientID.Content.ToString(), CONST.REGISTRY_VALUE_MIRRORFLIP, iFlipped, RegistryValueKind.DWord, false);
                    SCUtil.DebugTrace("Set: " + LbClientID.Content.ToString() + " - Display Flipped: " + iFlipped.ToString());
                }
            }
            catch (Exception ex) { SCUtil.DebugTrace("EXCEPTION: CheckBoxFlipped_Toggle - " + ex.Message); }
        }
    }
}
