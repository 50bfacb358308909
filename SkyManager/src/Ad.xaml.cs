/*
 * Shows a full-screen promotion. The image comes from the application-wide resource "rendered" and
 * an entrance storyboard plays once the page loads. Tapping the image or the install button opens
 * the store detail page for the application whose identifier is App.adUri, and the continue
 * handler returns to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;

namespace SkyManager
{
    public class AdPage : PhoneApplicationPage
    {
        internal Storyboard EntranceStoryboard;
        internal Grid LayoutRoot;
        internal Grid ContentGrid;
        internal Image AdImage;
        internal TextBlock HeadlineText;
        internal Button InstallButton;
        private bool contentLoaded;

        public AdPage()
        {
            InitializeComponent();
            // The as cast gives null for a resource of any other type, which leaves the image
            // blank instead of throwing.
            AdImage.Source = Application.Current.Resources["rendered"] as WriteableBitmap;
            AdImage.MouseLeftButtonDown += (o, e) => openStore();
            this.Loaded += new RoutedEventHandler(Ad_Loaded);
        }

        void Ad_Loaded(object sender, RoutedEventArgs e)
        {
            EntranceStoryboard.Begin();
        }

        private void _continue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NavigationService.GoBack();
        }

        void openStore()
        {
            MarketplaceDetailTask store = new MarketplaceDetailTask();
            store.ContentIdentifier = App.adUri;
            store.ContentType = MarketplaceContentType.Applications;
            store.Show();
        }

        private void install_Click(object sender, RoutedEventArgs e)
        {
            openStore();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (contentLoaded)
                return;
            contentLoaded = true;

            Application.LoadComponent(this, new Uri("/skymanager;component/Ad.xaml", UriKind.Relative));
            EntranceStoryboard = (Storyboard)FindName("store");
            LayoutRoot = (Grid)FindName("LayoutRoot");
            ContentGrid = (Grid)FindName("ContentGrid");
            AdImage = (Image)FindName("img");
            HeadlineText = (TextBlock)FindName("HeadlineText");
            InstallButton = (Button)FindName("install");
        }
    }
}
