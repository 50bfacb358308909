/*
 * Upgrade page for the trial: it shows the price, an optional sale badge and other apps read from
 * the web service. Purchase goes through the Marketplace or, when App.PPenabled is set, through
 * PayPal in an embedded browser whose navigation events drive LoadingStoryboard, the address box
 * and PaypalIndicator. When a loaded page contains "WC_visualid", the device ID and an encrypted
 * request go to the service's cilger call, and a true reply updates LicenseManager.fd and leaves
 * the page. The back key first closes the browser panel, then plays ExitStoryboard once before the
 * page can be left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using System.Windows.Input;

using Microsoft.Phone.Tasks;

namespace SkyManager
{
    public partial class trial : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Row bound into AppList; name and img are properties, while id and path are plain fields
        /// filled from the service reply.
        /// </summary>
        public class app
        {
            public string id;
            private string appName;
            private Uri appImage;
            public string path;
            

            public app()
            {

            }
            public string name
            {
                get { return appName; }
                set { appName = value; }
            }

            public Uri img
            {
                get { return appImage; }
                set { appImage = value; }
            }

        }

        /// <summary>
        /// False until ExitStoryboard has played; btnBack_Click and the back key share it, so only
        /// a later press leaves.
        /// </summary>
        bool exitShown = false;

        public trial()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(trial_Loaded);
	PriceText.Text=FullVersionText.Text=App.Price;

        }

        void trial_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.PPenabled)
            {
                this.PurchaseButton.Visibility = System.Windows.Visibility.Visible;
		this.PurchaseGrid.Visibility=System.Windows.Visibility.Visible;
		this.BuyNowText.Visibility=System.Windows.Visibility.Visible;
            }
            if (App.SalePrice != "")
            {
                this.SalePriceText.Text = "$" + App.SalePrice;
                this.SaleBadgePath.Visibility = System.Windows.Visibility.Visible;
                if (App.PPenabled)
                {
                    this.PremiumBadgePath.Visibility = System.Windows.Visibility.Visible;
                    // Every "0$" in SalePrice becomes "00", so "2.0$" shows as "$2.00".
                    this.SaleDetailText.Text = "$" + App.SalePrice.Replace("0$","00");
                }

            }

	    SkyManager.ws.appSoapClient appcli = new SkyManager.ws.appSoapClient();
            appcli.getotherAsync(LicenseManager.appID,false);

 List<app> queryResult = new System.Collections.Generic.List<app>();


            appcli.getotherCompleted += delegate(object s, SkyManager.ws.getotherCompletedEventArgs f)
            {
                // With no reply from the service, the page shows no other apps.
                if (f.Error != null) return;


                // Each entry is comma separated as name, id, then a third value used for both the
                // image address and the sn parameter: "A,1,b" gives id "1" and path
                // "/ToastPrompt.xaml?txt=1&sn=b".
                foreach (string val in f.Result)
                {
                    string[] values = val.Split(',');
                    app item = new app();
                    item.id = values[1];
                    item.name = values[0];
		item.path="/ToastPrompt.xaml?txt="+item.id+"&sn="+values[2];
                    item.img = new Uri("https://apps.example/" + values[2] + "?r=", UriKind.Absolute);
                    queryResult.Add(item);
                }
		
		// Needs at least two entries in the reply, as the first two paths are copied into
		// App.others and App.OnHand.
		App.others = queryResult[0].path;
		App.OnHand = queryResult[1].path;
		 this.AppList.ItemsSource = queryResult;


            };

        }




        private void applist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
	// SelectedIndex is -1 when nothing is selected; otherwise the item's id opens its Marketplace
	// details page.
	if (this.AppList.SelectedIndex > -1)
	{
	app appitem= this.AppList.SelectedItem as app;
		
		MarketplaceDetailTask detailTask = new MarketplaceDetailTask();

	    detailTask.ContentIdentifier = appitem.id;
		detailTask.ContentType = MarketplaceContentType.Applications;

		detailTask.Show();
	}
        }

        private void btnMkt_Click(object sender, RoutedEventArgs e)
        {
            LicenseManager.buyMarketplace();
        }

        /// <summary>
        /// Builds the PayPal button address from LicenseManager.ProductId and shows the browser
        /// panel; hiding BackButton leaves the back key to close the panel.
        /// </summary>
        private void btnPaypal_Click(object sender, RoutedEventArgs e)
        {
            this.UrlTextBox.Text = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=" + LicenseManager.ProductId;
	
	this.PaypalIndicator.Visibility=System.Windows.Visibility.Visible;

            this.PaymentBrowser.Navigate(new Uri(this.UrlTextBox.Text));

            this.BrowserPanel.Visibility = System.Windows.Visibility.Visible;

            this.HintText.Visibility = System.Windows.Visibility.Visible;

            this.BackButton.Visibility = System.Windows.Visibility.Collapsed;
        }


        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (exitShown == false)
            {
                this.ExitStoryboard.Begin();
                exitShown = true;
            }
            else
            {
                this.NavigationService.GoBack();
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                //auto-insert
                if (!this.UrlTextBox.Text.StartsWith("http://") && !this.UrlTextBox.Text.StartsWith("https://"))
                    this.UrlTextBox.Text = "http://" + this.UrlTextBox.Text;

                // Text that makes no address is left in the box and not opened.
                Uri address;
                if (Uri.TryCreate(this.UrlTextBox.Text, UriKind.Absolute, out address))
                    this.PaymentBrowser.Navigate(address);

                this.Focus();
            }

        }

        private void url_GotFocus(object sender, RoutedEventArgs e)
        {
            this.UrlTextBox.SelectAll();
        }


        /// <summary>
        /// Keeps the address box in step with the browser, and shows PaypalIndicator only while the
        /// address contains "go.notification".
        /// </summary>
        private void browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            this.UrlTextBox.Text = e.Uri.AbsoluteUri.ToString();
	if (this.UrlTextBox.Text.Contains("go.notification"))
         {
           	 this.PaypalIndicator.Visibility=System.Windows.Visibility.Visible;
         }
         else
         {
           	 this.PaypalIndicator.Visibility=System.Windows.Visibility.Collapsed;
         }
	this.HintText.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Stops the animation begun in browser_Navigating; IndexOf greater than 0 means the page
        /// text contains the marker after its first character.
        /// </summary>
        private void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            LoadingStoryboard.Stop();
            string s = this.PaymentBrowser.SaveToString();
            if (s.IndexOf("WC_visualid") > 0)
            {
                this.PaypalIndicator.Visibility = Visibility.Collapsed;
                string device = LicenseManager.GetDeviceUniqueID();
                // The plain text is "R", the digit 8, the device ID and "P0002" run together, and
                // 8 is also passed to cilger next to the device ID.
                string response = LicenseManager.Encrypt("R" + 8.ToString() + device + "P0002");
		
		SkyManager.ws.appSoapClient appcli = new SkyManager.ws.appSoapClient();
            appcli.InnerChannel.OperationTimeout = new TimeSpan(0, 0, 20);
            
            		appcli.cilgerAsync(device,8, response);
	appcli.cilgerCompleted +=new EventHandler<SkyManager.ws.cilgerCompletedEventArgs>(delegate(object r, SkyManager.ws.cilgerCompletedEventArgs y)
                {

                    
                    // A true reply sets fd[2] to 2, passes it to activateNotify, writes fd with
                    // updateFile and leaves the page; a false reply changes nothing.
                    if (y.Result)
                    {

                  LicenseManager.fd[2]=2;
       		LicenseManager.activateNotify(LicenseManager.fd[2]);
     		LicenseManager.updateFile(LicenseManager.fd); 
               		 NavigationService.GoBack();

                	
                    }
		});
		appcli.CloseAsync(); 

            }


        }

        private void btnfullver_Click(object sender, RoutedEventArgs e)
        {
            LicenseManager.buyMarketplace();

        }



        /// <summary>
        /// With the browser panel open and OverlayPanel hidden, the back key only closes the panel
        /// and restores BackButton; otherwise the first press plays ExitStoryboard.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (OverlayPanel.Visibility != System.Windows.Visibility.Visible && BrowserPanel.Visibility == System.Windows.Visibility.Visible)
            {
                this.OverlayPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.BrowserPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.PaypalIndicator.Visibility = System.Windows.Visibility.Collapsed;

                this.BackButton.Visibility = System.Windows.Visibility.Visible;

                LoadingStoryboard.Stop();
                e.Cancel = true;
                return;
            }
            if (exitShown == false)
            {

                this.ExitStoryboard.Begin();
                exitShown = true;
                e.Cancel = true;
            }

        }


        private void share_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            this.NavigationService.Navigate(new Uri("/about.xaml?share=1", UriKind.Relative));

            // The thread-pool hop and the Dispatcher post run RemoveBackEntry on the UI thread
            // after this handler and the Navigate call have returned.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(QueueRemoveBackEntry));

        }

        private void QueueRemoveBackEntry(object state)
        {
            this.Dispatcher.BeginInvoke(new Action(RemoveLastBackEntry));
        }

        private void RemoveLastBackEntry()
        {
            this.NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Runs on every browser navigation; browser_LoadCompleted and the back key stop it.
        /// </summary>
        private void browser_Navigating(object sender, Microsoft.Phone.Controls.NavigatingEventArgs e)
        {
            LoadingStoryboard.Begin();
        }







    }
}
