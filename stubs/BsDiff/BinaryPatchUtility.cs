// Stand-in for the BsDiff library's BinaryPatchUtility: applies a patch in the bsdiff 4 format ("BSDIFF40" header,
// then bzip2-compressed control, diff and extra blocks) to an old file, writing the new file.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace BsDiff
{
    public static class BinaryPatchUtility
    {
        const long HeaderSize = 32;
        const int Chunk = 64 * 1024;

        /// <summary>Reads the old data from input and writes the patched data to output. openPatchStream must give a new
        /// stream over the whole patch each time it is called (the three blocks are read side by side).</summary>
        public static void Apply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            if (input == null) throw new ArgumentNullException("input");
            if (openPatchStream == null) throw new ArgumentNullException("openPatchStream");
            if (output == null) throw new ArgumentNullException("output");

            long controlLength, diffLength, newSize;
            using (Stream patch = openPatchStream())
            {
                byte[] header = new byte[HeaderSize];
                if (ReadFully(patch, header, 0, header.Length) != header.Length) throw new InvalidOperationException("Corrupt patch: short header.");
                if (header[0] != 'B' || header[1] != 'S' || header[2] != 'D' || header[3] != 'I' || header[4] != 'F' || header[5] != 'F' || header[6] != '4' || header[7] != '0')
                    throw new InvalidOperationException("Corrupt patch: not a BSDIFF40 file.");
                controlLength = ReadInt64(header, 8);
                diffLength = ReadInt64(header, 16);
                newSize = ReadInt64(header, 24);
                if (controlLength < 0 || diffLength < 0 || newSize < 0) throw new InvalidOperationException("Corrupt patch: negative block length.");
            }

            Stream old = input.CanSeek ? input : Buffer(input);
            long oldSize = old.Length;

            using (Stream controlRaw = OpenAt(openPatchStream, HeaderSize))
            using (Stream diffRaw = OpenAt(openPatchStream, HeaderSize + controlLength))
            using (Stream extraRaw = OpenAt(openPatchStream, HeaderSize + controlLength + diffLength))
            using (BZip2InputStream control = new BZip2InputStream(controlRaw))
            using (BZip2InputStream diff = new BZip2InputStream(diffRaw))
            using (BZip2InputStream extra = new BZip2InputStream(extraRaw))
            {
                byte[] ctrl = new byte[24];
                byte[] newData = new byte[Chunk];
                byte[] oldData = new byte[Chunk];
                long oldPos = 0, newPos = 0;
                while (newPos < newSize)
                {
                    if (ReadFully(control, ctrl, 0, 24) != 24) throw new InvalidOperationException("Corrupt patch: control block ends early.");
                    long addLength = ReadInt64(ctrl, 0), copyLength = ReadInt64(ctrl, 8), seek = ReadInt64(ctrl, 16);
                    if (addLength < 0 || copyLength < 0 || newPos + addLength > newSize) throw new InvalidOperationException("Corrupt patch: bad control entry.");

                    // diff block bytes added to the old bytes at oldPos (old bytes outside the old file count as 0)
                    for (long done = 0; done < addLength;)
                    {
                        int n = (int)Math.Min(Chunk, addLength - done);
                        if (ReadFully(diff, newData, 0, n) != n) throw new InvalidOperationException("Corrupt patch: diff block ends early.");
                        long from = oldPos + done;
                        Array.Clear(oldData, 0, n);
                        long lo = Math.Max(from, 0), hi = Math.Min(from + n, oldSize);
                        if (lo < hi)
                        {
                            old.Position = lo;
                            ReadFully(old, oldData, (int)(lo - from), (int)(hi - lo));
                        }
                        for (int i = 0; i < n; i++)
                        {
                            long o = from + i;
                            if (o >= 0 && o < oldSize) newData[i] = (byte)(newData[i] + oldData[i]);
                        }
                        output.Write(newData, 0, n);
                        done += n;
                    }
                    newPos += addLength;
                    oldPos += addLength;

                    if (newPos + copyLength > newSize) throw new InvalidOperationException("Corrupt patch: bad control entry.");
                    // extra block bytes copied as they are
                    for (long done = 0; done < copyLength;)
                    {
                        int n = (int)Math.Min(Chunk, copyLength - done);
                        if (ReadFully(extra, newData, 0, n) != n) throw new InvalidOperationException("Corrupt patch: extra block ends early.");
                        output.Write(newData, 0, n);
                        done += n;
                    }
                    newPos += copyLength;
                    oldPos += seek;
                }
            }
            output.Flush();
        }

        static Stream Buffer(Stream s)
        {
            MemoryStream m = new MemoryStream();
            s.CopyTo(m);
            m.Position = 0;
            return m;
        }

        static Stream OpenAt(Func<Stream> open, long offset)
        {
            Stream s = open();
            // A non-seekable patch stream is read forward to the offset here, whereas the BsDiff
            // library requires a readable, seekable patch stream and throws ArgumentException
            // otherwise.
            if (s.CanSeek) s.Seek(offset, SeekOrigin.Begin);
            else
            {
                byte[] skip = new byte[4096];
                for (long left = offset; left > 0;)
                {
                    int n = s.Read(skip, 0, (int)Math.Min(skip.Length, left));
                    if (n <= 0) throw new InvalidOperationException("Corrupt patch: shorter than its header says.");
                    left -= n;
                }
            }
            return s;
        }

        static int ReadFully(Stream s, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = s.Read(buffer, offset + total, count - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }

        /// <summary>bsdiff's "offtin": eight bytes little-endian magnitude, the top bit of the last byte the sign.</summary>
        static long ReadInt64(byte[] b, int offset)
        {
            long v = b[offset + 7] & 0x7F;
            for (int i = 6; i >= 0; i--) v = (v << 8) | b[offset + i];
            return (b[offset + 7] & 0x80) != 0 ? -v : v;
        }
    }
}
