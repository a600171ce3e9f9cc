/*
 * Stores key-value data through the JSON base class, but scrambles the serialized text with ROT47
 * and keeps a SHA-1 digest of the important keys. Setting or deleting one of those keys recomputes
 * the digest under "hash_key". ValidateStorage later compares that stored digest with one computed
 * from the current values.
 */
using UnityEngine;
using System.Collections;
using System;

public class ROTSecuredLocalStorage : JSONLocalStorage
{
    public override void SetString(string key, string value)
    {
        base.SetString(key, value);

        // Only keys in IMPORTANT_KEYS refresh the digest; other writes leave it as it was.
        if (Util.Contains(LocalStorageKeys.IMPORTANT_KEYS, key) == true)
        {
            SaveWithHash();
        }
    }

    protected override string Serialize(System.Collections.Generic.IDictionary<string, object> data)
    {
        // ROT47 is its own inverse, so Deserialize undoes this by applying the same rotation.
        return ROT47(base.Serialize(data));
    }

    protected override void Deserialize(string data)
    {
        base.Deserialize(ROT47(data));
    }

    public override bool ValidateStorage()
    {
        string hash = GetString("hash_key");
        string data = GetSerializedDataForHash();
        string calculatedValue = Util.SHA1Encode(data);
        if (hash != calculatedValue)
        {
            Debug.LogError("*** [Secured Storage] ERROR - Hash Mismatch ***");
            return false;
        }
        return true;
    }

    public override void SaveWithHash()
    {
        string data = GetSerializedDataForHash();
        string hash = Util.SHA1Encode(data);
        // Written through base.SetString, so storing the digest does not re-enter this class's
        // digest refresh.
        base.SetString("hash_key", hash);
    }

    public override void DeleteKey(string key)
    {
        base.DeleteKey(key);
        if (Util.Contains(LocalStorageKeys.IMPORTANT_KEYS, key) == true)
        {
            SaveWithHash();
        }
    }

    public string GetSerializedDataForHash()
    {
        string[] data = new string[LocalStorageKeys.IMPORTANT_KEYS.Length];
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = GetString(LocalStorageKeys.IMPORTANT_KEYS[i]);
        }
        // Values are joined in IMPORTANT_KEYS order, so reordering that array changes the digest
        // and fails validation of data already saved.
        return string.Join(SEPARATOR.ToString(), data);
    }

    public static string Encode(string value)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
        ROT47(bytes);
        return Convert.ToBase64String(bytes);
    }

    public static string Decode(string value)
    {
        byte[] bytes = Convert.FromBase64String(value);
        ROT47(bytes);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    protected static string ROT47(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int ascii = chars[i];
                if (ascii >= 33 && ascii <= 126)
                {
                    // Rotates printable ASCII 33..126 by 47 within a 94-wide range: '!' (33) gives
                    // 33 + 47 % 94 = 80 'P', and 'P' gives 33 + 94 % 94 = 33 '!'.
                    chars[i] = (char)(33 + (ascii + 14) % 94);
                }
                else
                {
                    chars[i] = (char)ascii;
                }
            }
            return new string(chars);
        }
        return value;
    }

    protected static void ROT47(byte[] value)
    {
        for (int i = 0; i < value.Length; i++)
        {
            byte ascii = value[i];
            if (ascii >= 33 && ascii <= 126)
            {
                // Same rotation done in place on UTF-8 bytes; multibyte sequences use bytes of 128
                // and above, so they pass through unchanged.
                value[i] = (byte)(33 + (ascii + 14) % 94);
            }
            else
            {
                value[i] = ascii;
            }
        }
    }
}
