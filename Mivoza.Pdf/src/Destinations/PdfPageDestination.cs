/*
 * Exposes a page destination's display mode and coordinates as typed properties over the COS array
 * in internalObject. In that array, element 1 is the mode name and the elements from 2 onward are
 * operands whose positions depend on the mode. Every coordinate getter and setter reads ZoomMode
 * first to pick an index, so an operand the current mode lacks reads as 0 and writes to it are
 * ignored. Changing ZoomMode rewrites the name and then resizes the array so its operand count
 * matches the new mode.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents PDF page destination.
	/// </summary>
	public abstract class PdfPageDestination : PdfDestination
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfPageDestination class.
		/// </summary>
		public PdfPageDestination()
			: base()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the display mode for the destination.
		/// </summary>
		public PdfDestinationZoomMode ZoomMode
		{
			get
			{
				// An element 1 that is missing or is not a name, or an unrecognized name, falls
				// back to XYZ.
				PdfDestinationZoomMode zoomMode = PdfDestinationZoomMode.XYZ;

				PdfCosName zoomModeName = this.internalObject[1] as PdfCosName;

				if (zoomModeName != null)
				{
					// Names are compared with their leading slash, which is the same form the
					// setter writes.
					switch (zoomModeName.Value)
					{
						case "/XYZ":
							zoomMode = PdfDestinationZoomMode.XYZ;
							break;

						case "/Fit":
							zoomMode = PdfDestinationZoomMode.Fit;
							break;

						case "/FitH":
							zoomMode = PdfDestinationZoomMode.FitH;
							break;

						case "/FitV":
							zoomMode = PdfDestinationZoomMode.FitV;
							break;

						case "/FitB":
							zoomMode = PdfDestinationZoomMode.FitB;
							break;

						case "/FitR":
							zoomMode = PdfDestinationZoomMode.FitR;
							break;

						case "/FitBH":
							zoomMode = PdfDestinationZoomMode.FitBH;
							break;

                        case "/FitBV":
                            zoomMode = PdfDestinationZoomMode.FitBV;
							break;
					}
				}

				return zoomMode;
			}

			set
			{
				// Setting the current mode again skips the rewrite and the resize, so the existing
				// operands stay as they are.
				if (value != this.ZoomMode)
				{
					PdfCosName zoomModeName = this.internalObject[1] as PdfCosName;

					// The enum member name becomes the PDF name, so FitH is written as /FitH.
					zoomModeName.Value = "/" + value.ToString();

					// Resizing has to follow the name change, because ResizeToZoomMode reads
					// ZoomMode back from element 1 to choose the target length.
					this.ResizeToZoomMode();
				}
			}
		}

		/// <summary>
		/// Gets or sets the upper y-coordinate of the destination.
		/// </summary>
		public virtual double Top
		{
			get
			{
				double top = 0;

				// Top sits at index 3 for XYZ (after left at 2), at index 2 for FitH and FitBH,
				// and at index 5 for FitR. Fit, FitB, FitV and FitBV have no top and return 0.
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
						top = this.internalObject.GetElementAsNumber(3);
						break;

					case PdfDestinationZoomMode.FitH:
					case PdfDestinationZoomMode.FitBH:
						top = this.internalObject.GetElementAsNumber(2);
						break;

					case PdfDestinationZoomMode.FitR:
						top = this.internalObject.GetElementAsNumber(5);
						break;
				}

				return top;
			}

			set
			{
				// Under a mode with no top operand the assignment does nothing and throws nothing.
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
						this.internalObject[3] = new PdfCosNumber(value);
						break;

					case PdfDestinationZoomMode.FitH:
					case PdfDestinationZoomMode.FitBH:
						this.internalObject[2] = new PdfCosNumber(value);
						break;

					case PdfDestinationZoomMode.FitR:
						this.internalObject[5] = new PdfCosNumber(value);
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the left x-coordinate of the destination.
		/// </summary>
		public double Left
		{
			get
			{
				double left = 0;

				// Left is at index 2 in every mode that carries it. Fit, FitB, FitH and FitBH
				// return 0.
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
					case PdfDestinationZoomMode.FitV:
					case PdfDestinationZoomMode.FitR:
					case PdfDestinationZoomMode.FitBV:
						left = this.internalObject.GetElementAsNumber(2);
						break;
				}

				return left;
			}

			set
			{
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
					case PdfDestinationZoomMode.FitV:
					case PdfDestinationZoomMode.FitR:
					case PdfDestinationZoomMode.FitBV:
						this.internalObject[2] = new PdfCosNumber(value);
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the bottom y-coordinate of the destination.
		/// </summary>
		public double Bottom
		{
			get
			{
				double bottom = 0;

				switch (this.ZoomMode)
				{
					// Only FitR has a bottom operand, at index 3. In XYZ, index 3 is the top
					// instead.
					case PdfDestinationZoomMode.FitR:
						bottom = this.internalObject.GetElementAsNumber(3);
						break;
				}

				return bottom;
			}

			set
			{
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.FitR:
						this.internalObject[3] = new PdfCosNumber(value);
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the right x-coordinate of the destination.
		/// </summary>
		public double Right
		{
			get
			{
				double right = 0;

				switch (this.ZoomMode)
				{
					// Only FitR has a right operand, at index 4. In XYZ, index 4 is the zoom
					// factor instead.
					case PdfDestinationZoomMode.FitR:
						right = this.internalObject.GetElementAsNumber(4);
						break;
				}

				return right;
			}

			set
			{
				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.FitR:
						this.internalObject[4] = new PdfCosNumber(value);
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the magnification factor of the page(in percent). 0 means to leave the value unchanged.
		/// </summary>
		public double Zoom
		{
			get
			{
				double zoom = 0;

				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
						zoom = this.internalObject.GetElementAsNumber(4);
						break;
				}

				// The array stores a factor and the property reports a percentage: a stored 1.5
				// reads as 150. A stored 0 stays 0.
				return zoom * 100;
			}

			set
			{
				// Negative percentages clamp to 0 before the division by 100, so 150 is stored as
				// 1.5 and -20 is stored as 0.
				if (value < 0)
				{
					value = 0;
				}

				switch (this.ZoomMode)
				{
					case PdfDestinationZoomMode.XYZ:
						this.internalObject[4] = new PdfCosNumber(value / 100);
						break;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Pads or trims the array so it holds the page and mode elements plus the current mode's
		/// operands: length 5 for XYZ, 2 for Fit and FitB, and 3 for the single-coordinate modes.
		/// Padding adds zeros and trimming removes from the end, so leading operands survive a
		/// switch. For example, [page /XYZ 10 20 1] switched to FitH becomes [page /FitH 10], and
		/// the 10 now reads as the top.
		/// </summary>
		private void ResizeToZoomMode()
		{
			switch (this.ZoomMode)
			{
				case PdfDestinationZoomMode.XYZ:
					//Has(left)(top)(zoom)
					while (this.internalObject.Length > 5)
					{
						this.internalObject.RemoveAt(this.internalObject.Length - 1);
					}

					while (this.internalObject.Length < 5)
					{
						this.internalObject.Add(new PdfCosNumber(0));
					}

					break;

				case PdfDestinationZoomMode.Fit:
				case PdfDestinationZoomMode.FitB:
					//Nothing
					while (this.internalObject.Length > 2)
					{
						this.internalObject.RemoveAt(this.internalObject.Length - 1);
					}
					break;

				case PdfDestinationZoomMode.FitH:
				case PdfDestinationZoomMode.FitV:
				case PdfDestinationZoomMode.FitBH:
				case PdfDestinationZoomMode.FitBV:
					//Has(left: or top:)
					while (this.internalObject.Length > 3)
					{
						this.internalObject.RemoveAt(this.internalObject.Length - 1);
					}

					while (this.internalObject.Length < 3)
					{
						this.internalObject.Add(new PdfCosNumber(0));
					}
					break;

				// FitR only pads up to length 6; this branch never removes elements.
				case PdfDestinationZoomMode.FitR:
					//Has(left)(bottom)(right)(top)
					while (this.internalObject.Length < 6)
					{
						this.internalObject.Add(new PdfCosNumber(0));
					}
					break;
			}
		}

		#endregion
	}
}
