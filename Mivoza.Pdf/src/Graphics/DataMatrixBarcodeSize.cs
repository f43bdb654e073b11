namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines the data matrix barcode size.
	/// </summary>
	public enum DataMatrixBarcodeSize
	{
		/// <summary>
		/// Size is selected and set automatically.
		/// </summary>
		Auto = -1,

		/// <summary>
		/// 10 rows and 10 columns.
		/// </summary>
		Rows10Columns10,

		/// <summary>
		/// 12 rows and 12 columns.
		/// </summary>
		Rows12Columns12,

		/// <summary>
		/// 14 rows and 14 columns.
		/// </summary>
		Rows14Columns14,

		/// <summary>
		/// 16 rows and 16 columns.
		/// </summary>
		Rows16Columns16,

		/// <summary>
		/// 18 rows and 18 columns.
		/// </summary>
		Rows18Columns18,

		/// <summary>
		/// 20 rows and 20 columns.
		/// </summary>
		Rows20Columns20,

		/// <summary>
		/// 22 rows and 22 columns.
		/// </summary>
		Rows22Columns22,

		/// <summary>
		/// 24 rows and 24 columns.
		/// </summary>
		Rows24Columns24,

		/// <summary>
		/// 26 rows and 26 columns.
		/// </summary>
		Rows26Columns26,

		/// <summary>
		/// 32 rows and 32 columns.
		/// </summary>
		Rows32Columns32,

		/// <summary>
		/// 36 rows and 36 columns.
		/// </summary>
		Rows36Columns36,

		/// <summary>
		/// 40 rows and 40 columns.
		/// </summary>
		Rows40Columns40,

		/// <summary>
		/// 44 rows and 44 columns.
		/// </summary>
		Rows44Columns44,

		/// <summary>
		/// 48 rows and 48 columns.
		/// </summary>
		Rows48Columns48,

		/// <summary>
		/// 52 rows and 52 columns.
		/// </summary>
		Rows52Columns52,

		/// <summary>
		/// 64 rows and 64 columns.
		/// </summary>
		Rows64Columns64,

		/// <summary>
		/// 72 rows and 72 columns.
		/// </summary>
		Rows72Columns72,

		/// <summary>
		/// 80 rows and 80 columns.
		/// </summary>
		Rows80Columns80,

		/// <summary>
		/// 88 rows and 88 columns.
		/// </summary>
		Rows88Columns88,

		/// <summary>
		/// 96 rows and 96 columns.
		/// </summary>
		Rows96Columns96,

		/// <summary>
		/// 104 rows and 104 columns.
		/// </summary>
		Rows104Columns104,

		/// <summary>
		/// 120 rows and 120 columns.
		/// </summary>
		Rows120Columns120,

		/// <summary>
		/// 132 rows and 132 columns.
		/// </summary>
		Rows132Columns132,

		/// <summary>
		/// 144 rows and 144 columns.
		/// </summary>
		Rows144Columns144,

		/// <summary>
		/// 8 rows and 18 columns.
		/// </summary>
		Rows8Columns18,

		/// <summary>
		/// 8 rows and 32 columns.
		/// </summary>
		Rows8Columns32,

		/// <summary>
		/// 12 rows and 26 columns.
		/// </summary>
		Rows12Columns26,

		/// <summary>
		/// 12 rows and 36 columns.
		/// </summary>
		Rows12Columns36,

		/// <summary>
		/// 16 rows and 36 columns.
		/// </summary>
		Rows16Columns36,

		/// <summary>
		/// 16 rows and 48 columns.
		/// </summary>
		Rows16Columns48
	}
}
