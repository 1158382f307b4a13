/*
 * Internal result states of a compression step, explicitly numbered from zero to three.
 */
namespace BestHTTP.Decompression.Zlib
{
	enum BlockState
	{
		NeedMore = 0, // block not completed, need more input or more output
		BlockDone = 1, // block flush performed
		FinishStarted = 2,
		FinishDone = 3 // finish done, accept no more input or output
	};
}
