using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Threading;
using SkyManager.ws;
using agent;
using SkyManager.locals;

namespace SkyManager
{
    public class about : PhoneApplicationPage
    {
        internal Storyboard PulseStoryboard;
        internal Grid LayoutRoot;
        internal TextBlock HeaderText;
        internal Grid ContentGrid;
        internal TextBlock VersionText;
        internal TextBlock CopyrightText;
        internal TextBlock TrialText;
        internal Grid TrialPanel;
        internal TextBlock GetFullText;
        internal TextBlock SubtitleText;
        internal Image BannerImage;
        internal Button LikeButton;
        internal ListBox AppList;
        internal ProgressBar LoadingBar;
        internal Button ShareButton;
        internal Button GetFullButton;
        internal TextBlock RateText;
        internal TextBlock FeedbackText;
        internal Grid BrowserPanel;
        internal WebBrowser UpdatesBrowser;
        internal Grid OverlayGrid;
        internal TextBlock ThanksText;
        private bool contentLoaded;

        /// <summary>
        /// Backs the list box; it is a plain List, so rows added after ItemsSource is set would not
        /// show.
        /// </summary>
        public List<AppInfo> apps = new List<AppInfo>();
        public about()
        {
            InitializeComponent();

            CopyrightText.Text = AppResources.about;
            VersionText.Text = "Version " + LicenseManager.getVersion();
            Loaded += new RoutedEventHandler(about_Loaded);

            var service = new appSoapClient();
            service.getotherAsync(LicenseManager.appID, false);
            service.getotherCompleted += delegate(object sender, getotherCompletedEventArgs e)
            {
                // Any failure, including a service error rethrown by e.Result or a row with fewer
                // than three fields, stops the loading bar with the list as far as it was read.
                try
                {
                    foreach (string val in e.Result)
                    {
                        string[] values = val.Split(',');
                        // Each row is split on commas into name, identifier and path, and any
                        // further fields are ignored. For a row "Foo,abc,foo.png" the image
                        // address is the fixed base plus "foo.png?r=".
                        apps.Add(new AppInfo { name = values[0], id = values[1], path = values[2], ImageUri = new Uri("https://apps.example/" + values[2] + "?r=", UriKind.Absolute) });
                    }
                    // The source is assigned only after every row is read, and that assignment is
                    // what makes the rows appear.
                    AppList.ItemsSource = apps;
                    LoadingBar.Visibility = Visibility.Collapsed;
                    LoadingBar.IsIndeterminate = false;
                }
                catch { LoadingBar.Visibility = Visibility.Collapsed; LoadingBar.IsIndeterminate = false; }
            };
        }

        private void about_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlicensed users see the buy panel and the pulsing trial text; licensed users only
            // see the full-version label.
            if (!LicenseManager.hasLicense())
            {
                GetFullText.Text = AppResources.getFull;
                TrialPanel.Visibility = Visibility.Visible;

                TrialText.Text = AppResources.trial;
                // Repeats without end, so the trial panel keeps pulsing for as long as the page is
                // open.
                PulseStoryboard.RepeatBehavior = RepeatBehavior.Forever;
                PulseStoryboard.Begin();
            }
            else
            {
                TrialText.Text = AppResources.fullversion;
            }

            // Only whether a "share" query key is present matters; its value is ignored, and with
            // it the page opens the share sheet once and skips loading the updates browser.
            string share;
            this.NavigationContext.QueryString.TryGetValue("share", out share);
            if (share != null)
            {
                this.NavigationContext.QueryString.Remove("share");
                this.share_Click(null, null);
                return;
            }

            UpdatesBrowser.Navigate(new Uri("https://apps.example/appversion.php?id=8"));
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the thanks overlay is up, Back only hides it; cancelling the event keeps the
            // user on the page.
            if (OverlayGrid.Visibility == Visibility.Visible)
            {
                OverlayGrid.Visibility = Visibility.Collapsed;
                e.Cancel = true;
            }
        }

