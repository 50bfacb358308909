using System.IO;
using System.IO.Compression;

namespace Live_BG
{
    /// <summary>
    /// Reads a gzip-compressed stream as its inflated bytes.
    /// </summary>
    public class GZipDecompressor : GZipStream
    {
        public GZipDecompressor(Stream compressed) : base(compressed, CompressionMode.Decompress) { }
    }
}
