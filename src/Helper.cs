/*
 * Save and remote-config text helpers: Serialize/Deserialize go through JsonUtility, and
 * Encrypt/Decrypt turn text into Base64 AES ciphertext and back. The key is derived in code, and
 * each ciphertext carries its own random IV in front, so Decrypt(Encrypt(s)) == s.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Helper
{
    static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("DalraVo.Snake.SaveKey"));

    public static string Serialize<T>(T toSerialize)
    {
        return JsonUtility.ToJson(toSerialize);
    }

    public static T Deserialize<T>(string toDeserialize)
    {
        return JsonUtility.FromJson<T>(toDeserialize);
    }

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string Decrypt(string encryptedText)
    {
        byte[] data = Convert.FromBase64String(encryptedText);
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = new byte[aes.BlockSize / 8];
            Array.Copy(data, iv, iv.Length);
            aes.IV = iv;
            byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
