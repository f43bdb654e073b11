using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// The Pattern colour space. Its colour is a pattern; uncoloured tiling patterns also name the
    /// space of their paint colour as the second entry of [/Pattern /CS].
    /// </summary>
    public class PdfPatternColorSpace : PdfColorSpace
    {
        private PdfPattern pattern;

        public PdfPatternColorSpace(PdfPattern pattern) : base(null)
        {
            this.pattern = pattern;
            this.type = PdfColorSpaceType.Pattern;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
            PdfCosArray cosArray = new PdfCosArray();
            cosArray.Add(PdfNames.Pattern);
            cosArray.Add(PdfNames.DeviceRGB);
            this.ColorSpaceObject = cosArray;
        }

        public PdfPattern Pattern
        {
            get { return this.pattern; }
        }

        /// <summary>
        /// The [/Pattern /CS] array of the space.
        /// </summary>
        internal PdfCosArray ColorSpaceArray
        {
            get { return this.ColorSpaceObject as PdfCosArray; }
        }

        internal override string Name
        {
            get { return "/Pattern"; }
        }

        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get { return PdfColorSpaceType.Pattern; }
        }

        public override int ColorComponentCount
        {
            get { return 0; }
        }
    }
}
