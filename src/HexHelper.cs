/*
 * Converts between hex strings and byte arrays, two digits per byte, high digit first.
 */
using System;

public class HexHelper{
    /// <summary>
    /// Example: "1F" becomes one byte, 1 * 16 + 15 = 31. A string of odd length throws
    /// ArgumentException.
    /// </summary>
    public static byte[] HexStringToByteArray(string hex)
    {
        if (hex.Length % 2 != 0)
        {
            throw new ArgumentException("hex string must contain an even number of digits");
        }
        
        byte[] bytes = new byte[hex.Length >> 1];
        for (int i = 0; i < hex.Length >> 1;  i++)
        {
            bytes[i] = (byte)((GetHexValue(hex[i << 1]) << 4) + (GetHexValue(hex[(i << 1) + 1])));
        }

        return bytes;
    }

    /// <summary>
    /// Works on character codes: below 58 subtract 48 ('0'–'9'), below 97 subtract 55 ('A'–'F' to
    /// 10–15), otherwise subtract 87 ('a'–'f'). Other characters are not rejected.
    /// </summary>
    private static int GetHexValue(char hex)
    {
        int value = (int)hex;
        return value - (value < 58 ? 48 : (value < 97 ? 55 : 87));
    }

    /// <summary>
    /// Produces upper-case digits, since 10 + 0x37 is 'A'; 0xAB becomes "AB".
    /// </summary>
    public static string ToHexString(byte[] bytes)
    {
        char[] hex = new char[bytes.Length * 2];
        for (int i = 0; i < bytes.Length; i++) {
            var b = (byte)(bytes[i] >> 4);
            hex[i * 2] = (char) (b > 9? b + 0x37: b + 0x30);
            b = (byte)(bytes[i] & 0xF);
            hex[i * 2 + 1] = (char) (b > 9? b + 0x37: b + 0x30);
        }

        return new string(hex);
    }
}
