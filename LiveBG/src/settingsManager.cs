using System.IO.IsolatedStorage;

namespace agent
{
    /// <summary>
    /// String settings kept across starts in the phone's application settings.
    /// </summary>
    public class settingsManager
    {
        public string getSetting(string key)
        {
            return getSetting(key, null);
        }

        /// <summary>The stored value, or def when the key is absent.</summary>
        public string getSetting(string key, string def)
        {
            object value;
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(key, out value))
                return value as string;
            return def;
        }

        /// <summary>Stores and saves the value; pages and their worker threads both write settings.</summary>
        public void setSetting(string key, string value)
        {
            lock (this)
            {
                IsolatedStorageSettings.ApplicationSettings[key] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }
    }
}
