/*
 * Drives the about, trial, ad and main pages through the Phone host, with a single AppServiceStub
 * serving them. Tests wait for asynchronous work by polling conditions with Phone.Run. They check
 * side effects through Phone.Printed, which matches the task, message box and browser lines the
 * host writes. Because the stub is static, its Operations log builds up across tests, and the
 * constructor asserts it exists before each test.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PhoneHost;
using Xunit;

namespace SkyManager.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Being static, this instance is shared, so tests compare Operations counts against a
        /// value taken beforehand rather than against zero.
        /// </summary>
        static readonly AppService.AppServiceStub service = new AppService.AppServiceStub();

        public ServiceTests() { Assert.NotNull(service); }

        [Fact]
        public void AboutPageListsTheOtherAppsAndOpensTheirStorePage()
        {
            Phone.Clean();
            Phone.Start("/about.xaml");
            var page = Phone.Page<about>();
            Assert.Equal("Version 1.0.0.0", Phone.Field<TextBlock>(page, "VersionText").Text);
            Assert.Equal("trial version", Phone.Field<TextBlock>(page, "TrialText").Text);
            Assert.Equal(Visibility.Visible, Phone.Field<Grid>(page, "TrialPanel").Visibility);
            Assert.True(Phone.Field<System.Windows.Media.Animation.Storyboard>(page, "PulseStoryboard").IsRunning);
            var list = Phone.Field<ListBox>(page, "AppList");
            // The app list is filled asynchronously, so the test polls until ItemsSource is set.
            Assert.True(Phone.Run(() => list.ItemsSource != null));
            Assert.Equal(new[] { "Photo Frames", "Quick Notes", "Weather Board" }, list.ItemsSource.Cast<about.AppInfo>().Select(a => a.name));
            // Selecting the second entry should open the store detail task for that app's id.
            list.SelectedIndex = 1;
            Assert.True(Phone.Printed("Task: marketplace detail, id '7a4b9e03-1c2d-4e5f-8a6b-0c1d2e3f4a52'"));
        }

        [Fact]
        public void AboutPageOpenedWithShareOpensTheShareSheet()
        {
            Phone.Clean();
            // The share=1 query makes the page open the share task as it loads.
            Phone.Start("/about.xaml?share=1");
            Assert.True(Phone.Printed("Task: share link 'Sky Manager'"));
            var overlay = Phone.Field<Grid>(Phone.Page<about>(), "OverlayGrid");
            Assert.True(Phone.Run(() => overlay.Visibility == Visibility.Visible));
            // Back from the share sheet, the page loads again and leaves it closed.
            lock (Host.Output) Host.Output.Clear();
            // Output was just cleared, so any share line printed now could only come from this
            // second load.
            Phone.Page<about>().RaiseLoaded();
            Assert.False(Phone.Printed("Task: share link"));
        }

        [Fact]
        public void OfferPageAfterAnAdShowsThePurchaseAndARefusedRegistrationLeavesTheAppUnlicensed()
        {
            Phone.Clean();
            Phone.Start("/MainPage.xaml");
            App.getAds();
            // The trial page opens only after dlStat reaches 2, so it does not race the fetch
            // started by getAds.
            Assert.True(Phone.Run(() => App.dlStat == 2));
            Phone.App.RootFrame.Navigate(new Uri("/Trial.xaml", UriKind.Relative));
            Assert.True(Phone.Run(() => Phone.Page<trial>() != null));
            var page = Phone.Page<trial>();
            Assert.Equal(App.Price, Phone.Field<TextBlock>(page, "PriceText").Text);
            // The sale price, badge and purchase panel all being visible shows the page took up
            // the offer data.
            Assert.Equal("$0.49", Phone.Field<TextBlock>(page, "SalePriceText").Text);
            Assert.Equal(Visibility.Visible, Phone.Field<Grid>(page, "SaleBadgePath").Visibility);
            Assert.Equal(Visibility.Visible, Phone.Field<Grid>(page, "PurchaseGrid").Visibility);
            var purchase = Phone.Field<Button>(page, "PurchaseButton");
            Assert.Equal(Visibility.Visible, purchase.Visibility);
            var list = Phone.Field<ListBox>(page, "AppList");
            Assert.True(Phone.Run(() => list.ItemsSource != null));
            Assert.Equal(3, list.ItemsSource.Cast<trial.app>().Count());
            // Only the prefix of App.others is checked, which is the toast page with its txt
            // parameter.
            Assert.StartsWith("/ToastPrompt.xaml?txt=2f8c1d52", App.others);

            // Clicking purchase loads the payment page for LicenseManager.ProductId in the page's
            // browser.
            purchase.PerformClick();
            Assert.True(Phone.Printed("WebBrowser: https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=" + LicenseManager.ProductId));
            var browser = Phone.Field<Microsoft.Phone.Controls.WebBrowser>(page, "PaymentBrowser");
            // PageText is set before Navigate, so the loaded page contains the WC_visualid marker
            // that leads to the "cilger" service call checked below.
            browser.PageText = "<html>WC_visualid</html>";
            int before = service.Operations.Count(o => o == "cilger");
            browser.Navigate(new Uri("https://www.paypal.com/receipt"));
            Assert.True(Phone.Run(() => service.Operations.Count(o => o == "cilger") > before));
            // RunFor(1) gives the handlers that run after the service reply time to finish before
            // the license state is checked.
            Phone.RunFor(1);
            Assert.False(Host.Exited);
            // With the registration refused, there is no license and fd[2] is not 2.
            Assert.False(LicenseManager.hasLicense());
            Assert.NotEqual(2, LicenseManager.fd[2]);

            // Enter in the address box opens its secure address as it is, and passes over text that is no address.
            browser.PageText = "<html></html>";
            var box = Phone.Field<TextBox>(page, "UrlTextBox");
            box.Text = "https://www.paypal.com/";
            box.PerformKeyDown(System.Windows.Input.Key.Enter);
            // A secure address entered with Enter is left as typed.
            Assert.Equal("https://www.paypal.com/", box.Text);
            box.Text = "no address";
            box.PerformKeyDown(System.Windows.Input.Key.Enter);
            // Text that is no address is passed over, and the app keeps running.
            Assert.False(Host.Exited);
        }

        [Fact]
        public void AnAdFetchedThroughTheServiceIsShownAndOpensItsStorePage()
        {
            Phone.Clean();
            Phone.Start("/about.xaml");
            App.getAds();
            Assert.True(Phone.Run(() => App.dlStat == 2));
            Phone.App.RootFrame.Navigate(new Uri("/Ad.xaml", UriKind.Relative));
            Assert.True(Phone.Run(() => Phone.Page<AdPage>() != null));
            var image = (WriteableBitmap)Phone.Field<Image>(Phone.Page<AdPage>(), "AdImage").Source;
            // The ad image is decoded to a 480-pixel-wide bitmap.
            Assert.Equal(480, image.PixelWidth);
            Phone.Field<Button>(Phone.Page<AdPage>(), "InstallButton").PerformClick();
            Assert.True(Phone.Printed("Task: marketplace detail, id '" + App.adUri + "'"));
            // adUri is not empty, so the printed task line matched a real id.
            Assert.NotEqual("", App.adUri);
        }

        [Fact]
        public void AnExpiredTrialPromptsAndOpensTheStore()
        {
            Phone.Clean();
            // The trial setting holds the tick count from 2010-01-01 to a day 11 days ago, written
            // as a string, which MainPage treats as an expired trial.
            agent.App.settings.setSetting("trial", (DateTime.Today.AddDays(-11) - new DateTime(2010, 1, 1)).Ticks.ToString());
            Phone.Start("/MainPage.xaml");
            // The prompt comes after a delay, so this waits longer, 6 as passed to Run, for the
            // store task.
            Assert.True(Phone.Run(() => Phone.Printed("Task: marketplace detail"), 6));
            Assert.True(Phone.Printed("[Full version] This version is limited."));
        }
    }
}
