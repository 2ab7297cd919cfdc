using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SConsole.Tests
{
    /// <summary>
    /// Starts every test on an empty settings tree (Mono keeps the registry in the scratch folder
    /// mono.runsettings names) and in an empty current folder, where Mono puts files whose
    /// Windows path it cannot map, such as the connection history file.
    /// </summary>
    public abstract class TestBase
    {
        protected const string Settings = @"SOFTWARE\zenmelix\spacedesk";

        protected TestBase()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\zenmelix", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\zenmelix", false);
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sconsole-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Writes a value under the settings key or one of its subkeys ("" for the key itself).
        /// </summary>
        protected static void Set(string strSubKey, string strName, object Value)
        {
            SetAt(strSubKey.Length == 0 ? Settings : Settings + @"\" + strSubKey, strName, Value);
        }

        protected static object Get(string strSubKey, string strName)
        {
            return GetAt(strSubKey.Length == 0 ? Settings : Settings + @"\" + strSubKey, strName);
        }

        protected static void SetAt(string strKeyPath, string strName, object Value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(strKeyPath))
            {
                key.SetValue(strName, Value);
            }
        }

        protected static object GetAt(string strKeyPath, string strName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strKeyPath))
            {
                return key == null ? null : key.GetValue(strName);
            }
        }

        protected static bool KeyExists(string strSubKey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Settings + @"\" + strSubKey))
            {
                return key != null;
            }
        }

        /// <summary>
        /// A client as the server records it: description, OS type and connection state.
        /// </summary>
        protected static void Client(string strId, string strDescription, Enum.ClientOSType OsType, bool bConnected)
        {
            Set(strId, CONST.REGISTRY_VALUE_CLIENT_DESCRIPTION, strDescription);
            Set(strId, CONST.REGISTRY_VALUE_CLIENT_OS_TYPE, (int)OsType);
            Set(strId + @"\Volatile", CONST.REGISTRY_VALUE_CONNECTED_STATUS, bConnected ? 1 : 0);
        }
    }
}
