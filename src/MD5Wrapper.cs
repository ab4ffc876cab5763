using System;
using System.Text;
using System.Security.Cryptography;

public static class MD5Wrapper
{
	// Returns the MD5 hash of the string as 32 hexadecimal characters.
	public static string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
			
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
			
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
			
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Convert.ToString in base 16 drops a leading zero, so each byte is padded to exactly
			// two lowercase hex digits.
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
			
		return hashString.PadLeft(32, '0');
	}
}
