/*
 * Wraps one Rijndael provider, set up once from a caller's key and IV in CBC mode with PKCS7
 * padding, and encrypts or decrypts either raw bytes or values passed through OpSerializer. Each
 * method builds a fresh transform from the shared provider, so all of them use whichever IV is
 * current, and GenerateNewIV changes it for every later call. Any exception comes back as null, or
 * as default(TSource) for Decrypt, instead of propagating.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

public class Encryptor
{
    private RijndaelManaged CryptoProvider;

    // Constructor
    public Encryptor(byte[] key, byte[] iv)
    {
        RijndaelManaged managed = new RijndaelManaged();
        // Block and key sizes come from the array lengths in bits, so a 16-byte IV gives a 128-bit
        // block and a 32-byte key a 256-bit key; the block size is set before IV is assigned
        // because the IV length has to match it.
        managed.BlockSize = iv.Length * 8;
        managed.KeySize = key.Length * 8;
        managed.Key = key;
        managed.IV = iv;
        managed.Mode = CipherMode.CBC;
        managed.Padding = PaddingMode.PKCS7;
        this.CryptoProvider = managed;
    }

    // Methods
    public byte[] DirectDecrypt(byte[] decryptThis)
    {
        try
        {
            using (MemoryStream stream = new MemoryStream(decryptThis))
            {
                using (CryptoStream stream2 = new CryptoStream(stream, this.CryptoProvider.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // The buffer takes the ciphertext length, which PKCS7 padding keeps at least
                    // as long as the plaintext; bytes past the decrypted data stay zero.
                    byte[] buffer = new byte[stream.Length];
                    stream2.Read(buffer, 0, decryptThis.Length);
                    stream2.Flush();
                    return buffer;
                }
            }
        }
        catch
        {
            return null;
        }
    }
    public byte[] DirectEncrypt(byte[] encryptThis)
    {
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream stream2 = new CryptoStream(stream, this.CryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    stream2.Write(encryptThis, 0, encryptThis.Length);
                    // FlushFinalBlock pads and writes the last block, and ToArray called before it
                    // would miss that block.
                    stream2.FlushFinalBlock();
                    return stream.ToArray();
                }
            }
        }
        catch
        {
            return null;
        }
    }
    public TSource Decrypt<TSource>(byte[] decryptThis)
    {
        try
        {
            using (MemoryStream stream = new MemoryStream(decryptThis))
            {
                using (CryptoStream stream2 = new CryptoStream(stream, this.CryptoProvider.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    byte[] buffer = new byte[stream.Length];
                    stream2.Read(buffer, 0, decryptThis.Length);
                    stream2.Flush();
                    return OpSerializer<TSource>.Deserialize(buffer);
                }
            }
        }
        catch
        {
            return default(TSource);
        }
    }
    public byte[] Encrypt<TSource>(TSource encryptThis)
    {
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream stream2 = new CryptoStream(stream, this.CryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] buffer = OpSerializer<TSource>.Serialize(encryptThis);
                    stream2.Write(buffer, 0, buffer.Length);
                    stream2.FlushFinalBlock();
                    return stream.ToArray();
                }
            }
        }
        catch
        {
            return null;
        }
    }
    public byte[] GenerateNewIV()
    {
        // Replaces the IV on the shared provider, so later encrypt and decrypt calls use the
        // returned value too.
        this.CryptoProvider.GenerateIV();
        return this.CryptoProvider.IV;
    }
}
