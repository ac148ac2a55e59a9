// Refusal stand-in for the obfuscator's runtime helpers that v.cs (StringProtector) calls; the hidden strings are not decoded here.
using System;

internal static class f
{
    internal static long bm() => throw new NotSupportedException("The obfuscator's hidden-string store is not part of this project.");
}

internal static class u
{
    internal static byte[] cs(byte[] key, byte[] data) => throw new NotSupportedException("The obfuscator's hidden-string store is not part of this project.");
}
