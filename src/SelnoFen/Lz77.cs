/*
 * Packs and unpacks byte arrays in an LZ77 format with a four-byte header: 0x10, then the unpacked
 * size as 24-bit little-endian. The body is made of groups, each one flag byte followed by eight
 * tokens, with the flag read from its top bit down. A clear bit means one literal byte, and a set
 * bit means a two-byte big-endian reference. Its high nibble is length minus 3 and its low 12 bits
 * are distance minus 1. Compress builds groups from search_comp's tokens, then trims its buffer
 * using LZ77len, which walks the format like Decompress but counts input bytes.
 */
using System;

namespace SelnoFen
{
    public static class Lz77
    {
        public static byte[] Decompress(byte[] src)
        {
            long len;
            int i, j;
            if (src.Length < 4) return null;
            // The size comes from bytes 1 to 3; with 0 the loop is skipped and an empty array
            // results.
            int size = src[1] | (src[2] << 8) | (src[3] << 16);
            byte[] dest = new byte[size];
            int srcPos = 4;
            int destPos = 0;
            int copyLen;
            long opos;
            len = size;
            while (len > 0)
            {
                if (srcPos >= src.Length) return null;
                byte flags = src[srcPos++];
                for (i = 0; i <= 7; i++)
                {
                    if ((flags & 0x80) != 0)
                    {
                        if (srcPos + 1 >= src.Length) return null;
                        // Example: tmp 0x2003 gives copyLen 2+3 = 5 and a source 3+1 = 4 bytes
                        // back.
                        int tmp = (src[srcPos++] * 256 | src[srcPos++]);
                        copyLen = (tmp >> 12) + 3;
                        if ((opos = destPos - (tmp & 0xFFF) - 1) < 0) return null;
                        // Copying one byte at a time lets the source overlap bytes being written,
                        // so distance 1 with length 5 repeats the last byte five times.
                        for (j = 0; j <= copyLen - 1; j++)
                        {
                            dest[destPos++] = dest[opos++];
                            // Stops mid-group once the size is reached, so padding bits after the
                            // last token are never read.
                            if (--len == 0)
                                return dest;
                        }
                    }
                    else
                    {
                        if (srcPos >= src.Length) return null;
                        dest[destPos++] = src[srcPos++];
                        if (--len == 0)
                            return dest;
                    }
                    flags = (byte)((flags << 1) & 0xFF);
                }
            }
            return dest;
        }
        public static byte[] Compress(byte[] src)
        {
            byte[] dest = new byte[src.Length * 2 + 4];
            int srcPos = 0;
            // destPos marks the current group's flag byte, and i is the offset past it where the
            // next token byte goes.
            int destPos = 4;
            dest[0] = 0x10;
            dest[1] = (byte)(src.Length & 0xff);
            dest[2] = (byte)((src.Length & 0xff00) >> 8);
            dest[3] = (byte)((src.Length & 0xff0000) >> 16);
            int mask = 0;
            int sub;
            int k = 0;
            int i = 1;
            for(;;)
            {
                // Shifting on every pass leaves the first token's bit in 0x80 after eight passes,
                // the order Decompress reads; passes after the input ends add zero bits.
                mask <<= 1;
                if (srcPos < src.Length)
                {
                    sub = search_comp(src, srcPos);
                    if (sub == 0)
                    {
                        dest[destPos + i++] = src[srcPos++];
                    }
                    else
                    {
                        dest[destPos + i++] = (byte)((sub >> 8) & 0xff);
                        dest[destPos + i++] = (byte)((sub     ) & 0xff);
                        srcPos += (sub >> 12) + 3;
                        mask |= 1;
                    }
                }
                if (++k == 8)
                {
                    dest[destPos] = (byte)mask;
                    destPos += i;
                    i = (srcPos < src.Length) ? 1 : 0;
                    mask = 0;
                    k = 0;
                }
                // Leaves only at a group boundary, so the last flag byte is always written.
                if (k == 0 && src.Length <= srcPos) break;
            }
            destPos += i;
            // LZ77len reparses the finished output to get the exact compressed length for trimming
            // the oversized buffer.
            Array.Resize(ref dest, LZ77len(dest));
            return dest;
        }
        /// <summary>
        /// Returns 0 when no earlier match of at least 3 bytes exists, else the token for the
        /// longest one. j lowers the target length from 18 to 3, and candidates are tried from
        /// pos-2 backward within 4096 bytes, so the nearest start at distance 2 or more wins.
        /// </summary>
        private static int search_comp(byte[] src, int pos)
        {
            int len = src.Length;
            int npos = pos - 2;
            int length = 0;
            int j = 0;
            while (j < 16)
            {
                while (npos >= 0 && pos - npos - 1 < 0x1000)
                {
                    int n = 0;
                    // A match may run past pos into the bytes it encodes; once the candidate run
                    // reaches pos, n shifts the third test so those bytes must also equal the byte
                    // one distance earlier.
                    while ((pos + length < len)
                        && (src[npos + length] == src[pos + length])
                        && (src[npos + length] == src[pos + length - n]))
                    {
                        if (pos - n == npos + length)
                            n += (pos - npos) << 1;
                        ++length;
                        if (length == 18 - j) break;
                    }
                    if (length == 18 - j) break;

                    --npos;
                    length = 0;
                }
                if (length == 18 - j) break;

                npos = pos - 2;
                ++j;
            }
            if (j >= 16) return 0;

            // Example: length 5 at npos = pos-4 gives (5-3)<<12 | 3 = 0x2003.
            length -= 3;
            length <<= 12;
            pos -= npos + 1;
            length |= pos & 0xFFF;
            return length;

        }

        /// <summary>
        /// Parses like Decompress but returns how many compressed bytes, header included, were read
        /// when the size was filled, or 0 for malformed input.
        /// </summary>
        public static int LZ77len(byte[] src)
        {
            long len;
            int i, j;
            if (src.Length < 4) return 0;
            int size = src[1] | (src[2] << 8) | (src[3] << 16);
            byte[] dest = new byte[size];
            int srcPos = 4;
            int destPos = 0;
            int copyLen;
            long opos;
            len = size;
            while (len > 0)
            {
                if (srcPos >= src.Length) return 0;
                byte flags = src[srcPos++];
                for (i = 0; i <= 7; i++)
                {
                    if ((flags & 0x80) != 0)
                    {
                        if (srcPos + 1 >= src.Length) return 0;
                        int tmp = (src[srcPos++] * 256 | src[srcPos++]);
                        copyLen = (tmp >> 12) + 3;
                        if ((opos = destPos - (tmp & 0xFFF) - 1) < 0) return 0;
                        for (j = 0; j <= copyLen - 1; j++)
                        {
                            dest[destPos++] = dest[opos++];
                            if (--len == 0)
                                return srcPos;
                        }
                    }
                    else
                    {
                        if (srcPos >= src.Length) return 0;
                        dest[destPos++] = src[srcPos++];
                        if (--len == 0)
                            return srcPos;
                    }
                    flags = (byte)((flags << 1) & 0xFF);
                }
            }
            // Reached only with a header size of 0, since every decrement returns on hitting zero;
            // this then yields 3.
            return srcPos-1;
        }
    }
}
