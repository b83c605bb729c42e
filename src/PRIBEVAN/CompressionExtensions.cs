/*
 * Encodes strings as base64 text of gzip-compressed UTF-8, and turns strings into memory streams
 * and back. The encoded form is a 4-byte length of the uncompressed bytes followed by the gzip
 * data. DecompressUTF8 relies on that prefix to size its output buffer.
 */
using System;
using System.IO;
using Unity.IO.Compression;

namespace PRIBEVAN
{
    public static class CompressionExtensions
    {
        public static string CompressUTF8(this string text)
        {
            if ( string.IsNullOrEmpty( text ) )
            {
                // Empty or null input gives an empty string, and DecompressUTF8 maps that back to
                // an empty string.
                return "";
            }
            
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(text);

            var memoryStream = new MemoryStream();
            // leaveOpen is true so the memory stream stays usable, and disposing the gzip stream
            // flushes its last block before the bytes are read back.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            // Rewinds so the whole compressed content is copied into an array of exactly that
            // size.
            memoryStream.Position = 0;

            var compressed = new byte[memoryStream.Length];

            memoryStream.Read(compressed, 0, compressed.Length);

            var gZipBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gZipBuffer, 4, compressed.Length);
            // The prefix uses BitConverter's native byte order: for "abc", bytes 0 to 3 hold 3 and
            // the gzip data starts at offset 4.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);

            return System.Convert.ToBase64String(gZipBuffer);
        }

        public static string DecompressUTF8(this string compressedText)
        {
            if ( string.IsNullOrEmpty( compressedText ) )
            {
                return "";
            }

            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                // Only the gzip part goes into the stream, skipping the 4 prefix bytes.
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than asked, so the loop runs until the buffer is
                    // full or the stream ends; any unfilled bytes stay zero.
                    while (offset < buffer.Length && (read = gZipStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
        
        /// <summary>
        /// Create a stream to pass to the async operation
        /// </summary>
        public static MemoryStream GetUTF8Stream(string contents)
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(contents));
        }
        
        public static string GetTextFromStream(Stream stream)
        {
            return new StreamReader(stream).ReadToEnd();
        }

    }
}
