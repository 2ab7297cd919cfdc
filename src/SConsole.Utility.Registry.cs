/*
 * Reads, writes and deletes Windows registry keys and values, and exports a registry branch to a
 * file through reg.exe. Every method opens a fresh base key for the requested hive, then opens or
 * creates the subkey, acts on it and disposes it. It chooses the 64-bit view on a 64-bit OS, so a
 * 32-bit process there is not redirected to the 32-bit view. Failures are caught and written to
 * the debug trace, so callers see them only as null, false or no effect.
 */
namespace spacedeskConsole
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Security.AccessControl;
    using System.Windows.Forms;

    internal class SCUtilRegistry
    {
        /// <summary>
        /// Opens a key under HKEY_LOCAL_MACHINE read-only; unlike the other methods it takes no
        /// hive. It returns null for a null path, for a path that does not exist, or when opening
        /// throws. Otherwise the caller receives an open key and must check for null before using
        /// it.
        /// </summary>
        public static RegistryKey RegistryKeyGet(string strRegPath = null)
        {
            RegistryKey key = null;
            try
            {
                if (strRegPath == null)
                {
                    return null;
                }

                RegistryKey key2 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                return key2.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadSubTree);
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.RegistryKeyGet exception! " + exception.Message);
            }

            return key;
        }

        /// <summary>
        /// Writes one value and returns true only after SetValue succeeds. An empty path or name
        /// returns false at once, and a missing key is created only when bCreateIfMissing is set.
        /// The default kind is DWord, so the value must convert to a 32-bit number: passing the
        /// string "abc" with the default kind makes SetValue throw, which is logged and returns
        /// false.
        /// </summary>
        public static bool RegistryValueSet(RegistryHive RegHive, string strRegPath, string strRegValueName, object Value, RegistryValueKind RegType = RegistryValueKind.DWord, bool bCreateIfMissing = false)
        {
            try
            {
                if ((strRegPath.Length <= 0) || (strRegValueName.Length <= 0))
                {
                    return false;
                }

                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                // Opened writable because SetValue needs write access; OpenSubKey returns null
                // rather than throwing when the path is absent.
                RegistryKey key2 = key.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key2 == null)
                {
                    if (bCreateIfMissing)
                    {
                        // CreateSubKey with writable set to true creates every absent level of the
                        // path and returns the key open for writing.
                        key2 = key.CreateSubKey(strRegPath, true);
                    }
                    else
                    {
                        return false;
                    }
                }

                using (key2)
                {
                    key2.SetValue(strRegValueName, Value, RegType);
                }
                return true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace(string.Format("EXCEPTION: SCUtilRegistry.RegistryValueSet {0} {1}:{2} ({3}) - {4}", new object[] { strRegPath, strRegValueName, Value, RegType.ToString(), exception.Message }));
            }

            return false;
        }

        /// <summary>
        /// Returns the value boxed as the registry API delivers it, for example an int for a DWORD
        /// or a string for a string value. It returns null when the key or value is absent or
        /// reading fails. ExecuteKey rights request read access only, so the lookup does not need
        /// write permission.
        /// </summary>
        public static object RegistryValueGet(RegistryHive RegHive, string strRegPath, string strRegValueName)
        {
            object obj2 = null;
            try
            {
                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey key2 = key.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                if (key2 != null)
                {
                    obj2 = key2.GetValue(strRegValueName);
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.RegistryValueGet " + strRegPath + " " + strRegValueName + " - " + exception.Message);
            }

            return obj2;
        }

        /// <summary>
        /// Removes one value from an existing key. An absent key is traced and ignored. An absent
        /// value makes DeleteValue throw, which is only traced, so the caller never learns whether
        /// anything was deleted.
        /// </summary>
        public static void RegistryValueDelete(RegistryHive RegHive, string strRegPath, string strRegValueName)
        {
            try
            {
                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey key2 = key.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key2 == null)
                {
                    SCUtil.DebugTrace("RegistryValueDelete registry key not found! \n");
                    return;
                }

                key2.DeleteValue(strRegValueName);
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.RegistryValueDelete failed! " + strRegValueName + " " + exception.Message + "\n");
            }
        }

        /// <summary>
        /// Returns true when the subkey exists after the call, because CreateSubKey also opens a
        /// key that already exists; every absent level of the path is created. Only a null path or
        /// an exception gives false.
        /// </summary>
        public static bool RegistrySubKeyCreate(RegistryHive RegHive, string strRegSubKey)
        {
            bool flag = false;
            try
            {
                if (strRegSubKey == null)
                {
                    return flag;
                }

                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey key2 = key.CreateSubKey(strRegSubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key2 == null)
                {
                    SCUtil.DebugTrace("RegistrySubKeyCreate registry key " + strRegSubKey + " not created!");
                    return flag;
                }

                flag = true;
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.RegistrySubKeyCreate failed! " + strRegSubKey + " - " + exception.Message);
            }

            return flag;
        }

        /// <summary>
        /// Deletes strRegKeyName and everything beneath it from the parent key strRegKeyPath. The
        /// child is first confirmed through IsSubKeyValid on the joined path, because
        /// DeleteSubKeyTree throws when the named subkey is absent, so an absent child is skipped
        /// quietly.
        /// </summary>
        public static void RegistrySubKeyDelete(RegistryHive RegHive, string strRegKeyPath, string strRegKeyName)
        {
            try
            {
                if (strRegKeyName == null)
                {
                    return;
                }

                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey key2 = key.OpenSubKey(strRegKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key2 == null)
                {
                    SCUtil.DebugTrace("RegistryValueDelete registry key " + strRegKeyName + " not found!");
                    return;
                }

                if (IsSubKeyValid(RegHive, strRegKeyPath + @"\" + strRegKeyName))
                {
                    key2.DeleteSubKeyTree(strRegKeyName);
                }
            }
            catch (Exception exception)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.RegistrySubKeyDelete failed! " + strRegKeyPath + @"\" + strRegKeyName + " " + exception.Message + "\n");
            }
        }

        /// <summary>
        /// Reports whether a subkey path can be opened for reading in the given hive. Any
        /// exception, such as denied access, also yields false, so a caller cannot tell an
        /// unreadable key from an absent one.
        /// </summary>
        public static bool IsSubKeyValid(RegistryHive RegHive, string SubKeyPathName)
        {
            try
            {
                if (SubKeyPathName == null)
                {
                    SCUtil.DebugTrace("IsSubKeyValid failed! SubKeyName is NULL. \n");
                    return false;
                }

                using RegistryKey key = RegistryKey.OpenBaseKey(RegHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using RegistryKey key2 = key.OpenSubKey(SubKeyPathName, RegistryKeyPermissionCheck.ReadSubTree);
                return (key2 != null);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exports the branch at REGISTRY_EXPORT_PATH into a timestamped file in the given folder
        /// and shows reg.exe's own message. The yyyy-MM-dd-HHmmss- prefix puts exports made in
        /// different seconds into separate files, and /y lets reg.exe overwrite a same-second file
        /// without prompting.
        /// </summary>
        public static void ExportSettings(string filepath)
        {
            string dataStr = DateTime.Now.ToString("yyyy-MM-dd-HHmmss-");
            filepath += "\\" + dataStr + SConsole.CONST.REGISTRY_EXPORTED_FILE_NAME;

            string caption = " --- ";
            string messageBoxText = "Export spacedesk connections settings";
            MessageBoxIcon icon = MessageBoxIcon.Asterisk;
            MessageBoxButtons buttons;

            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "reg.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.Arguments = "export " + @"""" + SConsole.CONST.REGISTRY_EXPORT_PATH + @""" """ + filepath + @""" /y";
                    process.Start();
                    // Standard output is read to the end before WaitForExit, so a full pipe cannot
                    // block reg.exe while this thread waits. Error output is read only when
                    // standard output was empty, and that case also switches the icon to Error.
                    caption = process.StandardOutput.ReadToEnd();
                    if (caption == "")
                    {
                        caption = process.StandardError.ReadToEnd();
                        icon = MessageBoxIcon.Error;
                    }
                    process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCUtilRegistry.ExportSettings failed! " + e.Message + "\n");
                // When the process cannot be started no message box appears; the failure reaches
                // only the debug trace.
                return;
            }

            buttons = MessageBoxButtons.OK;
            // The reg.exe output becomes the box's text and the fixed export string its title.
            MessageBox.Show(caption, messageBoxText, buttons, icon);
        }
    }
}
