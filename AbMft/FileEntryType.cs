namespace AbMft
{
    public enum FileEntryType
    {
        File,
        Directory
    }
}
