namespace welvaNor
{
    public static class BuildInfo
    {
        public const string Name = "welvaNor"; // Name of the Mod.  (MUST BE SET)
        public const string Author = "Unknown"; // Author of the Mod.  (Set as null if none)
        public const string Company = null; // Company that made the Mod.  (Set as null if none)
        public const string Version = "1.0.0"; // Version of the Mod.  (MUST BE SET)
        public const string DownloadLink = null; // Download Link for the Mod.  (Set as null if none)
    }
}
