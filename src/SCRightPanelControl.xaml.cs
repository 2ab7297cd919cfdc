/*
 * Drives a settings page that shows and edits server options kept in the local-machine registry:
 * encryption on or off, its password, automatic server start, and two connection delays. Load
 * copies the current values into the controls and greys them out when the server is not running.
 * The event handlers write edits back and restart the server where a change needs it. While Load
 * assigns values it raises m_bIsOnInit, so the handlers that check the flag ignore those
 * assignments. Two buttons wipe stored settings through SettingsClear_, which also refreshes the
 * main window's tree.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;


namespace spacedeskConsole
{
	using CONST = SConsole.CONST;

	/// <summary>
	/// Interaktionslogik für SCRightPanelControl.xaml
	/// </summary>
	public partial class SCRightPanelControl : Page
	{
		//=============================================================================================
		#region Member
		private bool m_CurrentSettingsEncryption;
		/// <summary>
		/// Starts true so that any change events fired by InitializeComponent or the first Load are
		/// treated as programmatic. Load lowers it again when it finishes.
		/// </summary>
		private bool m_bIsOnInit = true;
		/// <summary>
		/// Holds the last text seen in the password box. While it is empty, OnPasswordChanged
		/// stores nothing, so the first text assigned to the box only fills this field.
		/// </summary>
		private string m_strCurrentPassword = string.Empty;
		/// <summary>
		/// SettingsClear_ uses this reference, so it must be set before either clear button can
		/// run.
		/// </summary>
		private MainWindow _WndMain;

		#endregion	// Member
		//---------------------------------------------------------------------------------------------


		//=============================================================================================
		#region Init
		public SCRightPanelControl(MainWindow WndMain)
		{
			// Must run first, because Load reads and writes the named controls it creates.
			this.InitializeComponent();

			// Caches the encryption flag so EncryptionSwitch_Toggle can tell a real change from a
			// repeat. Load refreshes the cache again.
			this.m_CurrentSettingsEncryption = SCSettings.IsEncryptionEnabled();

			// Load takes the window as a parameter because _WndMain is only assigned after this
			// call.
			this.Load(WndMain);

			this.m_bIsOnInit = false;

			_WndMain = WndMain;
		}


		/// <summary>
		/// Can be called again from outside. Each call re-reads every value from the registry and
		/// services and overwrites whatever is shown in the controls.
		/// </summary>
		public void Load(MainWindow WndMain)
		{
			// Load runs again on every tree update; its own assignments are no user edits.
			this.m_bIsOnInit = true;
			try
			{
				// Green marks an enabled switch border and gray marks anything disabled. White is
				// used only for label text while the server runs.
				var enabledColor = new SolidColorBrush(Colors.Green); 
				var disabledColor = new SolidColorBrush(Colors.Gray); 
				var enabledTextColor = new SolidColorBrush(Colors.White); 
				bool bSpacedeskIsRunning = SCSettings.IsSpacedeskServerRunning();

				var commonTextColor =						// Labels
					(bSpacedeskIsRunning) ? enabledTextColor : disabledColor;
				var borderColor =							// Switches
					(bSpacedeskIsRunning) ? enabledColor : disabledColor;

				// Password, Encryption 
				CbEncryption.Foreground = commonTextColor;
				CbEncryption.BorderBrush = borderColor;
				// Re-read on every Load so the cached flag matches the checkbox about to be set.
				// Otherwise the next toggle could compare against a stale value.
				this.m_CurrentSettingsEncryption = SCSettings.IsEncryptionEnabled();
				CbEncryption.IsChecked = this.m_CurrentSettingsEncryption;
				CbEncryption.IsEnabled = bSpacedeskIsRunning;
				TbPassword.IsEnabled = bSpacedeskIsRunning;
				TbPassword.BorderBrush = borderColor;
				BtnNewPassword.IsEnabled = bSpacedeskIsRunning;

				// populate password option
				object oRegValue = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, 
					CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_PASSWORD);
				// A missing value and an empty string are treated the same. In both cases a new
				// random password is generated, which is also written to the registry.
				if (null != oRegValue && !string.IsNullOrEmpty(oRegValue.ToString()))
				{
					// if password exists on registry use it
					TbPassword.Text = oRegValue.ToString();
				}
				else
				{
					// otherwise generate random password
					TbPassword.Text = this.EncryptionPasswordSet_();
				}

				// Connection Loss Delay
				LbConnectionLossDelay.Foreground		= commonTextColor;
				LbInSecConnectionLossDelay.Foreground	= commonTextColor;

				// Automatic Server Startup
				CBServerStartType.Foreground	= commonTextColor;
				CBServerStartType.BorderBrush	= borderColor;
				CBServerStartType.IsEnabled		= bSpacedeskIsRunning;
				string strStartTypeValue;
				SCSettings.spacedeskServerStartTypeGet(out strStartTypeValue);
				// Any start type other than exactly "Automatic" maps to 1. For example "Manual"
				// gives 1, the checkbox unchecked, and 1 written back.
				int iStartTypeValue = (strStartTypeValue.Equals("Automatic")) ? 0 : 1;
				// Writes the value just read back to the registry, so the stored start type
				// matches the service state before the checkbox shows it.
				SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVER, CONST.REGISTRY_VALUE_SERVER_START_TYPE,
					iStartTypeValue, RegistryValueKind.DWord, true);
				// Because m_bIsOnInit is still true here, the resulting toggle event does not run
				// the start-mode command.
				CBServerStartType.IsChecked = (iStartTypeValue == 0) ? true : false;

				string strValue = SCSettings.ConnectionLossDelayGet(CONST.SPACEDESK_DEFAULT_DISCONNECT_DELAY).ToString();
				TbConnectionLossDelay.Text = strValue;
				TbConnectionLossDelay.IsEnabled = bSpacedeskIsRunning;
				// Since IsEnabled was set just before, this gives the green border while the
				// server runs and gray otherwise.
				TbConnectionLossDelay.BorderBrush = (TbConnectionLossDelay.IsEnabled) ? borderColor : disabledColor;

				// Connection Close Delay
				LbConnectionCloseDelay.Foreground		= commonTextColor;
				LbInSecConnectionCloseDelay.Foreground	= commonTextColor;

				// Passes 0 as the fallback, where the loss delay uses the default constant
				// instead.
				strValue = SCSettings.ConnectionCloseDelayGet(0).ToString();
				TbConnectionCloseDelay.Text = strValue;
				TbConnectionCloseDelay.IsEnabled = bSpacedeskIsRunning;
				TbConnectionCloseDelay.BorderBrush = (TbConnectionCloseDelay.IsEnabled) ? borderColor : disabledColor;

				WndMain.StatusBarUpdate();
			}
			catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.Load! " + Ex.Message);
			}
			// Sits after the catch, so the flag is lowered even when a step above throws.
			// Otherwise every handler would keep ignoring user input.
			this.m_bIsOnInit = false;
		}	// Load


		#endregion	// Init
		//---------------------------------------------------------------------------------------------


		//=============================================================================================
		#region Control Handling
		private void BtnExportSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The folder picker comes from Windows Forms, since WPF has no folder dialog of
				// its own.
				var dlg = new System.Windows.Forms.FolderBrowserDialog();
				dlg.RootFolder = System.Environment.SpecialFolder.UserProfile;
				dlg.ShowNewFolderButton = true;
				dlg.Description = "Select the location where you want to save the exported registry.";

				// Compares the DialogResult's name as text. Cancel or closing the dialog leaves
				// the export undone.
				if( 0 == String.Compare( dlg.ShowDialog().ToString(), "OK") )
				{
					SCUtil.DebugTrace("Export file location: " + dlg.SelectedPath + "\n");

					SCUtilRegistry.ExportSettings(dlg.SelectedPath);

					SCUtil.DebugTrace( "Export spacedesk Settings clicked! " );
				}
			}
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.BtnExportSettings_Click! " + Ex.Message);
			}
		}	// BtnExportSettings_Click


		private void BtnClearspacedeskSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MessageBoxResult choice = MessageBox.Show( "This action will delete all spacedesk settings.\nDo you wish to continue?",	
					"Clear spacedesk Settings", MessageBoxButton.OKCancel, MessageBoxImage.Question ); //Show message box
                if( choice == MessageBoxResult.OK )
				{
					// sets the original start-up state of the app
					bool isServerRestartRequired = SCSettings.IsEncryptionEnabled() || SCSettings.IsNetworkConnectionEnabled() || SCSettings.IsAndroidUsbCableEnabled() || SCSettings.IsIosUsbCableEnabled() || SCSettings.IsVideowallEnabled();
					this.SettingsClear_();
                    // Re-reads the encryption flag after the clear, so a later toggle compares
                    // against the cleared state.
                    this.m_CurrentSettingsEncryption = SCSettings.IsEncryptionEnabled();
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_ZENMELIX, "spacedesk");
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_ZENMELIX, "spacedesk");

					// A stopped server is left stopped. Only a running one is stopped and started
					// again.
					if (isServerRestartRequired && SCSettings.IsSpacedeskServerRunning())
					{
						SCSettings.spacedeskServerStartStop(false);
						SCSettings.spacedeskServerStartStop(true);
					}

					SCUtil.DebugTrace("Clear spacedesk Settings clicked! ");
				}
			}
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.BtnClearspacedeskSettings_Click! " + Ex.Message);
			}
		}	// BtnClearspacedeskSettings_Click


		private void BtnClearAllDisplaySettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MessageBoxResult choice = MessageBox.Show( "This action will delete all Windows display settings.\nDo you wish to continue?",	
					"Clear All Windows Display Settings", MessageBoxButton.OKCancel, MessageBoxImage.Question ); //Show message box
                if( choice == MessageBoxResult.OK )
				{
					// Deletes the stored connector subkeys first, then clears the console's own
					// settings. The script at the end then runs the display-settings command.
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_CONNECTORS_SPCDSK, "ConnectorsAdapter0");
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_CONNECTORS_V3DDK, "ConnectorsAdapter0");
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_CONNECTORS_V3DDK, "Enum");

					this.SettingsClear_();
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_ZENMELIX, "spacedesk");
					SCUtilRegistry.RegistrySubKeyDelete(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SOFTWARE_ZENMELIX, "spacedesk");

					string strScriptPath = CONST.SP_PATH_TEMP + "cleardisplaysettings.cmd";
					SCUtil.CommandTempExecute(strScriptPath, CONST.SP_CMD_DISPLAY_SETTINGS_CLEAR, true);

					SCUtil.DebugTrace("Clear Windows Display Settings clicked! ");
				}
			}
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.BtnClearAllDisplaySettings_Click! " + Ex.Message);
			}
		}	// BtnClearAllDisplaySettings_Click


		private void TbConnectionLossDelay_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			try
			{
				// Ignores key presses while Load is filling the box.
				if (m_bIsOnInit)
				{
					return;
				}
				// Only Return commits the value, so typing alone writes nothing.
				if (e.Key != System.Windows.Input.Key.Return)
				{
					return;
				}

				int origVal = SCSettings.ConnectionLossDelayGet(CONST.SPACEDESK_DEFAULT_DISCONNECT_DELAY);
				int iVal;
				// Non-numeric text falls back to the value already stored.
				if (false == int.TryParse(TbConnectionLossDelay.Text, out iVal))
				{
					iVal = origVal;
				}
				// Keeps values from -1 up to int.MaxValue / 1000 (2147483), so multiplying by 1000
				// cannot overflow. Values of -2 or lower also revert to the stored value.
				if ((iVal <= -2) || (int.MaxValue / 1000 < iVal))
				{
					iVal = origVal;
				}

				// the service reads the unit in milliseconds
				int newVal = ((-1) == iVal) ? iVal : iVal * 1000;
				SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_MS,
					newVal, RegistryValueKind.DWord, true);
				SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_CONNECTION_LOSS_DELAY_OLD_TO_BE_REMOVED,
					iVal, RegistryValueKind.DWord, true);
				// Writes the accepted value back into the box, so a reverted entry shows the value
				// actually stored.
				TbConnectionLossDelay.Text = iVal.ToString();
				// Moving focus on to the next control makes the committed entry visible as done.
				TbConnectionLossDelay.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
				SCUtil.DebugTrace("Set: Connection Loss Delay: " + TbConnectionLossDelay.Text.ToString());
            }
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.TbConnectionLossDelay_KeyDown! " + Ex.Message);
			}
		}	// TbConnectionLossDelay_KeyDown


		private void TbConnectionCloseDelay_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			try
			{
				if (m_bIsOnInit)
				{
					return;
				}
				if (e.Key != System.Windows.Input.Key.Return)
				{
					return;
				}

				int origVal = SCSettings.ConnectionCloseDelayGet(0);
				int iVal;
				if (false == int.TryParse(TbConnectionCloseDelay.Text, out iVal))
				{
					iVal = origVal;
				}
				// Has no upper bound and no unit conversion. The entered number is stored as it
				// stands, with -1 allowed and -2 or lower reverted.
				if (iVal <= -2)
				{
					iVal = origVal;
				}
				SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS, CONST.REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY,
					iVal, RegistryValueKind.DWord, false);
				TbConnectionCloseDelay.Text = iVal.ToString();
				TbConnectionCloseDelay.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
				SCUtil.DebugTrace("Set: VideoWall Disconnect / Connection Close Delay: " + TbConnectionCloseDelay.Text);
            }
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.TbConnectionCloseDelay_KeyDown! " + Ex.Message);
			}
		}	// TbConnectionCloseDelay_KeyDown


		private void CBServerStartType_Toggle(object sender, RoutedEventArgs e)
		{
			try
			{
				if (m_bIsOnInit)
				{
					return;
				}

				// A null IsChecked counts as false, that is manual start.
				bool bStartType = CBServerStartType.IsChecked.GetValueOrDefault();
				// The registry is only updated when the start-mode command reports success, so a
				// failed command leaves the stored value unchanged. Stored values are 0 for
				// automatic and 1 for manual, matching Load.
				if (SCUtil.CommandTempExecute(CONST.SP_PATH_TEMP + "TempSpacedeskConfig.cmd",
					(bStartType == true) ? CONST.SP_CMD_SERVER_STARTMODE_AUTO : CONST.SP_CMD_SERVER_STARTMODE_MANUAL,
					false))
				{
					SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVER, CONST.REGISTRY_VALUE_SERVER_START_TYPE,
						(bStartType == false) ? 1 : 0, RegistryValueKind.DWord, false);
				}

				SCUtil.DebugTrace("Toggle: Automatic Start at System Boot Time: " + bStartType.ToString());
			}
			catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.CBServerStartType_Toggle! " + Ex.Message);
			}
		}	// CBServerStartType_Toggle


		private void CBServerStartType_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				if (m_bIsOnInit)
				{
					return;
				}
				// Administrators pass straight through to the normal toggle.
				if (SCUtil.IsAdministrator())
				{
					return;
				}

				// Non-administrators are offered a restart with elevation. If that is refused or
				// fails, marking the event handled stops the click before the checkbox flips.
				if( false == SCUtil.ServiceTryRestartAsAdmin("Automatic Start at System Boot Time setting change requires Administrator privilege " +
						"\nClick YES if you agree to restart spacedesk Driver Console as Administrator.",
						CONST.APP_ARG_RESTART_AS_ADMIN_SHOW_DEFAULT) )
				{
					SCUtil.DebugTrace("Toggle: Automatic Start at System Boot Time failed! SCUtil.ServiceTryRestartAsAdmin");
					e.Handled = true;			// Must prevent toggle change now!
				}
			}
			catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.CBServerStartType_PreviewMouseLeftButtonDown! " + Ex.Message);
			}
		}	// CBServerStartType_PreviewMouseLeftButtonDown


		private void EncryptionSwitch_Toggle(object sender, RoutedEventArgs e)
		{
			try
			{
				if (m_bIsOnInit)
				{
					return;
				}

				bool bEncryption = CbEncryption.IsChecked.GetValueOrDefault();
				// Acts only when the checkbox differs from the cached flag, so re-asserting the
				// same value does nothing.
				if (bEncryption != this.m_CurrentSettingsEncryption) // new value has changed!
				{
					// The server is stopped before the SSL flag is written and started afterwards,
					// so it comes back up with the new setting.
					SCSettings.spacedeskServerStartStop(false);

					SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_SSL_ENABLED,
						bEncryption == true ? 1 : 0, RegistryValueKind.DWord, true);

					SCSettings.spacedeskServerStartStop(true);

					this.m_CurrentSettingsEncryption = bEncryption;
					// Assigns the value the box already has; the cached flag now matches, so a
					// repeated event changes nothing.
					CbEncryption.IsChecked = bEncryption;
				}

				SCUtil.DebugTrace("Toggle: Password Protection and Encryption: " + bEncryption.ToString());
			}
			catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.EncryptionSwitch_Toggle! " + Ex.Message);
			}
		}	// EncryptionSwitch_Toggle


		private void BtnNewPassword_Click(object sender, RoutedEventArgs e)
		{
			try
            {
                // EncryptionPasswordSet_ has already stored the new password. When the box text
                // changes, OnPasswordChanged will see it matches nothing typed, then store it
                // again and restart the server if encryption is on.
                TbPassword.Text = this.EncryptionPasswordSet_();
			}
			catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.BtnExportSettings_Click! " + Ex.Message);
			}
		}	// BtnNewPassword_Click


		private void OnPasswordChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			try
			{
				TextBox tb = sender as TextBox;			// Must always be a text box!
				if (null == tb)
				{
					return;
				}

				string strText = tb.Text;
				// Clearing the box stores a fresh random password in the registry. The box stays
				// empty and m_strCurrentPassword keeps its previous value because of the early
				// return.
				if (string.IsNullOrEmpty(strText))
				{
					this.EncryptionPasswordSet_();
					return;
				}
				else if (!m_bIsOnInit && !string.IsNullOrEmpty(m_strCurrentPassword) && !m_strCurrentPassword.Equals(strText))
				{
					// A typed password is stored, and the server restarts with it when encryption
					// is on.
					SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_PASSWORD,
						strText, RegistryValueKind.String, true);
					// Only a running server with the encryption checkbox on is restarted.
					// Otherwise the new password just waits in the registry.
					if (SCSettings.IsSpacedeskServerRunning() && CbEncryption.IsChecked.GetValueOrDefault())
					{
						SCSettings.spacedeskServerStartStop(false);
						SCSettings.spacedeskServerStartStop(true);
					}
				}

				// Recorded on every path except the empty one, including Load's assignments. The
				// next edit is then compared against the text currently shown.
				m_strCurrentPassword = tb.Text;
			}
            catch (Exception Ex) { 
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.OnPasswordChanged! " + Ex.Message);
			}
		}	// OnPasswordChanged


		#endregion	// Control Handling
		//---------------------------------------------------------------------------------------------


		//=============================================================================================
		#region Private Methods
		private string EncryptionPasswordSet_()
		{
			string strPassword = "";
			// Eight random bytes each give one character: the byte modulo 16 printed as a hex
			// digit. So the password is always eight characters from 0–9 and A–F; for example,
			// byte 0x2B is 43, which modulo 16 is 11 and gives "B".
			byte[] abRandom = new byte[8];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(abRandom);
			}
			for (int i = 0; i < 8; i++)
			{
				int num = abRandom[i] % 16;
				strPassword += num.ToString("X");
			}

			// Persists the password before returning it, so callers only need to show it.
			SCUtilRegistry.RegistryValueSet(RegistryHive.LocalMachine, CONST.REGISTRY_PATH_SPACEDESK_SETTINGS_SERVICE, CONST.REGISTRY_VALUE_ENCRYPTION_PASSWORD,
				strPassword, RegistryValueKind.String, true);

			return strPassword;
		}	// EncryptionPasswordSet_


		private void SettingsClear_()
		{
			try
			{
                // Clears the client and videowall managers first, then the general settings, and
                // refreshes the tree last so it shows the cleared state.
                SCClientManager.Clear();
				SCVideowallManager.Clear();

				SCSettings.Clear();

				this._WndMain.m_TreeViewManager.CommunicationInterfacesLeavesUpdate();
			}
            catch (Exception Ex) { 
				// Exceptions are logged here and not rethrown, so the calling button handlers go
				// on to delete the registry subkeys even if this clear fails.
				SCUtil.DebugTrace("EXCEPTION: SCRightPanelControl.SettingsClear_! " + Ex.Message);
			}
		}	// SettingsClear_

		#endregion	// Private Methods
		//---------------------------------------------------------------------------------------------
	}	// SCRightPanelControl
}   // spacedeskConsole
