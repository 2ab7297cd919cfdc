/*
 * Keeps video wall assignments in the registry and shows them in a WPF panel. Each client and each
 * wall has its own subkey under the settings path, and a client belongs to a wall when its subkey
 * holds a wall index value. SCVideowallManager writes, deletes and reads those values and fills
 * the panel's controls from them. SCWallRectangle turns the same values into shapes on a canvas:
 * one wall rectangle sized from the wall's width and height, plus one scaled, offset and rotated
 * rectangle for each client whose index matches that wall. Besides the registry, calls share only
 * the single preview window held in a static field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Threading;

namespace spacedeskConsole
{
    /// <summary>
    /// Static helpers with no instance data. Each public method catches its own exceptions and logs
    /// them through SCUtil.DebugTrace, so callers learn of a failure only through Assign's return
    /// value.
    /// </summary>
    class SCVideowallManager
    {
        /// <summary>
        /// The one preview window shared by all calls, or null when none is held. WallPreviewShow
        /// replaces it when the wall changes, and WallPreviewWindowClose drops the reference before
        /// closing the window.
        /// </summary>
        private static SCWndWallPreview m_WallPreview = null;
        /// <summary>
        /// Only the 60 entry, at index 2, is read in this class: WallSettingsUpdate uses it to map
        /// a stored frame rate onto the combo box.
        /// </summary>
        private static int[] m_FPS = new int[] { 120, 90, 60, 30 };

        /// <summary>
        /// Writes the wall index as a DWORD into the client's subkey and returns true. It returns
        /// false when the text does not parse, is negative or exceeds WALL_INDEX_MAX, or when the
        /// write throws. For example, "3" is stored as 3 if the maximum is at least 3, while "-1"
        /// or "abc" leaves the registry untouched.
        /// </summary>
        public static Boolean Assign(string strClient, string strWallIndex)
        {
            try
            {
                // The subkey name comes from SCClient.ClipPrefix rather than the raw client
                // string, and Unassign does the same, so both methods address the same subkey for
                // the same input.
                string strClientId = SCClient.ClipPrefix(strClient);
                int iWallIndex;

                if (int.TryParse(strWallIndex, out iWallIndex) && iWallIndex > -1 && iWallIndex <= SConsole.CONST.WALL_INDEX_MAX)
                { 
                    SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientId, SConsole.CONST.REGISTRY_VALUE_WALLINDEX, iWallIndex, RegistryValueKind.DWord, false);
                    SCUtil.DebugTrace("ASSIGN - Client: " + strClientId + " to Wall" + strWallIndex);
					return true;
                }
            }
            catch(Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.ClientAssign " + ex.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Deletes only the wall index value and leaves the client's other settings in place. A
        /// client that IsAssignedToWall reports as unassigned is skipped, so a repeated call does
        /// nothing further.
        /// </summary>
        public static void Unassign(string strClient)
        {
            try
            {
                string strClientId = SCClient.ClipPrefix(strClient);

                if (SCClient.IsAssignedToWall(strClientId))
                {
                    SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientId, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                    SCUtil.DebugTrace("UNASSIGN - Client: " + strClientId);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.ClientUnassign " + ex.Message);
            }
        }

        /// <summary>
        /// Unassigns every client whose stored wall index equals WallIndex. GetSubKeyNames returns
        /// an array, so value deletions made inside the loop do not disturb the iteration.
        /// </summary>
        public static void UnassignAll(int WallIndex)
        {
            try
            {
                RegistryKey regKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                foreach (string strClientId in regKey.GetSubKeyNames())
                {
                    Object value = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientId, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);

                    // Subkeys without a wall index yield null and are passed over. The cast needs
                    // an int-typed value; any other type throws, which is logged and leaves the
                    // remaining subkeys unchecked.
                    if (value != null && WallIndex == (int)value)
                    {
                        // Unassign receives the bare subkey name and runs it through ClipPrefix
                        // and the assignment check again before deleting.
                        Unassign(strClientId);
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.UnassignAll " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes whole subkeys only for names that SCClient.IsVideowall accepts, then removes the
        /// disconnect-delay and enabled values. Other client subkeys survive, together with any
        /// wall index values they hold.
        /// </summary>
        public static void Clear()
        {
            try
            {
                RegistryKey regKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                foreach (string strClientId in regKey.GetSubKeyNames())
                {
                    if (SCClient.IsVideowall(strClientId))
                    {
                        // The name list was read before the loop, so deleting subkeys here does
                        // not disturb the iteration. The same delete is issued twice, 50 ms apart.
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, strClientId);
                        Thread.Sleep(50);
                        SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, strClientId);
                        SCUtil.DebugTrace("Wall: " + strClientId + " deleted!");
                    }
                }
                // These three deletes run only after the loop has finished. An exception inside
                // the loop skips them.
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED);
                SCUtilRegistry.RegistryValueDelete(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, SConsole.CONST.REGISTRY_VALUE_VIDEOWALL_ENABLED);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.Clear - " + ex.Message);
            }
        }
        
        /// <summary>
        /// Keeps a single preview window, created on first use. It is closed and rebuilt when the
        /// client's stored wall index names a different wall than the one shown; the check compares
        /// "Wall" plus the index with CurrentWallGet, for example index 2 against "Wall2". A client
        /// with no wall index reuses whatever window exists, without a wall check.
        /// </summary>
        public static void WallPreviewShow(SCRightPanelVideowall RPanelVideowall, string strClientId)
        {
            try
            {
                if (null == m_WallPreview)
                {
                    m_WallPreview = new SCWndWallPreview(RPanelVideowall, strClientId);
                }

                Object objValueClientWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strClientId, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);

                if (null != objValueClientWallIndex && 0 != string.Compare("Wall" + objValueClientWallIndex.ToString(), m_WallPreview.CurrentWallGet()))
                {
                    // The old window is closed before the new one is stored in the field. Any
                    // reset of m_WallPreview triggered by the close therefore affects only the old
                    // reference, never the new window.
                    m_WallPreview.Close();
                    m_WallPreview = null;
                    m_WallPreview = new SCWndWallPreview(RPanelVideowall, strClientId);
                }
                // Show is called on the reused window and the rebuilt one alike.
                m_WallPreview.Show();
            }
            catch(Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.Clear - " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards to the preview only while a window is held; with none held the call does
        /// nothing.
        /// </summary>
        public static void WallPreviewUpdate(string strClientId)
        {
            try
            {
                if(null != m_WallPreview)
                {
                    m_WallPreview.Update(strClientId);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.WallPreviewUpdate - " + ex.Message);
            }
        }

        public static void WallPreviewWindowClose()
        {
            try
            {
                if (null != m_WallPreview)
                {
                    // The reference goes first, since closing calls back here from the window's
                    // OnClosing; the close runs on the window's thread, as callers may not, and
                    // finds the window already gone when it was that call.
                    SCWndWallPreview WallPreview = m_WallPreview;
                    m_WallPreview = null;
                    // BeginInvoke queues the close and returns at once, so the window can still be
                    // open when this method returns. The IsVisible check skips a window that has
                    // already been closed or hidden by the time the queued call runs.
                    WallPreview.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (WallPreview.IsVisible)
                                WallPreview.Close();
                        }
                        catch (Exception ex)
                        {
                            SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.WallPreviewWindowClose - " + ex.Message);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.WallPreviewWindowClose - " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the panel for one wall, named like "Wall2", from its registry subkey and volatile
        /// values, then redraws the layout. The width and height boxes are filled before
        /// SCWallRectangle.Draw because Draw sizes everything from their text, not from the
        /// registry.
        /// </summary>
        public static void WallSettingsUpdate(SCRightPanelVideowall Videowall, string strWall)
        {
            try
            {
                Videowall.LabelVideoWall.Content = strWall.ToUpper();
                Videowall.LbWallTargetID.Content = SCSettings.VolatileValueGet(strWall, SConsole.CONST.REGISTRY_VALUE_TARGET_ID); ;
                Videowall.LbWallAdapterLUID.Content = SCSettings.VolatileValueGet(strWall, SConsole.CONST.REGISTRY_VALUE_ADAPTER_LUID);
                SCUtil.SettingsTextBoxUpdate(strWall, SConsole.CONST.REGISTRY_VALUE_WIDTH, Videowall.TbWallWidth);
                SCUtil.SettingsTextBoxUpdate(strWall, SConsole.CONST.REGISTRY_VALUE_HEIGHT, Videowall.TbWallHeight);
                Object objVideowallFPSValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strWall, SConsole.CONST.REGISTRY_VALUE_FPS);
                if (null != objVideowallFPSValue)
                {
                    // A stored 60 selects item 0, and any other stored rate selects item 1; for
                    // example, 30 and 120 both select item 1. A value that is not an int makes the
                    // cast throw, and the rest of the update is skipped.
                    Videowall.CbWallFPS.SelectedIndex = ((int)objVideowallFPSValue) == m_FPS[2] ? 0 : 1;
                }
                else
                {
                    Videowall.CbWallFPS.SelectedIndex = 0;  // 60
                }
                Videowall.WallRectText.Text = strWall.ToUpper();
                // The connection state comes from SCClient.IsConnected, using the wall name as the
                // id.
                string strVideowallRectTextValue = SCClient.IsConnected(strWall) ? "-  Connected" : "-  Disconnected";
                Videowall.LabelVideoWallStatus.Content = strVideowallRectTextValue;

                SCWallRectangle.Draw(new SConsole.Struct.WallDisplayView(Videowall.GridWallDisplay, Videowall.CanvasWallDisplay, Videowall.VideowallRectDefault), strWall, Videowall.TbWallWidth.Text, Videowall.TbWallHeight.Text);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.WallSettingsUpdate " + ex.Message);
            }
        }

        /// <summary>
        /// Loads one client's videowall settings into the panel; a null id leaves the panel
        /// unchanged. The wall index box, the sliders and the flip checkbox are enabled whenever
        /// the videowall setting is on. The size, origin and rotation boxes also require the client
        /// to be assigned to a wall.
        /// </summary>
        public static void SettingsPerClientUpdate(SCRightPanelVideowall RPanelVideowall, string ClientIdentification)
        {
            try
            {
                if (null != ClientIdentification)
                {
                    Boolean bIsVideowall = SCSettings.IsVideowallEnabled();
                    Boolean bIsclientAssignedToWall = SCClient.IsAssignedToWall(ClientIdentification);
                    RPanelVideowall.TbWallIndex.IsEnabled = bIsVideowall;
                    RPanelVideowall.TbDisplayWidth.IsEnabled = bIsVideowall && bIsclientAssignedToWall;
                    RPanelVideowall.TbDisplayHeight.IsEnabled = bIsVideowall && bIsclientAssignedToWall;
                    RPanelVideowall.TbOriginX.IsEnabled = bIsVideowall && bIsclientAssignedToWall;
                    RPanelVideowall.TbOriginY.IsEnabled = bIsVideowall && bIsclientAssignedToWall;
                    RPanelVideowall.TbRotationAngle.IsEnabled = bIsVideowall && bIsclientAssignedToWall;
                    RPanelVideowall.SliderContrast.IsEnabled = bIsVideowall;
                    RPanelVideowall.SliderBrightness.IsEnabled = bIsVideowall;
                    RPanelVideowall.SliderQuality.IsEnabled = bIsVideowall;
                    RPanelVideowall.CheckBoxFlipped.IsEnabled = bIsVideowall;

                    // Origin and rotation boxes are refreshed only for assigned clients. For an
                    // unassigned client they keep their earlier text but stay disabled.
                    if (bIsclientAssignedToWall)
                    {
                        SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_ORIGIN_X, RPanelVideowall.TbOriginX);
                        SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_ORIGIN_Y, RPanelVideowall.TbOriginY);
                        SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_ROTATION, RPanelVideowall.TbRotationAngle);
                    }
                    SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_WALLINDEX, RPanelVideowall.TbWallIndex);
                    SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_WIDTH, RPanelVideowall.TbDisplayWidth);
                    SCUtil.SettingsTextBoxUpdate(ClientIdentification, SConsole.CONST.REGISTRY_VALUE_HEIGHT, RPanelVideowall.TbDisplayHeight);

                    Object objVideowallValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_CONTRAST);
                    RPanelVideowall.SliderContrast.Value = (null == objVideowallValue) ? 0 : Convert.ToDouble(objVideowallValue);

                    objVideowallValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_BRIGHTNESS);
                    RPanelVideowall.SliderBrightness.Value = (null == objVideowallValue) ? 0 : Convert.ToDouble(objVideowallValue);

                    objVideowallValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_QUALITY);
                    RPanelVideowall.SliderQuality.Value = (null == objVideowallValue) ? 0 : Convert.ToDouble(objVideowallValue);

                    objVideowallValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_MIRRORFLIP);
                    // The box is checked only when the value is the int 1; a missing value or 0
                    // unchecks it. A value of another type throws, and the rest of the update is
                    // skipped.
                    RPanelVideowall.CheckBoxFlipped.IsChecked = (null != objVideowallValue && 1 == (int)objVideowallValue);

                    // The labels read the sliders back after assignment, so they show the value as
                    // the Slider coerced it into its Minimum–Maximum range, not the raw registry
                    // number.
                    RPanelVideowall.LbContrastValue.Content = RPanelVideowall.SliderContrast.Value.ToString();
                    RPanelVideowall.LbBrightnessValue.Content = RPanelVideowall.SliderBrightness.Value.ToString();
                    RPanelVideowall.LbQualityValue.Content = RPanelVideowall.SliderQuality.Value.ToString();

                    Object objVideowallFPSValue;
                    // With an empty wall index box, the frame rate is read from the client's own
                    // subkey. Otherwise the box text is appended unparsed to STR_WALL, so "2"
                    // reads the subkey STR_WALL + "2".
                    if(String.IsNullOrEmpty(RPanelVideowall.TbWallIndex.Text))
                        objVideowallFPSValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + ClientIdentification, SConsole.CONST.REGISTRY_VALUE_FPS);
                    else
                    {
                        string wallId = SConsole.CONST.STR_WALL + RPanelVideowall.TbWallIndex.Text;
                        objVideowallFPSValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + wallId, SConsole.CONST.REGISTRY_VALUE_FPS);
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowallManager.SettingsPerClientUpdate " + ex.Message);
            }
        }
    }

    
    /// <summary>
    /// Draws a wall layout in panel coordinates. Each client's size and origin are scaled by the
    /// ratio of the wall rectangle's size to the wall size in pixels, and positions are measured
    /// from the wall rectangle's top-left corner.
    /// </summary>
    class SCWallRectangle
    {
        public static void Draw(SConsole.Struct.WallDisplayView ConnectionsWindow, string strSelectedItem, string strWallWidth, string strWallHeight)
        {
            try
            {
                // The canvas is cleared first, so every Draw rebuilds the whole picture. The wall
                // rectangle is added before any client rectangle.
                ConnectionsWindow.CanvasWallDisplay.Children.Clear();
                
                // The grid is raised to z-index 1, above the client rectangles, which
                // ClientRectCreate puts at 0.
                Panel.SetZIndex(ConnectionsWindow.GridWallDisplay, 1);
                
                ConnectionsWindow.VideowallRectDefault.ClipToBounds = true;
                ConnectionsWindow.CanvasWallDisplay.ClipToBounds = true;
                SCWallRectangle.Adjust(ConnectionsWindow.VideowallRectDefault, strWallWidth, strWallHeight);
                ConnectionsWindow.CanvasWallDisplay.Children.Add(ConnectionsWindow.VideowallRectDefault);
                
                int iWallIndex;
                // Skips the first four characters, so "Wall2" gives 2. A failed parse leaves 0,
                // which draws the clients of wall 0. A name shorter than four characters throws
                // after the wall rectangle is already on the canvas.
                int.TryParse(strSelectedItem.Substring(4), out iWallIndex);

                RegistryKey regKey = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);

                foreach (string clientId in regKey.GetSubKeyNames())
                {
                    Object valueWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                    // Same rule as in UnassignAll: only an int-typed index that equals the parsed
                    // wall number selects the client, and any other type throws and ends the
                    // drawing.
                    if (null != valueWallIndex && iWallIndex == (int)valueWallIndex)
                    {
                        // A missing width or height turns into a null string, which
                        // DimensionCalculate maps to 0, giving a zero-sized rectangle.
                        float width = SCWallRectangle.DimensionCalculate(SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_WIDTH)?.ToString(), strWallWidth, ConnectionsWindow.VideowallRectDefault.Width);
                        float height = SCWallRectangle.DimensionCalculate(SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_HEIGHT)?.ToString(), strWallHeight, ConnectionsWindow.VideowallRectDefault.Height);
                        Rectangle rcClient = SCWallRectangle.ClientRectCreate(width, height, SCClient.IsConnected(clientId));

                        double x = SCWallRectangle.ClientRectOriginCalculate(SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_ORIGIN_X), strWallWidth, ConnectionsWindow.VideowallRectDefault.Width);
                        double y = SCWallRectangle.ClientRectOriginCalculate(SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_ORIGIN_Y), strWallHeight, ConnectionsWindow.VideowallRectDefault.Height);
                        // Client positions are offset by the wall rectangle's Canvas.Left and
                        // Canvas.Top, so client rectangles move with the wall rectangle.
                        Canvas.SetLeft(rcClient, x + Canvas.GetLeft(ConnectionsWindow.VideowallRectDefault));
                        Canvas.SetTop(rcClient, y + Canvas.GetTop(ConnectionsWindow.VideowallRectDefault));
                        
                        ConnectionsWindow.CanvasWallDisplay.Children.Add(rcClient);

                        // The rotation is applied as a RenderTransform, which does not affect
                        // layout. Left and Top therefore still mark the corner the rectangle turns
                        // around.
                        SCWallRectangle.ClientRectRotate(rcClient, SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + clientId, SConsole.CONST.REGISTRY_VALUE_ROTATION));
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWallRectangle.Draw " + ex.Message);
            }
        }

        /// <summary>
        /// Starts from the default rectangle size and scales each side by the wall size relative to
        /// the default wall size. For example, a wall twice the default width doubles the default
        /// rectangle width. Text that does not parse, or that equals the default, keeps the
        /// default.
        /// </summary>
        public static void Adjust(Rectangle WallRect, string strWallWidth, string strWallHeight)
        {
            try 
            {
                WallRect.Width = SConsole.CONST.VALUE_DEFAULT_RECT_WALL_WIDTH;
                WallRect.Height = SConsole.CONST.VALUE_DEFAULT_RECT_WALL_HEIGHT;

                int width, height;
                if (int.TryParse(strWallWidth, out width))
                {
                    if (width != SConsole.CONST.VALUE_DEFAULT_WALL_WIDTH)
                    {
                        double dW = width * WallRect.Width / SConsole.CONST.VALUE_DEFAULT_WALL_WIDTH;
                        // The scaled sides are capped at 270 for width and 180 for height. Smaller
                        // walls shrink the rectangle without a lower limit.
                        WallRect.Width = 270d <= dW ? 270d : dW;
                    }
                }
                if (int.TryParse(strWallHeight, out height))
                {
                    if (height != SConsole.CONST.VALUE_DEFAULT_WALL_HEIGHT)
                    {
                        double dH = height * WallRect.Height / SConsole.CONST.VALUE_DEFAULT_WALL_HEIGHT;
                        WallRect.Height = 180d <= dH ? 180d : dH;
                    }
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWallRectangle.Adjust " + ex.Message);
            }
        }
       
        /// <summary>
        /// Returns RectDimension times client over wall. For example, a client of 1920 on a wall of
        /// 3840 with a rectangle of 270 gives resize 2 and a result of 135. Either text failing to
        /// parse returns 0. A client value of 0 makes resize infinite in float arithmetic, which
        /// also yields 0.
        /// </summary>
        public static float DimensionCalculate(string strClientDimensionValue, string strWallDimension, double RectDimension)
        {
            try
            {
                int ClientDimension, WallDimension;

                if (!int.TryParse(strClientDimensionValue, out ClientDimension))
                {
                    return 0;
                }
                if (!int.TryParse(strWallDimension, out WallDimension))
                {
                    return 0;
                }
                float resize = Convert.ToSingle(WallDimension) / Convert.ToSingle(ClientDimension);
                return Convert.ToSingle(RectDimension) / resize;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWallRectangle.DimensionCalculate " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// The fill is green only when the client is connected and the videowall setting is on;
        /// otherwise it is dim gray. At opacity 0.5, overlapping client rectangles and the wall
        /// rectangle beneath stay visible.
        /// </summary>
        public static Rectangle ClientRectCreate(float width, float height, Boolean IsConnected)
        {
            Rectangle rc = new Rectangle();
            rc.Width = width;
            rc.Height = height;
            SolidColorBrush ColorTheme = new SolidColorBrush(IsConnected && SCSettings.IsVideowallEnabled() ? Colors.Green : Colors.DimGray);
            rc.Stroke = System.Windows.Media.Brushes.White;
            rc.StrokeThickness = 1.5;
            rc.Fill = ColorTheme;
            rc.Opacity = 0.5;
            Panel.SetZIndex(rc, 0);
            rc.ClipToBounds = true;

            return rc;
        }

        /// <summary>
        /// Scales a registry origin into canvas units with the same ratio used for sizes. For
        /// example, an origin of 1920 on a wall of 3840 with a rectangle of 270 gives 135. A
        /// missing origin places the client at the wall rectangle's edge.
        /// </summary>
        public static double ClientRectOriginCalculate(Object RegValueOrigin, string strWallDimension, double RectDimension)
        {
            try
            {
                if (null != RegValueOrigin)
                {
                    int Dimension;
                    int.TryParse(strWallDimension, out Dimension);
                    return Convert.ToDouble(RegValueOrigin) * RectDimension / Dimension;
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWallRectangle.ClientRectOriginCalculate " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Only positive angles are applied. The angle is negated because a WPF RotateTransform
        /// turns clockwise for positive values, so a stored 90 turns the rectangle 90 degrees
        /// counterclockwise about its top-left corner. A zero or negative angle leaves the
        /// rectangle unrotated.
        /// </summary>
        public static void ClientRectRotate(Rectangle rcClient, Object RegValueAngle)
        {
            try
            {
                if (null != RegValueAngle && 0 < Convert.ToDouble(RegValueAngle))
                {
                    rcClient.RenderTransform = new System.Windows.Media.RotateTransform(-Convert.ToDouble(RegValueAngle), 0, 0);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWallRectangle.ClientRectRotate " + ex.Message);
            }
        }
    }
}
