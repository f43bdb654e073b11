/*
 * Keeps a byte count and a low and a high code as ushort values, given to the constructor in that
 * order; each can be changed later, and nothing ties Low to High or the byte count to either
 * value.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Plain holder of three ushort values, reached through ByteCount, Low and High.
    /// </summary>
    internal class CodespaceRange
    {
        private ushort first;
        private ushort second;
        private ushort third;

        internal CodespaceRange(ushort first, ushort second, ushort third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        internal ushort ByteCount
        {
            get => first;
            set => first = value;
        }

        internal ushort Low
        {
            get => second;
            set => second = value;
        }

        internal ushort High
        {
            get => third;
            set => third = value;
        }
    }
}
