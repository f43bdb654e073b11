using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Presents PDF outline (bookmark, table of contents, navigation tree) item.
	/// </summary>
	public class PdfOutlineItem
	{
		private PdfCosDictionary cosDictionary;
		private PdfOutlineItemCollection items;
		private PdfOutlineItem parent;
		private PdfAction action;
		private PdfDestination destination;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfOutlineItem"/> class.
		/// </summary>
		public PdfOutlineItem() : this(new PdfCosDictionaryContainer())
		{
			// A new item starts with an explicit Count of zero, which Expanded reads as open;
			// toggling Expanded negates this value, so the key must exist.
			cosDictionary[PdfNames.Count] = new PdfCosNumber(0);
		}

		/// <summary>
		/// Initializes a new instance of the outline item class.
		/// </summary>
		/// <param name="cosDictionary">The outline item dictionary.</param>
		internal PdfOutlineItem(PdfCosDictionary cosDictionary)
		{
			// The child collection is created before any early return below, so Items is never
			// null even when a destination is found.
			items = new PdfOutlineItemCollection(this);
			this.cosDictionary = cosDictionary;

			// An action and a destination are parsed independently here, so an item read from a
			// file may hold both; only the setters keep them exclusive.
			if (cosDictionary[PdfNames.A] != null)
			{
				action = PdfAction.CreateAction(cosDictionary[PdfNames.A] as PdfCosDictionary);
			}

			if (cosDictionary[PdfNames.Dest] != null)
			{
				PdfCosArray destArray = cosDictionary[PdfNames.Dest] as PdfCosArray;

				if (destArray != null)
				{
					// An array whose first element is a number is treated as a page-number
					// destination; anything else, such as a page reference, becomes a direct
					// destination.
					if (destArray[0] is PdfCosNumber)
					{
						destination = new PdfPageNumberDestination(destArray);
					}
					else
					{
						destination = new PdfPageDirectDestination(destArray);
					}
					// The return skips the string and name checks, which could not match once the
					// entry is an array.
					return;
				}

				PdfCosString destString = cosDictionary[PdfNames.Dest] as PdfCosString;

				if (destString != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = destString;
					return;
				}

				PdfCosName destName = cosDictionary[PdfNames.Dest] as PdfCosName;

				if (destName != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = new PdfCosString(destName.Value);
				}
			}
		}

		/// <summary>
		/// Gets outline item cos dictionary.
		/// </summary>
		internal PdfCosDictionary OutlineDictionary
		{
			get
			{
				return cosDictionary;
			}
			set
			{
				cosDictionary = value;
			}
		}

		/// <summary>
		/// Gets the outline item cos dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
		}

		/// <summary>
		/// Gets or sets item title.
		/// </summary>
		public string Title
		{
			get
			{
				return cosDictionary.GetStringValue("/Title", null);
			}
			set
			{
				if (value == null)
				{
					cosDictionary[PdfNames.Title] = null;
				}
				else
				{
					cosDictionary[PdfNames.Title] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets parent outline item.
		/// </summary>
		public PdfOutlineItem Parent
		{
			get
			{
				return parent;
			}
			internal set
			{
				// Parent is assigned by the owning collection; detaching clears the Parent entry,
				// so a removed item no longer points back into the tree.
				if (value != parent)
				{
					parent = value;

					if (parent != null)
					{
						cosDictionary[PdfNames.Parent] = parent.OutlineDictionary;
					}
					else
					{
						cosDictionary[PdfNames.Parent] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets items (nested outline items) collection.
		/// </summary>
		public PdfOutlineItemCollection Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets or sets item color.
		/// </summary>
		public PdfRgbColor Color
		{
			get
			{
				PdfCosArray colorArray = cosDictionary[PdfNames.C] as PdfCosArray;

				// Only a three-component array is read as a colour; any other length or a missing
				// entry yields black, not null.
				if (colorArray != null && colorArray.Length == 3)
				{
					double[] colorValues = colorArray.ToDoubleArray();

					// Components in the 0..1 range are scaled and rounded to bytes, e.g. 0.5 gives
					// (byte)(127.5 + 0.5) = 128.
					return new PdfRgbColor(
						(byte)(255 * colorValues[0] + 0.5),
						(byte)(255 * colorValues[1] + 0.5),
						(byte)(255 * colorValues[2] + 0.5));
				}
				else
				{
					return new PdfRgbColor(0, 0, 0);
				}
			}
			set
			{
				if (value != null)
				{
					cosDictionary[PdfNames.C] = new PdfCosArray(value.Components);
				}
				else
				{
					cosDictionary[PdfNames.C] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets item visual style.
		/// </summary>
		public PdfOutlineItemVisualStyle VisualStyle
		{
			get
			{
				int visualStyle = cosDictionary.GetIntValue("/F", 0);

				// Values above 3 fall back to 0; negative stored values are not clamped and cast
				// as they are.
				if (visualStyle > 3)
				{
					visualStyle = 0;
				}

				return (PdfOutlineItemVisualStyle)visualStyle;
			}
			set
			{
				// Writing the current style is skipped, so reading an item never adds an F entry
				// it did not already have.
				if (value != this.VisualStyle)
				{
					int visualStyle = (int)value;

					if (visualStyle < 0 || visualStyle > 3)
					{
						visualStyle = 0;
					}

					cosDictionary[PdfNames.F] = new PdfCosNumber(visualStyle);
				}
			}
		}

		/// <summary>
		/// Gets or sets item action.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return action;
			}
			set
			{
				if (action != value)
				{
					action = value;

					if (action == null)
					{
						cosDictionary[PdfNames.A] = null;
					}
					else
					{
						// Setting an action clears any destination, both in the dictionary and in
						// the cached field, so only one of the two is written.
						cosDictionary[PdfNames.A] = action.CosAction;
						// Cleared in the dictionary as well as the field, so a destination read
						// from the file is not kept beside the new action.
						cosDictionary[PdfNames.Dest] = null;
						destination = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets item destination.
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (destination != value)
				{
					destination = value;

					if (destination == null)
					{
						cosDictionary[PdfNames.Dest] = null;
					}
					else
					{
						PdfNamedDestination nameDestination = value as PdfNamedDestination;

						if (nameDestination != null)
						{
							// Named destinations are written as their name string; other
							// destinations write their own array object.
							cosDictionary[PdfNames.Dest] = nameDestination.NameObject;
						}
						else
						{
							cosDictionary[PdfNames.Dest] = destination.DestinationArray;
						}
						// Setting a destination clears any action, mirroring the Action setter.
						cosDictionary[PdfNames.A] = null;
						action = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating that outline item is expanded.
		/// </summary>
		public bool Expanded
		{
			get
			{
				// Zero counts as expanded, so an item with no children reports true.
				return Count >= 0;
			}
			set
			{
				if (value != Expanded)
				{
					// Negating toggles the open or closed sign while keeping the magnitude; with a
					// count of zero, collapsing changes nothing and Expanded stays true.
					Count = -Count;
				}
			}
		}

		/// <summary>
		/// Gets or sets the count value that indicates number of unexpanded items in the current outline tree.
		/// When the item is closed, a negative value count is used, when the item is opened - a positive value.
		/// </summary>
		internal int Count
		{
			get
			{
				return cosDictionary.GetIntValue("/Count", 0);
			}
			set
			{
				// Equal values are not rewritten, which avoids adding a Count entry when the
				// default 0 is assigned.
				if (value != Count)
				{
					cosDictionary[PdfNames.Count] = new PdfCosNumber(value);
				}
			}
		}

		/// <summary>
		/// Returns item title.
		/// </summary>
		/// <returns>The itemtitle.</returns>
		public override string ToString()
		{
			return Title;
		}
	}
}
