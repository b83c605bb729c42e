/*
 * Compression direction, plus block types numbered 0 to 2 as in DEFLATE.
 */
namespace Unity.IO.Compression
{
    public enum CompressionMode
	{
		Decompress,
		Compress,
	}

    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2,
    }
}
