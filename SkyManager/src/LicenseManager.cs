/*
 * Decides whether the app counts as licensed or still in trial, and supplies small helpers for app
 * info, activation records and hashing. hasLicense branches on the Marketplace trial flag. Outside
 * trial it succeeds only if an XML document loads from an assembled address; in trial it compares
 * a stored "DOL" setting with the Base64 device id from GetDeviceUniqueID. isTrial defers to
 * hasLicense first, then measures a first-run date kept in the "trial" setting against a 10-day
 * window. A separate activation record, fd, is read from fd.dat in isolated storage when the type
 * initialises, and updateFile writes such a record back.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Microsoft.Phone.Info;
using Microsoft.Phone.Marketplace;
using System.Reflection;
using Microsoft.Phone.Tasks;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace SkyManager
{
    public static class LicenseManager
    {
        //CONSTANTS
        public static string ProductId = "ekfcka6rtl0i3";
        public const int appID = 8;

        public const string apppath   = "skymanager";
        public const string appname   = "SkyManager";
        public const string appshare  = "Full featured file manager and photo uploader for SkyDrive. Manage your cloud files easily and upload your Camera Roll pics directly from your phone!";

        private const string  dolKey    = "00000000-0000-0000-0000-000000000000";
        
        // Microsoft.Phone assembly
        static LicenseInformation li = new LicenseInformation();

        /*
         *      VERIFY THE LICENSE
         */
        public static bool hasLicense()
        {
            // Outside trial the result depends only on whether a remote XML load succeeds; in
            // trial it depends only on a locally stored key.
            if (!li.IsTrial())
            {
                // The address is assembled from concatenated fragments and is only used after the
                // three rewrites below.
                String DOLurl = "http://marketplace.xbox.com/" + "en-US/Unlock/XboxPC/" + "product/" + "684" + "20" + "-" + "66" +
                                "82" + "-11" + "df-" + "8d" + "48" + "-080" + "02" + "0" + "c98" + "66" +
                                "66" + "?PlatformN" + "ame=" + "Windows" + "Ph" + "one&email=";

                // These rewrites must run in this order, because the offset of 23 in Substring
                // applies to the string left after both removals and the appended character.
                DOLurl = DOLurl.Replace("?PlatformName=", "");
                DOLurl = DOLurl.Replace("-", "") + "a";
                DOLurl = DOLurl.Substring(23).Replace("marketplace.xbox.com", "");

                // XDocument.Load throws on any network, address or parse failure, and the catch
                // turns every exception into false; the loaded document itself is discarded.
                try
                {
                    XDocument.Load(DOLurl);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // A trial install counts as licensed only when the "DOL" setting is exactly equal
                // to this device's Base64 id string.
                string key = agent.App.settings.getSetting("DOL");
                if (key == GetDeviceUniqueID())
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Shows the Marketplace detail page for an application.
        /// </summary>
        public static void buyMarketplace()
        {
            MarketplaceDetailTask marketplace = new MarketplaceDetailTask();
            marketplace.ContentIdentifier = "";
            marketplace.ContentType = MarketplaceContentType.Applications;
            marketplace.Show();
        }

        public static string getVersion()
        {
            var version = Assembly.GetExecutingAssembly().FullName; 
            version = version.Substring(version.IndexOf("Version=") + 8); 
            version = version.Substring(0, version.IndexOf(",")); 

            return version;
        }


        /*
         * ATTIVAZIONE DELLA VERSION TRIAL
         */

        /// <summary>
        /// Gets a unique id for the device by encoding its unique identifier provided by the system
        /// </summary>
        /// <returns>String representing a unique id for the device.</returns>
        public static string GetDeviceUniqueID()
        {
            // Stays null if the system does not expose the property; otherwise it holds the raw id
            // bytes, which are Base64-encoded so they can be compared with a stored string
            // setting.
            byte[] myDeviceID = null;
            object uniqueId;
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out uniqueId))
            {
                myDeviceID = (byte[])uniqueId;
            }

            return Convert.ToBase64String(myDeviceID);
        }

        public static bool isTrial()
        {
            // A positive hasLicense result returns true here before any date check runs.
            if (hasLicense())
                return true;

            /*
             *      controllo se sto nel trial o no
             */
            DateTime installDate = agent.App.settings.getSetting("trial", null) == null ? DateTime.MinValue : parseTrial(agent.App.settings.getSetting("trial", ""));
            // The setting holds the ticks between today and the fixed base date, and parseTrial
            // adds them back to recover the first-run day. If the setting is absent, today is
            // recorded and the call returns true. A first run 10 days ago gives TotalDays 10,
            // which is still true; 11 days gives false.
            if (installDate == DateTime.MinValue)
            {
                agent.App.settings.setSetting("trial", (DateTime.Today - new DateTime(2010, 1, 1)).Ticks.ToString());
                return true;
            }
            else if ((DateTime.Today - installDate).TotalDays > 10)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Adds the stored tick count to the same base date used when saving; a value of 10 days'
        /// ticks yields the base plus 10 days. Non-numeric text makes Convert.ToInt64 throw.
        /// </summary>
        private static DateTime parseTrial(string d)
        {
            DateTime date = new DateTime(2010, 1, 1);
            date += TimeSpan.FromTicks(Convert.ToInt64(d));
            return date;
        }


        /// <summary>
        /// The activation record kept in isolated storage; fd[2] is the licence state, 2 once the
        /// licence server has registered a purchase.
        /// </summary>
        public static int[] fd = readFile();

        /// <summary>
        /// With no file, this returns three zeros. Otherwise it parses comma-separated integers, so
        /// "0,0,2" gives {0,0,2}. Because it runs in a static initialiser, a parse failure surfaces
        /// as a TypeInitializationException.
        /// </summary>
        private static int[] readFile()
        {
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists("fd.dat")) return new int[3];
                using (var reader = new System.IO.StreamReader(store.OpenFile("fd.dat", System.IO.FileMode.Open, System.IO.FileAccess.Read)))
                    return reader.ReadToEnd().Split(',').Select(int.Parse).ToArray();
            }
        }

        /// <summary>
        /// CreateFile replaces any existing fd.dat, and the text is written in the comma-separated
        /// form readFile parses. The fd field itself is not updated.
        /// </summary>
        public static void updateFile(int[] data)
        {
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new System.IO.StreamWriter(store.CreateFile("fd.dat")))
                writer.Write(string.Join(",", data));
        }

        /// <summary>
        /// Only state 2 shows a message; every other value does nothing.
        /// </summary>
        public static void activateNotify(int state)
        {
            if (state == 2)
                System.Windows.MessageBox.Show("Thank you! Your purchase is registered.", appname, System.Windows.MessageBoxButton.OK);
        }

        /// <summary>
        /// Returns a one-way SHA-1 digest of the UTF-8 bytes, not reversible ciphertext. Each of
        /// the 20 hash bytes becomes two lowercase hex digits, with 0x0A giving "0a", so the string
        /// is already 40 characters and the final PadLeft changes nothing.
        /// </summary>
        public static string Encrypt(string strToEncrypt)
        {
            System.Text.UTF8Encoding ByteConverter = new System.Text.UTF8Encoding();
            byte[] Buffer = ByteConverter.GetBytes(strToEncrypt);

            System.Security.Cryptography.HashAlgorithm SHA1 = new System.Security.Cryptography.SHA1Managed();
            byte[] HashedBytes = SHA1.ComputeHash(Buffer);

            string HashedText = "";
            for (int i = 0; i < HashedBytes.Length; i++)
            {
                HashedText = HashedText + System.Convert.ToString(HashedBytes[i], 16).PadLeft(2, '0');
            }
            return HashedText.PadLeft(40, '0');
        }


    }
}
