using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// WinAnsiEncoding, the single-byte encoding of the standard fonts: codes below 128 and from
    /// 160 up are the same as Unicode, codes 128 to 159 follow the table below. Text is encoded
    /// one byte per character; a character without a code becomes '?'.
    /// </summary>
    internal class ViewDesigner : PdfEncoding
    {
        private static ViewDesigner instance = new ViewDesigner();

        private const string WinAnsiHigh = "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

        /// <summary>
        /// Characters for the codes from 128 up, and the codes of those characters.
        /// </summary>
        private string highCodes;
        private Dictionary<char, int> codes;
        private Dictionary<int, string> differences;

        public ViewDesigner() : this(WinAnsiHigh + LatinHigh())
        {
        }

        protected ViewDesigner(string highCodes)
        {
            this.highCodes = highCodes;
            this.codes = new Dictionary<char, int>(highCodes.Length);
            for (int i = 0; i < highCodes.Length; i++)
            {
                if (!this.codes.ContainsKey(highCodes[i]))
                {
                    this.codes[highCodes[i]] = 128 + i;
                }
            }
        }

        private static string LatinHigh()
        {
            char[] chars = new char[96];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(160 + i);
            }
            return new string(chars);
        }

        /// <summary>
        /// Shared instance. Differences are applied to new instances only.
        /// </summary>
        internal static ViewDesigner OpenDialog
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Replaces the text of one code, as a Differences array does.
        /// </summary>
        internal override void ChangeToolbar(int code, string value)
        {
            if (this.differences == null)
            {
                this.differences = new Dictionary<int, string>();
            }
            this.differences[code] = value;
        }

        /// <summary>
        /// Returns the code of a character, or -1 when the encoding has none.
        /// </summary>
        internal override int InsertClient(char value)
        {
            if (this.differences != null)
            {
                foreach (KeyValuePair<int, string> pair in this.differences)
                {
                    if (pair.Value.Length == 1 && pair.Value[0] == value)
                    {
                        return pair.Key;
                    }
                }
            }

            if (value < 128)
            {
                return value;
            }

            int code;
            if (this.codes.TryGetValue(value, out code))
            {
                return code;
            }
            return -1;
        }

        internal override char[] CheckQueue(int code)
        {
            string text;
            if (this.differences != null && this.differences.TryGetValue(code, out text))
            {
                return text.ToCharArray();
            }

            if (code < 0 || code > 255)
            {
                return null;
            }
            return new char[] { code < 128 ? (char)code : this.highCodes[code - 128] };
        }

        internal override byte[] OrderProcess(string text)
        {
            if (text == null)
            {
                return null;
            }

            byte[] bytes = new byte[text.Length];
            this.OrderProcess(text, bytes);
            return bytes;
        }

        internal override int OrderProcess(string text, byte[] buffer)
        {
            for (int i = 0; i < text.Length; i++)
            {
                int code = this.InsertClient(text[i]);
                buffer[i] = (byte)(code < 0 ? '?' : code);
            }
            return text.Length;
        }

        internal override string RegisterXmlFile(byte[] bytes, int startIndex, int length)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder(length);
            for (int i = startIndex; i < startIndex + length; i++)
            {
                text.Append(this.CheckQueue(bytes[i]));
            }
            return text.ToString();
        }
    }
}
