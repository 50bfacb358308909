// Stand-in for the phone's IsolatedStorageSettings (kept in a file in .NET's own isolated
// storage, saved on Save) and for System.Net.HttpUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings current;
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (current != null) return current;
                current = new IsolatedStorageSettings();
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    if (store.FileExists(FileName))
                        using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(reader.ReadToEnd()))
                                current[pair.Key] = pair.Value;
                return current;
            }
        }
        public void Save()
        {
            var copy = new Dictionary<string, string>();
            // Values are stored as their ToString text and come back as strings after a reload.
            // The phone's settings serialize each value and give back its own type.
            foreach (var pair in this) copy[pair.Key] = pair.Value == null ? null : pair.Value.ToString();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(FileName)))
                writer.Write(JsonSerializer.Serialize(copy));
        }
        /// <summary>Forgets the loaded copy, as a new start of the app would.</summary>
        internal static void Reload() { current = null; }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string s) { return WebUtility.UrlEncode(s); }
    }
}
