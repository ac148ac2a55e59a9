/*
 * Block codec of the LZ77 kind over byte arrays. CompressWithLevel writes a 9-byte header, then
 * 32-bit control words, each followed by up to 31 tokens whose flags separate literals from
 * matches. Method 1 finds matches through a 4096-slot hash of 3-byte windows and stores the slot,
 * not a distance. Method 3 keeps 16 candidates per slot and stores explicit distances. Decompress
 * copies stored blocks out, or replays the tokens, rebuilding method 1's table from its own
 * output.
 */
using System;

internal static class CompressionLimits
{
    public static readonly long MaxOffset = Int64.MaxValue - Margin;
    public static readonly long Margin = 8;
    public static readonly int WindowSize = 1 << 24; // 16 MiB
}

internal static class QuickLzCodec
{
    #region private functions

    /// <summary>
    /// Bit 1 of the flag byte selects the header form: a flag byte plus two 4-byte lengths (9
    /// bytes), or a flag byte plus two 1-byte lengths (3 bytes).
    /// </summary>
    private static int GetHeaderSize(byte[] src)
    {
        if ((src[0] & 0x02) != 0x02)
        {
            return 3;
        }

        return 9;
    }

    #endregion // private functions

    /// <summary>
    /// The long header holds this value little-endian in bytes 5 to 8; the shifts 1 &lt;&lt; 3 and
    /// 1 &lt;&lt; 4 are 8 and 16. The short header holds it in byte 2.
    /// </summary>
    public static int ReadDecompressedSize(byte[] src)
    {
        if (GetHeaderSize(src) == 9)
            return (src[5]) | (src[6] << (1 << 3)) | (src[7] << (1 << 4)) | (src[8] << 24);

        return src[2];
    }

    /// <summary>
    /// The compressed length counts the header itself. It sits in bytes 1 to 4, or in byte 1 of the
    /// short header.
    /// </summary>
    public static int ReadCompressedSize(byte[] src)
    {
        if (GetHeaderSize(src) == 9)
            return (src[1]) | (src[2] << (1 << 3)) | (src[3] << (1 << 4)) | (src[4] << 24);

        return src[1];
    }

    /// <summary>
    /// Always writes the long form: bit 0 marks compressed data, bit 1 marks the 9-byte header,
    /// bits 2 and 3 hold the method and bit 6 is set. For example, a compressed method 3 block
    /// gives 1 | 2 | 12 | 64 = 79.
    /// </summary>
    private static void SetHeader(byte[] header, int method, bool compressed, int uncompressedLength, int compressedLength)
    {
        header[0] = (byte)((compressed ? 1 : 0) | 2);
        header[0] |= (byte)(method << 2);
        header[0] |= (byte)(1 << 6);
        header[0] |= (byte)(0);

        PutUInt(header, 1, compressedLength, 4);
        PutUInt(header, 5, uncompressedLength, 4);
    }

    public static byte[] Compress(byte[] src)
    {
        return CompressWithLevel(src, 1);
    }

    public static byte[] CompressWithLevel(byte[] src, int method)
    {
        int sp = 0;
        int sizeOfInt = 4;
        // Output starts at 13: 9 header bytes, then 4 bytes reserved at copymap = 9 for the first
        // control word.
        int dp = 13;

        int copymap = 9;
        // Bit 31 is a sentinel. Each token shifts it right and inserts 1 for a match or 0 for a
        // literal, so after 31 tokens it reaches bit 0 and the word is full.
        uint copymask = 2147483648u;

        var dst_length = src.Length + 400;

        var dst = new byte[dst_length];
        int[,] lempel;

        int elements = 1 << 4;
        int sizeMassK = 1 << 12;

        int[] lempel2 = new int[sizeMassK];
        byte[] ptrs = new byte[sizeMassK];

        int hash;
        int offset;
        int cpy_off;
        int cpy_len;

        int literals = 0;
        // The main loop runs while at least 11 bytes remain from sp, which leaves room for the
        // look-ahead reads. The tail loop writes the last bytes as literals.
        int sserts = src.Length - 6 - sizeOfInt - 1;
        int dlen = 0;

        // The method is checked before the empty-input case, so a bad method throws even for an
        // empty array.
        if (method != 1 && method != 3)
            throw new ArgumentException("There was a problem with your data.");

        if (method == 1)
            lempel = new int[1 << 12, 1];
        else
            lempel = new int[1 << 12, 16];

        // Empty input gives an empty array with no header.
        if (src.Length == 0)
            return new byte[0];
        if (sp <= sserts)
            dlen = src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16);

