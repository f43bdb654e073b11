namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines the PDF417 micro barcode symbol size specifying number of rows and columns.
	/// </summary>
	public enum Pdf417MicroBarcodeSize
	{
		/// <summary>
		/// Size is selected and set automatically.
		/// </summary>
		Auto = -1,

		/// <summary>
		/// 11 rows and one column.
		/// </summary>
		Rows11Columns1,

		/// <summary>
		/// 14 rows and one column.
		/// </summary>
		Rows14Columns1,

		/// <summary>
		/// 17 rows and one column.
		/// </summary>
		Rows17Columns1,

		/// <summary>
		/// 20 rows and one column.
		/// </summary>
		Rows20Columns1,

		/// <summary>
		/// 24 rows and one column.
		/// </summary>
		Rows24Columns1,

		/// <summary>
		/// 28 rows and one column.
		/// </summary>
		Rows28Columns1,

		/// <summary>
		/// 8 rows and two columns.
		/// </summary>
		Rows8Columns2,

		/// <summary>
		/// 11 rows and two columns.
		/// </summary>
		Rows11Columns2,

		/// <summary>
		/// 14 rows and two columns.
		/// </summary>
		Rows14Columns2,

		/// <summary>
		/// 17 rows and two columns.
		/// </summary>
		Rows17Columns2,

		/// <summary>
		/// 20 rows and two columns.
		/// </summary>
		Rows20Columns2,

		/// <summary>
		/// 23 rows and two columns.
		/// </summary>
		Rows23Columns2,

		/// <summary>
		/// 26 rows and two columns.
		/// </summary>
		Rows26Columns2,

		/// <summary>
		/// 6 rows and three columns.
		/// </summary>
		Rows6Columns3,

		/// <summary>
		/// 8 rows and three columns.
		/// </summary>
		Rows8Columns3,

		/// <summary>
		/// 10 rows and three columns.
		/// </summary>
		Rows10Columns3,

		/// <summary>
		/// 12 rows and three columns.
		/// </summary>
		Rows12Columns3,

		/// <summary>
		/// 15 rows and three columns.
		/// </summary>
		Rows15Columns3,

		/// <summary>
		/// 20 rows and three columns.
		/// </summary>
		Rows20Columns3,

		/// <summary>
		/// 26 rows and three columns.
		/// </summary>
		Rows26Columns3,

		/// <summary>
		/// 32 rows and three columns.
		/// </summary>
		Rows32Columns3,

		/// <summary>
		/// 38 rows and three columns.
		/// </summary>
		Rows38Columns3,

		/// <summary>
		/// 44 rows and three columns.
		/// </summary>
		Rows44Columns3,

		/// <summary>
		/// 4 rows and 4 columns.
		/// </summary>
		Rows4Columns4,

		/// <summary>
		/// 6 rows and 4 columns.
		/// </summary>
		Rows6Columns4,

		/// <summary>
		/// 8 rows and 4 columns.
		/// </summary>
		Rows8Columns4,

		/// <summary>
		/// 10 rows and 4 columns.
		/// </summary>
		Rows10Columns4,

		/// <summary>
		/// 12 rows and 4 columns.
		/// </summary>
		Rows12Columns4,

		/// <summary>
		/// 15 rows and 4 columns.
		/// </summary>
		Rows15Columns4,

		/// <summary>
		/// 20 rows and 4 columns.
		/// </summary>
		Rows20Columns4,

		/// <summary>
		/// 26 rows and 4 columns.
		/// </summary>
		Rows26Columns4,

		/// <summary>
		/// 32 rows and 4 columns.
		/// </summary>
		Rows32Columns4,

		/// <summary>
		/// 38 rows and 4 columns.
		/// </summary>
		Rows38Columns4,

		/// <summary>
		/// 44 rows and 4 columns.
		/// </summary>
		Rows44Columns4
	}
}
