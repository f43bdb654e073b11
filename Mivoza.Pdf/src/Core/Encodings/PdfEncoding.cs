using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents base encoding class inherited by fonts and char map tables.
    /// </summary>
    public class PdfEncoding
    {
        // Private fields
        string m_name;
        // Constructors

        /// <summary>
        /// Initializes new instance of PdfEncoding class.
        /// </summary>
        public PdfEncoding()
        {
        }
        // Properties

        /// <summary>
        /// Gets or sets char map table or encoding scheme name.
        /// </summary>
        internal string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        // Methods

        /// <summary>
        /// Creates encoding from char map stream.
        /// </summary>
        /// <param name="stream">Stream holding the char map.</param>
        /// <returns>Created encoding.</returns>
        public static PdfEncoding CreateEncoding(Stream stream)
        {
            // The stream holds one name line, followed by 4-byte records that map a code to a
            // character.
            var encoding = new CharMapEncoding();
            var numArray = new byte[32];
            var num = 0;
            int num2;
            // Reading stops at the first newline (10) or at end of stream. The newline itself is
            // not stored. The buffer starts at 32 bytes and doubles when full.
            while((num2 = stream.ReadByte()) != 10 && num2 != -1)
            {
                if(num == numArray.Length)
                {
                    Array.Resize(ref numArray, numArray.Length * 2);
                }

                numArray[num++] = (byte)num2;
            }

            // The name omits the last byte read before the newline. An empty line gives a
            // zero-length name.
            encoding.Name = WinAnsiEncoding.Instance.GetString(numArray, 0, num > 0 ? num - 1 : 0);
            // Each record is a big-endian code followed by a big-endian UTF-16 unit. Bytes 00 41
            // 00 61 map code 65 to "a". Reading stops at the first read that returns fewer than 4
            // bytes.
            while(stream.Read(numArray, 0, 4) == 4)
            {
                var codeMap = (numArray[0] * 256) + numArray[1];
                var num4 = (numArray[2] * 256) + numArray[3];
                encoding.AddMapping(codeMap, ((char)num4).ToString());
            }
            return encoding;
        }
        /// <summary>
        /// Names carry their leading slash. A null name, an unlisted name and "/WinAnsiEncoding"
        /// all keep the new WinAnsiEncoding.
        /// </summary>
        internal static PdfEncoding FromName(string encodingName)
        {
            PdfEncoding encoding = new WinAnsiEncoding();
            string a;
            if((a = encodingName) != null)
            {
                // The name lookup is built on the first call and cached in
                // StringSwitchTables.encodingNameIndex for later calls.
                if(StringSwitchTables.encodingNameIndex == null)
                {
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(11);
                    dictionary.Add("/WinAnsiEncoding", 0);
                    dictionary.Add("/MacRomanEncoding", 1);
                    dictionary.Add("/Identity-H", 2);
                    dictionary.Add("/UniJIS-UCS2-H", 3);
                    dictionary.Add("/UniJIS-UTF16-H", 4);
                    dictionary.Add("/UniKS-UCS2-H", 5);
                    dictionary.Add("/UniKS-UTF16-H", 6);
                    dictionary.Add("/UniCNS-UCS2-H", 7);
                    dictionary.Add("/UniCNS-UTF16-H", 8);
                    dictionary.Add("/UniGB-UCS2-H", 9);
                    dictionary.Add("/UniGB-UTF16-H", 10);
                    StringSwitchTables.encodingNameIndex = dictionary;
                }

                int num;
                if(StringSwitchTables.encodingNameIndex.TryGetValue(encodingName, out num))
                {
                    switch(num)
                    {
                        case 0:
                            break;
                        case 1:
                            encoding = new MacRomanEncoding();
                            break;
                        // Identity-H and every listed Uni*-H name use the two-byte IdentityHEncoding.
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            encoding = new IdentityHEncoding();
                            break;
                        default:
                            break;
                    }
                }
            }
            return encoding;
        }
        /// <summary>
        /// A name selects the encoding directly. A dictionary takes BaseEncoding, then applies
        /// Differences on top of it. A new WinAnsiEncoding is used when neither a name nor a
        /// BaseEncoding is given.
        /// </summary>
        internal static PdfEncoding FromCosObject(PdfCosObject encoding)
        {
            PdfEncoding table = new WinAnsiEncoding();
            var name = encoding as PdfCosName;
            if(name != null)
            {
                table = FromName(name.Value);
                return table;
            }

            var dictionary = encoding as PdfCosDictionary;
            if(dictionary != null)
            {
                name = dictionary[PdfNames.BaseEncoding] as PdfCosName;
                if(name != null)
                {
                    table = FromName(name.Value);
                }

                var array = dictionary[PdfNames.Differences] as PdfCosArray;
                if(array != null)
                {
                    // A number sets the code for the name that follows it, and each later name
                    // takes the next code. Names that come before any number start at code 0.
                    var point = 0;
                    for(var i = 0; i < array.Length; i++)
                    {
                        var number = array[i] as PdfCosNumber;
                        if(number != null)
                        {
                            point = (int)number.Value;
                        }

                        var name2 = array[i] as PdfCosName;
                        // Length > 1 skips a bare "/". Substring(1) strips the slash, so
                        // "/Adieresis" looks up "Adieresis".
                        if((name2 != null) && (name2.Value.Length > 1))
                        {
                            var c = (char)PdfAdobeGlyphList.LookupGlyphCode(name2.Value.Substring(1));
                            table.AddMapping(point++, c.ToString());
                        }
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// The base members do nothing. Subclasses override what they support, and the defaults
        /// (-1, null, 0, true) mean "no mapping".
        /// </summary>
        internal virtual void AddMapping(int code, string value)
        {
        }
        internal virtual int GetCode(char value)
        {
            return -1;
        }
        internal virtual char[] GetChars(int code)
        {
            return null;
        }
        internal virtual byte[] GetBytes(string text)
        {
            return null;
        }
        internal virtual int GetBytes(string text, byte[] buffer)
        {
            return 0;
        }
        /// <summary>
        /// A null array gives null; otherwise the whole array is decoded.
        /// </summary>
        internal string GetString(byte[] bytes)
        {
            if(bytes == null)
            {
                return null;
            }

            return GetString(bytes, 0, bytes.Length);
        }
        internal virtual string GetString(byte[] bytes, int startIndex, int length)
        {
            return null;
        }
        internal virtual bool CanEncode(string text)
        {
            return true;
        }
        /// <summary>
        /// Returns true as soon as one character has no code in a fresh WinAnsiEncoding. Returns false
        /// for null, for empty input, or when every character maps.
        /// </summary>
        internal static bool TryConvert(string value)
        {
            if(value == null)
            {
                return false;
            }

            var encoder = new WinAnsiEncoding();
            for(var i = 0; i < value.Length; i++)
            {
                if(encoder.GetCode(value[i]) == -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
