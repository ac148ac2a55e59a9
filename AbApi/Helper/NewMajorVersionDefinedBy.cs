namespace AbApi.Helper
{
    public enum NewMajorVersionDefinedBy
    {
        Latestversion
    }
}
