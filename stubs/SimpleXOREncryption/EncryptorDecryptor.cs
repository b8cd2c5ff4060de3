// Stands in for the SimpleXOREncryption helper: each character is XORed with the character of a
// repeating key, so applying it twice gives back the text. The key is this project's own.
namespace SimpleXOREncryption
{
	public static class EncryptorDecryptor
	{
		private const string kKey = "EchoSaveKey";

		public static string EncryptDecrypt(string text)
		{
			char[] result = new char[text.Length];
			for(int i = 0; i < text.Length; i++)
				result[i] = (char)(text[i] ^ kKey[i % kKey.Length]);
			return new string(result);
		}
	}
}
