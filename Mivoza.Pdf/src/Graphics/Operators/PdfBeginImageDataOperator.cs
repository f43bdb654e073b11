using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream BII (begin image data) operation.
    /// </summary>
    public class PdfBeginImageDataOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfBeginImageDataOperator class.
        /// </summary>
        public PdfBeginImageDataOperator()
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfBeginImageDataOperator class with specifed parameters.
        /// </summary>
        /// <param name="imageDictionary">The instance of PdfCosDictionary class which contains the description of the image data.</param>
        /// <param name="imageData">The array of bytes representing the image data.</param>
        public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData)
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
            this.imageDictionary = imageDictionary;
            this.imageData = imageData;
        }

        private PdfCosDictionary imageDictionary;

        /// <summary>
        /// Gets or sets the instance of PdfCosDictionary class which contains the description of the image data.
        /// </summary>
        public PdfCosDictionary ImageDictionary
        {
            get
            {
                return imageDictionary;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ImageDictionary");
                }

                imageDictionary = value;
            }
        }

        private byte[] imageData;

        /// <summary>
        /// Gets or sets the array of bytes representing the image data.
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                return imageData;
            }
            set
            {
                imageData = value;
            }
        }

        /// <summary>
        /// Writes the inline image as BI, one key and value per line, ID, the raw bytes, then EI.
        /// Nothing is written when the dictionary is null, so an operator built with the
        /// parameterless constructor adds no bytes at all.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (imageDictionary != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, "BI\n");
                // The writer is built over the same stream, so every value it writes lands between
                // the BI and ID keywords in key order.
                Mivoza.Pdf.Pcl.SaveContext writer = new Mivoza.Pdf.Pcl.SaveContext(0, stream, new Mivoza.Pdf.Pcl.NullSecurityHandler(), false);

                foreach (System.Collections.Generic.KeyValuePair<PdfCosName, PdfCosObject> pair in imageDictionary.Items)
                {
                    Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, pair.Key.Value);
                    stream.WriteByte((byte)32);

                    PdfCosDictionaryContainer container = pair.Value as PdfCosDictionaryContainer;
                    // Values held as separate container objects are written as indirect
                    // references, "n 0 R", because an inline image dictionary cannot embed them.
                    if (container != null)
                    {
                        Mivoza.Pdf.Pcl.PdfTokenWriter.WriteIntegers(stream, new long[] { container.ObjectNumber });
                        Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, "0 R");
                    }
                    else
                    {
                        pair.Value.WriteObject(writer, 0);
                    }
                    // A newline ends each entry so that the next key starts on its own line.
                    stream.WriteByte((byte)10);
                }

                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, "ID\n");
                // The image data must not be null here, because its length is read. Its setter
                // does not check for null.
                stream.Write(imageData, 0, imageData.Length);
                // The newline keeps the last data byte apart from the EI keyword.
                stream.WriteByte((byte)10);
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, "EI\n");
            }
        }
    }
}
