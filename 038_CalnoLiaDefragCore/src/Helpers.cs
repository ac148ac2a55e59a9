/*
 * Converts between a 64-bit integer and a LARGE_INTEGER held as low and high 32-bit halves, and
 * swaps the halves.
 */
namespace CalnoLia.DefragCore
{
    using Win32_API;

    public class Helpers
    {
        private Helpers()
        {
        }

        public static LARGE_INTEGER LargeIntegerFromInt64(long l)
        {
            return new LARGE_INTEGER {LowWORD = LoWord(l), HighWORD = HiWord(l)};
        }

        /// <summary>
        /// The uint cast keeps a negative low half from filling the high bits with ones.
        /// </summary>
        public static long Int64FromLargeInteger(LARGE_INTEGER l)
        {
            // The high half is shifted into the upper 32 bits and combined with the low half.
            return ((long)l.HighWORD << 32) | (uint)l.LowWORD;
        }

        /// <summary>
        /// Keeps the low 32 bits, which the int cast can make negative, e.g. 0x1_0000_0005 gives 5.
        /// </summary>
        public static int LoWord(long dwValue)
        {
            return (int)(dwValue & 0xFFFFFFFF);
        }

        /// <summary>
        /// Shifts right and masks, e.g. 0x1_0000_0005 gives 1.
        /// </summary>
        public static int HiWord(long dwValue)
        {
            return (int)((dwValue >> 32) & 0xFFFFFFFF);
        }

        public static void InterchangeLoHi(ref LARGE_INTEGER li)
        {
            var low = li.LowWORD;
            li.LowWORD = li.HighWORD;
            li.HighWORD = low;
        }
    }
}
