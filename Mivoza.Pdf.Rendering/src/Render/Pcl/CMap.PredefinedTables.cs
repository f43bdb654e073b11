/*
 * Builds the predefined horizontal CMaps "83pv-RKSJ-H" and "90ms-RKSJ-H" from literal tables. Each
 * factory makes a fresh CMap on every call, sets its name and direction and adds codespace ranges.
 * It then turns each row of a three-column ushort table into a CodeRange and appends a flat value
 * list to MappedValues. The middle column packs a length and a CodeRangeKind into one number. The
 * Index and length of the ValueListRange rows line up end to end with MappedValues, so the table
 * and the list have to change together.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class CMap
    {
        private static CMap Create83pvRksjH()
        {
            CMap glyphResource = new CMap();
            glyphResource.Name = "83pv-RKSJ-H";
            glyphResource.IsHorizontal = true;

            // The first argument is 1 for the one-byte bounds and 2 for the two-byte ones. Besides
            // the four spans it shares with 90ms-RKSJ-H, this map also accepts single bytes
            // 0xfd–0xff, and the table covers them with a ValueListRange row at 0xfd.
            glyphResource.CodespaceRanges.Add(new CodespaceRange(1, 0x00, 0x80));
            glyphResource.CodespaceRanges.Add(new CodespaceRange(2, 0x8140, 0x9ffc));
            glyphResource.CodespaceRanges.Add(new CodespaceRange(1, 0xa0, 0xdf));
            glyphResource.CodespaceRanges.Add(new CodespaceRange(2, 0xe040, 0xfcfc));
            glyphResource.CodespaceRanges.Add(new CodespaceRange(1, 0xfd, 0xff));

            // Each row holds a start code, a packed length and kind, then an Index. The row {0x20,
            // 377, 1} unpacks to length 94 and kind 1 (ConsecutiveRange) with Index 1, so End is
            // 0x7e. Rows are listed in ascending start order. Several rows in the 0xeb–0xee block
            // repeat the packed value and Index of a row in the 0x81–0x87 block; for example,
            // 0xebb8 and 0x81b8 both become length 7 with Index 741.
            ushort[,] data = new ushort[,] {
                {   0x20,  377, 1 },
                {   0x80,    0, 97 },
                {   0xa0,  253, 326 },
                {   0xfd,   10, 0 },

                { 0x8140,  249, 633 },
                { 0x8180,  177, 696 },
                { 0x81b8,   29, 741 },
                { 0x81c8,   25, 749 },
                { 0x81da,   57, 756 },
                { 0x81f0,   29, 771 },
                { 0x81fc,    0, 779 },
                { 0x824f,   37, 780 },
                { 0x8260,  101, 790 },
                { 0x8281,  101, 816 },
                { 0x829f,  329, 842 },

                { 0x8340,  249, 925 },
                { 0x8380,   89, 988 },
                { 0x839f,   93, 1011 },
                { 0x83bf,   93, 1035 },
                { 0x8440,  129, 1059 },
                { 0x8470,   57, 1092 },
                { 0x8480,   69, 1107 },
                { 0x849f,  126,   3 },

                { 0x8540,  249, 232 },
                { 0x8580,    0, 390 },
                { 0x8581,  117, 296 },
                { 0x859f,  249, 327 },
                { 0x85de,  121, 391 },
                { 0x8640,  249, 422 },
                { 0x8680,   69, 485 },
                { 0x8692,    0, 295 },
                { 0x8693,   45, 503 },
                { 0x86a2,  301, 7479 },
                { 0x8740,  117, 7555 },
                { 0x875f,   89, 7585 },
                { 0x8780,   61, 7608 },
                { 0x8790,   10,  35 },
                { 0x8793,   25, 7624 },
                { 0x879a,    0, 768 },
                { 0x879b,    5, 7631 },

                { 0x889f,  373, 1125 },

                { 0x8940,  249, 1219 },
                { 0x8980,  497, 1282 },

                { 0x8a40,  249, 1407 },
                { 0x8a80,  497, 1470 },

                { 0x8b40,  249, 1595 },
                { 0x8b80,  497, 1658 },

                { 0x8c40,  249, 1783 },
                { 0x8c80,  497, 1846 },

                { 0x8d40,  249, 1971 },
                { 0x8d80,  497, 2034 },

                { 0x8e40,  249, 2159 },
                { 0x8e80,  497, 2222 },

                { 0x8f40,  249, 2347 },
                { 0x8f80,  497, 2410 },

                { 0x9040,  249, 2535 },
                { 0x9080,  497, 2598 },

                { 0x9140,  249, 2723 },
                { 0x9180,  497, 2786 },

                { 0x9240,  249, 2911 },
                { 0x9280,  497, 2974 },

                { 0x9340,  249, 3099 },
                { 0x9380,  497, 3162 },

                { 0x9440,  249, 3287 },
                { 0x9480,  497, 3350 },

                { 0x9540,  249, 3475 },
                { 0x9580,  497, 3538 },

                { 0x9640,  249, 3663 },
                { 0x9680,  497, 3726 },

                { 0x9740,  249, 3851 },
                { 0x9780,  497, 3914 },

                { 0x9840,  201, 4039 },

                { 0x989f,  373, 4090 },

                { 0x9940,  249, 4184 },
                { 0x9980,  497, 4247 },

                { 0x9a40,  249, 4372 },
                { 0x9a80,  497, 4435 },

                { 0x9b40,  249, 4560 },
                { 0x9b80,  497, 4623 },

                { 0x9c40,  249, 4748 },
                { 0x9c80,  497, 4811 },

                { 0x9d40,  249, 4936 },
                { 0x9d80,  497, 4999 },

                { 0x9e40,  249, 5124 },
                { 0x9e80,  497, 5187 },

                { 0x9f40,  249, 5312 },
                { 0x9f80,  497, 5375 },


                { 0xe040,  249, 5500 },
                { 0xe080,  497, 5563 },

                { 0xe140,  249, 5688 },
                { 0xe180,  497, 5751 },

                { 0xe240,  249, 5876 },
                { 0xe280,  497, 5939 },

                { 0xe340,  249, 6064 },
                { 0xe380,  497, 6127 },

                { 0xe440,  249, 6252 },
                { 0xe480,  497, 6315 },

                { 0xe540,  249, 6440 },
                { 0xe580,  497, 6503 },

                { 0xe640,  249, 6628 },
                { 0xe680,  497, 6691 },

                { 0xe740,  249, 6816 },
                { 0xe780,  497, 6879 },

                { 0xe840,  249, 7004 },
                { 0xe880,  497, 7067 },

                { 0xe940,  249, 7192 },
                { 0xe980,  497, 7255 },

                { 0xea40,  249, 7380 },
                { 0xea80,  137, 7443 },
                { 0xeaa3,    5, 8284 },


                { 0xeb40,    0, 633 },
                { 0xeb41,    5, 7887 },

                { 0xeb43,   49, 636 },

                { 0xeb50,    5, 7889 },
                { 0xeb52,   33, 651 },

                { 0xeb5b,    9, 7891 },
                { 0xeb5e,    5, 663 },

                { 0xeb60,   17, 7894 },
                { 0xeb65,   13, 670 },

                { 0xeb69,   69, 7899 },

                { 0xeb7b,   13, 692 },
                { 0xeb80,    6,  38 },

                { 0xeb82,  169, 698 },

                { 0xebb8,   29, 741 },

                { 0xebc8,   25, 749 },

                { 0xebda,   57, 756 },

                { 0xebf0,   29, 771 },

                { 0xebfc,    0, 779 },

                { 0xec4f,   37, 780 },

                { 0xec60,  101, 790 },

                { 0xec81,  101, 816 },

                { 0xec9f,   34,  40 },
                { 0xeca8,   97, 851 },
                { 0xecc1,    0, 7923 },
                { 0xecc2,  121, 877 },
                { 0xece1,   18,  49 },
                { 0xece6,   21, 913 },
                { 0xecec,    0, 7927 },
                { 0xeced,   17, 920 },

                { 0xed40,   34,  54 },
                { 0xed49,   97, 934 },
                { 0xed62,    0, 7933 },
                { 0xed63,  109, 960 },
                { 0xed80,    9, 988 },
                { 0xed83,   18,  63 },
                { 0xed88,   21, 996 },
                { 0xed8e,    0, 7937 },
                { 0xed8f,   21, 1003 },
                { 0xed95,    5, 7938 },

                { 0xed9f,   93, 1011 },
                { 0xedbf,   93, 1035 },

                { 0xee40,  117, 7555 },

                { 0xee5f,   61, 7940 },
                { 0xee6f,   25, 7601 },

                { 0xee80,    5, 7956 },
                { 0xee82,   53, 7610 },
                { 0xee90,   10,  68 },
                { 0xee93,   25, 7624 },
                { 0xee9a,    0, 768 },
                { 0xee9b,    5, 7631 },
            };

            // The row count is read once in the initializer, and rows are appended in table order.
            for (int length = data.GetLength(0), i = 0; i < length; i++)
            {
                // Because >> binds tighter than &, shifting right by 2 gives the length and the
                // low 2 bits give the kind, whose order is SingleCode, ConsecutiveRange,
                // ValueListRange, UnmergedRange. For example, 253 gives length 63 and kind 1, and
                // 0xa0 + 63 = 0xdf ends where the 0xa0–0xdf codespace does. A value of 0 gives
                // length 0 and SingleCode, and 10 gives length 2 and ValueListRange. Only kinds 0,
                // 1 and 2 occur in either table.
                glyphResource.CodeRanges.Add(new CodeRange(data[i, 0], (ushort)(data[i, 1] >> 2 & 0xffff), (CodeRangeKind)(data[i, 1] & 3), data[i, 2]));
            }

            // The nine ValueListRange rows start at Index 0, 3, 35, 38, 40, 49, 54, 63 and 68 and
            // cover 3, 32, 3, 2, 9, 5, 9, 5 and 3 codes. Together they fill these 71 values end to
            // end, in order, so inserting or removing a value here moves the start of every later
            // stretch and every later Index with it.
            ushort[] r = new ushort[] {
                152, 228, 124,
                7479, 7481, 7491, 7495, 7503, 7499, 7507, 7523, 7515, 7531, 7539,
                7480, 7482, 7494, 7498, 7506, 7502, 7514, 7530, 7522, 7538, 7554,
                7511, 7526, 7519, 7534, 7542, 7508, 7527, 7516, 7535, 7545,
                762, 761, 769, 696,
                7917, 7918, 843, 7919, 845, 7920, 847, 7921, 849, 7922,
                7924, 909, 7925, 911, 7926,
                7928, 926, 7929, 928, 7930, 930, 7931, 932, 7932,
                7934, 992, 7935, 994, 7936,
                762, 761, 769,
            };
            // The values are appended after the ranges, and nothing here sorts them or checks them
            // against CodeRanges.
            glyphResource.MappedValues.AddRange(r);

            return glyphResource;
        }

        /// <summary>
        /// Built the same way as Create83pvRksjH, but with only four codespace ranges and no
        /// 0xfd–0xff span. Its table also has rows from 0xfa40 to 0xfc40 that the other map lacks.
        /// </summary>
        private static CMap Create90msRksjH()
        {
            CMap canonicalBox = new CMap();
            canonicalBox.Name = "90ms-RKSJ-H";
            canonicalBox.IsHorizontal = true;

            canonicalBox.CodespaceRanges.Add(new CodespaceRange(1, 0x00, 0x80));
            canonicalBox.CodespaceRanges.Add(new CodespaceRange(2, 0x8140, 0x9ffc));
            canonicalBox.CodespaceRanges.Add(new CodespaceRange(1, 0xa0, 0xdf));
            canonicalBox.CodespaceRanges.Add(new CodespaceRange(2, 0xe040, 0xfcfc));

            // The row {0x20, 373, 231} unpacks to length 93, kind 1 and Index 231, ending at 0x7d,
            // and 0x7e follows as a SingleCode row with Index 631. The 0x849f row spans the same
            // codes as in 83pv-RKSJ-H, but with Index 0 instead of 3, since this value list has no
            // three leading 0xfd–0xff values. Rows 0xeeef and 0xfa40 share length 9 and Index
            // 8092, and 0xedb4 and 0xfad0 are both single codes at Index 1993.
            ushort[,] data = new ushort[,] {
                {   0x20,  373, 231 },
                {   0x7e,    0, 631 },
                {   0xa0,  253, 326 },

                { 0x8140,  249, 633 },
                { 0x8180,  177, 696 },
                { 0x81b8,   29, 741 },
                { 0x81c8,   25, 749 },
                { 0x81da,   57, 756 },
                { 0x81f0,   29, 771 },
                { 0x81fc,    0, 779 },
                { 0x824f,   37, 780 },
                { 0x8260,  101, 790 },
                { 0x8281,  101, 816 },
                { 0x829f,  329, 842 },

                { 0x8340,  249, 925 },
                { 0x8380,   89, 988 },
                { 0x839f,   93, 1011 },
                { 0x83bf,   93, 1035 },
                { 0x8440,  129, 1059 },
                { 0x8470,   57, 1092 },
                { 0x8480,   69, 1107 },
                { 0x849f,  126,   0 },

                { 0x8740,  117, 7555 },
                { 0x875f,    5, 7585 },
                { 0x8761,   18,  32 },
                { 0x8766,    5, 7592 },
                { 0x8768,    0, 8044 },
                { 0x8769,    5, 7595 },
                { 0x876b,    0, 8043 },
                { 0x876c,    5, 7598 },
                { 0x876e,    0, 8047 },
                { 0x876f,   25, 7601 },
                { 0x877e,    0, 8323 },
                { 0x8780,   13, 7608 },
                { 0x8784,    0, 8055 },
                { 0x8785,   41, 7613 },
                { 0x8790,   10,  37 },
                { 0x8793,   25, 7624 },
                { 0x879a,    0, 768 },
                { 0x879b,    5, 7631 },

                { 0x889f,  373, 1125 },

                { 0x8940,  249, 1219 },
                { 0x8980,  497, 1282 },

                { 0x8a40,  249, 1407 },
                { 0x8a80,  497, 1470 },

                { 0x8b40,  249, 1595 },
                { 0x8b80,  497, 1658 },

                { 0x8c40,  249, 1783 },
                { 0x8c80,  497, 1846 },

                { 0x8d40,  249, 1971 },
                { 0x8d80,  497, 2034 },

                { 0x8e40,  249, 2159 },
                { 0x8e80,  497, 2222 },

                { 0x8f40,  249, 2347 },
                { 0x8f80,  497, 2410 },

                { 0x9040,  249, 2535 },
                { 0x9080,  497, 2598 },

                { 0x9140,  249, 2723 },
                { 0x9180,  497, 2786 },

                { 0x9240,  249, 2911 },
                { 0x9280,  497, 2974 },

                { 0x9340,  249, 3099 },
                { 0x9380,  497, 3162 },

                { 0x9440,  249, 3287 },
                { 0x9480,  497, 3350 },

                { 0x9540,  249, 3475 },
                { 0x9580,  497, 3538 },

                { 0x9640,  249, 3663 },
                { 0x9680,  497, 3726 },

                { 0x9740,  249, 3851 },
                { 0x9780,  497, 3914 },

                { 0x9840,  201, 4039 },

                { 0x989f,  373, 4090 },

                { 0x9940,  249, 4184 },
                { 0x9980,  497, 4247 },

                { 0x9a40,  249, 4372 },
                { 0x9a80,  497, 4435 },

                { 0x9b40,  249, 4560 },
                { 0x9b80,  497, 4623 },

                { 0x9c40,  249, 4748 },
                { 0x9c80,  497, 4811 },

                { 0x9d40,  249, 4936 },
                { 0x9d80,  497, 4999 },

                { 0x9e40,  249, 5124 },
                { 0x9e80,  497, 5187 },

                { 0x9f40,  249, 5312 },
                { 0x9f80,  497, 5375 },


                { 0xe040,  249, 5500 },
                { 0xe080,  497, 5563 },

                { 0xe140,  249, 5688 },
                { 0xe180,  497, 5751 },

                { 0xe240,  249, 5876 },
                { 0xe280,  497, 5939 },

                { 0xe340,  249, 6064 },
                { 0xe380,  497, 6127 },

                { 0xe440,  249, 6252 },
                { 0xe480,  497, 6315 },

                { 0xe540,  249, 6440 },
                { 0xe580,  497, 6503 },

                { 0xe640,  249, 6628 },
                { 0xe680,  497, 6691 },

                { 0xe740,  249, 6816 },
                { 0xe780,  497, 6879 },

                { 0xe840,  249, 7004 },
                { 0xe880,  497, 7067 },

                { 0xe940,  249, 7192 },
                { 0xe980,  497, 7255 },

                { 0xea40,  249, 7380 },
                { 0xea80,  137, 7443 },
                { 0xeaa3,    5, 8284 },


                { 0xed40,  249, 8359 },
                { 0xed80,  205, 8422 },
                { 0xedb4,    0, 1993 },
                { 0xedb5,  285, 8474 },

                { 0xee40,  249, 8546 },
                { 0xee80,  433, 8609 },
                { 0xeeef,   37, 8092 },
                { 0xeef9,    0, 751 },
                { 0xeefa,    9, 8005 },

                { 0xfa40,   37, 8092 },
                { 0xfa4a,   37, 7575 },
                { 0xfa54,    0, 751 },
                { 0xfa55,    9, 8005 },
                { 0xfa58,   14,  40 },
                { 0xfa5c,  137, 8359 },
                { 0xfa80,  317, 8394 },
                { 0xfad0,    0, 1993 },
                { 0xfad1,  173, 8474 },

                { 0xfb40,  249, 8518 },
                { 0xfb80,  497, 8581 },

                { 0xfc40,   45, 8706 },
            };
            for (int length = data.GetLength(0), i = 0; i < length; i++)
            {
                // Unpacks rows exactly as Create83pvRksjH does: 14 becomes length 3 and kind 2,
                // and 41 becomes length 10 and kind 1.
                canonicalBox.CodeRanges.Add(new CodeRange(data[i, 0], (ushort)(data[i, 1] >> 2 & 0xffff), (CodeRangeKind)(data[i, 1] & 3), data[i, 2]));
            }

            // The four ValueListRange rows, at 0x849f, 0x8761, 0x8790 and 0xfa58, start at Index
            // 0, 32, 37 and 40 and cover 32, 5, 3 and 4 codes. Together they fill these 44 values
            // end to end, and the last four belong to the 0xfa58 row.
            ushort[] r = new ushort[] {
                7479, 7481, 7491, 7495, 7503, 7499, 7507, 7523, 7515, 7531, 7539,
                7480, 7482, 7494, 7498, 7506, 7502, 7514, 7530, 7522, 7538, 7554,
                7511, 7526, 7519, 7534, 7542, 7508, 7527, 7516, 7535, 7545,
                8038, 7588, 8040, 7590, 8042,
                762, 761, 769,
                7618, 7610, 8055, 768,
            };
            canonicalBox.MappedValues.AddRange(r);

            return canonicalBox;
        }
    }
}
