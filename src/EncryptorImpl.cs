/*
 * Encrypts strings with Rijndael in ECB mode under a fixed key, the UTF-8 bytes of a constant
 * string, and returns Base64 text; Decrypt undoes these steps in reverse order.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class EncryptorImpl : Encryptor
{
	private byte[] keyArray = UTF8Encoding.UTF8.GetBytes("PLACEHOLDER-KEY-0123456789ABCDEF");

    public string Encrypt(string toEncrypt)
    {
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

		// A new cipher object is made on each call; key, mode and PKCS7 padding must match in both
		// methods for a round trip to work.
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();

        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public string Decrypt(string toDecrypt)
    {
        // Input that is not valid Base64 throws a FormatException before any decryption happens.
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

		RijndaelManaged rDel = new RijndaelManaged();
	    rDel.Key = keyArray;
	    rDel.Mode = CipherMode.ECB;
	    rDel.Padding = PaddingMode.PKCS7;

	    ICryptoTransform cTransform = rDel.CreateDecryptor();

	    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

	    return UTF8Encoding.UTF8.GetString(resultArray);
    }
}
