using System;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents color mask.
    /// </summary>
    public class PdfColorMask : PdfImageMask
    {
        private PdfColor mStartColor;
        private PdfColor mEndColor;

        /// <summary>
        /// Creates new instance of ImageColorMask class with white start and white end color.
        /// </summary>
        public PdfColorMask()
        {
            mStartColor = new PdfRgbColor(255, 255, 255);
            mEndColor = new PdfRgbColor(255, 255, 255);
        }

        /// <summary>
        /// Creates new instance of ImageColorMask class with specified start and end colors.
        /// </summary>
        /// <param name="startColor">Start color of the mask.</param>
        /// <param name="endColor">End color of the mask.</param>
        public PdfColorMask(PdfColor startColor, PdfColor endColor)
        {
            mStartColor = startColor;
            mEndColor = endColor;
        }

        /// <summary>
        /// Gets or sets start color of mask.
        /// </summary>
        public PdfColor StartColor
        {
            get { return mStartColor; }
            set { mStartColor = value; }
        }

        /// <summary>
        /// Gets or sets end color of mask.
        /// </summary>
        public PdfColor EndColor
        {
            get { return mEndColor; }
            set { mEndColor = value; }
        }

        /// <summary>
        /// Returns PDF array that represents mask.
        /// </summary>
        internal override PdfCosObject GetMaskObject()
        {
            // Returns null when either colour is missing, so the image ends up with no Mask entry.
            PdfCosArray maskArray = null;

            if (mStartColor != null && mEndColor != null)
            {
                double[] color1 = mStartColor.Components;
                double[] color2;

                // RGB components are scaled to 0–255 with rounding. For example, 0.5 becomes
                // (int)(127.5 + 0.5) = 128. Other colour spaces are written unchanged.
                if (mStartColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                {
                    color1 = new double[] { (int)(color1[0] * 255 + 0.5), (int)(color1[1] * 255 + 0.5), (int)(color1[2] * 255 + 0.5) };
                }

                color2 = mEndColor.Components;

                if (mEndColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                {
                    color2 = new double[] { (int)(color2[0] * 255 + 0.5), (int)(color2[1] * 255 + 0.5), (int)(color2[2] * 255 + 0.5) };
                }

                maskArray = new PdfCosArray();

                // The output pairs each component as start, end: for RGB the order is R1 R2 G1 G2
                // B1 B2. If the two colours have different numbers of components, only the shorter
                // count is used.
                for (int i = 0, count = Math.Min(color1.Length, color2.Length); i < count; i++)
                {
                    maskArray.Add(new PdfCosNumber(color1[i]));
                    maskArray.Add(new PdfCosNumber(color2[i]));
                }
            }

            return maskArray;
        }
    }
}
