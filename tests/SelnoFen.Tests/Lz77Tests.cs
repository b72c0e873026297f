/*
 * Checks Lz77 against one fixed block, the expected compression of "abcabcabc": producing it,
 * decompressing it, measuring it inside longer data, and refusing it when truncated.
 */
using System.Text;
using Xunit;

namespace SelnoFen.Tests
{
    public class Lz77Tests
    {
        /// <summary>
        /// Shared by the compression and decompression tests, so both directions are held to the
        /// same bytes.
        /// </summary>
        private static readonly byte[] block = { 0x10, 0x09, 0x00, 0x00, 0x10, 0x61, 0x62, 0x63, 0x30, 0x02 };

        [Fact]
        public void Compress_writes_the_header_literals_and_a_back_reference()
        {
            Assert.Equal(block, Lz77.Compress(Encoding.ASCII.GetBytes("abcabcabc")));
        }

        [Fact]
        public void A_three_byte_input_compresses_and_decompresses_back()
        {
            byte[] src = { 7, 8, 9 };
            Assert.Equal(src, Lz77.Decompress(Lz77.Compress(src)));
        }

        [Fact]
        public void Decompress_copies_literals_and_back_references()
        {
            Assert.Equal(Encoding.ASCII.GetBytes("abcabcabc"), Lz77.Decompress(block));
        }

        [Fact]
        public void LZ77len_of_a_block_followed_by_other_bytes_is_the_block_length()
        {
            // The ten block bytes plus two extra bytes; LZ77len still reports 10, the block's end
            // rather than the array's.
            Assert.Equal(10, Lz77.LZ77len(new byte[] { 0x10, 0x09, 0x00, 0x00, 0x10, 0x61, 0x62, 0x63, 0x30, 0x02, 0xff, 0xff }));
        }

        [Fact]
        public void A_truncated_block_is_refused()
        {
            // The block without its last byte: Decompress gives null and LZ77len gives 0.
            byte[] truncated = { 0x10, 0x09, 0x00, 0x00, 0x10, 0x61, 0x62, 0x63, 0x30 };
            Assert.Null(Lz77.Decompress(truncated));
            Assert.Equal(0, Lz77.LZ77len(truncated));
        }
    }
}
