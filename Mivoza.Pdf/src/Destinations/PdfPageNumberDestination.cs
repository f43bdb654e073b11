using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents PDF page destination.
	/// </summary>
	public class PdfPageNumberDestination : PdfPageDestination
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfPageNumberDestination class.
		/// </summary>
		public PdfPageNumberDestination()
		{
			this.type = PdfDestinationType.PageNumberDestination;
		}

		internal PdfPageNumberDestination(PdfCosArray internalObject)
		{
			this.internalObject = internalObject;
			this.type = PdfDestinationType.PageNumberDestination;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a page number.
		/// </summary>
		public int PageNumber
		{
			get
			{
				// A non-number in slot 0 makes this throw, since the cast result is used without a
				// check.
				PdfCosNumber pageNumber = this.internalObject[0] as PdfCosNumber;

				// The stored number is truncated to an int.
				return (int)pageNumber.Value;
			}

			set
			{
				// Only negatives are rejected; zero and numbers past the last page are accepted.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("PageNumber", "PageNumber cannot be less than 0.");
				}

				PdfCosNumber pageNumber = this.internalObject[0] as PdfCosNumber;

				// Slot 0 is replaced with a number when it holds something else, such as a page
				// reference.
				if (pageNumber == null)
				{
					pageNumber = new PdfCosNumber();

					this.internalObject[0] = pageNumber;
				}

				pageNumber.Value = value;
			}
		}

		#endregion
	}
}
