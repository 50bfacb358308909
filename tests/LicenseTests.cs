/*
 * Checks LicenseManager's trial period, its device licence check and its SHA-1 hex digest, with
 * each state-dependent test starting from Phone.Clean().
 */
using System;
using Xunit;

namespace SkyManager.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Counts the ticks from the fixed start date in the code to today minus the given days, as
        /// a string; this is the form the tests expect the "trial" setting to hold.
        /// </summary>
        static string DaysAgo(int days) { return (DateTime.Today.AddDays(-days) - new DateTime(2010, 1, 1)).Ticks.ToString(); }

        [Fact]
        public void TrialLastsTenDaysFromTheFirstRun()
        {
            Phone.Clean();
            Assert.True(LicenseManager.isTrial());
            Assert.Equal(DaysAgo(0), agent.App.settings.getSetting("trial"));
            agent.App.settings.setSetting("trial", DaysAgo(10));
            // Ten days back still counts as trial and eleven does not, so the tenth day is inside
            // the trial.
            Assert.True(LicenseManager.isTrial());
            agent.App.settings.setSetting("trial", DaysAgo(11));
            Assert.False(LicenseManager.isTrial());
        }

        [Fact]
        public void ADolThatIsNotThisDevicesGivesNoLicense()
        {
            Phone.Clean();
            Assert.False(LicenseManager.hasLicense());
            agent.App.settings.setSetting("DOL", Convert.ToBase64String(new byte[20]));
            Assert.False(LicenseManager.hasLicense());
        }

        [Fact]
        public void EncryptGivesTheSha1DigestInHex()
        {
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", LicenseManager.Encrypt("abc"));
        }
    }
}
