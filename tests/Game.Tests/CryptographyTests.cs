/*
 * Checks that an encrypted string decrypts back to its text under a fixed key and the IV it
 * returned.
 */
using Xunit;

public class CryptographyTests
{
	const string Key = "0123456789abcdef0123456789abcdef";

	[Fact]
	public void EncryptedStringDecryptsToTheSpacePaddedText()
	{
		string iv;
		var cipher = Cryptography.EncryptString("1234<id>player-7</id>", Key, out iv);

		Assert.NotEqual("1234<id>player-7</id>", cipher);
		var plain = Cryptography.DecryptString(cipher, Key, iv);
		// The 21-character text comes back as 32 characters padded with spaces, so TrimEnd
		// restores the original.
		Assert.Equal(32, plain.Length);
		Assert.Equal("1234<id>player-7</id>", plain.TrimEnd());
	}
}
