/*
 * Signs the user in to Facebook in the LoginBrowser control and stores an access token. After load
 * the browser opens the authorize dialog. wb_Navigating cancels the redirect to localhost, takes
 * the code from its query and requests a token with a WebClient. wc_DownloadStringCompleted saves
 * the token under "fbtoken" or shows an error, then goes back, and OnNavigatedFrom notifies
 * MainPage.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Net.NetworkInformation;
using System.IO.IsolatedStorage;
using Microsoft.Phone;


namespace SkyManager
{
    public partial class Facebook : PhoneApplicationPage
    {


        const String ProductSecret = "YOUR_APP_SECRET";
        const String ProductID = "YOUR_APP_ID";

        /// <summary>
        /// Redirect address the dialog returns to; wb_Navigating recognises it by its host and
        /// never lets the browser load it.
        /// </summary>
        const String NextPage = "http://localhost/";
        const String OAuthScope = "user_photos,publish_stream"; 



        string dlgURL = "https://graph.facebook.com/oauth/authorize?client_id=" + ProductID +
                        "&redirect_uri=" + System.Net.HttpUtility.UrlEncode(NextPage) + "&scope=" + OAuthScope;


        /// <summary>
        /// The redirect_uri here is built the same way as in dlgURL, as OAuth needs the two to
        /// match; {0} is filled with the code by String.Format in wb_Navigating.
        /// </summary>
        string retURL = "https://graph.facebook.com/oauth/access_token?client_id=" + ProductID +
                        "&redirect_uri=" + System.Net.HttpUtility.UrlEncode(NextPage) + "&client_secret=" + ProductSecret + "&code={0}";
        string pcode = "";
        public Facebook()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Facebook_Loaded);
        }

        void Facebook_Loaded(object sender, RoutedEventArgs e)
        {


            LoginBrowser.Navigate(new Uri(dlgURL));


        }

        private void wb_Navigating(object sender, NavigatingEventArgs e)
        {

            if (e.Uri.Host.Contains("localhost"))
            {
                this.LoginBrowser.Visibility = Visibility.Collapsed;

                // Cancel this navigation.
                e.Cancel = true;

                // Strip the private code from the returned browser URL
                pcode = e.Uri.Query;
                // Keeps everything after the first '=', so "?code=AB12" gives "AB12"; with no '=',
                // IndexOf returns -1 and the whole query is kept.
                pcode = pcode.Substring(pcode.IndexOf("=") + 1);

                // Used this private code to get an API token.
                String tokenURL = String.Format(retURL, pcode);

                // Make the request.
                WebClient wc = new WebClient();
                wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
                wc.DownloadStringAsync(new Uri(tokenURL));
            }

            else
            {

                this.LoginBrowser.Visibility = Visibility.Collapsed;
            }


        }


        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Contains("access_token"))
            {
                string result = e.Result;

                // Adding 13 skips the 12 letters of "access_token" and its '=': for
                // "access_token=XYZ&expires=60" the cut starts at X and the '&' check leaves
                // "XYZ".
                int i = result.IndexOf("access_token") + 13;

                result = result.Substring(i);
                int end = result.IndexOf("&");
                if (end >= 0)
                    result = result.Substring(0, end);
                agent.App.settings.setSetting("fbtoken", result);
                NavigationService.GoBack();



            }
            else
            {
                MessageBox.Show("Could not sign in to Facebook.");
                NavigationService.GoBack();
            }



        }







        /// <summary>
        /// Only navigations the app starts itself, such as the GoBack calls above, cast the
        /// destination to MainPage and call receive_fb_dialog(true).
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.IsNavigationInitiator)
            {
                MainPage rootPage = e.Content as MainPage;

                rootPage.receive_fb_dialog(true);
            }
            base.OnNavigatedFrom(e);
        }

        private void wb_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // LoadStoryboard starts only once the browser holds some page text.
            if (this.LoginBrowser.SaveToString().Length > 0)
            {
                this.LoadStoryboard.Begin();
            }
        }


    }


   
}
