using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies properties of a cross section.
	/// </summary>
	public class Pdf3DCrossSection
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of the Pdf3DCrossSection class.
		/// </summary>
		public Pdf3DCrossSection()
		{
			// New cross sections start at half opacity with intersection curves off. These match
			// the fallbacks the getters use.
			cosDictionary = new PdfCosDictionaryContainer();

			cosDictionary[PdfNames.PO] = new PdfCosNumber(0.5);
			cosDictionary[PdfNames.IV] = new PdfCosBoolean(false);
		}

		internal Pdf3DCrossSection(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		#endregion

		#region Fields

		private PdfCosDictionary cosDictionary;

		internal PdfCosDictionary CosDictionary
		{
			get { return cosDictionary; }
			set { cosDictionary = value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the cross section plane’s center of rotation.
		/// Array with 3 elements: X Y Z or null.
		/// </summary>
		public double[] CenterOfRotation
		{
			get
			{
				double[] result = null;
				var c = cosDictionary[PdfNames.C] as PdfCosArray;
				if (c != null)
				{
					result = c.ToDoubleArray();
				}

				return result;
			}
			set
			{
				if (value != null)
				{
					// Null clears the entry. A non-null array must have exactly three elements, X
					// Y Z.
					if (value.Length != 3)
					{
						throw new ArgumentOutOfRangeException("Center", "Center array must have 3 elements.");
					}

					var a = new PdfCosArray(value);
					cosDictionary[PdfNames.C] = a;
				}
				else
				{
					cosDictionary[PdfNames.C] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the cross section plane’s orientation array.
		/// Array of 3 elements: Zt Phi Theta or null.
		/// </summary>
		public object[] Orientation
		{
			get
			{
				object[] result = null;
				var o = cosDictionary[PdfNames.O] as PdfCosArray;
				if (o != null)
				{
					// Null elements come back as null, so a caller can tell an unset angle from a
					// zero angle.
					result = new object[o.Length];
					for (int i = 0; i < result.Length; i++)
					{
						var element = o.GetElement(i);
						var isNull = element as PdfCosNull;
						if (isNull != null)
						{
							result[i] = null;
						}
						else
						{
							result[i] = o.GetElementAsNumber(i);
						}
					}
				}

				return result;
			}
			set
			{
				if (value != null)
				{
					// Each element must be null or a boxed double. Other boxed numeric types, such
					// as int, fail the cast.
					if (value.Length != 3)
					{
						throw new ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements.");
					}

					var a = new PdfCosArray();
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] == null)
						{
							a.Add(new PdfCosNull());
						}
						else
						{
							a.Add(new PdfCosNumber((double)value[i]));
						}
					}

					cosDictionary[PdfNames.O] = a;
				}
				else
				{
					cosDictionary[PdfNames.O] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the cross section plane’s opacity. 
		/// Value in the range of 0 - 1. Default value is 0.5.
		/// </summary>
		public double Opacity
		{
			get { return cosDictionary.GetNumberValue(PdfNames.PO, 0.5d); }
			set
			{
				// Out-of-range values are clamped, not rejected. For example, -0.2 stores 0 and
				// 1.5 stores 1.
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				cosDictionary[PdfNames.PO] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the cross section plane’s color or null.
		/// </summary>
		public PdfRgbColor Color
		{
			get
			{
				PdfRgbColor result = null;
				var c = cosDictionary[PdfNames.PC] as PdfCosArray;
				// Index 0 holds the colour-space name and indexes 1–3 hold the components, so only
				// four-element arrays are read.
				if (c != null && c.Length == 4)
				{
					var r = (byte)(c.GetElementAsNumber(1) * 255 + 0.5d);
					var g = (byte)(c.GetElementAsNumber(2) * 255 + 0.5d);
					var b = (byte)(c.GetElementAsNumber(3) * 255 + 0.5d);

					result = new PdfRgbColor(r, g, b);
				}

				return result;
			}
			set
			{
				if (value != null)
				{
					var a = new PdfCosArray();
					// The colour-space name goes first, then R G B as fractions. For example, R =
					// 51 is stored as 0.2.
					a.Add(new PdfCosName("/DeviceRGB"));
					a.Add(new PdfCosNumber((double)value.R / 255d));
					a.Add(new PdfCosNumber((double)value.G / 255d));
					a.Add(new PdfCosNumber((double)value.B / 255d));
					cosDictionary[PdfNames.PC] = a;
				}
				else
					cosDictionary[PdfNames.PC] = null;
			}
		}

		/// <summary>
		/// Gets or sets whether to display the intersection curves on the visible faces 
		/// of 3D artwork produced by the intersections with the cross section plane.
		/// </summary>
		public bool VisibleIntersection
		{
			get { return cosDictionary.GetBoolValue(PdfNames.IV, false); }
			set { cosDictionary[PdfNames.IV] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets or sets the color of the intersection curve to be painted on the faces of 3D artwork.
		/// </summary>
		public PdfRgbColor IntersectionColor
		{
			get
			{
				PdfRgbColor result = null;
				var c = cosDictionary[PdfNames.IC] as PdfCosArray;
				// This uses the same four-element layout as Color: the name first, then three
				// components.
				if (c != null && c.Length == 4)
				{
					var r = (byte)(c.GetElementAsNumber(1) * 255 + 0.5d);
					var g = (byte)(c.GetElementAsNumber(2) * 255 + 0.5d);
					var b = (byte)(c.GetElementAsNumber(3) * 255 + 0.5d);

					result = new PdfRgbColor(r, g, b);
				}

				return result;
			}
			set
			{
				if (value != null)
				{
					var a = new PdfCosArray();
					a.Add(new PdfCosName("/DeviceRGB"));
					a.Add(new PdfCosNumber((double)value.R / 255d));
					a.Add(new PdfCosNumber((double)value.G / 255d));
					a.Add(new PdfCosNumber((double)value.B / 255d));
					cosDictionary[PdfNames.IC] = a;
				}
				else
					cosDictionary[PdfNames.IC] = null;
			}
		}

		#endregion

		#region Methods
		#endregion
	}
}
