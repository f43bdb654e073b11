/*
 * Wraps the dictionaries and arrays that describe measurement in a PDF: geospatial measures,
 * number formats and their collection, point data clouds and projected coordinate systems. Each
 * wrapper holds one dictionary or array. Most of its properties read and write entries of that
 * object directly, so changes land in the document data itself. Public constructors build a new
 * dictionary with its Type entry set. Internal constructors adopt a dictionary or array that
 * already exists. PdfMeasure.CreateFromDictionary picks the wrapper class from a dictionary's
 * Subtype entry.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
	public abstract class PdfMeasure
	{
		#region Protected Properties

		/// <summary>
		/// Backing dictionary shared with subclasses. The base constructor fills it, and a subclass
		/// constructor may replace it with a dictionary that already exists.
		/// </summary>
		protected PdfCosDictionary cosMeasure;

		#endregion


		#region Public Constructors

		public PdfMeasure()
		{
			// Every measure starts with a new dictionary whose Type is Measure. A subclass
			// constructor that replaces the dictionary discards this one.
			cosMeasure = new PdfCosDictionaryContainer();

			cosMeasure[PdfNames.Type] = PdfNames.Measure;
		}


		#endregion


		#region Internal Properties

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosMeasure;
			}
			set
			{
				cosMeasure = value;
			}
		}


		#endregion


		#region Internal Static Methods

		/// <summary>
		/// Returns a PdfGeospatialMeasure only when Subtype is a name equal to GEO. A missing
		/// Subtype, a non-name Subtype or any other subtype gives null, so callers must check the
		/// result.
		/// </summary>
		internal static PdfMeasure CreateFromDictionary(PdfCosDictionary measureDictionary)
		{
			PdfMeasure measure = null;

			PdfCosName subtype = measureDictionary[PdfNames.Subtype] as PdfCosName;

			if (subtype != null && subtype.Value == PdfNames.GEO.Value)
			{
				measure = new PdfGeospatialMeasure(measureDictionary);
			}

			return measure;
		}


		#endregion
	}

	public class PdfGeospatialMeasure : PdfMeasure
	{
		#region Private Fields

		private PdfCoordinateSystem coordinateSystem;
		private PdfCoordinateSystem displayCoordinateSystem;


		#endregion


		#region Public Constructors

		/// <summary>
		/// The base constructor runs first and creates the dictionary with Type Measure. This
		/// constructor then adds Subtype GEO.
		/// </summary>
		public PdfGeospatialMeasure()
		{
			cosMeasure[PdfNames.Subtype] = PdfNames.GEO;
		}

		/// <summary>
		/// The implicit base constructor still runs and creates a new dictionary, which is then
		/// dropped in favour of the given one. GCS and DCS are parsed once here, and the getters
		/// return these parsed objects afterwards.
		/// </summary>
		internal PdfGeospatialMeasure(PdfCosDictionary measureDictionary)
		{
			this.cosMeasure = measureDictionary;

			// A missing GCS or DCS entry, or one that is not a dictionary, leaves the field null.
			PdfCosDictionary cosDictionary = measureDictionary[PdfNames.GCS] as PdfCosDictionary;

			if (cosDictionary != null)
			{
				this.coordinateSystem = PdfCoordinateSystem.CreateFromDictionary(cosDictionary);
			}

			cosDictionary = measureDictionary[PdfNames.DCS] as PdfCosDictionary;

			if (cosDictionary != null)
			{
				this.displayCoordinateSystem = PdfCoordinateSystem.CreateFromDictionary(cosDictionary);
			}
		}


		#endregion


		#region Public Properties

		public PdfPoint[] Bounds
		{
			get
			{
				PdfPoint[] points = null;

				// Bounds is a flat array of numbers read as x,y pairs.
				PdfCosArray cosArray = cosMeasure[PdfNames.Bounds] as PdfCosArray;

				if (cosArray != null)
				{
					double[] data = cosArray.ToDoubleArray();
					// Integer division drops a trailing odd number. For example, 5 numbers give 2
					// points, and the fifth number is ignored.
					points = new PdfPoint[data.Length / 2];
					for (int i = 0; i < points.Length; i++)
					{
						points[i] = new PdfPoint(data[2 * i], data[(2 * i) + 1]);
					}
				}

				return points;
			}
			set
			{
				// Points are flattened as x0 y0 x1 y1 and so on. A null point leaves its two slots
				// at 0, so it is written as (0,0) and the array keeps its length.
				if (value != null)
				{
					double[] data = new double[2 * value.Length];

					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] != null)
						{
							data[2 * i] = value[i].X;
							data[(2 * i) + 1] = value[i].Y;
						}
					}

					cosMeasure[PdfNames.Bounds] = new PdfCosArray(data);
				}
				else
				{
					cosMeasure[PdfNames.Bounds] = null;
				}
			}
		}

		/// <summary>
		/// The getter returns the object parsed at construction or the one set last. The setter
		/// stores the object's dictionary under GCS so the two match.
		/// </summary>
		public PdfCoordinateSystem CoordinateSystem
		{
			get
			{
				return coordinateSystem;
			}
			set
			{
				if (value == null)
				{
					// A geospatial measure is expected to keep a GCS, so null is refused here.
					// DisplayCoordinateSystem accepts null.
					throw new ArgumentNullException("CoordinateSystem");
				}

				coordinateSystem = value;

				cosMeasure[PdfNames.GCS] = coordinateSystem.CosDictionary;
			}
		}

		public PdfCoordinateSystem DisplayCoordinateSystem
		{
			get
			{
				return displayCoordinateSystem;
			}
			set
			{
				displayCoordinateSystem = value;

				// Null stores null under DCS, so the object and the dictionary agree.
				if (displayCoordinateSystem != null)
				{
					cosMeasure[PdfNames.DCS] = displayCoordinateSystem.CosDictionary;
				}
				else
				{
					cosMeasure[PdfNames.DCS] = null;
				}
			}
		}

		public PdfPreferredDisplayUnit PreferredDistanceDisplayUnit
		{
			get
			{
				// PDU holds up to three names: distance at index 0, area at index 1 and angle at
				// index 2. A missing array, or an unrecognised name, gives Metre.
				PdfPreferredDisplayUnit preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Metre;

				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (cosArray != null && cosArray.Length > 0)
				{
					string value = cosArray.GetElementAsString(0);

					if (value == PdfNames.M.Value)
					{
						preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Metre;
					}
                    else if(value == PdfNames.KM.Value)
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Kilometre;
                    }
					else if (value == PdfNames.FT.Value)
					{
						preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Foot;
					}
					else if (value == PdfNames.USFT.Value)
					{
						preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.USFoot;
					}
                    else if(value == PdfNames.MI.Value)
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Mile;
                    }
					else if (value == PdfNames.NM.Value)
					{
						preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.NauticalMile;
					}
				}

				return preferredDistanceDisplayUnit;
			}
			set
			{
				// Only the distance values of the enum pass, numbered 1 to 6. Area values are
				// numbered from 101 and angle values from 201, so the three ranges never overlap.
				if ((int)value < 1 || (int)value > 6)
				{
					throw new ArgumentOutOfRangeException("PreferredDistanceDisplayUnit");
				}

				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				// With no PDU array yet, a full default of M, SQM and DEG is created so the other
				// two slots are filled.
				if (cosArray == null)
				{
					cosArray = new PdfCosArray();
					cosArray.Add(PdfNames.M); // Distancia.
					cosArray.Add(PdfNames.SQM); // Superficie.
					cosArray.Add(PdfNames.DEG); // Ángulo.

					cosMeasure[PdfNames.PDU] = cosArray;
				}

				// An array read from a file may be shorter than three. Padding it with nulls lets
				// the indexed assignment below succeed.
				while (cosArray.Length < 3)
				{
					cosArray.Add(PdfCosNull.Instance);
				}

				// A value that is in range but matches no branch would write a null into slot 0.
				PdfCosObject cosName = PdfCosNull.Instance;

				if (value == PdfPreferredDisplayUnit.Metre)
				{
					cosName = PdfNames.M;
				}
				else if (value == PdfPreferredDisplayUnit.Kilometre)
				{
					cosName = PdfNames.KM;
				}
				else if (value == PdfPreferredDisplayUnit.Foot)
				{
					cosName = PdfNames.FT;
				}
				else if (value == PdfPreferredDisplayUnit.USFoot)
				{
					cosName = PdfNames.USFT;
				}
				else if (value == PdfPreferredDisplayUnit.Mile)
				{
					cosName = PdfNames.MI;
				}
				else if (value == PdfPreferredDisplayUnit.NauticalMile)
				{
					cosName = PdfNames.NM;
				}

				// Only slot 0 changes, and the area and angle choices already stored in slots 1
				// and 2 are kept.
				cosArray[0] = cosName;
			}
		}

		public PdfPreferredDisplayUnit PreferredAreaDisplayUnit
		{
			get
			{
				// Reads slot 1 of PDU. A missing array, or a name that matches none of the
				// branches, gives SquareMetre.
				PdfPreferredDisplayUnit preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMetre;

				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (cosArray != null && cosArray.Length > 0)
				{
					string value = cosArray.GetElementAsString(1);

					if (value == PdfNames.SQM.Value)
					{
						preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMetre;
					}
					else if (value == PdfNames.HA.Value)
					{
						preferredAreaDisplayUnit = PdfPreferredDisplayUnit.Hectare;
					}
                    else if(value == PdfNames.SQKM.Value)
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareKilometre;
                    }
					else if (value == PdfNames.SQFT.Value)
					{
						preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareUSFoot;
					}
					else if (value == PdfNames.A.Value)
					{
						preferredAreaDisplayUnit = PdfPreferredDisplayUnit.Acre;
					}
                    else if(value == PdfNames.SQMI.Value)
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMile;
                    }
				}

				return preferredAreaDisplayUnit;
			}
			set
			{
				// Area units occupy enum values 101 to 106. Anything outside that range throws
				// before the PDU array is touched.
				if ((int)value < 101 || (int)value > 106)
				{
					throw new ArgumentOutOfRangeException("PreferredAreaDisplayUnit");
				}

				// The setup matches the distance setter: a default three-name array is created if
				// none exists, and a shorter array is padded to three before slot 1 is written.
				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (cosArray == null)
				{
					cosArray = new PdfCosArray();
					cosArray.Add(PdfNames.M); // Distancia.
					cosArray.Add(PdfNames.SQM); // Superficie.
					cosArray.Add(PdfNames.DEG); // Ángulo.

					cosMeasure[PdfNames.PDU] = cosArray;
				}

				while (cosArray.Length < 3)
				{
					cosArray.Add(PdfCosNull.Instance);
				}

				PdfCosObject cosName = PdfCosNull.Instance;

				if (value == PdfPreferredDisplayUnit.SquareMetre)
				{
					cosName = PdfNames.SQM;
				}
				else if (value == PdfPreferredDisplayUnit.Hectare)
				{
					cosName = PdfNames.HA;
				}
				else if (value == PdfPreferredDisplayUnit.SquareKilometre)
				{
					cosName = PdfNames.SQKM;
				}
				else if (value == PdfPreferredDisplayUnit.SquareUSFoot)
				{
					cosName = PdfNames.SQFT;
				}
				else if (value == PdfPreferredDisplayUnit.Acre)
				{
					cosName = PdfNames.A;
				}
				else if (value == PdfPreferredDisplayUnit.SquareMile)
				{
					cosName = PdfNames.SQMI;
				}

				cosArray[1] = cosName;
			}
		}

		public PdfPreferredDisplayUnit PreferredAngularDisplayUnit
		{
			get
			{
				// Reads slot 2 of PDU. Only DEG and GRD are recognised, and anything else gives
				// Degree.
				PdfPreferredDisplayUnit preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Degree;

				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (cosArray != null && cosArray.Length > 0)
				{
					string value = cosArray.GetElementAsString(2);

					if (value == PdfNames.DEG.Value)
					{
						preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Degree;
					}
					else if (value == PdfNames.GRD.Value)
					{
						preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Grad;
					}
				}

				return preferredAngularDisplayUnit;
			}
			set
			{
				// Angular units are enum values 201 and 202 only.
				if ((int)value < 201 || (int)value > 202)
				{
					throw new ArgumentOutOfRangeException("PreferredAngularDisplayUnit");
				}

				PdfCosArray cosArray = cosMeasure[PdfNames.PDU] as PdfCosArray;

				// A missing PDU array is created with defaults, and a short one is padded, so slot
				// 2 exists before it is assigned.
				if (cosArray == null)
				{
					cosArray = new PdfCosArray();
					cosArray.Add(PdfNames.M); // Distancia.
					cosArray.Add(PdfNames.SQM); // Superficie.
					cosArray.Add(PdfNames.DEG); // Ángulo.

					cosMeasure[PdfNames.PDU] = cosArray;
				}

				while (cosArray.Length < 3)
				{
					cosArray.Add(PdfCosNull.Instance);
				}

				PdfCosObject cosName = PdfCosNull.Instance;

				if (value == PdfPreferredDisplayUnit.Degree)
				{
					cosName = PdfNames.DEG;
				}
				else if (value == PdfPreferredDisplayUnit.Grad)
				{
					cosName = PdfNames.GRD;
				}

				cosArray[2] = cosName;
			}
		}

		public PdfPoint[] GeographicPoints
		{
			get
			{
				PdfPoint[] points = null;

				// GPTS stores each pair with Y first. The getter swaps the pair back, so stored 45
				// 10 becomes a point with X=10 and Y=45.
				PdfCosArray cosArray = cosMeasure[PdfNames.GPTS] as PdfCosArray;

				if (cosArray != null)
				{
					double[] data = cosArray.ToDoubleArray();
					points = new PdfPoint[data.Length / 2];
					for (int i = 0; i < points.Length; i++)
					{
						points[i] = new PdfPoint(data[(2 * i) + 1], data[2 * i]);
					}
				}

				return points;
			}
			set
			{
				// GPTS cannot be cleared through this setter, because null throws instead of
				// removing the entry.
				if (value == null)
				{
					throw new ArgumentNullException("GeographicPoints");
				}

				double[] data = new double[2 * value.Length];

				for (int i = 0; i < value.Length; i++)
				{
					if (value[i] != null)
					{
						// Y is written before X, mirroring the getter. A null point leaves both
						// slots at 0.
						data[2 * i] = value[i].Y;
						data[(2 * i) + 1] = value[i].X;
					}
				}

				cosMeasure[PdfNames.GPTS] = new PdfCosArray(data);
			}
		}

		public PdfPoint[] LocalPoints
		{
			get
			{
				PdfPoint[] points = null;

				// LPTS pairs are in x,y order, unlike GPTS. An odd trailing number is dropped by
				// the integer division.
				PdfCosArray cosArray = cosMeasure[PdfNames.LPTS] as PdfCosArray;

				if (cosArray != null)
				{
					double[] data = cosArray.ToDoubleArray();
					points = new PdfPoint[data.Length / 2];
					for (int i = 0; i < points.Length; i++)
					{
						points[i] = new PdfPoint(data[2 * i], data[(2 * i) + 1]);
					}
				}

				return points;
			}
			set
			{
				// Null stores null under LPTS. A null point inside the array is written as (0,0).
				if (value != null)
				{
					double[] data = new double[2 * value.Length];
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] != null)
						{
							data[2 * i] = value[i].X;
							data[(2 * i) + 1] = value[i].Y;
						}
					}

					cosMeasure[PdfNames.LPTS] = new PdfCosArray(data);
				}
				else
				{
					cosMeasure[PdfNames.LPTS] = null;
				}
			}
		}
        #endregion
    }

    public class PdfNumberFormat
	{
		#region Private Fields

		private PdfCosDictionary cosNumberFormat;

		#endregion


		#region Public Constructors

		public PdfNumberFormat()
		{
			// A new format starts with only Type NumberFormat. Every other entry is absent until a
			// setter writes it.
			cosNumberFormat = new PdfCosDictionaryContainer();

			cosNumberFormat[PdfNames.Type] = PdfNames.NumberFormat;
		}

		/// <summary>
		/// Wraps an existing dictionary without checking its Type, which is how
		/// PdfNumberFormatCollection builds items from a parsed array.
		/// </summary>
		internal PdfNumberFormat(PdfCosDictionary numberFormatDictionary)
		{
			this.cosNumberFormat = numberFormatDictionary;
		}


		#endregion


		#region Internal Properties

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosNumberFormat;
			}
		}


		#endregion


		#region Public Properties

		public string MeasureUnit
		{
			get
			{
				// Returns null when U is absent.
				return cosNumberFormat.GetStringValue(PdfNames.U.Value, null);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MeasureUnit");
				}

				cosNumberFormat[PdfNames.U] = new PdfCosString(value);
			}
		}

		public double ConversionFactor
		{
			get
			{
				// An absent C entry reads as 0.
				return cosNumberFormat.GetNumberValue(PdfNames.C.Value, 0);
			}
			set
			{
				cosNumberFormat[PdfNames.C] = new PdfCosNumber(value);
			}
		}

		public PdfFractionDisplay FractionDisplay
		{
			get
			{
				// An absent F entry defaults to D. The switch compares against slash-prefixed
				// names, and any value it does not match gives Decimal.
				PdfFractionDisplay display = PdfFractionDisplay.Decimal;

				string name = cosNumberFormat.GetStringValue(PdfNames.F.Value, PdfNames.D.Value);

				switch (name)
				{
					case "/F":
						display = PdfFractionDisplay.Fraction;
						break;
					case "/R":
						display = PdfFractionDisplay.Round;
						break;
					case "/T":
						display = PdfFractionDisplay.Truncate;
						break;
				}

				return display;
			}
			set
			{
				// An enum value outside the four cases leaves F unchanged.
				switch (value)
				{
					case PdfFractionDisplay.Decimal:
						cosNumberFormat[PdfNames.F] = PdfNames.D;
						break;
					case PdfFractionDisplay.Fraction:
						cosNumberFormat[PdfNames.F] = PdfNames.F;
						break;
					case PdfFractionDisplay.Round:
						cosNumberFormat[PdfNames.F] = PdfNames.R;
						break;
					case PdfFractionDisplay.Truncate:
						cosNumberFormat[PdfNames.F] = PdfNames.T;
						break;
				}
			}
		}

		public int Precision
		{
			get
			{
				// Precision and Denominator both read and write the D entry, so setting one
				// changes what the other returns. An absent D reads as -1.
				return cosNumberFormat.GetIntValue(PdfNames.D.Value, -1);
			}
			set
			{
				// Only multiples of 10 are accepted: 0, 10 and 100 pass, and 5 throws.
				if ((value % 10) != 0)
				{
					throw new ArgumentOutOfRangeException("Precision");
				}

				cosNumberFormat[PdfNames.D] = new PdfCosNumber(value);
			}
		}

		public int Denominator
		{
			get
			{
				return cosNumberFormat.GetIntValue(PdfNames.D.Value, -1);
			}
			set
			{
				// Zero is refused, while negative values pass this check.
				if (value == 0)
				{
					throw new ArgumentOutOfRangeException("Denominator");
				}

				cosNumberFormat[PdfNames.D] = new PdfCosNumber(value);
			}
		}

		public bool ReduceFraction
		{
			get
			{
				// An absent FD entry reads as false.
				return cosNumberFormat.GetBoolValue(PdfNames.FD.Value, false);
			}
			set
			{
				cosNumberFormat[PdfNames.FD] = value ? PdfCosBoolean.True : PdfCosBoolean.False;
			}
		}

		public string ThousandsSeparator
		{
			get
			{
				// The separator and affix setters store a string, and null stores null under the
				// key. The getters return null when the key is absent.
				return cosNumberFormat.GetStringValue(PdfNames.RT.Value, null);
			}
			set
			{
				if (value != null)
				{
					cosNumberFormat[PdfNames.RT] = new PdfCosString(value);
				}
				else
				{
					cosNumberFormat[PdfNames.RT] = null;
				}
			}
		}

		public string DecimalSeparator
		{
			get
			{
				return cosNumberFormat.GetStringValue(PdfNames.RD.Value, null);
			}
			set
			{
				if (value != null)
				{
					cosNumberFormat[PdfNames.RD] = new PdfCosString(value);
				}
				else
				{
					cosNumberFormat[PdfNames.RD] = null;
				}
			}
		}

		public string Prefix
		{
			get
			{
				return cosNumberFormat.GetStringValue(PdfNames.PS.Value, null);
			}
			set
			{
				if (value != null)
				{
					cosNumberFormat[PdfNames.PS] = new PdfCosString(value);
				}
				else
				{
					cosNumberFormat[PdfNames.PS] = null;
				}
			}
		}

		public string Suffix
		{
			get
			{
				return cosNumberFormat.GetStringValue(PdfNames.SS.Value, null);
			}
			set
			{
				if (value != null)
				{
					cosNumberFormat[PdfNames.SS] = new PdfCosString(value);
				}
				else
				{
					cosNumberFormat[PdfNames.SS] = null;
				}
			}
		}

		public bool DisplayMeasureUnitAsPrefix
		{
			get
			{
				// Compares O against the name P. An absent O defaults to S, so the result is
				// false.
				return cosNumberFormat.GetStringValue(PdfNames.O.Value, PdfNames.S.Value) == PdfNames.P.Value;
			}
			set
			{
				// The setter stores a name, P or S, and the getter reads O back as that name.
				cosNumberFormat[PdfNames.O] = value ? PdfNames.P : PdfNames.S;
			}
		}


		#endregion
	}


	public class PdfNumberFormatCollection : System.Collections.ObjectModel.Collection<PdfNumberFormat>
	{
		#region Private Fields

		/// <summary>
		/// Array that mirrors the collection. Overridden mutators keep its dictionaries in step
		/// with the items.
		/// </summary>
		private PdfCosArray cosNumberFormats;

		#endregion


		#region Public Constructors

		public PdfNumberFormatCollection()
		{
			// A new collection owns an empty array, which callers reach through CosArray to place
			// in a dictionary.
			cosNumberFormats = new PdfCosArray();
		}

		internal PdfNumberFormatCollection(PdfCosArray numberFormatsArray)
		{
			// The parsed array is adopted as is, and any entry that is not a dictionary stays in
			// it untouched.
			this.cosNumberFormats = numberFormatsArray;

			// Items are appended in array order, so a non-dictionary entry leaves a gap
			// between collection positions and array positions.
			for (int i = 0; i < numberFormatsArray.Length; i++)
			{
				PdfCosDictionary dictionary = numberFormatsArray[i] as PdfCosDictionary;

				if (dictionary != null)
				{
					PdfNumberFormat numberFormat = new PdfNumberFormat(dictionary);

					// Calls the base InsertItem directly, which skips the override. The dictionary
					// is already in the array and must not be inserted again.
					base.InsertItem(Count, numberFormat);
				}
			}
		}


		#endregion


		#region Internal Properties

		internal PdfCosArray CosArray
		{
			get
			{
				return cosNumberFormats;
			}
		}


		#endregion


		#region Protected Methods

		protected override void InsertItem(int index, PdfNumberFormat numberFormat)
		{
			base.InsertItem(index, numberFormat);

			// A dictionary already present in the array is not inserted a second time. Otherwise
			// it goes in at the collection index, which matches the array position only while the
			// two hold the same entries in the same order.
			if (cosNumberFormats.IndexOf(numberFormat.CosDictionary) == -1)
			{
				cosNumberFormats.Insert(index, numberFormat.CosDictionary);
			}
		}

		/// <summary>
		/// The replacement updates the collection and the array entry that held the old dictionary,
		/// so the two stay in step.
		/// </summary>
		protected override void SetItem(int index, PdfNumberFormat viewport)
		{
			// The old item is read before replacement so its dictionary can be found in the array.
			PdfNumberFormat oldNumberFormat = base[index];

			base.SetItem(index, viewport);

			int arrayIndex = cosNumberFormats.IndexOf(oldNumberFormat.CosDictionary);

			// If the old dictionary is no longer in the array, only the collection changes.
			if (arrayIndex != -1)
			{
				cosNumberFormats[arrayIndex] = viewport.CosDictionary;
			}
		}

		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so its dictionary can then be removed from the
			// array.
			PdfNumberFormat numberFormat = base[index];

			base.RemoveItem(index);

			cosNumberFormats.Remove(numberFormat.CosDictionary);
		}

		protected override void ClearItems()
		{
			base.ClearItems();

			// Clearing empties the whole array, including any non-dictionary entries kept from
			// parsing.
			cosNumberFormats.Clear();
		}
			
		#endregion
	}

	public class PdfPointData
	{
		#region Private Fields

		private PdfCosDictionary cosPointData;

		#endregion


		#region Public Constructors

		public PdfPointData()
		{
			// New point data gets Type PtData and Subtype Cloud.
			cosPointData = new PdfCosDictionaryContainer();

			cosPointData[PdfNames.Type] = PdfNames.PtData;
			cosPointData[PdfNames.Subtype] = PdfNames.Cloud;
		}

		internal PdfPointData(PdfCosDictionary pointDataDictionary)
		{
			this.cosPointData = pointDataDictionary;
		}


		#endregion


		#region Internal Properties

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosPointData;
			}
		}


		#endregion


		#region Public Properties

		public PdfPointDataType[] PointTypes
		{
			get
			{
				PdfPointDataType[] pointTypes = null;

				// Names lists what each column of XPTS holds. A name matching none of the branches
				// leaves the enum's default value in that slot.
				PdfCosArray cosArray = cosPointData[PdfNames.Names] as PdfCosArray;

				if (cosArray != null)
				{
					pointTypes = new PdfPointDataType[cosArray.Length];

					for (int i = 0; i < pointTypes.Length; i++)
					{
						string name = cosArray.GetElementAsString(i);

						if (name == PdfNames.LAT.Value)
						{
							pointTypes[i] = PdfPointDataType.Latitude;
						}
						else if (name == PdfNames.LON.Value)
						{
							pointTypes[i] = PdfPointDataType.Longitude;
						}
						else if (name == PdfNames.ALT.Value)
						{
							pointTypes[i] = PdfPointDataType.Altitude;
						}
					}
				}

				return pointTypes;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("PointTypes");
				}

				// Enum values that are not Latitude, Longitude or Altitude are skipped, so the
				// stored array can be shorter than the input.
				PdfCosArray cosArray = new PdfCosArray();

				for(int i = 0; i < value.Length; i++)
				{
					if (value[i] == PdfPointDataType.Latitude)
					{
						cosArray.Add(PdfNames.LAT);
					}
					else if (value[i] == PdfPointDataType.Longitude)
					{
						cosArray.Add(PdfNames.LON);
					}
					else if (value[i] == PdfPointDataType.Altitude)
					{
						cosArray.Add(PdfNames.ALT);
					}
				}

				cosPointData[PdfNames.Names] = cosArray;
			}
		}

		public double[][] ExtendedPoints
		{
			get
			{
				double[][] extendedPoints = null;

				// XPTS is an array of rows, each row an array of numbers. A row that is not an
				// array stays null in the result.
				PdfCosArray cosArray = cosPointData[PdfNames.XPTS] as PdfCosArray;

				if (cosArray != null)
				{
					extendedPoints = new double[cosArray.Length][];
					
					for (int i = 0; i < cosArray.Length; i++)
					{
						PdfCosArray extendedPointsArray = cosArray[i] as PdfCosArray;

						if(extendedPointsArray != null)
						{
							extendedPoints[i] = extendedPointsArray.ToDoubleArray();
						}
					}
				}

				return extendedPoints;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ExtendedPoints");
				}

				PdfCosArray cosArray = new PdfCosArray();

				// The new array is stored first and filled afterwards. Null rows are skipped, so
				// the number of rows can shrink.
				cosPointData[PdfNames.XPTS] = cosArray;

				for (int i = 0; i < value.Length; i++)
				{
					double[] data = value[i];

					if (data != null)
					{
						cosArray.Add(new PdfCosArray(data));
					}
				}
			}
		}
			
		#endregion
	}

	public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
	{

		#region Public Constructors

		public PdfProjectedCoordinateSystem()
		{
			// Sets Type to PROJCS on the inherited dictionary.
			cosCoodinateSystem[PdfNames.Type] = PdfNames.PROJCS;
		}

		internal PdfProjectedCoordinateSystem(PdfCosDictionary coordinateSystemDictionary)
		{
			// Adopts the parsed dictionary in place of the inherited one, without checking its
			// Type.
			cosCoodinateSystem = coordinateSystemDictionary;
		}


		#endregion
	}
}
