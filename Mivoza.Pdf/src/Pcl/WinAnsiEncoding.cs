namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// WinAnsiEncoding, the single-byte encoding of the standard fonts: codes below 128 and from
    /// 160 up are the same as Unicode, codes 128 to 159 follow the table below. It fills
    /// SingleByteTableEncoding's tables, code i at position i, so text is encoded and decoded there.
    /// </summary>
    internal class WinAnsiEncoding : SingleByteTableEncoding
    {
        private static WinAnsiEncoding instance = new WinAnsiEncoding();

        private const string WinAnsiHigh = "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

        public WinAnsiEncoding() : this(WinAnsiHigh + LatinHigh())
        {
        }

        /// <summary>
        /// Takes the characters for the codes from 128 up.
        /// </summary>
        protected WinAnsiEncoding(string highCodes)
        {
            char[] low = new char[128];
            for (int i = 0; i < low.Length; i++)
            {
                low[i] = (char)i;
            }
            this.sorttable = new string(low) + highCodes;
            for (int i = 0; i < this.sorttable.Length; i++)
            {
                this._tagWinxpX[i] = (byte)i;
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
        internal static WinAnsiEncoding Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
