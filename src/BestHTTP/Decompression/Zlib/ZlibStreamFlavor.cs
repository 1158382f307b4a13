/*
 * Internal stream format kinds whose values are explicit and distinct, and do not start at zero.
 */
namespace BestHTTP.Decompression.Zlib
{
    enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
