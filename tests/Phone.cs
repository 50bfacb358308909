/*
 * Shared helpers for the facts. They reset the phone's store and the app's statics, start the App
 * and navigate it, and pump the dispatcher until a condition holds. They also read private fields
 * and call private methods by reflection, and write fixture data: the cached listing file and a
 * picture library of generated JPEGs.
 */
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
        /// <summary>
        /// Replaced on every Start. Facts reach the root frame through it.
        /// </summary>
        public static App App;

        public static void Clean()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Deletes files only in the store root, Shared/ShellContent and Shared/Transfers.
                // "" is checked as "." but used as an empty prefix for the "*" pattern.
                foreach (var dir in new[] { "", "Shared/ShellContent/", "Shared/Transfers/" })
                    if (store.DirectoryExists(dir == "" ? "." : dir))
                        foreach (var f in store.GetFileNames(dir + "*")) store.DeleteFile(dir + f);
            }
            // Settings are reloaded after the files are deleted, so values from an earlier fact
            // are not read back.
            Host.Start();
            IsolatedStorageSettings.Reload();
            // Every fact starts in trial mode, behind the app's trial check.
            Microsoft.Phone.Marketplace.LicenseInformation.trial = true;
            MessageBox.NextAnswers.Clear();
            Host.Output.Clear();
            Host.ChosenPhoto = null;
            Microsoft.Phone.Shell.ShellTile.ActiveTiles.Clear();
            // Background-agent and app statics survive between facts, so each one is reset here.
            // agent.App.Width is not reset.
            agent.App.SD = null;
            agent.App.uploadManager = new agent.uploadManager();
            SkyManager.App.PHOTOS.Clear();
            SkyManager.App.dlStat = 0;
            SkyManager.App.refreshParent = false;
        }

        /// <summary>Starts the app at MainPage, behind its trial check, then opens the page of uri from there.</summary>
        public static void Start(string uri)
        {
            App = new App();
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            // Start ignores Run's result, so a timeout does not fail here. Facts check Page<T>
            // afterwards.
            Run(() => App.RootFrame.Content != null);
            if (uri == "/MainPage.xaml") return;
            var main = App.RootFrame.Content;
            App.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
            // Waits until the frame shows a page other than MainPage.
            Run(() => App.RootFrame.Content != main);
        }

        /// <summary>
        /// Uses as, so the result is null while the frame shows another type. Run conditions rely
        /// on this.
        /// </summary>
        public static T Page<T>() where T : class { return App.RootFrame.Content as T; }

        /// <summary>Runs the UI thread until done() holds (up to the timeout); true when it did.</summary>
        public static bool Run(Func<bool> done, double seconds = 10)
        {
            // Pumps the UI dispatcher until done() is true or the timeout passes. If the host
            // recorded an exit reason, this throws with it as the inner exception, so a crash in
            // app code fails the fact instead of timing out.
            bool ok = Deployment.Current.Dispatcher.Run(done, TimeSpan.FromSeconds(seconds));
            if (Host.ExitReason != null) throw new Exception("The app closed", Host.ExitReason);
            return ok;
        }

        /// <summary>
        /// Pumps for the full time with no condition.
        /// </summary>
        public static void RunFor(double seconds) { Deployment.Current.Dispatcher.Run(TimeSpan.FromSeconds(seconds)); }

        /// <summary>
        /// Matches a substring of any output line. It locks Output, as the facts do when they clear
        /// it.
        /// </summary>
        public static bool Printed(string text) { lock (Host.Output) return Host.Output.Any(l => l.Contains(text)); }

        public static T Field<T>(object page, string name)
        {
            // Finds public and non-public instance fields declared on the runtime type. A name
            // that is not found leaves GetField returning null, and GetValue then throws.
            return (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(page);
        }

        /// <summary>The cached listing: two folders, a photo and two documents.</summary>
        public static void CachedListing()
        {
            // Seven tab-separated columns per row. The facts see the id, link, name and type
            // columns: for example, d1's link ABC%2Freport.docx appears in its tile URI, and an
            // empty type column makes p1 a photo.
            WriteFile("tile.dat",
                "f1\t2\t\tHolidays\t2 items\t\tfolder\n" +
                "f2\t0\t\tWork\t0 items\t\tfolder\n" +
                "p1\t\t\tbeach.jpg\t1 MB\thttps://storage.example/beach.jpg\t\n" +
                "d1\t\tABC%2Freport.docx\treport.docx\t1 MB\t\tfile\n" +
                "d2\t\tABC%2Fsong.mp3\tsong.mp3\t1 MB\t\tfile\n");
        }

        public static object Call(object page, string method, params object[] args)
        {
            // Picks the first method with that name and argument count. Arguments are not
            // type-checked before Invoke, so null arguments are allowed.
            return page.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(page, args);
        }

        /// <summary>A picture library in a fresh folder, with one album holding JPEGs of the given sizes.</summary>
        public static string Pictures(string album, params int[] sizes)
        {
            // Each call uses a new GUID-named temp folder, and PHONE_PICTURES points the host at
            // it.
            string root = Path.Combine(Path.GetTempPath(), "phone-pictures-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, album));
            // sizes holds width,height pairs: 64,48,64,48 gives IMG_0.jpg and IMG_1.jpg. An odd
            // count would read past the array's end.
            for (int i = 0; i < sizes.Length; i += 2)
                MakeJpeg(Path.Combine(root, album, "IMG_" + i / 2 + ".jpg"), sizes[i], sizes[i + 1]);
            Environment.SetEnvironmentVariable("PHONE_PICTURES", root);
            return root;
        }

        /// <summary>A blue JPEG with its right half red, so that a crop shows which part it took.</summary>
        public static void MakeJpeg(string path, int width, int height)
        {
            using (var bitmap = new SkiaSharp.SKBitmap(width, height))
            using (var canvas = new SkiaSharp.SKCanvas(bitmap))
            {
                bitmap.Erase(SkiaSharp.SKColors.SteelBlue);
                // The red half starts at width/2 and spans width - width/2. A width of 5 gives red
                // from x=2, 3 pixels wide.
                canvas.DrawRect(width / 2, 0, width - width / 2, height, new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.Red });
                using (var data = SkiaSharp.SKImage.FromBitmap(bitmap).Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 80))
                using (var f = File.Create(path)) data.SaveTo(f);
            }
        }

        public static void WriteFile(string path, string text)
        {
            // CreateFile replaces any existing file with that name.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var w = new StreamWriter(store.CreateFile(path))) w.Write(text);
        }
    }
}
