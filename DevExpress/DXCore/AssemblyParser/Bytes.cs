/*
 * Helpers that turn a stream into a byte array and heap bytes into a string. FromStream copies the
 * stream through a 2048-byte buffer into a MemoryStream until Read returns zero. FromStreamOld
 * fills a growing array instead. StringsHeap uses ToString to convert each of its entries.
 */
using System;
using System.IO;
using DevExpress.DXCore.Common;

namespace DevExpress.DXCore.AssemblyParser
{
    internal static class Bytes
    {
        internal static byte[] FromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            using (MemoryStream ms = new MemoryStream())
            {
                int length = 2048;
                byte[] buffer = new byte[length];
                // Read returning 0 marks the end of the stream, and each pass writes only the
                // count actually read, so a short read adds no stale bytes.
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, length);
                }

                return ms.ToArray();
            }
        }

        internal static byte[] FromStreamOld(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            byte[] result = new byte[32768];
            int position = 0;
            int read;
            while ((read = stream.Read(result, position, result.Length - position)) > 0)
            {
                position += read;
                // When the buffer is exactly full, one extra byte is read to tell the end of the
                // stream from more data, and with none left the full buffer is returned without a
                // copy.
                if (position == result.Length)
                {
                    int nextByte = stream.ReadByte();
                    if (nextByte == -1)
                        return result;

                    // Doubling makes room for the probe byte; for example, 32768 bytes plus one
                    // more grows the array to 65536 with position 32769.
                    Array.Resize(ref result, result.Length * 2);
                    result[position] = (byte)nextByte;
                    position++;
                }
            }
            // The result is trimmed to the bytes actually read.
            return ArrayEx.Copy(result, 0, position);
        }

        internal static string ToString(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            if (bytes.Length == 0)
                return string.Empty;

            // Trailing zeros are dropped and the rest is decoded as UTF-8, the encoding of #Strings.
            byte[] newBytes = ArrayEx.TrimEnd(bytes, b => b == 0);
            return System.Text.Encoding.UTF8.GetString(newBytes);
        }
    }
}
