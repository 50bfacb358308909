/*
 * Starts the main page from a prepared cache file and renews a connection from a local token file.
 * The first test writes tab-separated rows to tile.dat. It checks that the list shows every row by
 * name in file order and that only the non-folder row reaches App.PHOTOS. It also checks that a
 * failed connection is reported in a message box. The second test points SkyDrive's private
 * refreshTokenURL at a temp file, so Connect reads new tokens from it and saves the refresh token.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.Windows.Controls;
using Xunit;

namespace SkyManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainPageShowsTheCachedListingAndTheConnectionOutcome()
        {
            Phone.Clean();
            // Each row has seven tab-separated fields, and the last one is "folder" for folder
            // rows.
            Phone.WriteFile("tile.dat",
                "f1\t2\t\tHolidays\t2 items\t\tfolder\n" +
                "f2\t0\t\tWork\t0 items\t\tfolder\n" +
                "p1\t\t\tbeach.jpg\t1 MB\thttps://storage.example/beach.jpg\t\n");
            Phone.Start("/MainPage.xaml");
            var page = Phone.Page<MainPage>();
            var list = Phone.Field<RadDataBoundListBox>(page, "photoList");

            Assert.Equal(new[] { "Holidays", "Work", "beach.jpg" }, list.ItemsSource.Cast<Thumb>().Select(t => t.name));
            Assert.Equal("p1", Assert.Single(App.PHOTOS).id);
            // With no reachable service, the page reports the failure in a message box.
            Assert.True(Phone.Run(() => Phone.Printed("MessageBox: Could not connect to SkyDrive.")));
        }
    
        [Fact]
        public void ARenewedConnectionSavesTheNewRefreshToken()
        {
            Phone.Clean();
            // The setting under this key is seeded with "old", so the test can see Connect replace
            // it.
            agent.App.settings.setSetting(Live_BG.LiveOS._S(0xbea), "old");
            string token = Path.GetTempFileName();
            File.WriteAllText(token, "{\"access_token\":\"a2\",\"refresh_token\":\"new\"}");
            var sd = new Live_BG.SkyDrive();
            // Reflection points the private token URL at the temp file, so Connect reads the JSON
            // above instead of calling the network.
            typeof(Live_BG.SkyDrive).GetField("refreshTokenURL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sd, new Uri(token).AbsoluteUri);
            bool? ok = null;
            sd.connected += r => ok = r;
            sd.Connect();
            // connected fires asynchronously, so the test polls until it has reported a result.
            Assert.True(Phone.Run(() => ok != null));
            Assert.True(ok);
            Assert.Equal("a2", sd.accessToken);
            Assert.Equal("new", agent.App.settings.getSetting(Live_BG.LiveOS._S(0xbea)));
        }
}
}
