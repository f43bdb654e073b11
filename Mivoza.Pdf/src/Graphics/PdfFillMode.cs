namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies winding rule used in filling algorithm.
	/// </summary>
	public enum PdfFillMode
	{
		/// <summary>
		/// Selects nonzero winding rule as the filling rule. 
		/// </summary>
		NonZeroWinding = 2,

		/// <summary>
		/// Selects alternate area rule as the filling rule.
		/// </summary>
		EvenOdd = 1,

		// Other names the callers use.
		NotZero = NonZeroWinding,
		NonzeroWinding = NonZeroWinding,
		Winding = NonZeroWinding,
		Alternate = EvenOdd,
		AltenateMode = EvenOdd,
	}
}
