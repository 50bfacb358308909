// The host stand-in itself: starts the phone's storage, prints what the phone would show,
// keeps the pictures folder and the photo the chooser hands back, and ends the app.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows;

[assembly: InternalsVisibleTo("SkyManager.Tests")]

namespace PhoneHost
{
    public static class Host
    {
        static readonly object printLock = new object();
        /// <summary>Every line printed, for a test to read back.</summary>
        public static readonly System.Collections.Generic.List<string> Output = new System.Collections.Generic.List<string>();
        public static bool Exited { get; private set; }
        public static Exception ExitReason { get; private set; }
        /// <summary>The file the photo chooser completes with; null means the user cancels.</summary>
        public static string ChosenPhoto { get; set; }
        /// <summary>The phone's picture library: PHONE_PICTURES, else a folder under the stand-in's data.</summary>
        public static string PicturesPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PHONE_PICTURES");
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhoneHost", "Pictures") : p;
            }
        }

        internal static void Start()
        {
            Exited = false;
            ExitReason = null;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("Shared/ShellContent");
                store.CreateDirectory("Shared/Transfers");
            }
        }

        public static void Print(string line)
        {
            lock (printLock) { Output.Add(line); Console.WriteLine(line); }
        }

        internal static void Exit(Exception reason)
        {
            Exited = true;
            ExitReason = reason;
            Print(reason == null ? "App closed" : "App closed by unhandled exception: " + reason.Message);
        }
    }
}

namespace PhoneHost
{
    public static class Screen
    {
        /// <summary>Prints what the page shows: its visible texts and the items of its lists.</summary>
        public static void Print(UIElement page)
        {
            Walk(page);
        }

        static void Walk(object e)
        {
            var ui = e as UIElement;
            if (ui == null || ui.Visibility != Visibility.Visible) return;
            if (e is System.Windows.Controls.TextBlock && ((System.Windows.Controls.TextBlock)e).Text.Length > 0) Host.Print("Screen: " + ((System.Windows.Controls.TextBlock)e).Text);
            if (e is System.Windows.Controls.ItemsControl && ((System.Windows.Controls.ItemsControl)e).Items.Count > 0)
                foreach (var c in ((System.Windows.Controls.ItemsControl)e).Items) Walk(c);
            else if (e is System.Windows.Controls.ItemsControl)
            {
                var items = ((System.Windows.Controls.ItemsControl)e).ItemsSource ?? new object[0];
                int count = 0;
                foreach (var item in items)
                {
                    var name = item.GetType().GetProperty("name");
                    Host.Print("List: " + (name == null ? item : name.GetValue(item)));
                    count++;
                }
                if (count == 0) Host.Print("List: (empty)");
            }
            foreach (var p in new[] { "Content", "Child" })
            {
                var prop = e.GetType().GetProperty(p);
                if (prop != null) Walk(prop.GetValue(e));
            }
            if (e is System.Windows.Controls.Panel) foreach (var c in ((System.Windows.Controls.Panel)e).Children) Walk(c);
        }
    }
}
