internal sealed class ByteShiftCipher : Backup.Api.ICrypt
{
    private byte MASK;

    #region constructors

    /// <summary>
    /// The mask is the shift amount. Encrypt and Decrypt only undo each other when they use the
    /// same mask.
    /// </summary>
    public ByteShiftCipher(byte mask)
        : base()
    {
        MASK = mask;
    }

    #endregion // constructors

    public byte GetKey()
    {
        return MASK;
    }

    /// <summary>
    /// Adds the mask modulo 256 in place and returns the same array. With mask 200, the byte 100
    /// becomes 300 - 256 = 44.
    /// </summary>
    public byte[] Encrypt(byte[] src)
    {
        // Traverse each byte of the array and translate that byte
        // by +MASK.
        for (long i = 0; i < src.Length; i++)
        {
            // Get the current byte plus the MASK value.
            int translated = src[i] + GetKey();

            // If the value is greater than the value of a byte reset it.
            if (translated > 255)
            {
                translated = translated - 256;
            }

            // Move the translated value back into the current byte.
            src[i] = (byte)translated;
        }

        // Return the newly translated array.
        return src;
    }

    /// <summary>
    /// Inverse of Encrypt, also in place. With mask 200, the byte 44 becomes 44 - 200 + 256 = 100.
    /// </summary>
    public byte[] Decrypt(byte[] src)
    {
        // Traverse each byte of the array and translate that byte
        // by -MASK.
        // The process is the same as encryption by the direction
        // is the opposite (-).
        for (long i = 0; i < src.Length; i++)
        {
            // Get the current byte minus the MASK value.
            var translated = src[i] - GetKey();
            // If the value is less than zero wrap it around.
            if (translated < 0)
            {
                translated = translated + 256;
            }

            // Move the translated value back into the current byte.
            src[i] = (byte)translated;
        }

        // Return the newly translated array.
        return src;
    }
}
