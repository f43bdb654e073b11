using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Content parser of the PDF/A check that finds the device colours a page uses: RGB (rg, RG
    /// or the DeviceRGB colour space) and CMYK (k, K or DeviceCMYK).
    /// </summary>
    internal class DeviceColorFinder : PdfContentParser
    {
        internal DeviceColorFinder()
        {
        }

        /// <summary>
        /// An RGB device colour was used.
        /// </summary>
        internal bool UsesRgb { get; set; }

        /// <summary>
        /// A CMYK device colour was used.
        /// </summary>
        internal bool UsesCmyk { get; set; }

        /// <summary>
        /// Both RGB and CMYK device colours were used.
        /// </summary>
        internal bool UsesRgbAndCmyk { get; set; }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            switch (op)
            {
                case PdfContentStreamOperatorType.SetRgbFill:
                case PdfContentStreamOperatorType.SetRgbStroke:
                    this.UsesRgb = true;
                    break;
                case PdfContentStreamOperatorType.SetCmykFill:
                case PdfContentStreamOperatorType.SetCmykStroke:
                    this.UsesCmyk = true;
                    break;
                case PdfContentStreamOperatorType.SetFillColorSpace:
                case PdfContentStreamOperatorType.SetStrokeColorSpace:
                    string space = objectOperands != null && objectOperands.Count > 0 ? objectOperands[0].ToString() : "";
                    if (space == "/DeviceRGB")
                    {
                        this.UsesRgb = true;
                    }
                    else if (space == "/DeviceCMYK")
                    {
                        this.UsesCmyk = true;
                    }
                    break;
            }
            this.UsesRgbAndCmyk = this.UsesRgb && this.UsesCmyk;
        }
    }
}
