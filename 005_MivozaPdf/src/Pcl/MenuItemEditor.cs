namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal abstract class MenuItemEditor
    {
        /// <summary>
        /// The font program being read.
        /// </summary>
        protected System.IO.Stream lastUri;

        protected System.IO.BinaryReader activeGenerator;

        protected Mivoza.Pdf.Graphics.Fonts.TrueType.OffsetTable optionsDisposed;

        /// <summary>
        /// Table directory, by tag.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry> parentUri;

        protected System.Collections.Generic.Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry> ViewLine
        {
            get { return this.parentUri; }
        }

        /// <summary>
        /// Reads a big-endian 32-bit value.
        /// </summary>
        protected static uint SplitPciture(System.IO.BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(4);
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        /// <summary>
        /// Reads a big-endian 16-bit value.
        /// </summary>
        protected static ushort OrderQueue(System.IO.BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(2);
            return (ushort)((b[0] << 8) | b[1]);
        }

        protected virtual void EditBookmark()
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        protected virtual void HideOptions()
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        protected virtual Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry ViewConnection(string tag)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal static System.IO.Stream RebuildEmulator(string p0, int p1)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal Mivoza.Pdf.Core.Cos.PdfCosObject ViewDialog()
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal Mivoza.Pdf.Core.PdfBlockStream RemoveMethod()
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal bool ChangeDatabase { get; set; }

        internal Mivoza.Pdf.Core.PdfBlockStream BatchBuildFile { get; set; }

        internal string HideActivity { get; set; }

        internal void RemoveComponent()
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal Mivoza.Pdf.Core.Cos.PdfCosDictionary RegisterConnection(bool p0, bool p1)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal int ReplaceAddin(char p0)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal void DisablePciture(string p0)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal void DisablePciture(int[] p0)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal double DeleteMenu(int p0)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }

        internal ushort DeleteDatabase(int p0)
        {
            throw new System.NotImplementedException("MenuItemEditor is not written yet.");
        }
    }
}
