using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Rijndael with a 256-bit key and a 256-bit block (the 32-character key and iv), CBC mode and
/// PKCS7 padding. Encrypt returns Base64 text and Decrypt takes it.
/// </summary>
public class AES
{
    private readonly byte[] _key;
    private readonly byte[] _iv;

    public AES(string key, string iv)
    {
        _key = Encoding.UTF8.GetBytes(key);
        _iv = Encoding.UTF8.GetBytes(iv);
    }

    public string Encrypt(string text)
    {
        return Convert.ToBase64String(Run(true, Encoding.UTF8.GetBytes(text)));
    }

    public string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Run(false, Convert.FromBase64String(text)));
    }

    private byte[] Run(bool encrypt, byte[] input)
    {
        PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(_key), _iv));
        byte[] output = new byte[cipher.GetOutputSize(input.Length)];
        int length = cipher.ProcessBytes(input, 0, input.Length, output, 0);
        length += cipher.DoFinal(output, length);
        Array.Resize(ref output, length);
        return output;
    }
}
