/*
 * Selects the zlib compression strategy, with Default as the zero value.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionStrategy
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2
	}
}
