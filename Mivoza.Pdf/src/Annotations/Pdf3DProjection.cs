using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the projection for 3D artwork controls camera attributes such as field of view, projection type, orientation.
	/// </summary>
	public class Pdf3DProjection
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of the Pdf3DProjection class.
		/// </summary>
		public Pdf3DProjection()
		{
			cosDictionary = new PdfCosDictionaryContainer();

			cosDictionary[PdfNames.Subtype] = new PdfCosString("/P");
			cosDictionary[PdfNames.CS] = new PdfCosString("/ANF");
			cosDictionary[PdfNames.FOV] = new PdfCosNumber(90);


		}

		internal Pdf3DProjection(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		#endregion

		#region Fields

		private PdfCosDictionary cosDictionary;

		internal PdfCosDictionary CosDictionary
		{
			get { return cosDictionary; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the projection type. 
		/// Value must be Pdf3DProjectionType.Perspective or Pdf3DProjectionType.Orthographic.
		/// Default value is Pdf3DProjectionType.Perspective.
		/// </summary>
		public Pdf3DProjectionType Type
		{
			get
			{
				// A missing Subtype reads as Orthographic. Any stored value other than O reads as
				// Perspective.
				string val = cosDictionary.GetStringValue(PdfNames.Subtype, PdfNames.O);
				return val == PdfNames.O ? Pdf3DProjectionType.Orthographic : Pdf3DProjectionType.Perspective;
			}
			set
			{
				string name = value == Pdf3DProjectionType.Orthographic ? PdfNames.O : PdfNames.P;
				cosDictionary[PdfNames.Subtype] = new PdfCosString(name);
			}
		}

		/// <summary>
		/// Gets or sets the clipping distance style. 
		/// Value must be Pdf3DProjectionClippingStyle.AutomaticNearFar or Pdf3DProjectionClippingStyle.ExplicitNearFar.
		/// Default value is Pdf3DProjectionClippingStyle.AutomaticNearFar.
		/// </summary>
		public Pdf3DProjectionClippingStyle ClippingStyle
		{
			get
			{
				// A missing CS reads as AutomaticNearFar. Any stored value other than ANF reads as
				// ExplicitNearFar.
				string val = cosDictionary.GetStringValue(PdfNames.CS, PdfNames.ANF);
				return val == PdfNames.ANF ? Pdf3DProjectionClippingStyle.AutomaticNearFar : Pdf3DProjectionClippingStyle.ExplicitNearFar;
			}
			set
			{
				string name = value == Pdf3DProjectionClippingStyle.AutomaticNearFar ? PdfNames.ANF : PdfNames.XNF;
				cosDictionary[PdfNames.CS] = new PdfCosString(name);
			}
		}

		/// <summary>
		/// Gets or sets the far clipping distance if ClippingStyle is set to Pdf3DProjectionClippingStyle.ExplicitNearFar.
		/// Default value is 0.
		/// </summary>
		public double FarClippingDistance
		{
			get { return cosDictionary.GetNumberValue(PdfNames.F, 0); }
			set
			{
				cosDictionary[PdfNames.F] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the near clipping distance if ClippingStyle is set to Pdf3DProjectionClippingStyle.ExplicitNearFar.
		/// Default value is 0.
		/// </summary>
		public double NearClippingDistance
		{
			get { return cosDictionary.GetNumberValue(PdfNames.N, 0); }
			set
			{
				cosDictionary[PdfNames.N] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the horizontal field of view.
		/// The value is interpreted in degrees and must lie in the range 0 - 180. Default value is 90.
		/// </summary>
		public double FieldOfView
		{
			get { return cosDictionary.GetNumberValue(PdfNames.FOV, 0); }
			set
			{
				// Out-of-range angles are clamped. For example, 200 stores 180 and -10 stores 0.
				if (value > 180) value = 180;

				if (value < 0) value = 0;

				cosDictionary[PdfNames.FOV] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the orthographic projection scale or projection distance.
		/// For ortographic projection the value is interpreted in metres. Default value is 0.
		/// For perspective projections, this value specifies the distance in metres from 
		/// the camera to the center of rotation.
		/// </summary>
		public double Scaling
		{
			get
			{
				// The value lives under OS or PS depending on the current Type. Set Type before
				// Scaling, because changing Type later makes this read the other entry.
				if (Type == Pdf3DProjectionType.Orthographic)
					return cosDictionary.GetNumberValue(PdfNames.OS, 0);
				else
					return cosDictionary.GetNumberValue(PdfNames.PS, 0);
			}
			set
			{
				// Negative values are clamped to 0 rather than rejected.
				if (value < 0)
				{
					value = 0;
				}

				if (Type == Pdf3DProjectionType.Orthographic)
					cosDictionary[PdfNames.OS] = new PdfCosNumber(value);
				else
					cosDictionary[PdfNames.PS] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets what dimension to scale for orthographic projections.
		/// Value must be one of Pdf3DProjectionOrthoScaleStrategy.Absolute, Pdf3DProjectionOrthoScaleStrategy.Width, 
		/// Pdf3DProjectionOrthoScaleStrategy.Height, Pdf3DProjectionOrthoScaleStrategy.Min or Pdf3DProjectionOrthoScaleStrategy.Max.
		/// Default value is Pdf3DProjectionOrthoScaleStrategy.Absolute.
		/// </summary>
		public Pdf3DProjectionOrthoScaleStrategy OrthoScaleStrategy
		{
			get
			{
				Pdf3DProjectionOrthoScaleStrategy result = Pdf3DProjectionOrthoScaleStrategy.Absolute;
				// A missing OB, or any name not listed below, reads as Absolute.
				string val = cosDictionary.GetStringValue(PdfNames.OB, "");
				switch (val)
				{
					case "/W":
						result = Pdf3DProjectionOrthoScaleStrategy.Width;
						break;
					case "/H":
						result = Pdf3DProjectionOrthoScaleStrategy.Height;
						break;
					case "/Min":
						result = Pdf3DProjectionOrthoScaleStrategy.Min;
						break;
					case "/Max":
						result = Pdf3DProjectionOrthoScaleStrategy.Max;
						break;
				}

				return result;
			}
			set
			{
				// Any value without a case below, including Absolute itself, is written as
				// Absolute.
				string v = PdfNames.Absolute;
				switch (value)
				{
					case Pdf3DProjectionOrthoScaleStrategy.Width:
						v = PdfNames.W;
						break;
					case Pdf3DProjectionOrthoScaleStrategy.Height:
						v = PdfNames.H;
						break;
					case Pdf3DProjectionOrthoScaleStrategy.Min:
						v = PdfNames.Min;
						break;
					case Pdf3DProjectionOrthoScaleStrategy.Max:
						v = PdfNames.Max;
						break;
				}

				cosDictionary[PdfNames.OB] = PdfNames.GetMatchingName(v);
			}
		}

		#endregion

		#region Methods
		#endregion
	}
}
