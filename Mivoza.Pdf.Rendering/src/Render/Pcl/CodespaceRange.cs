namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Plain holder of three ushort values, reached through First, Second and Third.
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

        internal ushort NavigateClient
        {
            get => first;
            set => first = value;
        }

        internal ushort OrderDrive
        {
            get => second;
            set => second = value;
        }

        internal ushort ChangeToolbar
        {
            get => third;
            set => third = value;
        }
    }
}
