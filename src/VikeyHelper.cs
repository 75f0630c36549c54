/*
 * Converts between hex text and bytes and wraps 3DES in ECB mode with zero padding. Vikey uses
 * GetBytes to turn hex ciphertext read from the key into bytes. Encrypt3DES returns hex, and
 * Decrypt3DES accepts hex through the same helpers.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System;


public class VikeyHelper
{

    private static string ToHexString(byte[] bytes, int length)
    {
        string hexString = string.Empty;
        if (bytes != null)
        {
            StringBuilder strB = new StringBuilder();
            // A length of 0 means the whole array.
            if (length == 0)
            {
                length = bytes.Length;
            }

            for (int i = 0; i < length; i++)
            {
                strB.Append(bytes[i].ToString("X2"));
            }
            hexString = strB.ToString();
        }
        return hexString;
    }

    private static byte HexToByte(string hex)
    {
        byte b = byte.Parse(hex, NumberStyles.HexNumber);
        return b;
    }


    /// <summary>
    /// 16进制字符串转为数值
    /// </summary>
    /// <param name="hexString"></param>
    /// <returns></returns>
    public static byte[] GetBytes(string hexString)
    {
        // Non-hex characters are skipped rather than rejected, and an odd trailing digit is
        // dropped. Example: "0A-F" keeps "0AF", drops the final 'F' and returns {0x0A}.
        int discarded = 0;
        string newString = "";
        foreach (char c in hexString)  //对每个十六进制的数循环遍历
        {
            // Only include valid hexadecimal values
            if (Uri.IsHexDigit(c))
            {
                newString += c;
            }
            else  //数加和
            {
                discarded++;
            }
        }
        // If an odd number of characters was discarded,
        // the string will not be valid hexadecimal (bytes are 2
        // digits each), so truncate the string.
        if (newString.Length % 2 != 0)
        {
            discarded++;
            newString = newString.Substring(0, newString.Length - 1);
        }

        int byteLength = newString.Length / 2;
        byte[] bytes = new byte[byteLength];
        string hex;
        int j = 0;
        // Each output byte consumes two digits, so i steps by one while j steps by two.
        for (int i = 0; i < bytes.Length; i++)
        {
            hex = new String(new Char[] { newString[j], newString[j + 1] }); //以我们这个例子来说就是第一位到第二位了j=0；i=0；j=j+2;i=1;
            bytes[i] = HexToByte(hex);
            j = j + 2;
        }
        return bytes;
    }

    public static string Encrypt3DES(string a_strString, string a_strKey)
    {
        TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
        DES.KeySize = 128;
        // The key is the raw UTF-8 bytes of a_strKey, so its byte length must be one that 3DES
        // accepts (16 or 24).
        DES.Key = UTF8Encoding.UTF8.GetBytes(a_strKey);
        DES.Mode = CipherMode.ECB;
        DES.Padding = PaddingMode.Zeros;

        ICryptoTransform DESEncrypt = DES.CreateEncryptor();
        byte[] Buffer = UTF8Encoding.UTF8.GetBytes(a_strString);

        // Only the first 8 bytes (one block) of the ciphertext are turned into hex, giving 16
        // characters.
        return ToHexString(DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length), 8);
    }
    public static string Decrypt3DES(string strString,  string a_strKey)
    {
        try
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = UTF8Encoding.UTF8.GetBytes(a_strKey);
            DES.Mode = CipherMode.ECB;
            // Zero padding is not stripped on decryption, so decrypted text can end in NUL
            // characters.
            DES.Padding = PaddingMode.Zeros;
            ICryptoTransform DESDecrypt = DES.CreateDecryptor();

            byte[] Buffer = GetBytes(strString);
            byte[] sssss = DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
            return UTF8Encoding.UTF8.GetString(sssss, 0, sssss.Length);
        }
        catch (System.Exception ex)
        {
            // On any exception, the exception's message text is returned in place of plaintext.
            return ex.Message;
        }
    }
}
