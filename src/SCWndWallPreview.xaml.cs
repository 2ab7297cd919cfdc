/*
 * Shows a movable window previewing the video wall that a selected client belongs to. Initialize
 * reads the client's wall index from the registry, labels the window with it and the wall's width
 * and height, and stores the wall key "Wall" plus that index. Load then draws the wall rectangle
 * from the registry size values under that key. Window_Loaded draws again once the window is
 * shown, and Update chooses between re-initializing for another client or wall and only redrawing.
 * Closing the window reports to SCVideowallManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using spacedeskConsole;
using Microsoft.Win32;

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for SCWndWallPreview.xaml
    /// </summary>
    public partial class SCWndWallPreview : Window
    {
        #region Override Methods
        /// <summary>
        /// Notifies SCVideowallManager on each close, including the one triggered by the close
        /// button.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                spacedeskConsole.SCVideowallManager.WallPreviewWindowClose();
            }
            catch (Exception exe)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.OnClosing - " + exe.Message);
            }
        }
        #endregion
        #region Private Member
        /// <summary>
        /// Client id last passed to Initialize; Update compares against it to notice a client
        /// change.
        /// </summary>
        private string m_CurrentClientSelected = string.Empty;
        /// <summary>
        /// Registry key name of the wall shown; stays empty until some client's wall index is
        /// found.
        /// </summary>
        private string m_CurrentWallToPreview  = string.Empty;
        #endregion
        #region Public Methods
        public SCWndWallPreview(SCRightPanelVideowall VideowallWnd, string strClientIdSelected)
        {
            InitializeComponent();
            Initialize(strClientIdSelected);
        }

        public void Initialize(string strClientIdSelected)
        {
            try
            {
                m_CurrentClientSelected = strClientIdSelected;
                // The wall index is read from the client's own key, the settings path plus the
                // client id.
                Object objWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + m_CurrentClientSelected, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                LbWallPreview.Content = (null == objWallIndex) ? string.Empty : " VIDEO WALL" + objWallIndex.ToString();
                // With no stored index the label is cleared but m_CurrentWallToPreview keeps its
                // earlier value, so the size lookup and Load below use the previous wall, or the
                // empty key on first use.
                if (null != objWallIndex)
                {
                    m_CurrentWallToPreview = "Wall" + objWallIndex.ToString();
                }

                Object objWallWidth  = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + m_CurrentWallToPreview, SConsole.CONST.REGISTRY_VALUE_WIDTH);
                Object objWallHeight = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + m_CurrentWallToPreview, SConsole.CONST.REGISTRY_VALUE_HEIGHT);

                if ( (null != objWallWidth) && (null != objWallHeight) )
                {
                    LbWallPreview.Content += " (" + objWallWidth.ToString() + " x " + objWallHeight.ToString() + ")";
                }
                // Initialize runs from the constructor before the window is shown, and
                // Window_Loaded calls Load again with the same key.
                Load(m_CurrentWallToPreview);
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.Initialize - " + e.Message);
            }
        }
        #endregion
        #region Event Handler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Load(m_CurrentWallToPreview);
            }
            catch (Exception exe)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.Window_Loaded - " + exe.Message);
            }
        }
        #endregion
        #region Public Method
        /// <summary>
        /// Does nothing while the video wall feature is off. For a client assigned to a wall, it
        /// re-initializes when that client differs from the one shown or when STR_WALL plus its
        /// stored index differs from the current wall key. In every other case it only redraws the
        /// current wall.
        /// </summary>
        public void Update(string strClientIdentification)
        {
            try
            {
                if (false == SCSettings.IsVideowallEnabled())
                {
                    return;
                }

                if (true == SCClient.IsAssignedToWall(strClientIdentification))
                {
                    string strCurentWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClientIdentification, SConsole.CONST.REGISTRY_VALUE_WALLINDEX).ToString();
                    if ((0 != string.Compare(m_CurrentClientSelected, strClientIdentification)) || 
                        (0 != string.Compare(CurrentWallGet(), SConsole.CONST.STR_WALL + strCurentWallIndex)))
                    {
                        Initialize(strClientIdentification);
                        return;
                    }
                }

                Load(m_CurrentWallToPreview);
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.Update - " + e.Message);
            }
        }
        #endregion
        #region Private Method
        private void Load(string strWallSelected)
        {
            try
            {
                Object objWallWidth = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strWallSelected, SConsole.CONST.REGISTRY_VALUE_WIDTH);
                Object objWallHeight = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + "\\" + strWallSelected, SConsole.CONST.REGISTRY_VALUE_HEIGHT);
                // Draws only when both size values exist; otherwise the canvas and caption stay as
                // they were.
                if ((null != objWallWidth) && (null != objWallHeight))
                {
                    spacedeskConsole.SCWallRectangle.Draw(new SConsole.Struct.WallDisplayView(GridWallDisplay, CanvasWallDisplay, VideowallRectDefault), strWallSelected, objWallWidth.ToString(), objWallHeight.ToString());
                    // The caption shows the wall key in upper case, so Wall2 becomes WALL2.
                    WallRectText.Text = strWallSelected.ToUpper();
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.Load - " + e.Message);
            }
        }
        #endregion
        #region Getter
        public string CurrentWallGet()
        {
            try
            {
                return m_CurrentWallToPreview;
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.CurrentWallGet - " + e.Message);
            }
            return string.Empty;
        }
        #endregion

        #region Click Event Handlers
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button isn't down, for example on a
                // right-click of the title bar, and that case is only traced.
                DragMove();
            }
            catch (Exception exe)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.TitleBar_MouseDown - " + exe.Message);
            }
        }

        private void ButtonClick_Close(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exe)
            {
                SCUtil.DebugTrace("EXCEPTION: SCWndWallPreview.ButtonClick_Close - " + exe.Message);
            }
        }
        #endregion
    }
}
