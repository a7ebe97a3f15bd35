/*
 * Names three internal deflate modes: store, fast and slow.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum DeflateFlavor
    {
        Store, Fast, Slow
    }
}
