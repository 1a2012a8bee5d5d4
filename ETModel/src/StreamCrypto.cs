/*
 * Byte and string helpers for two cipher contracts. IStreamCrypto types such as RC4 fill an output
 * buffer of the input's length through Span, and decryption runs the same routine. ICrypto types
 * such as DES and AES return new byte arrays. The string helpers of both carry Base64. The block
 * wrappers push input through a CryptoStream in write mode into a MemoryStream and return its
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class CryptoEx
{
    public static byte[] StreamEncrypt<T>(this T crypto, byte[] _in) where T : struct, IStreamCrypto
    {
        // A stream cipher maps each byte to one byte, so the output has exactly the input's
        // length.
        byte[] _out = new byte[_in.Length];
        crypto.Encrypt(_in, _out);
        return _out;
    }
    /// <summary>
    /// XOR with the keystream is its own inverse, so decryption reuses StreamEncrypt.
    /// </summary>
    public static byte[] StreamDecrypt<T>(this T crypto, byte[] _in) where T : struct, IStreamCrypto => crypto.StreamEncrypt(_in);

    public static string StreamEncrypt<T>(this T crypto, string normal) where T : struct, IStreamCrypto
    {
        byte[] data = Encoding.Default.GetBytes(normal);
        byte[] encrypted = crypto.StreamEncrypt(data);
        return Convert.ToBase64String(encrypted);
    }

    public static string StreamDecrypt<T>(this T crypto, string _in) where T : struct, IStreamCrypto => Encoding.UTF8.GetString(crypto.StreamDecrypt(Convert.FromBase64String(_in)));

    //BASE64
    public static string Encrypt<T>(this T       crypto, string normal) where T : struct, ICrypto
    {
        byte[] data = Encoding.Default.GetBytes(normal);
        byte[] encrypted = crypto.Encrypt(data);
        return Convert.ToBase64String(encrypted);
    }

    public static string Decrypt<T>(this T crypto, string security) where T : struct, ICrypto
    {
        byte[] encrypted = Convert.FromBase64String(security);
        byte[] decrypted = crypto.Decrypt(encrypted);
        return Encoding.UTF8.GetString(decrypted);
    }
}

/// <summary> 如果相同密匙，加密解密是同一方法。 </summary>
public readonly struct RC4 : IStreamCrypto
{
    readonly byte[] box;
    /// <summary>
    /// Derives the 256-byte permutation from the key; an empty key makes CreateBox throw
    /// DivideByZeroException.
    /// </summary>
    public  RC4(IReadOnlyList<byte> key) =>
        box = CreateBox(key);

    /// <summary>
    /// Clones the given box, so later Encrypt swaps alter the copy and not the caller's array.
    /// </summary>
    public static RC4 NewWithBox(byte[] box) => new RC4(box, true);

    /// <summary>
    /// The unused bool separates this constructor from the key constructor, which a byte[] would
    /// also match.
    /// </summary>
    private RC4(byte[] box, bool _)
    {
        this.box = box.Clone() as byte[];
    }

    //密匙排布
    public static byte[] CreateBox(IReadOnlyList<byte> key)
    {
        // Starts from the identity 0..255 and swaps each position with a key-driven one, the key
        // repeating by index % key.Count. With key {1}, index 0 gives index_key 1 and box
        // [1,0,2,...]; index 1 gives 1+0+1=2 and box [1,2,0,3,...].
        var  result       = new byte[256];
        for (int index = 0; index < 256; index++) result[index] = (byte) index;

        int index_key = 0;
        for (int index  = 0; index < 256; index++)
        {
            index_key = (index_key + result[index] + key[index % key.Count]) % 256;
            byte temp1 = result[index];
            result[index]     = result[index_key];
            result[index_key] = temp1;
        }

        return result;
    }

    /// <summary>
    /// For each byte, index1 steps by one and index2 moves by box[index1]; the two entries are
    /// swapped, and the input is XORed with box[(box[index1]+box[index2]) &amp; 0xff], where &amp;
    /// 0xff is mod 256. The swaps change box in place while both indices restart at 0 on every
    /// call, and struct copies share the array. _out must be at least as long as _in.
    /// </summary>
    public void Encrypt(Span<byte> _in, Span<byte> _out)
    {
        var index1 = 0;
        var index2 = 0;

        for (var i = 0; i < _in.Length; i++)
        {
            index1 = (index1           + 1) & 0xff;
            index2 = ((index2 + box[index1]) & 0xff);
            //交换
            byte temp1 = box[index1];
            box[index1] = box[index2];
            box[ index2]    = temp1;
            var c = _in[i];
            var r = box[(uint) (box[index1] + box[ index2]) & 0xff];
            _out[i] = (byte) (c ^ r);
        }
    }
}

[Obsolete("test...")]
public readonly struct DES : ICrypto
{
    readonly byte[] key;
    readonly byte[] iv;

    public DES(byte[] iv, byte[] key)
    {
        this.key = key;
        this.iv  = iv;
    }

    public byte[] Encrypt(byte[] _in)
    {
        using (var ms = new MemoryStream(_in.Length))
        using (var des = new DESCryptoServiceProvider())
        using (var encryptor = des.CreateEncryptor(this.key, this.iv))
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
            cs.Write(_in, 0, _in.Length);
            // FlushFinalBlock writes the padded last block; without it, ms would lack the final
            // bytes.
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
    }

    public byte[] Decrypt(byte[] security)
    {
        using (var ms = new MemoryStream(security.Length))
        using (var des = new DESCryptoServiceProvider())
        using (var encryptor = des.CreateDecryptor(this.key, this.iv))
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
            cs.Write(security, 0, security.Length);
            // Here the padding is removed, and a malformed padding throws CryptographicException.
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
    }
}

[Obsolete("test...")]
public readonly struct AES : ICrypto
{
    readonly SymmetricAlgorithm sa;

    public AES(byte[] iv, byte[] key)
    {
        sa     = System.Security.Cryptography.Rijndael.Create();
        sa.Key = key;
        sa.IV  = iv;
    }

    public byte[] Encrypt(byte[] _in)
    {
        using (var ms = new MemoryStream(_in.Length))
        using (var encryptor = this.sa.CreateEncryptor())
        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
            cs.Write(_in, 0, _in.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
    }

    public byte[] Decrypt(byte[] security)
    {
        using (var ms = new MemoryStream(security.Length))
        using (var decryptor = this.sa.CreateDecryptor())
        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
        {
            cs.Write(security, 0, security.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
    }
}