        while (sp <= sserts)
        {
            if ((copymask & 1u) == 1u)
            {
                // This runs each time a control word fills. Once more than half the input is
                // consumed, output that is within 1/32 of the consumed input switches to a stored
                // block. For example, sp = 1000 of 1500 and dp above 969.
                if (sp > (src.Length >> 1) && dp > sp - (sp >> 5))
                {
                    // The stored block is a 9-byte header with bit 0 clear and compressed length
                    // src.Length + 9, followed by the raw input.
                    var z_src = new byte[src.Length + 2 - 1 + 8];
                    SetHeader(z_src, method, false, src.Length, src.Length + 9);
                    Array.Copy(src, 0, z_src, 8 + 0 + 1, src.Length);
                    return z_src;
                }

                // The shift drops the sentinel from bit 0 and sets a new one at bit 31, which
                // marks for the decoder when the word is used up.
                PutUInt(dst, copymap, (int)((copymask >> 1) | 2147483648u), sizeOfInt);
                copymap = dp;
                dp += sizeOfInt;
                copymask = 2147483648u;
            }

            if (method == 1)
            {
                // dlen holds the next 3 bytes. lempel keeps the last position for each slot and
                // lempel2 the window seen there, so an XOR of zero means the bytes truly match.
                hash = ((dlen >> 12) ^ dlen) & 4095;
                int lempel0 = lempel[hash, 0];
                int lempel1 = lempel2[hash] ^ dlen;

                lempel2[hash] = dlen;
                lempel[hash, 0] = sp;

                // ptrs becomes nonzero only after a literal is written under this slot. That keeps
                // the zeroed tables from passing as a match at position 0.
                if (lempel1 == 0 && ptrs[hash] != 0)
                {
                    // The distance must exceed 2. A distance of exactly 1 is allowed only inside a
                    // run where the 3 bytes before and 2 after sp all equal src[sp], with at least
                    // 3 literals since the last match.
                    if (sp - lempel0 > 2 || (sp == lempel0 + 1 && literals >= 3 && sp > 3
                    && src[sp] == src[sp - 3]
                    && src[sp] == src[sp - 2]
                    && src[sp] == src[sp - 1]
                    && src[sp] == src[sp + 1]
                    && src[sp] == src[sp + 2]))
                    {
                        copymask = (copymask >> 1) | 2147483648u;
                        // A mismatch at the fourth byte makes a 3-byte match. It is written as 2
                        // bytes: low nibble 1 (length 1 + 2) and the slot in the upper 12 bits.
                        if (src[lempel0 + 3] != src[sp + 3])
                        {
                            int catch22 = 1 | (hash << 4);
                            dst[dp] = (byte)(catch22);
                            dst[dp + 1] = (byte)(catch22 >> 8);
                            sp += 3;
                            dp += 2;
                        }
                        else
                        {
                            int copy_src2 = sp;
                            // The match may reach at most src.Length - 4 - sp bytes, capped at 255
                            // to fit the one-byte length field.
                            int maximumLength = src.Length - 4 - sp + 1 - 1 > 255 ? 255 : src.Length - 4 - sp + 1 - 1;

                            sp += 4;

                            if (src[lempel0 + sp - copy_src2] == src[sp])
                            {
                                sp += 1;
                                if (src[lempel0 + sp - copy_src2] == src[sp])
                                {
                                    sp += 1;
                                    while (src[lempel0 + (sp - copy_src2)] == src[sp] && sp - copy_src2 < maximumLength)
                                        sp += 1;
                                }
                            }
                            int copy_len2 = sp - copy_src2;

                            hash = hash << 4;

                            // Lengths 4 to 17 are stored as length - 2 in the nibble of a 2-byte
                            // token. Longer matches leave the nibble 0 and put the length in a
                            // third byte; for example, length 40 gives a third byte of 40.
                            if (copy_len2 < 16 + 2)
                            {
                                int catch22 = hash | (copy_len2 - 2);
                                dst[dp] = (byte)(catch22);
                                dst[dp + 1] = (byte)(catch22 >> 8);
                                dp += 2;
                            }
                            else
                            {
                                PutUInt(dst, dp, hash | (copy_len2 << 16), 3);
                                dp += 3;
                            }
                        }
                        // The window is reloaded in full at the new position, because the rolling
                        // update moves only one byte.
                        dlen = src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16);
                        literals = 0;
                        continue;
                    }
                }

                literals++;
                ptrs[hash] = 1;
                dst[dp] = src[sp];
                copymask >>= 1;
                sp += 1;
                dp += 1;

                // Rolls the window one byte: the oldest byte drops out and src[sp + 2] enters at
                // the top.
                dlen = (dlen >> 8 & 65535) | (src[sp + 2] << 16);
            }
            else
            {
                // In method 3, ptrs[hash] counts insertions and lempel[hash, count & 15] is a ring
                // holding the 16 newest positions.
                dlen = src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16);
                int maximumLength = src.Length - 0 - 4 - sp + 1 - 1 > 255 ? 255 : src.Length - 0 - 4 - sp + 1 - 1;
                hash = ((dlen >> 12) ^ dlen) & 4095;

