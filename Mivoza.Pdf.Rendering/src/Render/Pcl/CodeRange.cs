/*
 * Stores one table row as a start code, a Length, a CodeRangeKind and an Index. It derives End as
 * Start plus Length and supplies CompareByStart for ordering rows by their start.
 */
using System;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Describes a span by a ushort Offset and Length, plus a CodeRangeKind and an Index.
    /// </summary>
    internal class CodeRange
    {
        private ushort offset;
        private ushort length;
        private CodeRangeKind data;
        private ushort index;

        internal CodeRange()
        {
        }

        internal CodeRange(ushort offset, ushort length, CodeRangeKind data, ushort index)
        {
            this.offset = offset;
            this.length = length;
            this.data = data;
            this.index = index;
        }

        internal ushort Start
        {
            get => offset;
            set => offset = value;
        }

        internal ushort Length
        {
            get => length;
            set => length = value;
        }

        /// <summary>
        /// The sum is cast back to ushort, so it wraps past 0xFFFF: Start 0xFFF0 with Length 0x20
        /// gives 0x0010.
        /// </summary>
        internal ushort End => (ushort)(offset + length);

        internal CodeRangeKind Kind
        {
            get => data;
            set => data = value;
        }

        internal ushort Index
        {
            get => index;
            set => index = value;
        }

        /// <summary>
        /// Usable as a Comparison delegate; both starts are ushorts, so the int difference cannot
        /// overflow.
        /// </summary>
        internal static int CompareByStart(CodeRange x, CodeRange y)
        {
            return x.Start - y.Start;
        }
    }
}
