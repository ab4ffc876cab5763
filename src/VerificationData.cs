/*
 * Field-only holder for a key URL, signature and salt bytes, a timestamp and error text, with no
 * methods.
 */
using UnityEngine;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public class VerificationData
{
	public string PublicKeyUrl;
	public byte[] Signature;
	public byte[] Salt;
	public ulong Timestamp;
	public string Error;
}
