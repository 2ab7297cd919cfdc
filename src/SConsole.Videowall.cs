/*
 * Derives wall information from the subkeys and values under the REGISTRY_PATH_SPACEDESK_SETTINGS
 * key in HKEY_LOCAL_MACHINE, read through SCUtilRegistry. Each method catches its own errors,
 * including an absent settings key, and then returns its default.
 */
namespace spacedeskConsole
{
    using Microsoft.Win32;

    internal class SCVideowall
    {
        /// <summary>
        /// Scans subkey names whose first four characters equal those of STR_WALL and whose
        /// remainder parses as an integer, and returns the largest number, never less than 1. For
        /// example, suffixes 3 and 7 give 7, and no such subkeys give 1. If the settings key is
        /// absent, the exception is traced and the result stays 1.
        /// </summary>
        public static void WallIndexMaxGet(out int WallIndexMax)
        {
            WallIndexMax = 1;

            try
            {
                RegistryKey key = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                foreach (string strItem in key.GetSubKeyNames())
                {
                    int i;
                    if ((string.Compare(SConsole.CONST.STR_WALL, 0, strItem, 0, 4) == 0) &&
                        (int.TryParse(strItem.Substring(4), out i)))
                    {
                        WallIndexMax = (i > WallIndexMax) ? i : WallIndexMax;
                    }
                }
            }
            catch (System.Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowall.WallIndexMaxGet " + e.Message);
            }
        }

        /// <summary>
        /// Returns the client's wall-index value as text, or empty when the client subkey or the
        /// value is absent.
        /// </summary>
        public static string WallIndexGet(string strClient)
        {
            string strWallIndex = string.Empty;

            try
            {
                object objWallIndex = SCUtilRegistry.RegistryValueGet(RegistryHive.LocalMachine, SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS + @"\" + strClient, SConsole.CONST.REGISTRY_VALUE_WALLINDEX);
                if (objWallIndex != null)
                {
                    strWallIndex = objWallIndex.ToString();
                }
            }
            catch (System.Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowall.WallIndexGet " + e.Message);
            }

            return strWallIndex;
        }

        /// <summary>
        /// True when a settings subkey's name equals strWall exactly, compared case-sensitively;
        /// the whole list is scanned even after a hit.
        /// </summary>
        public static bool IsWallIndexExists(string strWall)
        {
            bool bRet = false;
            try
            {
                string[] subkeys;
                RegistryKey key = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                subkeys = key.GetSubKeyNames();
                foreach (string strItem in subkeys)
                {
                    if (string.Compare(strItem, strWall) == 0)
                    {
                        bRet = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowall.IsWallIndexExists " + e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// True as soon as SCClient.IsVideowall accepts any settings subkey name; false when none
        /// does or the key cannot be read.
        /// </summary>
        public static bool HasWall()
        {
            bool bRet = false;
            try
            {
                string[] subkeys;
                RegistryKey key = SCUtilRegistry.RegistryKeyGet(SConsole.CONST.REGISTRY_PATH_SPACEDESK_SETTINGS);
                subkeys = key.GetSubKeyNames();
                foreach (string strItem in subkeys)
                {
                    bool bClient;
                    bClient = SCClient.IsVideowall(strItem);
                    if (bClient)
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                SCUtil.DebugTrace("EXCEPTION: SCVideowall.HasWall - " + e.Message);
            }

            return bRet;
        }
    }
}
