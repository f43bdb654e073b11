namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowPageDefaults
	{
		private double _Width;
		private double _Height;
		private int _Rotation;
		private PdfFlowContentMargins _Margins;

		/// <summary>
		/// Creates instance of PdfFlowPageDefaults.
		/// </summary>
		public PdfFlowPageDefaults()
			: this(612, 792)
		{
		}

		/// <summary>
		/// Creates instance of PdfFlowPageDefaults.
		/// </summary>
		/// <param name="width">Default page width value.</param>
		/// <param name="height">Default page height value.</param>
		public PdfFlowPageDefaults(double width, double height)
		{
			_Width = width;
			_Height = height;
			_Rotation = 0;
			// The default margin is 36 points, half an inch, on each side.
			_Margins = new PdfFlowContentMargins(36);
		}

		/// <summary>
		/// Creates instance of PdfFlowPageDefaults.
		/// </summary>
		/// <param name="source">Sourde instance.</param>
		public PdfFlowPageDefaults(PdfFlowPageDefaults source)
		{
			_Width = source._Width;
			_Height = source._Height;
			_Rotation = source._Rotation;
			// The margins are copied, so changes to the copy leave the source unchanged.
			_Margins = new PdfFlowContentMargins(source._Margins);
		}

		/// <summary>
		/// Gets or sets default page width.
		/// </summary>
		public double Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		/// <summary>
		/// Gets or sets default page height.
		/// </summary>
		public double Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		/// <summary>
		/// Gets or sets default page rotation.
		/// </summary>
		public int Rotation
		{
			get { return _Rotation; }
			set
			{
				// Only right-angle rotations of 0, 90, 180 or 270 are accepted; any other value
				// throws.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
					{
						_Rotation = value;
						break;
					}
					default:
					{
						throw new System.ArgumentOutOfRangeException("Rotation");
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets default page margins.
		/// </summary>
		public PdfFlowContentMargins Margins
		{
			// Margins is read-only, but the object it returns can still be edited.
			get { return _Margins; }
		}
	}
}
