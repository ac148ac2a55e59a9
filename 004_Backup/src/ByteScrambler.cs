/// <summary>
/// Scrambles pass in place and returns it. A seed taken from data[0], data[2], data[1] and
/// pass.Length drives a linear congruential generator that yields two keystream bytes per step.
/// Each output byte is also XORed with data[1] and with the previous input byte plus 3. data must
/// hold at least 3 bytes.
/// </summary>
internal static class ByteScrambler
{
    public static byte[] XorWithKeystream(byte[] data, byte[] pass)
    {
        byte hash = data[1];
        int length = pass.Length;
        byte rand = (byte)((length + 11) ^ (hash + 7));

        uint currentHasher;

        currentHasher = (uint)(data[0] + (data[2] << 8));// seed
        currentHasher += ((uint)rand) << 3;

        ushort rainbowHasher = 0;

        for (int ptr = 0; ptr < length; ptr++)
        {
            if ((ptr & 1) == 0)
            { // get a new hash every 2 bytes
                currentHasher = (currentHasher * 214013 + 2531011);
                rainbowHasher = (ushort)(currentHasher >> 16);
            }
            // encrypt with XOR
            byte xor = (byte)(rainbowHasher);
            rainbowHasher >>= 8;

            byte preserver = pass[ptr];
            pass[ptr] = (byte)(preserver ^ hash ^ ((rand + 3)) ^ xor);
            
            rand = preserver;
        }

        return pass;
    }
}
