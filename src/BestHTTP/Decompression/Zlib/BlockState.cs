namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// Only values 0 to 3 are defined; NeedMore is the default 0.
    /// </summary>
    enum BlockState
    {
        /// <summary>
        /// Chunk has no more data
        /// </summary>
        NeedMore = 0,

        /// <summary>
        ///  Chunk is done
        /// </summary>
        BlockDone = 1,

        /// <summary>
        /// Chunk is finished but not completed
        /// </summary>
        FinishStarted = 2,

        /// <summary>
        /// Chunk is done
        /// </summary>
        FinishDone = 3,
    }
}
