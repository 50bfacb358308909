namespace SkyManager
{
    /// <summary>Keys of the settings that MainPage keeps.</summary>
    public static class Property
    {
        public const string lastFolderId = "lastFolderId";
        public const string sharedDevice = "sharedDevice";
    }
}
