// Stand-in for BlowFishCS (global class BlowFish): Blowfish in CBC mode with an 8-byte IV, the data zero-padded to whole
// 8-byte blocks (callers strip the trailing "\0" after decrypting). The cipher itself is BouncyCastle's Blowfish engine.
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

public class BlowFish
{
    const int BlockSize = 8;
    readonly byte[] key;
    byte[] iv;

    public BlowFish(byte[] cipherKey)
    {
        key = (byte[])cipherKey.Clone();
    }

    /// <summary>The initialisation vector, 8 bytes.</summary>
    public byte[] IV
    {
        get { return iv; }
        set
        {
            if (value == null || value.Length != BlockSize) throw new ArgumentException("Invalid IV size: Blowfish needs 8 bytes");
            iv = (byte[])value.Clone();
        }
    }

    public byte[] Encrypt_CBC(byte[] pt)
    {
        return Crypt(pt, true);
    }

    public byte[] Decrypt_CBC(byte[] ct)
    {
        return Crypt(ct, false);
    }

    byte[] Crypt(byte[] text, bool encrypt)
    {
        if (iv == null) throw new InvalidOperationException("IV not set.");
        int length = (text.Length + BlockSize - 1) / BlockSize * BlockSize;
        var input = new byte[length];
        Buffer.BlockCopy(text, 0, input, 0, text.Length);
        var output = new byte[length];
        var cipher = new CbcBlockCipher(new BlowfishEngine());
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
        for (int off = 0; off < length; off += BlockSize) cipher.ProcessBlock(input, off, output, off);
        return output;
    }
}
