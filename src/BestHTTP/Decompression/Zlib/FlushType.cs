/*
 * Flush modes for zlib calls, ordered from None to Finish as values zero to four.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum FlushType
	{
		None = 0,
		Partial = 1,
		Sync = 2,
		Full = 3,
		Finish = 4
	}
}
