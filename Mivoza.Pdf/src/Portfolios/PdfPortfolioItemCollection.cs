/*
 * Lists the embedded files in the /EmbeddedFiles name tree as portfolio items, kept in step with
 * the flat array of key and file-dictionary pairs returned by NameArray. Item i matches array
 * positions 2i and 2i + 1, and the overrides for insert, set, remove and clear apply each change
 * to both. The constructor flattens the name tree once, and SortByName reorders items through the
 * indexer so the array follows.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
	public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
	{
		PdfCosArray entries = null;

		internal PdfPortfolioItemCollection (PdfCosDictionary catalog)
		{
			PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;
			if (namesDictionary != null)
			{
				PdfCosDictionary namesDictionaryDictionary = namesDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;
				if (namesDictionaryDictionary != null)
				{
					this.entries = CollectEntries (namesDictionaryDictionary);
				}
			}

			if (this.entries == null)
				this.entries = new PdfCosArray ();

			for (int i = 0; i < this.entries.Length; i += 2)
			{
				PdfCosDictionary objectDictionary = this.entries[i + 1] as PdfCosDictionary;
				PdfPortfolioItem item = new PdfPortfolioItem (objectDictionary);
				item.NameTreeKey = this.entries[i] as PdfCosString;
				// Calls the base method directly because the override would insert the pair into
				// entries a second time.
				base.InsertItem (i / 2, item);
			}
		}

		internal PdfCosArray NameArray
		{
			get
			{
				return entries;
			}
		}

		private PdfCosArray CollectEntries (PdfCosDictionary rootNode)
		{
			PdfCosArray result = new PdfCosArray ();

			CollectNameTreeEntries (result, rootNode);

			return result;
		}

		private void CollectNameTreeEntries (PdfCosArray result, PdfCosDictionary node)
		{
			CollectNameTreeEntries (result, node, new HashSet<PdfCosDictionary> ());
		}

		private void CollectNameTreeEntries (PdfCosArray result, PdfCosDictionary node, HashSet<PdfCosDictionary> visited)
		{
			// The visited set stops cycles, and it keeps a node reached twice from adding its
			// pairs again.
			if (node == null || !visited.Add (node))
				return;

			PdfCosArray namesArray = node[PdfNames.Names] as PdfCosArray;
			if (namesArray != null)
			{
				// Pairs whose value is not a dictionary are skipped, and a trailing unpaired
				// element is ignored.
				for (int i = 0; i + 1 < namesArray.Length; i += 2)
				{
					PdfCosString name = namesArray[i] as PdfCosString;
					PdfCosDictionary childDictionary = namesArray[i + 1] as PdfCosDictionary;
					if (childDictionary != null)
					{
						result.Add (name);
						result.Add (childDictionary);
					}
				}
			}

			// A node's own pairs come before those of its kids.
			PdfCosArray kidsArray = node[PdfNames.Kids] as PdfCosArray;
			if (kidsArray != null)
			{
				for (int i = 0; i < kidsArray.Length; i++)
				{
					PdfCosDictionary kidDictionary = kidsArray[i] as PdfCosDictionary;

					CollectNameTreeEntries (result, kidDictionary, visited);
				}
			}
		}

		protected override void InsertItem (int index, PdfPortfolioItem newItem)
		{
			// If the item is already in the collection, the call does nothing.
			if (base.IndexOf(newItem) == -1)
			{
				base.InsertItem (index, newItem);

				if (string.IsNullOrEmpty (newItem.NameTreeKey.Value))
				{
					// An empty key becomes the tick count followed by the new count. Ticks T with
					// 3 items gives T followed by 3.
					newItem.NameTreeKey.Value = DateTime.Now.Ticks.ToString () + base.Count.ToString ();
				}

				entries.Insert (index * 2, newItem.NameTreeKey);
				entries.Insert (index * 2 + 1, newItem.EmbeddedFile.Dictionary);
			}
		}

		protected override void SetItem (int index, PdfPortfolioItem newItem)
		{
			base.SetItem (index, newItem);

			entries[index * 2] = newItem.NameTreeKey;
			entries[index * 2 + 1] = newItem.EmbeddedFile.Dictionary;
		}

		protected override void RemoveItem (int index)
		{
			base.RemoveItem (index);

			// Removes the value first so that index * 2 still points at the key; for index 1,
			// position 3 is removed and then position 2.
			entries.RemoveAt (index * 2 + 1);
			entries.RemoveAt (index * 2);
		}

		protected override void ClearItems ()
		{
			entries.Clear ();
			base.ClearItems ();
		}

		internal void SortByName ()
		{
			WinAnsiEncoding viewDesigner = WinAnsiEncoding.Instance;

			for (int i = 0; i < Count; i++)
			{
				// Each name is rewritten through the WinAnsiEncoding calls before sorting, so the
				// comparison uses the rewritten values.
				this[i].NameTreeKey.Value = viewDesigner.GetString (viewDesigner.GetBytes (this[i].NameTreeKey.Value));
			}

			bool sorted = false;
			while (!sorted)
			{
				sorted = true;
				for (int i = 0; i < Count - 1; i++)
				{
					// Bubble sort by ordinal order, where each swap goes through the indexer,
					// which runs SetItem, so entries is reordered too.
					if (string.CompareOrdinal (this[i].NameTreeKey.Value, this[i + 1].NameTreeKey.Value) > 0)
					{
						PdfPortfolioItem temp = this[i];
						this[i] = this[i + 1];
						this[i + 1] = temp;
						sorted = false;
					}
				}
			}
		}

		public PdfPortfolioItem this[string name]
		{
			get
			{
				// Linear search that returns the first item whose key equals the name, or null if
				// there is none.
				PdfPortfolioItem result = null;
				for (int i = 0; i < Count; i++)
				{
					if (this[i].NameTreeKey.Value == name)
					{
						result = this[i];
						break;
					}
				}

				return result;
			}
		}
	}
}
