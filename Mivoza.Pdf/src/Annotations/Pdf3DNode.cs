using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies properties of a node.
	/// </summary>
	public class Pdf3DNode
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of the Pdf3DNode class.
		/// </summary>
		public Pdf3DNode()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			// Opacity is clamped to 0–1, so this stores 1.
			Opacity = 100;
		}

		internal Pdf3DNode(PdfCosDictionary cosDictionary)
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
		///  Gets or sets name of the instance node.
		/// </summary>
		public string Name
		{
			get { return cosDictionary.GetStringValue(PdfNames.N, null); }
			set
			{
				// An empty name is rejected as well as null.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Name", "Name cannot be null or empty.");
				}
				cosDictionary[PdfNames.N] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets the node’s opacity.
		/// Value must be between 0 and 1. Default value is 1.
		/// </summary>
		public double Opacity
		{
			get { return cosDictionary.GetNumberValue(PdfNames.O, 1.0d); }
			set
			{
				// Out-of-range values are clamped, not rejected. For example, -1 stores 0 and 2
				// stores 1.
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				cosDictionary[PdfNames.O] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets whether the node is visible. Default is true.
		/// </summary>
		public bool Visible
		{
			get { return cosDictionary.GetBoolValue(PdfNames.V, true); }
			set { cosDictionary[PdfNames.V] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets or sets the node’s transformation matrix or null.
		/// Array with 12 elements: XX XY XZ YX YY YZ ZX ZY ZZ X1 Y1 Z1
		/// </summary>
		public double[] Matrix
		{
			get
			{
				double[] result = null;
				var m = cosDictionary[PdfNames.M] as PdfCosArray;
				if (m != null)
				{
					result = m.ToDoubleArray();
				}

				return result;
			}
			set
			{
				// Null clears the entry. A non-null array must hold exactly 12 values: nine axis
				// terms followed by the X1 Y1 Z1 translation.
				if (value != null)
				{
					if (value.Length != 12)
					{
						throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements.");
					}

					var m = new PdfCosArray(value);
					cosDictionary[PdfNames.M] = m;
				}
				else
				{
					cosDictionary[PdfNames.M] = null;
				}
			}
		}

		#endregion

		#region Methods
		#endregion
	}
}
