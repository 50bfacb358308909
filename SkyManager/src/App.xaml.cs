using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace SkyManager
{
    /// <summary>
    /// The application the phone starts: its frame, and the state the pages share.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>A photo of the current listing, as the photo viewer and the editor show it.</summary>
        public class photo
        {
            public string id { get; set; }
            public string name { get; set; }
            public string ImageUri { get; set; }
            public Uri full { get { return new Uri(ImageUri, UriKind.RelativeOrAbsolute); } }
        }

        public static ObservableCollection<photo> PHOTOS = new ObservableCollection<photo>();
        /// <summary>-1 turns the reward prompts off, 0 means no ad yet, 1 an offer, 2 an ad as well.</summary>
        public static int dlStat = 0;
        public static string adUri = "";
        public static bool PPenabled = false;
        public static string SalePrice = "";
        public static string Price = "$0.99";
        public static string others = "";
        public static string OnHand = "";
        public static string currentSDfolder = "";
        public static string currentSDfolderId = "";
        public static bool refreshParent = false;
        public static int totalPhotos = 0;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        private void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/skymanager;component/App.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Asks the app service for an ad: its picture becomes the "rendered" resource that the ad
        /// page shows, and the reply sets the store id, the premium and sale offers and dlStat.
        /// </summary>
        public static void getAds()
        {
            var service = new ws.appSoapClient();
            service.adgetCompleted += delegate(object sender, ws.adgetCompletedEventArgs e)
            {
                if (e.Error != null) return;
                bool hasImage = e.Result != null && e.Result.Length > 0;
                if (hasImage)
                {
                    var rendered = new WriteableBitmap(1, 1);
                    rendered.SetSource(new MemoryStream(e.Result));
                    Application.Current.Resources["rendered"] = rendered;
                }
                adUri = e.Uri;
                PPenabled = e.IsPremium;
                SalePrice = e.Sale ?? "";
                dlStat = hasImage ? 2 : 1;
            };
            service.adgetAsync(LicenseManager.appID, 480, LicenseManager.getVersion());
        }
    }
}
