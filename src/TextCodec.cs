/*
 * Converts between strings and byte codes using a table parsed once from the moji resource. Its
 * table root holds node elements, each pairing a moji text with an ID of space-separated hex
 * bytes. Encoding maps each character through char_to_bin. Decoding formats candidate bytes as hex
 * for bin_to_char, while bin_to_str chooses how many bytes form each character. Lookups scan the
 * nodes in order and the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SelnoFen.Properties;

namespace SelnoFen
{
    public static class TextCodec
    {
        private static XDocument xml = XDocument.Parse(Resources.moji);
        private static XElement table = xml.Element("table");

        /// <summary>
        /// Returns the ID bytes of the first node whose moji equals str exactly, or null when none
        /// does; an ID of "a1 0f" gives 0xA1, 0x0F.
        /// </summary>
        public static byte[] char_to_bin(string str)
        {
            IEnumerable<XElement> nodes = table.Elements("node");
            byte[] r = null;
            foreach (XElement node in nodes)
            {
                if (node.Element("moji").Value == str)
                {
                    String[] sp = node.Element("ID").Value.Split(' ');
                    r = new byte[sp.Length];
                    for (int i = 0; i < sp.Length; i++)
                    {
                        r[i] = Convert.ToByte(sp[i], 16);
                    }
                    break;
                }
            }
            return r;
        }

        public static string bin_to_char(byte bin)
        {
            return bin_to_char(new byte[] { bin });
        }

        /// <summary>
        /// The key is lowercase two-digit hex joined by single spaces, so { 0xA1, 0x0F } becomes
        /// "a1 0f" and matches only an ID written exactly that way; no match returns an empty
        /// string.
        /// </summary>
        public static string bin_to_char(byte[] bin)
        {
            string str = "";
            for (int i = 0; i < bin.Length; i++)
            {
                if (str == "")
                {
                    str = bin[i].ToString("x2");
                }
                else
                {
                    str += " " + bin[i].ToString("x2");
                }
            }
            IEnumerable<XElement> nodes = table.Elements("node");
            foreach (XElement node in nodes)
            {
                if (node.Element("ID").Value == str)
                {
                    return node.Element("moji").Value;
                }
            }
            return "";
        }

        public static byte[] str_to_bin(string str)
        {
            List<byte> bin = new List<byte>();
            // Each UTF-16 char is looked up alone, and characters missing from the table add no
            // bytes.
            foreach (Char chr in str)
            {
                bin.AddRange(char_to_bin(chr.ToString()) ?? new byte[0]);
            }
            return bin.ToArray();
        }

        /// <summary>
        /// Decodes greedily: at each position it tries 3 bytes, then 2, then 1, keeping the first
        /// that names an entry and skipping the extra bytes used. A lone byte with no entry adds
        /// nothing, and an entry whose moji is empty counts as no match.
        /// </summary>
        public static string bin_to_str(byte[] bin)
        {
            string str = "";
            string res = "";
            byte[] part3 = new byte[3];
            byte[] part2 = new byte[2];
            for (int i = 0; i < bin.Length; i++)
            {
                // The switch value is the count of bytes left, so near the end fewer bytes are
                // tried. Example with five bytes whose first three have no entry but first two do:
                // the default case at i=0 appends the pair, and i++ plus the loop step resume at
                // index 2.
                switch (bin.Length - i)
                {
                    case 1:
                        str += bin_to_char(bin[i]);
                        break;
                    case 2:
                        Buffer.BlockCopy(bin, i, part2, 0, 2);
                        res = bin_to_char(part2);
                        if (res == "")
                        {
                            str += bin_to_char(bin[i]);
                        }
                        else
                        {
                            str += res;
                            i++;
                        }
                        break;
                    default:
                        Buffer.BlockCopy(bin, i, part3, 0, 3);
                        res = bin_to_char(part3);
                        if (res == "")
                        {
                            Buffer.BlockCopy(bin, i, part2, 0, 2);
                            res = bin_to_char(part2);
                            if (res == "")
                            {
                                str += bin_to_char(bin[i]);
                            }
                            else
                            {
                                str += res;
                                i++;
                            }
                        }
                        else
                        {
                            str += res;
                            i += 2;
                        }
                        break;
                }
            }
            return str;
        }
    }
}
