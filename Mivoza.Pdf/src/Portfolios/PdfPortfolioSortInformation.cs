using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents portfolio sort information.
	/// </summary>
	public class PdfPortfolioSortInformation
	{
		PdfCosDictionary sortDictionary;

		/// <summary>
		/// Creates new instance of portfolio sort information.
		/// </summary>
		public PdfPortfolioSortInformation ()
		{
			sortDictionary = new PdfCosDictionary ();
			// A new sort dictionary carries only its Type. Sort fields and directions are absent
			// until they are set.
			sortDictionary[PdfNames.Type] = PdfNames.CollectionSort;
		}

		internal PdfPortfolioSortInformation (PdfCosDictionary sortDictionary)
		{
			this.sortDictionary = sortDictionary;
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return sortDictionary;
			}
		}

		/// <summary>
		/// Gets or sets array of boolean values, where each value represents
		/// sort order of the corresponding field in SortFields property.
		/// If true - sort in ascending order, if false - sort in decending order.
		/// </summary>
		public bool[] Ascending
		{
			get
			{
				// Returns null when A is missing. A single boolean is read as a one-element array.
				bool[] directionArray = null;
				PdfCosArray directions = sortDictionary[PdfNames.A] as PdfCosArray;
				if (directions == null)
				{
					PdfCosBoolean singleValue = sortDictionary[PdfNames.A] as PdfCosBoolean;
					if (singleValue != null)
					{
						directions = new PdfCosArray ();
						directions.Add (singleValue);
					}
				}

				if (directions != null)
				{
					directionArray = new bool[directions.Length];
					for (int i = 0; i < directionArray.Length; i++)
					{
						PdfCosBoolean direction = directions[i] as PdfCosBoolean;
						if (direction != null)
						{
							directionArray[i] = direction.Value;
						}
						else
						{
							// A non-boolean entry is read as ascending.
							directionArray[i] = true;
						}
					}
				}

				return directionArray;
			}
			set
			{
				// Null or empty removes A instead of writing an empty array.
				if (value == null || value.Length == 0)
				{
					sortDictionary[PdfNames.A] = null;
					return;
				}

				PdfCosArray sortOrder = new PdfCosArray ();

				for (int i = 0; i < value.Length; i++)
				{
					sortOrder.Add (new PdfCosBoolean (value[i]));
				}

				sortDictionary[PdfNames.A] = sortOrder;
			}
		}

		/// <summary>
		/// Gets or sets list of resource field names on which sort should be applied.
		/// </summary>
		public string[] SortFields
		{
			get
			{
				// Returns null when S is missing. A single name is read as a one-element array.
				string[] sortFields = null;
				PdfCosArray fields = sortDictionary[PdfNames.S] as PdfCosArray;

				if (fields == null)
				{
					PdfCosName name = sortDictionary[PdfNames.S] as PdfCosName;
					if (name != null)
					{
						fields = new PdfCosArray ();
						fields.Add (name);
					}
				}

				if (fields != null)
				{
					sortFields = new string[fields.Length];
					for (int i = 0; i < sortFields.Length; i++)
					{
						string sortField = fields.GetElementAsString (i);
						// The leading slash is removed so callers see bare field names. The setter
						// adds it back.
						if (sortField.StartsWith ("/"))
						{
							sortField = sortField.Substring (1);
						}
						sortField = PdfSyntaxHelper.UnescapeName (sortField);

						sortFields[i] = sortField;
					}
				}

				return sortFields;
			}
			set
			{
				// S cannot be cleared this way, unlike Ascending. Null or empty input throws.
				if (value == null || value.Length == 0)
					throw new ArgumentNullException ("SortFields", "SortFields property cannot be null or empty.");

				PdfCosArray result = new PdfCosArray ();

				for (int i = 0; i < value.Length; i++)
				{
					string fieldName = "/" + PdfSyntaxHelper.EscapeName (value[i]);
					result.Add (new PdfCosName (fieldName));
				}

				sortDictionary[PdfNames.S] = result;
			}
		}
	}
}
