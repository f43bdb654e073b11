using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A COS object given as ready-made PDF text (an array or number written as is).
    /// </summary>
    internal class PdfCosLiteral : PdfCosObject
    {
        internal PdfCosLiteral(string value)
        {
            this.Value = value;
        }

        internal string Value { get; set; }

        public override string ToString()
        {
            return this.Value;
        }

        internal override void WriteObject(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.OutputStream, this.Value);
        }
    }
}
