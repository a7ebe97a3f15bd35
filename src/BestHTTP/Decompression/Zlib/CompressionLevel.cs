namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// The compression level #to be used when using a ZlibCodec
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// None level for compression.
        /// </summary>
        None            = Level0,

        /// <summary>
        /// None level for compression.
        /// </summary>
        Level0          = 0,


        /// <summary>
        /// The "best speed" level for compression. <see cref="http://msdn.microsoft.com/en-us/library/xk0s05wy.aspx">The .NET documentation</see> includes some results from one test with a mix of file types, return different trade-offs for times and ratios.
        /// </summary>
        BestSpeed       = Level1,

        /// <summary>
        /// The "best speed" level for compression.
        /// </summary>
        Level1          = 1,

        /// <summary>
        /// Level 2 compression level.
        /// </summary>
        Level2          = 2,

        /// <summary>
        /// Level 3 compression level.
        /// </summary>
        Level3          = 3,

        /// <summary>
        /// Level 4 compression level.
        /// </summary>
        Level4          = 4,

        /// <summary>
        /// Level 5 compression level.
        /// </summary>
        Level5          = 5,


        /// <summary>
        /// The <c>Default</c> level for compression. <see cref="http://msdn.microsoft.com/en-us/library/xk0s05wy.aspx">The .NET documentation</see> includes some results from one test with a mix of file types, return different trade-offs for times and ratios.
        /// </summary>
        Default         = Level6,

        /// <summary>
        /// Level 6 compression level.
        /// </summary>
        Level6          = 6,

        /// <summary>
        /// Level 7 compression level.
        /// </summary>
        Level7          = 7,

        /// <summary>
        /// Level 8 compression level.
        /// </summary>
        Level8          = 8,


        /// <summary>
        /// The "best compression" level for compression. <see cref="http://msdn.microsoft.com/en-us/library/xk0s05wy.aspx">The .NET documentation</see> includes some results from one test with a mix of file types, return different trade-offs for times and ratios.
        /// </summary>
        BestCompression = Level9,

        /// <summary>
        /// Level 9 compression level.
        /// </summary>
        Level9          = 9
    }
}
