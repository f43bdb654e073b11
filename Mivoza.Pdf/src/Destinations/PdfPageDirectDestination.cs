using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents PDF page destination.
	/// </summary>
	public class PdfPageDirectDestination : PdfPageDestination
	{
		#region Fields

		private PdfPage page;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfPageDirectDestination class.
		/// </summary>
		public PdfPageDirectDestination()
			: base()
		{
			this.type = PdfDestinationType.PageDestination;
		}

		internal PdfPageDirectDestination(PdfCosArray internalObject)
		{
			this.internalObject = internalObject;
			this.type = PdfDestinationType.PageDestination;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a PdfPage, that contains the destination.
		/// </summary>
		public PdfPage Page
		{
			get
			{
				return this.page;
			}

			set
			{
				if (this.page != value)
				{
					this.page = value;

					if (this.page == null)
					{
						// A null page writes a COS null so the array keeps its layout.
						this.internalObject[0] = new PdfCosNull();
					}
					else
					{
						// Slot 0 refers to the page's container object rather than a page number.
						this.internalObject[0] = page.ContentStreamContainer;
					}
				}
			}
		}


		/// <summary>
		/// Gets or sets the upper y-coordinate of the destination.
		/// </summary>
		public override double Top
		{
			get
			{
				double top = base.Top;

				if (this.Page != null)
				{
					// Gives top measured from the upper edge of the page, e.g. a height of 792 and
					// a stored 700 read back as 92. Rotated pages undo the mapping used by the setter.
					switch (this.Page.Rotation)
					{
						case 90:
							top = this.Left;
							break;

						case 180:
							break;

						case 270:
							top = this.Page.Height - this.Left;
							break;

						default:
							top = this.Page.Height - top;
							break;
					}
				}

				return top;
			}

			// Turns a top measured from the upper edge into page coordinates according to the page
			// rotation. Some rotations move the value into Left, so both are written at the end.
			set
			{
				double ntop = 0;

				double left = this.Left;

				if (this.Page != null)
				{
					switch (this.Page.Rotation)
					{
						case 0:
							ntop = this.Page.Height - value;
							break;

						case 90:
							left = value;
							ntop = 0;
							break;

						case 180:
							left = this.Page.Width;
							ntop = value;
							break;

						case 270:
							ntop = this.Page.Width;
							left = this.Page.Height - value;
							break;
					}
				}
				else
				{
					// Without a page there is no height to flip against, so the value is stored
					// unchanged.
					ntop = value;
				}

				// Top is written before Left; both setters act only in modes that have these
				// slots.
				base.Top = ntop;

				this.Left = left;
			}
		}

		#endregion
	}
}
