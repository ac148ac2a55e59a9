namespace FusionLogic.File_Comparison
{
    /// <summary>
    /// Options range from name and size checks, through full hashes, to full or partial byte
    /// comparisons.
    /// </summary>
    public enum ComparisonAlgorithm
    {
        FileName,
        Size,
        MD5,
        SHA1,
        SHA256,
        SHA512,
        Byte_to_Byte,
        ByteRanges,
        First_Eight_Bytes,
        Last_Eight_Bytes,
        RandomBytes,
        // The program's name for the hash comparison; SHA1 is the scan's default hash
        CryptographicHash = SHA1
    }
}
