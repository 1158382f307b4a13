/*
 * Internal deflate modes Store, Fast and Slow, fixed at zero to two.
 */
namespace BestHTTP.Decompression.Zlib
{
	enum DeflateFlavor
	{
		Store = 0,
		Fast = 1,
		Slow = 2
	};
}
