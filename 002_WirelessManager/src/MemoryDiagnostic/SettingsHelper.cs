using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace MemoryDiagnostic
{
    /// <summary>
    /// Class SettingsHelper, static helpers easy for using isolated settings
    /// </summary>
    public class SettingsHelper
    {
        /// <summary>
        /// Detects if a key exist
        /// </summary>
        /// <param name="keyName">Key name</param>
        /// <returns>TRUE if key exists, FALSE otherwise</returns>
        public static bool IsExistKey(string keyName)
        {
            return isolatedSettings.Contains(keyName);
        }

        /// <summary>
        /// Removes a key from the settings
        /// </summary>
        /// <param name="keyName">Key name</param>
        /// <returns>TRUE if it succed, FALSE otherwise</returns>
        public static bool RemovetKey(string keyName)
        {
            return isolatedSettings.Remove(keyName);
        }

        /// <summary>
        /// Reads a value from settings.
        /// Ex: bool result = SettingsHelper.Get("result", false);
        /// Ex: string test = SettingsHelper.Get("keyName", string.Empty);
        /// Ex: int i = SettingsHelper.Get("keyName", 0);
        /// </summary>
        /// <typeparam name="T">Generic class</typeparam>
        /// <param name="keyName">Key name</param>
        /// <param name="defaultValue">Default value if key doesn't exist</param>
        /// <returns>The key value</returns>
        public static T Get<T>(string keyName, T defaultValue)
        {
            try
            {
                if (isolatedSettings.Contains(keyName))
                {
                    // The cast throws when the stored value is not a T, which lands in the catch
                    // below.
                    return (T)isolatedSettings[keyName];
                }
            }
            catch
            {
                // A value that cannot be read as T is dropped, so later reads return the default
                // instead of failing again.
                isolatedSettings.Remove(keyName);
            }
            return defaultValue;
        }

        /// <summary>
        /// Set a value in key settings
        /// Ex: SettingsHelper.Set("result", true);
        /// Ex: SettingsHelper.Set("keyName", "test");
        /// Ex: SettingsHelper.Set("keyName", 2);
        /// </summary>
        /// <param name="keyName">Key name</param>
        /// <param name="value">Key value</param>
        public static void Set(string keyName, object value)
        {
            if (isolatedSettings.Contains(keyName))
            {
                // This compares references, so a boxed value type is a new object on each call and
                // always counts as changed.
                if (isolatedSettings[keyName] != value)
                {
                    isolatedSettings[keyName] = value;
                    // Every change is saved to isolated storage at once, not batched.
                    isolatedSettings.Save();
                }
            }
            else
            {
                isolatedSettings.Add(keyName, value);
                isolatedSettings.Save();
            }
        }

        /// <summary>
        /// One application-wide store shared by every helper here; all keys live in the same
        /// dictionary.
        /// </summary>
        private static IsolatedStorageSettings isolatedSettings = IsolatedStorageSettings.ApplicationSettings;
    }
}
