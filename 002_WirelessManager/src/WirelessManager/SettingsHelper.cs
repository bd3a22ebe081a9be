/*
 * Gives typed access to the application's isolated-storage settings and reads text files packaged
 * as application resources. If getting ApplicationSettings throws in the constructor, the
 * exception is swallowed and isolatedStore stays null.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Resources;

namespace WirelessManager
{
    public class SettingsHelper
    {
        public const int callForwarding = 1;
        public const int callBarring = 2;
        public const int settingsKeypad = 3;
        private IsolatedStorageSettings isolatedStore;

        public SettingsHelper()
        {
            try
            {
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (IsolatedStorageException)
            {
            }
            catch (Exception)
            {
            }
        }

        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            if (isolatedStore.Contains(Key))
            {
                // The unboxing cast throws InvalidCastException when the stored value is not of
                // type valueType. The default is used only when the key is absent.
                value = (valueType)isolatedStore[Key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }

        public string ReadStringFromResource(string filePath)
        {
            // A null or empty path, a missing resource or a missing stream each give null instead
            // of an exception.
            if (string.IsNullOrEmpty(filePath))
                return null;

            // The path is relative, so it is resolved against the application package.
            Uri fileUri = new Uri(filePath, UriKind.Relative);
            StreamResourceInfo resourceInfo = System.Windows.Application.GetResourceStream(fileUri);

            if (resourceInfo == null)
                return null;

            Stream stream = resourceInfo.Stream;

            if (stream == null)
                return null;

            // Disposing the reader disposes the stream too.
            using StreamReader rdr = new StreamReader(stream);

            return rdr.ReadToEnd();
        }
    }
}
