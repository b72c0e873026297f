/*
 * Checks TextCodec both ways: characters map to one- or two-byte codes, and whatever has no code
 * is dropped on either side.
 */
using Xunit;

namespace SelnoFen.Tests
{
    public class TextCodecTests
    {
        [Fact]
        public void str_to_bin_encodes_one_and_two_byte_characters()
        {
            // A and the space take one byte each, こ and 。 two each, giving six bytes.
            Assert.Equal(new byte[] { 0x41, 0x20, 0x82, 0xb1, 0x81, 0x42 }, TextCodec.str_to_bin("A こ。"));
            Assert.Equal(new byte[] { 0x82, 0xf1 }, TextCodec.char_to_bin("ん"));
            // 漢 has no code, so only A and B remain.
            Assert.Equal(new byte[] { 0x41, 0x42 }, TextCodec.str_to_bin("A漢B"));
        }

        [Fact]
        public void char_to_bin_of_a_character_not_in_the_table_is_null()
        {
            Assert.Null(TextCodec.char_to_bin("漢"));
        }

        [Fact]
        public void bin_to_str_decodes_codes()
        {
            Assert.Equal("A こ。", TextCodec.bin_to_str(new byte[] { 0x41, 0x20, 0x82, 0xb1, 0x81, 0x42 }));
            Assert.Equal("A", TextCodec.bin_to_char(0x41));
            Assert.Equal("ぁ", TextCodec.bin_to_char(new byte[] { 0x82, 0x9f }));
        }

        [Fact]
        public void bin_to_str_leaves_out_bytes_that_are_no_code_and_reads_the_last_bytes()
        {
            // 0x01 is no code, so it is skipped and decoding goes on with 0x42.
            Assert.Equal("AB", TextCodec.bin_to_str(new byte[] { 0x41, 0x01, 0x42 }));
            // A two-byte code at the very end is still read.
            Assert.Equal("Aこ", TextCodec.bin_to_str(new byte[] { 0x41, 0x82, 0xb1 }));
            Assert.Equal("こA", TextCodec.bin_to_str(new byte[] { 0x82, 0xb1, 0x41 }));
        }
    }
}
