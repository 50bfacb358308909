// Stand-in for the Windows Phone SDK (Microsoft.Phone.*): pages, frame and navigation, app bar,
// system tray, tiles, launchers and choosers, store licence, device properties and background
// transfers. What the phone would show, it prints as one line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneHost;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Has only New and Back, whereas the phone's NavigationMode also has Forward, Refresh and
    /// Reset.
    /// </summary>
    public enum NavigationMode { New, Back }
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public bool IsNavigationInitiator { get; internal set; } = true;
        public NavigationMode NavigationMode { get; internal set; }
    }
    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }
    public class JournalEntry { public Uri Source { get; internal set; } }
    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame f) { frame = f; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; } = new NavigationContext();
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal bool RaiseBackKey()
        {
            var e = new CancelEventArgs();
            if (BackKeyPress != null) BackKeyPress(this, e);
            return e.Cancel;
        }
    }

    /// <summary>The frame: creates the page whose XAML the URI names, keeps the back stack.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<Tuple<Uri, PhoneApplicationPage>> back = new Stack<Tuple<Uri, PhoneApplicationPage>>();
        Uri currentUri;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public event EventHandler<NavigationEventArgs> Navigated;
        public Uri CurrentSource { get { return currentUri; } }
        public bool CanGoBack { get { return back.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return back.Select(b => new JournalEntry { Source = b.Item1 }).ToList(); } }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => DoNavigate(source));
            return true;
        }

        void DoNavigate(Uri source)
        {
            string s = source.OriginalString;
            int q = s.IndexOf('?');
            string path = q < 0 ? s : s.Substring(0, q);
            Type type = XamlLoader.PageType(path);
            if (type == null)
            {
                var failed = new NavigationFailedEventArgs { Uri = source, Exception = new InvalidOperationException("No XAML was found at the location '" + path + "'.") };
                Host.Print("NavigationFailed: " + s);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (!failed.Handled) throw failed.Exception;
                return;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            if (q >= 0)
                foreach (var pair in s.Substring(q + 1).Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(k)] = Uri.UnescapeDataString(v);
                }
            // The outgoing page gets no OnNavigatingFrom call and the frame raises no Navigating
            // event here, so neither can cancel the navigation as they can on the phone.
            var old = Content as PhoneApplicationPage;
            if (old != null)
            {
                old.NavigatedFrom(new NavigationEventArgs(page, source));
                back.Push(Tuple.Create(currentUri, old));
            }
            Show(page, source, NavigationMode.New);
        }

        void Show(PhoneApplicationPage page, Uri uri, NavigationMode mode)
        {
            Content = page;
            currentUri = uri;
            Host.Print("Navigated: " + uri.OriginalString + (mode == NavigationMode.Back ? " (back)" : ""));
            var e = new NavigationEventArgs(page, uri) { NavigationMode = mode };
            page.NavigatedTo(e);
            if (Navigated != null) Navigated(this, e);
            page.RaiseLoaded();
        }

        public void GoBack()
        {
            if (back.Count == 0) throw new InvalidOperationException("Cannot go back: the back stack is empty.");
            var entry = back.Pop();
            var old = Content as PhoneApplicationPage;
            if (old != null) old.NavigatedFrom(new NavigationEventArgs(entry.Item2, entry.Item1) { NavigationMode = NavigationMode.Back });
            Show(entry.Item2, entry.Item1, NavigationMode.Back);
        }

        public JournalEntry RemoveBackEntry()
        {
            if (back.Count == 0) return null;
            return new JournalEntry { Source = back.Pop().Item1 };
        }

        /// <summary>The hardware back key: the page may cancel it; else back, or the app closes.</summary>
        public void PressBack()
        {
            var page = Content as PhoneApplicationPage;
            if (page != null && page.RaiseBackKey()) return;
            if (CanGoBack) GoBack();
            else Host.Exit(null);
        }
    }

    public class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
    }

    /// <summary>Navigates nowhere: records the Uri it was given and raises its events.</summary>
    public class WebBrowser : Control
    {
        public Uri Source { get; set; }
        public bool IsScriptEnabled { get; set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event LoadCompletedEventHandler LoadCompleted;
        /// <summary>The page text the host has for the next load; an empty document by default.</summary>
        public string PageText { get; set; } = "<html><head></head><body></body></html>";
        public void Navigate(Uri uri)
        {
            Host.Print("WebBrowser: " + uri);
            var e = new NavigatingEventArgs(uri);
            if (Navigating != null) Navigating(this, e);
            if (e.Cancel) return;
            // Nothing is loaded. Navigated and LoadCompleted are raised at once, inside this call,
            // with no content, and SaveToString gives PageText rather than the page at the Uri.
            // The phone's control loads the page and raises these events later. IsScriptEnabled is
            // never read.
            Source = uri;
            if (Navigated != null) Navigated(this, new NavigationEventArgs(null, uri));
            if (LoadCompleted != null) LoadCompleted(this, new NavigationEventArgs(null, uri));
        }
        public string SaveToString() { return PageText; }
    }

    public class Pivot : Selector { public string Title { get; set; } }
    public class PivotItem : ContentControl { public object Header { get; set; } }
}

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }
    public enum IdleDetectionMode { Enabled, Disabled }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        ApplicationBarMode Mode { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }
    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public ApplicationBarMode Mode { get; set; }
        public double Opacity { get; set; } = 1;
        public IList Buttons { get; } = new ArrayList();
        public IList MenuItems { get; } = new ArrayList();
    }
    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        public void PerformClick() { if (IsEnabled && Click != null) Click(this, EventArgs.Empty); }
    }
    public class ApplicationBarIconButton : ApplicationBarMenuItem { public Uri IconUri { get; set; } }

    public class ProgressIndicator
    {
        string text;
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get { return text; } set { text = value; if (!string.IsNullOrEmpty(value)) Host.Print("Progress: " + value); } }
    }
    public static class SystemTray
    {
        public static bool IsVisible { get; set; }
        public static ProgressIndicator ProgressIndicator { get; set; }
    }
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }

    public abstract class ShellTileData { public string Title { get; set; } }
    public class StandardTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackgroundImage { get; set; }
        public int Count { get; set; }
    }
    public class ShellTile
    {
        public static List<ShellTile> ActiveTiles { get; } = new List<ShellTile>();
        public Uri NavigationUri { get; private set; }
        public StandardTileData Data { get; private set; }
        public static void Create(Uri navigationUri, ShellTileData data)
        {
            var t = data as StandardTileData;
            // Adds a tile even when one with the same NavigationUri already exists, where the
            // phone throws InvalidOperationException. ActiveTiles also starts empty here, while on
            // the phone its first entry is the application's own tile.
            ActiveTiles.Add(new ShellTile { NavigationUri = navigationUri, Data = t });
            Host.Print("Tile created: " + navigationUri.OriginalString + " | title " + data.Title + (t == null ? "" : " | back " + t.BackTitle + " / " + t.BackContent + " | image " + t.BackgroundImage));
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications, Music }
    public enum ConnectionSettingsType { WiFi, Bluetooth, Cellular, AirplaneMode }
    public enum TaskResult { None, OK, Cancel }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }
        /// <summary>
        /// Like the other launchers here, Show only prints. On the phone it opens the store and
        /// sends the app to the background.
        /// </summary>
        public void Show() { Host.Print("Task: marketplace detail, id '" + ContentIdentifier + "', " + ContentType); }
    }
    public class MarketplaceReviewTask { public void Show() { Host.Print("Task: marketplace review"); } }
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { Host.Print("Task: web browser " + Uri); }
    }
    public class ShareLinkTask
    {
        public string Title { get; set; }
        public Uri LinkUri { get; set; }
        public string Message { get; set; }
        public void Show() { Host.Print("Task: share link '" + Title + "' " + LinkUri + " - " + Message); }
    }
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { Host.Print("Task: e-mail to " + To + ", subject '" + Subject + "'"); }
    }
    public class ConnectionSettingsTask
    {
        public ConnectionSettingsType ConnectionSettingsType { get; set; }
        public void Show() { Host.Print("Task: connection settings " + ConnectionSettingsType); }
    }
    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }
    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }
    /// <summary>Completes with the picture the host has chosen (Host.ChosenPhoto), else with Cancel.</summary>
    public class PhotoChooserTask
    {
        public bool ShowCamera { get; set; }
        public event EventHandler<PhotoResult> Completed;
        public void Show()
        {
            // ShowCamera is ignored and no chooser opens: Completed follows on the UI queue with
            // the host's file. On the phone, the app goes to the background until the user picks a
            // photo.
            Host.Print("Task: photo chooser");
            string file = Host.ChosenPhoto;
            var result = file == null ? new PhotoResult { TaskResult = TaskResult.Cancel }
                : new PhotoResult { TaskResult = TaskResult.OK, OriginalFileName = file, ChosenPhoto = new MemoryStream(File.ReadAllBytes(file)) };
            Deployment.Current.Dispatcher.BeginInvoke(() => { if (Completed != null) Completed(this, result); });
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>The store's licence: a trial (not paid) unless a test's own call says otherwise.</summary>
    public class LicenseInformation
    {
        internal static bool trial = true;
        /// <summary>
        /// Gives true unless changed, whereas on the phone an app not installed from the store gets
        /// false.
        /// </summary>
        public bool IsTrial() { return trial; }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        /// <summary>DeviceUniqueId: 20 bytes that stay the same on one machine.</summary>
        public static bool TryGetValue(string name, out object value)
        {
            value = null;
            // Any other name gives false here, where the phone also answers names such as
            // DeviceManufacturer, DeviceName and DeviceTotalMemory.
            if (name != "DeviceUniqueId") return false;
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            value = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(id));
            return true;
        }
    }
}

