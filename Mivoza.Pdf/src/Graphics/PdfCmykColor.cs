using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents CMYK color. Used for working with CMYK color.
	/// </summary>
	public class PdfCmykColor : PdfColor
	{
		private double _C;
		private double _M;
		private double _Y;
		private double _K;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfCmykColor class.
		/// </summary>
		public PdfCmykColor()
			: base(new PdfCmykColorSpace())
		{
			// The parameterless constructor gives black (0,0,0,1).
			_K = 1;
		}

		/// <summary>
		/// Initializes a new instance of the PdfCmykColor class with specified component values.
		/// </summary>
		/// <param name="c">C component value of the color.</param>
		/// <param name="m">M component value of the color.</param>
		/// <param name="y">Y component value of the color.</param>
		/// <param name="k">K component value of the color.</param>
		public PdfCmykColor(double c, double m, double y, double k)
			: this()
		{
			// Writes the fields directly, skipping the 0..1 checks in the setters, so out-of-range
			// values are accepted here.
			_C = c;
			_M = m;
			_Y = y;
			_K = k;
		}

		#endregion

		#region Instance properties

		/// <summary>
		/// Gets or sets the C component of CMYK color.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">C is lower than 0 or greater than 1.</exception>
		public double C
		{
			get { return _C; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("C", "Value must be between 0 and 1");
				}

				_C = value;
			}
		}

		/// <summary>
		/// Gets or sets the M component of CMYK color.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">M is lower than 0 or greater than 1.</exception>
		public double M
		{
			get { return _M; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("M", "Value must be between 0 and 1");
				}

				_M = value;
			}
		}

		/// <summary>
		/// Gets or sets the Y component of CMYK color.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Y is lower than 0 or greater than 1.</exception>
		public double Y
		{
			get { return _Y; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Y", "Value must be between 0 and 1");
				}

				_Y = value;
			}
		}

		/// <summary>
		/// Gets or sets the K component of CMYK color.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">K is lower than 0 or greater than 1.</exception>
		public double K
		{
			get { return _K; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("K", "Value must be between 0 and 1");
				}

				_K = value;
			}
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Checks if the specified object is equal to this color.
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>True if the specified object equals this color.</returns>
		public override bool Equals(object obj)
		{
			PdfCmykColor CMYK = (obj as PdfCmykColor);
			if (CMYK == null)
			{
				return false;
			}
			// Compares components only; every CMYK space counts as equal, so no space check is
			// needed.
			return ((CMYK._C == _C) && (CMYK._M == _M) && (CMYK._Y == _Y) && (CMYK._K == _K));
		}

		/// <summary>
		/// Returns the hash code for this color.
		/// </summary>
		/// <returns>Hash code for this color.</returns>
		public override int GetHashCode()
		{
			return ((_C * 1000.0) + (_M * 100.0) + (_Y * 10.0) + _K).GetHashCode();
		}

		/// <summary>
		/// Make a copy of this CMYK object.
		/// </summary>
		/// <returns>Copy of this CMYK object.</returns>
		public override PdfColor Copy()
		{
			// A new default color space is created for the copy instead of sharing this one.
			return new PdfCmykColor(_C, _M, _Y, _K);
		}

		internal override int WriteComponents(double[] values, int offset)
		{
			values[offset] = _C;
			values[offset + 1] = _M;
			values[offset + 2] = _Y;
			values[offset + 3] = _K;
			return 4;
		}

		#endregion
	}
}
