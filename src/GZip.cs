using System.IO;
using System.IO.Compression;

/// <summary>
/// Byte helpers for the asset bundle files: a light XOR mask and gzip unpacking.
/// </summary>
public static class GZip
{
	/// <summary>
	/// XORs data with a key table of keyLength bytes drawn from seed (a linear congruential
	/// generator), so the same call both masks and unmasks. Returns a new array.
	/// </summary>
	public static byte[] SimpleCrypt(byte[] data, int seed, int keyLength)
	{
		if (null == data)
			return null;
		if (keyLength <= 0)
			keyLength = 256;

		byte[] key = new byte[keyLength];
		uint state = (uint)seed;
		for (int i = 0; i < keyLength; ++i)
		{
			state = state * 1103515245u + 12345u;
			key[i] = (byte)(state >> 16);
		}

		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; ++i)
		{
			result[i] = (byte)(data[i] ^ key[i % keyLength]);
		}
		return result;
	}

	/// <summary>
	/// Unpacks gzip data.
	/// </summary>
	public static byte[] UncompressBuffer(byte[] data)
	{
		if (null == data)
			return null;

		using (MemoryStream msIn = new MemoryStream(data))
		using (GZipStream gz = new GZipStream(msIn, CompressionMode.Decompress))
		using (MemoryStream msOut = new MemoryStream())
		{
			gz.CopyTo(msOut);
			return msOut.ToArray();
		}
	}
}
