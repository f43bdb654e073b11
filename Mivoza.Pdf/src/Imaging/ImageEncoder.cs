/*
 * Base type for image encoders: it holds the pixel width, the height, the bits per component and a
 * source PdfStream to encode. The constructor sets width, height and input but not
 * BitsPerComponent, which stays 0 until it is assigned. Encode is virtual and does nothing here,
 * so a derived encoder must override it to write encoded bytes to the output stream. The
 * EditorBrowsable attributes hide these members from IntelliSense.
 */
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ImageEncoder
    {
        protected int width;
        protected int height;
        protected int bitsPerComponent;

        protected PdfStream input;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageEncoder(int width, int height, PdfStream input)
        {
            this.width = width;
            this.height = height;
            this.input = input;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BitsPerComponent
        {
            get { return bitsPerComponent; }
            set { bitsPerComponent = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream Input
        {
            get { return input; }
            set { input = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Encode(Stream outputStream)
        {
        }
    }
}
