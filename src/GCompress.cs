using System.IO;
using System.IO.Compression;

/// <summary>
/// Packs the room data sent through Photon (RPC and room properties): Encoding deflates,
/// Decoding inflates.
/// </summary>
public static class GCompress
{
	public static byte[] Encoding(byte[] data)
	{
		if (null == data)
			return null;

		using (MemoryStream msOut = new MemoryStream())
		{
			using (DeflateStream ds = new DeflateStream(msOut, CompressionLevel.Fastest, true))
			{
				ds.Write(data, 0, data.Length);
			}
			return msOut.ToArray();
		}
	}

	public static byte[] Decoding(byte[] data)
	{
		if (null == data)
			return null;

		using (MemoryStream msIn = new MemoryStream(data))
		using (DeflateStream ds = new DeflateStream(msIn, CompressionMode.Decompress))
		using (MemoryStream msOut = new MemoryStream())
		{
			ds.CopyTo(msOut);
			return msOut.ToArray();
		}
	}
}
