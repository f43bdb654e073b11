namespace Mivoza.Pdf.Graphics
{
	public abstract partial class PdfColor
	{
		/// <summary>
		/// Creates a copy of this colour in the same colour space.
		/// </summary>
		public abstract PdfColor Copy();

		/// <summary>
		/// Writes the colour components into components starting at offset and returns how many were written.
		/// </summary>
		internal abstract int WriteComponents(double[] components, int offset);
	}
}
