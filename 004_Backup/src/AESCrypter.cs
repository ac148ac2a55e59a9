using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class AESCrypter : IDisposable
{
    public AESCrypter(string password)
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        byte[] passwordValue = Encoding.ASCII.GetBytes(StringProtector.Unprotect(1489473195));
        for (int i = 0; i < passwordValue.Length && i < _keyValue.Length; i++)
            _keyValue[i] = passwordValue[i];

        encryptor = rijndaelManaged.CreateEncryptor(_keyValue, _vectorValue);
        decryptor = rijndaelManaged.CreateDecryptor(_keyValue, _vectorValue);
    }

    private byte[] _keyValue = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

    private byte[] _vectorValue =
        {
            0x01, 0x3f, 0x23, 0x6f,
            0x17, 0x03, 0x71, 0x77,
            0xe7, 0x79, 0xfc, 0x70,
            0x4f, 0x20, 0x72, 0x9c
        };

    public static byte[] GenerateEncryptionKey()
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.GenerateKey();
        return rijndaelManaged.Key;
    }

    public static byte[] GenerateEncryptionVector()
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.GenerateIV();
        return rijndaelManaged.IV;
    }

    private ICryptoTransform encryptor;
    private ICryptoTransform decryptor;

    public byte[] Encrypt(byte[] bytes)
    {
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

        cryptoStream.Write(bytes, 0, bytes.Length);
        cryptoStream.Flush();

        memoryStream.Position = 0;

        byte[] encBytes = new byte[memoryStream.Length];

        memoryStream.Read(encBytes, 0, encBytes.Length);

        cryptoStream.Close();
        memoryStream.Close();

        return encBytes;
    }

    public byte[] Decrypt(byte[] bytes)
    {
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);

        cryptoStream.Write(bytes, 0, bytes.Length);
        cryptoStream.Flush();

        memoryStream.Position = 0;

        byte[] decBytes = new byte[memoryStream.Length];
        memoryStream.Read(decBytes, 0, decBytes.Length);
        memoryStream.Close();

        return decBytes;
    }

    public void Dispose()
    {
        encryptor.Dispose();
        decryptor.Dispose();
    }
}
