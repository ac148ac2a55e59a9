using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using LanraTro.BitStrength;
using LanraTro.Hash;
using Xunit;

public class PasswordTests
{
    internal static SecureString Secure(string text)
    {
        var secure = new SecureString();
        foreach (char c in text)
        {
            secure.AppendChar(c);
        }
        return secure;
    }

    // 0..80 UTF-16 bytes: one block, the padding edge at 56 bytes, two blocks.
    [Fact]
    public void OwnSha256OfASecureStringMatchesTheFrameworkHash()
    {
        foreach (int length in new[] { 0, 5, 27, 28, 32, 40 })
        {
            string password = new string(Enumerable.Range(0, length).Select(i => (char)('!' + i * 7 % 90)).ToArray());
            byte[] expected = SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes(password));

            Assert.Equal(BitConverter.ToString(expected).Replace("-", ""), new SHA256Implementation().GenerateHash(Secure(password)));
        }
    }

    [Fact]
    public void BitStrengthGrowsWithCharsetAndLength()
    {
        Assert.Equal(0, BitStrength.GetBitStrength(Secure("")));
        Assert.Equal(14, BitStrength.GetBitStrength(Secure("abc")));
        Assert.Equal(33, BitStrength.GetBitStrength(Secure("Abc1!")));
        Assert.Equal(1020, BitStrength.GetBitStrength(Secure(string.Concat(Enumerable.Repeat("Abc1!", 40)))));
    }
}
