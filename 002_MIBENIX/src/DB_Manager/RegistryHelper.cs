using System;
using Microsoft.Win32;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Reads and writes the application's settings under HKEY_CURRENT_USER\Software\MIBENIX, one
    /// sub-key per settings key (e.g. "DB"); all values are stored as strings.
    /// </summary>
    public static class RegistryHelper
    {
        private const string RootKey = @"Software\MIBENIX";

        /// <summary>
        /// Returns value name under sub-key key, or an empty string when the key or value is
        /// missing.
        /// </summary>
        public static string GetSettings(string key, string name)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RootKey + @"\" + key))
            {
                if (rk == null) return string.Empty;
                return Convert.ToString(rk.GetValue(name));
            }
        }

        /// <summary>
        /// Returns value name directly under the application's key (e.g. "ApplicationMode"), or an
        /// empty string when it is missing.
        /// </summary>
        public static string GetSettings(string name)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RootKey))
            {
                if (rk == null) return string.Empty;
                return Convert.ToString(rk.GetValue(name));
            }
        }

        /// <summary>
        /// Writes value, as text, to value name under sub-key key, creating the key if needed.
        /// </summary>
        public static void SetSettings(string key, string name, object value)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RootKey + @"\" + key))
            {
                rk.SetValue(name, Convert.ToString(value));
            }
        }
    }
}
