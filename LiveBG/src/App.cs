using System;
using Live_BG;

namespace agent
{
    /// <summary>
    /// App-wide state shared by the pages and the storage client: the settings, the storage
    /// connection and the upload queue.
    /// </summary>
    public static class App
    {
        public static settingsManager settings = new settingsManager();
        public static SkyDrive SD;
        public static uploadManager uploadManager = new uploadManager();
        /// <summary>The widest picture the upload queue keeps; -1 (no saved width) keeps the size.</summary>
        public static int Width = Convert.ToInt32(settings.getSetting("width", "-1"));
    }
}