namespace Microsoft.Phone.BackgroundTransfer
{
    [Flags] public enum TransferPreferences { None = 0, AllowCellular = 1, AllowBattery = 2, AllowCellularAndBattery = 3 }
    public class BackgroundTransferRequest
    {
        public BackgroundTransferRequest(Uri requestUri) { RequestUri = requestUri; }
        public Uri RequestUri { get; private set; }
        public string Method { get; set; }
        public Uri UploadLocation { get; set; }
        public TransferPreferences TransferPreferences { get; set; }
        public long BytesSent { get; set; }
        public int StatusCode { get; set; }
        public event EventHandler<BackgroundTransferEventArgs> TransferStatusChanged;
        public event EventHandler<BackgroundTransferEventArgs> TransferProgressChanged;
    }
    public class BackgroundTransferEventArgs : EventArgs { public BackgroundTransferRequest Request { get; set; } }
    /// <summary>Keeps the queued requests; the stand-in sends nothing.</summary>
    public static class BackgroundTransferService
    {
        static readonly List<BackgroundTransferRequest> requests = new List<BackgroundTransferRequest>();
        public static IEnumerable<BackgroundTransferRequest> Requests { get { return requests.ToList(); } }
        /// <summary>
        /// Queues the request without checks and never transfers it or raises its events. The phone
        /// throws InvalidOperationException when a request is added twice, and it runs the transfer
        /// and reports on it.
        /// </summary>
        public static void Add(BackgroundTransferRequest r) { requests.Add(r); Host.Print("Background transfer queued: " + r.Method + " " + r.RequestUri); }
        public static void Remove(BackgroundTransferRequest r) { requests.Remove(r); }
    }
}

namespace Microsoft.Phone.Scheduler { internal class PlaceHolder { } }
