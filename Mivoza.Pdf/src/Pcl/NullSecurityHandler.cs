/*
 * A pass-through security handler. The array and stream methods return their input unchanged, and
 * EncryptTransform copies the source to the destination in 64 KB chunks.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    internal class NullSecurityHandler : PdfSecurityHandler
    {
        public NullSecurityHandler()
        {
        }

        internal override byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
        {
            // The same array is returned; no copy is made.
            return data;
        }

        internal override byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override void EncryptTransform(System.IO.Stream source, System.IO.Stream destination, int objectNumber, int generationNumber)
        {
            byte[] buffer = new byte[65536];
            // Copying continues until a read returns 0, so a source that returns short reads is
            // still copied in full.
            int rb = source.Read(buffer, 0, buffer.Length);
            while (rb > 0)
            {
                destination.Write(buffer, 0, rb);
                rb = source.Read(buffer, 0, buffer.Length);
            }
        }

        internal override System.IO.Stream EncryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override System.IO.Stream DecryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            return data;
        }
    }

}
