/*
 * Direction of a zlib stream: Compress is zero and Decompress is one.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress = 0,
		Decompress = 1
	}
}
