namespace PrinoTia.Helper
{
    /// <summary>
    /// The version of this library, sent to the registration server with every request.
    /// </summary>
    public static class AbCoreInfo
    {
        public static string VersionFormatted => typeof(AbCoreInfo).Assembly.GetName().Version.ToString(3);
    }
}