                byte tags = ptrs[hash];

                cpy_len = 0;
                offset = 0;

                for (int i = 0; i < elements && tags > i; i++)
                {
                    int second = lempel[hash, i];

                    // Checking the three bytes filters out hash collisions. Candidates fewer than
                    // 3 bytes back are skipped.
                    if ((byte)(dlen) == src[second + 0] && (byte)(dlen >> 8) == src[second + 1] && (byte)(dlen >> 16) == src[second + 2] && second < sp - 2)
                    {
                        int tmpOff = 3;

                        while (src[second + tmpOff] == src[sp + tmpOff] && tmpOff < maximumLength)
                            tmpOff++;

                        // The longest match is kept. On equal length the later, nearer position
                        // wins.
                        if (tmpOff > cpy_len || (tmpOff == cpy_len && second > offset))
                        {
                            offset = second;
                            cpy_len = tmpOff;
                        }
                    }
                }

                cpy_off = offset;
                lempel[hash, tags & 15] = sp;

                // The byte count wraps from 255 to 0. The ring stays in order, because 256 is a
                // multiple of 16.
                tags += 1;
                ptrs[hash] = tags;

                if (cpy_len >= 3 && sp - cpy_off < 131071) //3,17
                {
                    int distp = sp - cpy_off;

                    // Positions inside the match are inserted too, so later searches can find
                    // them.
                    for (int i = 1; i < cpy_len; ++i)
                    {
                        int k;

                        dlen = src[sp + i] | (src[sp + i + 1] << 8) | (src[sp + i + 2] << 16);
                        hash = ((dlen >> 12) ^ dlen) & 4095;

                        k = ptrs[hash];

                        ptrs[hash] = (byte)(k + 1);
                        lempel[hash, k & 15] = sp + i;
                    }

                    sp += cpy_len;
                    copymask = (copymask >> 1) | 2147483648u;

                    // The low two bits tag the form: 00 is 1 byte with a 6-bit distance; 01 is 2
                    // bytes with a 14-bit distance; 10 is 2 bytes with a 4-bit length - 3 and a
                    // 10-bit distance; 11 is 3 or 4 bytes. For example, length 10 at distance 500
                    // gives 7 << 2 | 500 << 6 | 2 = 32030.
                    if (cpy_len == 3 && distp <= 63) //3,3,6
                    {
                        PutUInt(dst, dp, distp << 2, 1);
                        dp += 1;
                    }
                    else if (cpy_len == 3 && distp <= 16383) //3,3,14
                    {
                        PutUInt(dst, dp, (distp << 2) | 1, 2);
                        dp += 2;
                    }
                    else if (cpy_len <= 16 + 2 && distp <= 1023) //3,4,10
                    {
                        PutUInt(dst, dp, (cpy_len - 3) << 2 | distp << 6 | 2, 2);
                        dp += 2;
                    }
                    else if (cpy_len <= 32 + 1)
                    {
                        PutUInt(dst, dp, (cpy_len - 2) << 2 | (distp << 7) | 3, 3);
                        dp += 3;
                    }
                    else //3,8,17
                    {
                        // Bits 2 to 6 stay zero here, so the low 7 bits equal 3. The 3-byte form
                        // always holds length - 2 between 1 and 31 there, so the decoder can tell
                        // the two apart.
                        PutUInt(dst, dp, (cpy_len - 3) << 7 | (distp << 15) | 3, 4);
                        dp += 4;
                    }

                    literals = 0;
                    continue;
                }

