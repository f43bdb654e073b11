namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// A colour that paints with a pattern. It has no components of its own.
    /// </summary>
    public class PdfPatternColor : PdfColor
    {
        public PdfPatternColor(PdfPatternColorSpace colorSpace) : base(colorSpace)
        {
        }

        public PdfPattern Pattern
        {
            get { return (this.ColorSpace as PdfPatternColorSpace).Pattern; }
        }

        public override PdfColor Copy()
        {
            return new PdfPatternColor(this.ColorSpace as PdfPatternColorSpace);
        }

        internal override int WriteComponents(double[] components, int offset)
        {
            return 0;
        }
    }
}
