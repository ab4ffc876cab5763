/*
 * Encrypts and decrypts strings with Rijndael using the UTF-8 bytes of a key; EncryptString
 * creates a random IV on each call and returns it as Base64 through its out parameter, and
 * DecryptString needs that same key and IV string. Ciphertext travels as Base64 text. Plaintext is
 * space-padded up to a multiple of 16 bytes before encryption, and decryption strips no padding.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Can be use to Encrypt/Decrypt strings
/// </summary>
public static class Cryptography
{

    /// <summary>
    /// Encrypt a string
    /// </summary>
    public static string EncryptString( string plainText, string key, out string IV )
    {
        // An empty string throws ArgumentNullException too, not ArgumentException.
        if ( plainText == null || plainText.Length <= 0 )
            throw new ArgumentNullException( "plainText" );

        //So there are no problems with UTF8 counts char as one byte
        //but aes has 16 bytes blocks.
        int padLength = ( (int)Math.Ceiling( ( Encoding.UTF8.GetByteCount( plainText ) ) / ( (float)16 ) ) * 16 );
        // Example: "hello" is 5 UTF-8 bytes, Ceiling(5/16) is 1, so it becomes "hello" plus 11
        // spaces, 16 chars. PadRight counts chars, which equal the byte count only for single-byte
        // characters.
        plainText = plainText.PadRight( padLength, ' ' );


        using ( RijndaelManaged myRijndael = new RijndaelManaged() )
        {

            myRijndael.Padding = PaddingMode.Zeros;
            // The UTF-8 bytes of key must be 16, 24 or 32 long, or setting Key throws.
            myRijndael.Key = Encoding.UTF8.GetBytes( key );
            myRijndael.GenerateIV();
            IV = Convert.ToBase64String( myRijndael.IV );

            ICryptoTransform encryptor = myRijndael.CreateEncryptor();
            using ( MemoryStream msEncrypt = new MemoryStream() )
            {
                using ( CryptoStream csEncrypt = new CryptoStream( msEncrypt, encryptor, CryptoStreamMode.Write ) )
                {
                    using ( StreamWriter writerEncrypt = new StreamWriter( csEncrypt ) )
                    {
                        writerEncrypt.Write( plainText );
                    }
                }
                // ToArray runs after the CryptoStream's using block has closed it, which writes
                // the final block; reading the MemoryStream inside that block could miss it.
                return Convert.ToBase64String( msEncrypt.ToArray() );
            }
        }
    }

    /// <summary>
    /// Decrypts a string
    /// </summary>
    public static string DecryptString( string cipherText, string key, string IV )
    {

        if ( cipherText == null )
            throw new ArgumentNullException( "cipherText" );

        if ( cipherText.Length <= 0 )
            throw new ArgumentException( "cipherText can't be empty", "cipherText" );

        if ( key == null )
            throw new ArgumentNullException( "key" );

        if ( key.Length <= 0 )
            throw new ArgumentException( "key can't be empty", "key" );

        // With no padding removed, the text comes back with the trailing spaces EncryptString
        // added; callers trim it if needed. The decoded ciphertext must be a whole number of
        // 16-byte blocks.
        using ( RijndaelManaged myRijndael = new RijndaelManaged() { Padding = PaddingMode.None } )
        {

            // IV is not checked above; it must be the Base64 string EncryptString returned for
            // this ciphertext.
            using ( ICryptoTransform decryptor = myRijndael.CreateDecryptor( Encoding.UTF8.GetBytes( key ), Convert.FromBase64String( IV ) ) )
            {
                using ( MemoryStream msDecrypt = new MemoryStream( Convert.FromBase64String( cipherText ) ) )
                {
                    using ( CryptoStream csDecrypt = new CryptoStream( msDecrypt, decryptor, CryptoStreamMode.Read ) )
                    {
                        using ( StreamReader readerDecrypt = new StreamReader( csDecrypt ) )
                        {
                            return readerDecrypt.ReadToEnd();
                        }
                    }

                }
            }
        }
    }
}