        private void applist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 when the selection is cleared, so this guard keeps a cleared list
            // from opening the store with a null item.
            if (AppList.SelectedIndex > -1)
            {
                AppInfo newApp = AppList.SelectedItem as AppInfo;

                MarketplaceDetailTask market = new MarketplaceDetailTask();
                market.ContentIdentifier = newApp.id;
                market.ContentType = MarketplaceContentType.Applications;
                market.Show();
            }
        }

        private void reach_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            WebBrowserTask browser = new WebBrowserTask();
            browser.Uri = new Uri("https://apps.example/?id=8", UriKind.Absolute);
            browser.Show();
        }

        private void contact_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            EmailComposeTask mailTask = new EmailComposeTask();
            // The subject carries the displayed version text, for example "Contact about Version
            // 1.2".
            mailTask.Subject = "Contact about " + VersionText.Text;
            mailTask.To = "feedback@apps.example";
            mailTask.Show();
        }

        private void brUpdates_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Shows the updates browser once its page has finished loading.
            UpdatesBrowser.Visibility = Visibility.Visible;
        }

        private void stars_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }

        private void getfull_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // A positive App.dlStat sends the user to the settings page instead of starting a
            // store purchase.
            if (App.dlStat > 0)
            {
                NavigationService.Navigate(new Uri("/settings.xaml", UriKind.Relative));
                return;
            }
            LicenseManager.buyMarketplace();
        }

        private void lnkRate_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask mkt = new MarketplaceReviewTask();
            mkt.Show();
        }

        private void like_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            task.Uri = new Uri("https://www.facebook.com/example", UriKind.Absolute);
            task.Show();
        }

        private void share_Click(object sender, RoutedEventArgs e)
        {
            ShareLinkTask share = new ShareLinkTask();
            share.Title = "Sky Manager";
            share.LinkUri = new Uri("https://apps.example/?id=8", UriKind.Absolute);
            share.Message = "This app made managing your SkyDrive easier than ever! Camera uploads, file management and more for just $0.99!";
            share.Show();

            // The overlay is shown from a thread-pool item, so the one-second wait does not block
            // the UI while the share sheet opens.
            ThreadPool.QueueUserWorkItem(showThanks);
        }

        void showThanks(object _)
        {
            // Sleeps off the UI thread and then marshals back through the Dispatcher, since page
            // elements may only be changed on the UI thread. BeginInvoke binds to the
            // parameterless overload below.
            Thread.Sleep(1000);
            Dispatcher.BeginInvoke(showThanks);
        }

        void showThanks()
        {
            OverlayGrid.Visibility = Visibility.Visible;
        }

        private void fblike_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping the like image does the same as the like button.
            like_Click(null, null);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (contentLoaded)
                return;
            contentLoaded = true;

            Application.LoadComponent(this, new Uri("/skymanager;component/about.xaml", UriKind.Relative));
            PulseStoryboard = (Storyboard)FindName("storLicense");
            LayoutRoot = (Grid)FindName("LayoutRoot");
            HeaderText = (TextBlock)FindName("HeaderText");
            ContentGrid = (Grid)FindName("ContentGrid");
            VersionText = (TextBlock)FindName("lblVersion");
            CopyrightText = (TextBlock)FindName("CopyrightText");
            TrialText = (TextBlock)FindName("txtVersion");
            TrialPanel = (Grid)FindName("gridGetFull");
            GetFullText = (TextBlock)FindName("lblGetFull");
            SubtitleText = (TextBlock)FindName("SubtitleText");
            BannerImage = (Image)FindName("BannerImage");
            LikeButton = (Button)FindName("LikeButton");
            AppList = (ListBox)FindName("applist");
            LoadingBar = (ProgressBar)FindName("progUpdates");
            ShareButton = (Button)FindName("share");
            GetFullButton = (Button)FindName("GetFullButton");
            RateText = (TextBlock)FindName("RateText");
            FeedbackText = (TextBlock)FindName("contact");
            BrowserPanel = (Grid)FindName("BrowserPanel");
            UpdatesBrowser = (WebBrowser)FindName("brUpdates");
            OverlayGrid = (Grid)FindName("gridburb");
            ThanksText = (TextBlock)FindName("ThanksText");
        }

        /// <summary>
        /// Row model for the related-apps list. name and ImageUri are properties because data
        /// binding reads only properties, and the id field is read by the selection handler to open
        /// the store.
        /// </summary>
        public class AppInfo
        {
            private string _name;
            public string id;
            public string path;
            private Uri _img;

            public AppInfo()
            {
            }

            public string name
            {
                get
                {
                    return this._name;
                }
                set
                {
                    this._name = value;
                }
            }

            public Uri ImageUri
            {
                get
                {
                    return this._img;
                }
                set
                {
                    this._img = value;
                }
            }
        }
    }
}