                dst[dp] = src[sp];
                copymask >>= 1;
                sp += 1;
                dp += 1;
            }
        }
        // The tail writes the remaining bytes as literals, still starting a new control word every
        // 31 tokens.
        while (sp <= src.Length - 1)
        {
            if ((copymask & 1u) == 1u)
            {
                PutUInt(dst, copymap, (int)((copymask >> 1) | 2147483648u), sizeOfInt);

                copymap = dp;
                dp = dp + sizeOfInt;
                copymask = 2147483648u;
            }

            dst[dp] = src[sp];

            sp += 1;
            dp += 1;

            copymask >>= 1;
        }

        // The sentinel is moved down to bit 0, so the first flag of a partly filled word also
        // lands at bit 0 once written.
        while ((copymask & 1u) != 1u)
            copymask >>= 1;

        PutUInt(dst, copymap, (int)((copymask >> 1) | 2147483648u), sizeOfInt);

        // The compressed length is dp, which includes the header. The result is trimmed to dp
        // bytes.
        SetHeader(dst, method, true, src.Length, dp);

        var ret = new byte[dp];

        Array.Copy(dst, ret, dp);
        return ret;
    }

    /// <summary>
    /// Writes the low bytes of value little-endian; for example, bytes = 3 writes value, value
    /// &gt;&gt; 8 and value &gt;&gt; 16.
    /// </summary>
    private static void PutUInt(byte[] src, int offset, int value, int bytes)
    {
        for (int idx = 0; idx < bytes; idx++)
        {
            src[offset + idx] = (byte)(value >> (idx * 8));
        }
    }

    public static byte[] Decompress(byte[] src)
    {
        int method;
        int dstLength = ReadDecompressedSize(src);
        int sp = GetHeaderSize(src);
        int dp = 0;

        uint copymask = 1;

        var dst = new byte[dstLength];
        int[] lempel = new int[1 << 12];
        byte[] ptrs = new byte[1 << 12];

        // Tokens are decoded in the main loop only up to 11 bytes before the end, matching the
        // encoder's limit.
        int sserts = dstLength - 6 - 4 - 1;
        int lastHashed = -1;
        uint lempel1 = 0;

        // The method is read from bits 2 and 3; the values 0 and 2 fall to the default case.
        method = (src[0] >> 2) & 3;

        switch (method)
        {
            case 1:
            case 3:
                {
                    // Bit 0 clear marks a stored block: the bytes after the header are the data
                    // itself.
                    if ((src[0] & 1) != 1)
                    {
                        byte[] duck = new byte[dstLength];
                        Array.Copy(src, GetHeaderSize(src), duck, 0, dstLength);
                        return duck;
                    }

                    while (true)
                    {
                        // A mask of 1 means only the sentinel is left, so the next 32-bit word is
                        // loaded. Its bit 0 is the flag of the next token.
                        if (copymask == 1)
                        {
                            copymask = (uint)(src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16) | (src[sp + 3] << 24));
                            sp += 4;
                            // Peeks the next token bytes: a method 1 token is at most 3 bytes and
                            // a method 3 token at most 4.
                            if (dp <= sserts)
                            {
                                if (method == 1)
                                    lempel1 = (uint)(src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16));
                                else
                                    lempel1 = (uint)(src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16) | (src[sp + 3] << 24));
                            }
                        }

                        if ((copymask & 1) == 1)
                        {
                            copymask >>= 1;

                            int hash;
                            uint copy_src;
                            uint cpy_len;

                            if (method == 1)
                            {
                                // A method 1 token names a hash slot. The source position is
                                // whatever the rebuilt table holds for that slot.
                                hash = (int)((lempel1 >> 4) & 4095);
                                copy_src = (uint)(lempel[hash]);

                                if ((lempel1 & 0xf) != 0)
                                {
                                    cpy_len = (lempel1 & 0xf) + 2;
                                    sp += 2;
                                }
                                else
                                {
                                    cpy_len = (uint)(src[sp + 2]);
                                    sp += 3;
                                }
                            }
                            else
                            {
                                uint cpy_off;

                                // The forms are matched by their low bits. For example, 32030 ends
                                // in 10, so the distance is 32030 >> 6 = 500 and the length is
                                // ((32030 >> 2) & 15) + 3 = 10.
                                if ((lempel1 & 3) == 0)
                                {
                                    cpy_off = (lempel1 & 255) >> 2;
                                    cpy_len = 3;
                                    sp += 1;
                                }
                                else if ((lempel1 & 2) == 0)
                                {
                                    cpy_off = (lempel1 & 65535) >> 2;
                                    cpy_len = 3;
                                    sp += 2;
                                }
                                else if ((lempel1 & 1) == 0)
                                {
                                    cpy_off = (lempel1 & 65535) >> 6;
                                    cpy_len = ((lempel1 >> 2) & 15) + 3;
                                    sp += 2;
                                }
                                else if ((lempel1 & 127) != 3)
                                {
                                    cpy_off = (lempel1 >> 7) & 131071;
                                    cpy_len = ((lempel1 >> 2) & 31) + 2;
                                    sp += 3;
                                }
                                else
                                {
                                    cpy_off = (lempel1 >> 15);
                                    cpy_len = ((lempel1 >> 7) & 255) + 3;
                                    sp += 4;
                                }

                                copy_src = (uint)(dp - cpy_off);
                            }

                            // Every match is at least 3 bytes. Copying forward one byte at a time
                            // lets a match overlap its own output: distance 1 with length 8
                            // repeats one byte eight times.
                            dst[dp] = dst[(int)copy_src];
                            dst[dp + 1] = dst[(int)copy_src + 1];
                            dst[dp + 2] = dst[(int)copy_src + 2];

                            for (int i = 3; i < cpy_len; i++)
                            {
                                dst[dp + i] = ((dst[copy_src + i]));
                            }

                            dp += (int)cpy_len;

                            if (method == 1)
                            {
                                // Hashes each decoded position from lastHashed + 1 up to the match
                                // start, using the encoder's rolling window, so later slot lookups
                                // find the same positions.
                                lempel1 = (uint)(dst[lastHashed + 1] | (dst[lastHashed + 2] << 8) | (dst[lastHashed + 3] << 16));

                                while (lastHashed < dp - cpy_len)
                                {
                                    lastHashed++;
                                    hash = (int)(((lempel1 >> 12) ^ lempel1) & 4095);

                                    lempel[hash] = lastHashed;
                                    ptrs[hash] = 1;

                                    lempel1 = (uint)((((lempel1) >> 8) & 65535) | (dst[lastHashed + 3] << 16));
                                }
                                lempel1 = (uint)(src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16));
                            }
                            else
                            {
                                lempel1 = (uint)(src[sp] | (src[sp + 1] << 8) | (src[sp + 2] << 16) | (src[sp + 3] << 24));
                            }

                            // Positions inside the match are not hashed, in step with the encoder,
                            // which records only the positions its main loop stops at.
                            lastHashed = dp - 1;
                        }
                        else
                        if (dp <= sserts)
                        {
                            dst[dp] = (byte)(src[sp]);
                            dp += 1;
                            sp += 1;

                            copymask >>= 1;

                            if (method == 1)
                            {
                                // After a literal, each position whose three bytes are now decoded
                                // is hashed, up to dp - 3.
                                while (lastHashed < dp - 3)
                                {
                                    lastHashed++;

                                    int some = (dst[lastHashed]) | (dst[lastHashed + 1] << 8) | (dst[lastHashed + 2] << 16);
                                    int hash = (int)((((some) >> 12) ^ some) & 4095);

                                    lempel[hash] = lastHashed;
                                    ptrs[hash] = 1;
                                }

                                lempel1 = (uint)((((lempel1) >> 8) & 65535) | (src[sp + 2] << 16));
                            }
                            else
                            {
                                lempel1 = (uint)((((lempel1) >> 8) & 65535) | (src[sp + 2] << 16) | (src[sp + 3] << 24));
                            }
                        }
                        else
                            break;
                    }

                    // The encoder writes only literals once fewer than 11 bytes remain. So here
                    // control words are skipped unread and bytes are copied straight across.
                    while (dp <= dstLength - 1)
                    {
                        if (copymask == 1)
                        {
                            sp += 4;
                            copymask = 0x80000000;
                        }

                        dst[dp] = (byte)(src[sp]);
                        sp += 1;
                        dp += 1;
                        copymask >>= 1;
                    }
                    break;
                }

            default://wrong data
                throw new ArgumentException("There was a problem with your data.");
        }

        return dst;
    }
}
