/*
 * Static helpers that wrap the .NET RSA and Rijndael providers and turn their results into text.
 * The RSA methods take either raw key components or a base64-encoded RSAKeyValue XML key, and they
 * use PKCS#1 v1.5 padding. The AES methods use 128-bit blocks in CBC mode with PKCS7 padding, a
 * key made from the UTF-8 bytes of the key string, and a fixed IV. Each decrypt method therefore
 * reverses its matching encrypt method only when given the same key string.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class GCrypt
{
	public GCrypt()
	{
	}

	//e, n : public
	//<return> hex : 보낼 id 또는 pwd
	public static string	RSAEncrypt(byte[] szValue, byte[] e, byte[] n)
	{
		// Only the exponent and modulus are imported, so this provider holds a public key that can
		// encrypt but not decrypt.
		RSACryptoServiceProvider RSA 	= new RSACryptoServiceProvider();
		RSAParameters RSAKeyInfo 		= new RSAParameters();

		RSAKeyInfo.Exponent				= e;
		RSAKeyInfo.Modulus				= n;
		RSA.ImportParameters(RSAKeyInfo);

		// The false flag selects PKCS#1 v1.5 padding, which limits the input to the modulus length
		// minus 11 bytes, e.g. 117 bytes for a 1024-bit key. The ciphertext is as long as the
		// modulus.
		byte[] results 	= RSA.Encrypt(szValue, false);
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Each byte becomes two lowercase hex digits, e.g. 0x0A gives 0a, so a 128-byte result
		// yields 256 characters.
		for (int i = 0; i < results.Length; i++)
		{
			sb.Append(results[i].ToString("x2"));
		}
		return sb.ToString();
	}

	//sPubKey : RSA_PUB.key에 저장되어 있으며 서버와 동일	※ base64로 인코딩된 RSAKeyValue XML 형식
	//<return> base64 : 보낼 id 또는 pwd
	public static string	RSAEncrypt(string sValue, string sPubKey)
	{
		// The key string is decoded twice, first from base64 to bytes and then from those bytes as
		// UTF-8 text. That text must be RSAKeyValue XML for FromXmlString.
		byte[] data_from_64 = System.Convert.FromBase64String(sPubKey);
		sPubKey = new System.Text.UTF8Encoding().GetString(data_from_64);
		
		RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

		RSA.FromXmlString(sPubKey);
		byte[] szValue = new System.Text.UTF8Encoding().GetBytes(sValue);
		byte[] results = RSA.Encrypt(szValue, false);
		
		// This overload returns base64 rather than the hex of the byte-array overload, and
		// RSADecrypt(string, string) expects exactly this form.
		return Convert.ToBase64String(results);
	}

	//<return> base64 : 복호화된 값
	public static string	RSADecrypt(byte[] szValue, byte[] e, byte[] n, byte[] d, byte[] p, byte[] q, byte[] dmp, byte[] dmq, byte[] coeff)
	{
		RSACryptoServiceProvider RSA 	= new RSACryptoServiceProvider();
		RSAParameters RSAKeyInfo 		= new RSAParameters();

		// The parameters dmp, dmq and coeff fill DP, DQ and InverseQ, and all eight components
		// must come from one key pair for Decrypt to recover the plaintext.
		RSAKeyInfo.Exponent				= e;
		RSAKeyInfo.Modulus				= n;
		RSAKeyInfo.D					= d;
		RSAKeyInfo.P					= p;
		RSAKeyInfo.Q					= q;
		RSAKeyInfo.DP					= dmp;
		RSAKeyInfo.DQ					= dmq;
		RSAKeyInfo.InverseQ				= coeff;
		RSA.ImportParameters(RSAKeyInfo);

		byte[] results 	= RSA.Decrypt(szValue, false);
		// The plaintext bytes come back base64-encoded, not as text, so the caller has to decode
		// them.
		return Convert.ToBase64String(results);
	}

	//sPrvKey : base64로 인코딩된 RSAKeyValue XML 형식의 개인키
	//<return> UTF8 문자열 : 복호화된 값
	public static string	RSADecrypt(string sValue, string sPrvKey)
	{
		byte[] data_from_64 = System.Convert.FromBase64String(sPrvKey);
		sPrvKey = new System.Text.UTF8Encoding().GetString(data_from_64);
		
		RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
		RSA.FromXmlString(sPrvKey);
		// The input must be the base64 ciphertext that RSAEncrypt(string, string) produces.
		byte[] szValue 			= Convert.FromBase64String(sValue);
		byte[] results 			= RSA.Decrypt(szValue, false);
		
		// The plaintext is read as UTF-8, the same encoding RSAEncrypt(string, string) used for
		// the input.
		string str = new System.Text.UTF8Encoding().GetString(results, 0, results.Length);
		
		return str;
	}

	//input과 key에 사용한 캐릭터는 고정이 된 것이 아니라, 16bit 배수이다. 따라서, 128, 192, 256을 사용할 수 있음.
	public static string	AES_encrypt(string Input, string key)
	{
		// Empty input is returned unchanged without encryption, whereas AES_decrypt turns empty
		// input into null.
		if (Input.Length == 0) return Input;
		RijndaelManaged aes 	= new RijndaelManaged();
		aes.KeySize 			= 256; // 128 //불완전. 데이터 블럭에 대한 시드 사이즈 조절을 해주게 됨.
		aes.BlockSize 			= 128; // 128 //fixed, 
		aes.Mode 				= CipherMode.CBC; // CBC, OFB, CFB,
		aes.Padding 			= PaddingMode.PKCS7;	// ANSIX923, ISO10126, None, PKCS7, Zeros
		// Assigning Key resets KeySize to the length of these bytes. A 16-, 24- or 32-byte UTF-8
		// key gives AES-128, -192 or -256, and any other length throws.
		aes.Key 				= System.Text.Encoding.UTF8.GetBytes(key);
		aes.IV 					= new byte[16];
		
		ICryptoTransform crypto = aes.CreateEncryptor(aes.Key, aes.IV);
		byte[] encrypted = null;
		
		//Encrypt
		using (MemoryStream memoryStream = new MemoryStream())
        {
             // The CryptoStream must be disposed before ToArray, because disposing writes the
             // final padded block that would otherwise be missing from the output.
             using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypto, CryptoStreamMode.Write))
             {
				 byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Input);
				 cryptoStream.Write(bytes, 0, bytes.Length);
             }
             encrypted = memoryStream.ToArray();
        }
		// PKCS7 always adds padding, so the ciphertext is the input length rounded up to the next
		// multiple of 16. For example, 5 bytes give 16 (24 base64 characters) and 16 bytes give 32
		// (44 characters).
		string Output 		= Convert.ToBase64String(encrypted);

		aes					= null;
		return Output;
	}

	//input과 key에 사용한 캐릭터는 고정이 된 것이 아니라, 16bit 배수이다. 따라서, 128, 192, 256을 사용할 수 있음.
	public static byte[] AES_encrypt(byte[] Input, string key)
	{
		// This uses the same settings as the string overload but returns raw ciphertext bytes. It
		// has no empty-input shortcut, so an empty array still yields one 16-byte padding block.
		RijndaelManaged aes 	= new RijndaelManaged();
		aes.KeySize 			= 256; // 128//불완전. 데이터 블럭에 대한 시드 사이즈 조절을 해주게 됨.
		aes.BlockSize 			= 128; // 128//fixed, 
		aes.Mode 				= CipherMode.CBC; // CBC, OFB, CFB,
		aes.Padding 			= PaddingMode.PKCS7;	// ANSIX923, ISO10126, None, PKCS7, Zeros
		aes.Key 				= System.Text.Encoding.UTF8.GetBytes(key);
		aes.IV 					= new byte[16];
		
		ICryptoTransform crypto = aes.CreateEncryptor(aes.Key, aes.IV);
		byte[] encrypted = null;
		
		//Encrypt
		using (MemoryStream memoryStream = new MemoryStream())
        {
             using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypto, CryptoStreamMode.Write))
             {
				 byte[] bytes = Input;
				 cryptoStream.Write(bytes, 0, bytes.Length);
             }
             encrypted = memoryStream.ToArray();
        }
		aes					= null;
		return encrypted; 
	}

	public static string	AES_decrypt(string Input, string key)
	{
		// Null or empty input gives null rather than an empty string.
		if (string.IsNullOrEmpty(Input)) return null;
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256; // 128//불완전. 데이터 블럭에 대한 시드 사이즈 조절을 해주게 됨.
		aes.BlockSize = 128; // 128//fixed, 
		aes.Mode = CipherMode.CBC; // CBC, OFB, CFB,
		aes.Padding = PaddingMode.PKCS7;	// ANSIX923, ISO10126, None, PKCS7, Zeros
		aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
		
		// The parameterless CreateDecryptor uses the Key and IV set just above, which are the same
		// values the encryptor used.
		ICryptoTransform crypto = aes.CreateDecryptor();
		byte[] decrypted = null;
		//Decrypt
		using (MemoryStream memoryStream = new MemoryStream())
        {
             using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypto, CryptoStreamMode.Write))
             {
				 byte[] bytes = Convert.FromBase64String(Input);
				 cryptoStream.Write(bytes, 0, bytes.Length);
             }
             // Disposing the CryptoStream first processes the final block and strips its PKCS7
             // padding before the bytes are collected.
             decrypted = memoryStream.ToArray();
        }
		
		string Output = System.Text.Encoding.UTF8.GetString(decrypted);
		aes = null;
		return Output;

	}
	
	/// <summary>
	/// Reverses the byte-array AES_encrypt when given the same key string, and returns the
	/// plaintext bytes.
	/// </summary>
	public static byte[] AES_decrypt(byte[] Input, string key)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256; // 128//불완전. 데이터 블럭에 대한 시드 사이즈 조절을 해주게 됨.
		aes.BlockSize = 128; // 128//fixed, 
		aes.Mode = CipherMode.CBC; // CBC, OFB, CFB,
		aes.Padding = PaddingMode.PKCS7;	// ANSIX923, ISO10126, None, PKCS7, Zeros
		aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
		
		ICryptoTransform crypto = aes.CreateDecryptor();
		byte[] decrypted = null;
		//Decrypt
		using (MemoryStream memoryStream = new MemoryStream())
        {
             using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypto, CryptoStreamMode.Write))
             {
				 byte[] bytes = Input;
				 cryptoStream.Write(bytes, 0, bytes.Length);
             }
             decrypted = memoryStream.ToArray();
        }
		
		aes = null;
		return decrypted;
	}
}
