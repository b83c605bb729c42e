// The vendored Unity.IO.Compression copy lacks its GZipStream: this one hands the work on to
// System.IO.Compression.GZipStream (same gzip format), taking this folder's CompressionMode.
using System;
using System.IO;

namespace Unity.IO.Compression
{
    public class GZipStream : Stream
    {
        /// <summary>
        /// The wrapped System stream does all the gzip work and holds all of the compression state;
        /// every read, write and flush here passes straight to it.
        /// </summary>
        readonly System.IO.Compression.GZipStream inner;

        public GZipStream(Stream stream, CompressionMode mode) : this(stream, mode, false) { }

        /// <summary>
        /// With leaveOpen true, disposing this stream leaves the given stream open for its owner to
        /// keep using.
        /// </summary>
        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // Any mode value other than Compress, including one outside the enum, maps to
            // Decompress.
            var systemMode = mode == CompressionMode.Compress
                ? System.IO.Compression.CompressionMode.Compress
                : System.IO.Compression.CompressionMode.Decompress;
            inner = new System.IO.Compression.GZipStream(stream, systemMode, leaveOpen);
        }

        public Stream BaseStream { get { return inner.BaseStream; } }
        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        /// <summary>
        /// Gzip data only runs forward, so Length, Position, Seek and SetLength all throw
        /// NotSupportedException.
        /// </summary>
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        public override void Flush() { inner.Flush(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        /// <summary>
        /// The finally makes the base disposal run even when disposing the inner stream throws, for
        /// example while it writes the closing gzip data.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try { if (disposing) inner.Dispose(); }
            finally { base.Dispose(disposing); }
        }
    }
}
