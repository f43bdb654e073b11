/*
 * Declares an empty MapPDF class with a parameterless constructor.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using TorleMex.Mobile.Model;

namespace TorleMex.PDF
{
    public class MapPDF
    {
        public MapPDF() { }

    }
}
