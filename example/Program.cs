/*
 * Encodes the first command-line argument to bytes with TextCodec, compresses them with Lz77,
 * prints both in hex, then decompresses and decodes them back to text.
 */
using System;

namespace SelnoFen.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            byte[] bin = TextCodec.str_to_bin(args[0]);
            byte[] comp = Lz77.Compress(bin);
            Console.WriteLine(bin_to_hex(bin));
            Console.WriteLine(bin_to_hex(comp) + " (LZ77len " + Lz77.LZ77len(comp) + ")");
            Console.WriteLine(TextCodec.bin_to_str(Lz77.Decompress(comp)));
        }

        private static string bin_to_hex(byte[] bin)
        {
            // BitConverter gives "41-82"; this turns it into "41 82".
            return BitConverter.ToString(bin).Replace("-", " ").ToLower();
        }
    }
}
