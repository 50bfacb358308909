using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using PhoneHost;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SkyManager.Tests
{
    /// <summary>Starts the app on the host stand-in the way the phone does, from a clean phone.</summary>
    public static class Phone
    {
        public static App App;

        public static void Clean()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var dir in new[] { "", "Shared/ShellContent/", "Shared/Transfers/" })
                    if (store.DirectoryExists(dir == "" ? "." : dir))
                        foreach (var f in store.GetFileNames(dir + "*")) store.DeleteFile(dir + f);
            }
            IsolatedStorageSettings.Reload();
            Microsoft.Phone.Marketplace.LicenseInformation.trial = true;
            MessageBox.NextAnswers.Clear();
            Host.Output.Clear();
            Host.ChosenPhoto = null;
            Microsoft.Phone.Shell.ShellTile.ActiveTiles.Clear();
            agent.App.SD = null;
            agent.App.uploadManager = new agent.uploadManager();
            SkyManager.App.PHOTOS.Clear();
            SkyManager.App.dlStat = 0;
        }

        public static void Start(string uri)
        {
            App = new App();
            App.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
            Run(() => App.RootFrame.Content != null);
        }

        public static T Page<T>() where T : class { return App.RootFrame.Content as T; }

        /// <summary>Runs the UI thread until done() holds (up to the timeout); true when it did.</summary>
        public static bool Run(Func<bool> done, double seconds = 10)
        {
            return Deployment.Current.Dispatcher.Run(done, TimeSpan.FromSeconds(seconds));
        }

        public static void RunFor(double seconds) { Deployment.Current.Dispatcher.Run(TimeSpan.FromSeconds(seconds)); }

        public static bool Printed(string text) { lock (Host.Output) return Host.Output.Any(l => l.Contains(text)); }

        public static T Field<T>(object page, string name)
        {
            return (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(page);
        }

        public static void WriteFile(string path, string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var w = new StreamWriter(store.CreateFile(path))) w.Write(text);
        }
    }
}
