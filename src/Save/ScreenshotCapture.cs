/*
 * Builds a PNG file by hand with no rendering. A raw greyscale pixel buffer is zlib-compressed,
 * then written after the fixed signature as the IHDR, IDAT and IEND chunks. WriteChunk frames each
 * chunk with its length and a CRC-32 from Crc32. The CRC table is computed on first use and kept
 * in a static field.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Jalmeria.Save
{
    /// <summary>
    /// Writes the preview image of a save. Nothing is rendered here, so the preview is a blank
    /// grey PNG of the requested size.
    /// </summary>
    public class ScreenshotCapture
    {
        private const byte GREY = 0x40;

        private static readonly ScreenshotCapture instance = new ScreenshotCapture();
        public static ScreenshotCapture Instance { get { return instance; } }

        private static uint[] crcTable;

        public void RequestScreenshot(int width, int height, string path)
        {
            // 8-bit greyscale: each row is a filter byte (0, none) followed by one byte per pixel.
            byte[] rows = new byte[(width + 1) * height];
            // Column 0 of each row stays zero as the filter byte. For width 3 and height 2 the
            // buffer is 8 bytes, and pixel (1, 1) sits at index 1 * 4 + 1 = 5.
            for (int y = 0; y < height; y++)
            {
                for (int x = 1; x <= width; x++)
                {
                    rows[y * (width + 1) + x] = GREY;
                }
            }
            MemoryStream compressed = new MemoryStream();
            // The stream is left open and disposed before ToArray, so the last compressed block is
            // flushed into it first.
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(rows, 0, rows.Length);
            }

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            // Bit depth 8. The other four bytes stay zero, which in IHDR means greyscale, the
            // standard compression and filter methods, and no interlacing.
            header[8] = 8;

            using (FileStream file = File.Create(path))
            {
                file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", compressed.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        /// <summary>
        /// A chunk is its length, its type, its data and the CRC-32 of type and data.
        /// </summary>
        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                // Each character of the four-letter type becomes one byte.
                typeAndData[i] = (byte)type[i];
            }
            Array.Copy(data, 0, typeAndData, 4, data.Length);

            // The length counts only the data, while the CRC covers the type and data but not the
            // length.
            byte[] number = new byte[4];
            WriteBigEndian(number, 0, (uint)data.Length);
            stream.Write(number, 0, 4);
            stream.Write(typeAndData, 0, typeAndData.Length);
            WriteBigEndian(number, 0, Crc32(typeAndData));
            stream.Write(number, 0, 4);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc32(byte[] bytes)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    }
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                // Table-driven update, one byte at a time, starting from all ones and inverted at
                // the end.
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
