/*
 * Models PDF destinations and a document's named destinations. PdfDestination holds a destination
 * array, [null /XYZ 0 792 1] by default. PdfNamedDestination pairs a name object with a dictionary
 * whose /D entry holds the target's array. PdfNamedDestinationCollection reads either a /Dests
 * dictionary or the /Names /Dests name tree into a flat [name, value, name, value, ...] array and
 * builds one item per usable pair. It then keeps that array, and an optional name lookup map, in
 * step on every insert, replace, removal and clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Provides the abstract base class for all pdf destinations added for navigation in PdfDocument.
    /// </summary>
    public abstract class PdfDestination
	{
		#region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfDestination class.
        /// </summary>
		public PdfDestination()
		{
			// Laid out as [page /XYZ left top zoom]: no page, left 0, top 792, zoom 1; subclasses
			// can replace it through DestinationArray.
			this.internalObject = new PdfCosArray();
			this.internalObject.Add(PdfCosNull.Instance);
			this.internalObject.Add(PdfNames.XYZ);
			this.internalObject.Add(new PdfCosNumber(0d));
			this.internalObject.Add(new PdfCosNumber(792d));
			this.internalObject.Add(new PdfCosNumber(1d));
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets or sets an array destination value.
        /// </summary>
        internal PdfCosArray DestinationArray
		{
			get
			{
				return this.internalObject;
			}
			set
			{
				this.internalObject = value;
			}
		}

        /// <summary>
        /// Gets a type of the destination.
        /// </summary>
        public PdfDestinationType Type
		{
			get
			{
				return this.type;
			}
		}

        #endregion

        #region Protected

        /// <summary>
        /// Field for holding the destination array.
        /// </summary>
        protected PdfCosArray internalObject;

        /// <summary>
        /// Protected field for holding the destination type.
        /// </summary>
        protected PdfDestinationType type;

        #endregion
    }

    /// <summary>
    /// Represents the pdf document named destination.
    /// </summary>
    public class PdfNamedDestination : PdfDestination
	{
		#region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class.
        /// </summary>
        public PdfNamedDestination()
		{
			// Named destinations carry no array of their own; their target is reached through the
			// dictionary's /D entry, set via Destination.
			this.DestinationArray = null;

            // The default name is the current DateTime tick count written as decimal text.
            this.destinationName = new PdfCosString(DateTime.Now.Ticks.ToString());
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.type = PdfDestinationType.NamedDestination;
		}

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class with specified destination name.
        /// </summary>
        public PdfNamedDestination(string name)
		{
			// Whitespace-only names are rejected along with null, both with ArgumentNullException.
			if (name == null || name.Trim() == "")
			{
				throw new ArgumentNullException("name");
			}
			this.DestinationArray = null;

			this.destinationName = new PdfCosString(name);
			this.cosDictionary = new PdfCosDictionaryContainer();
            this.type = PdfDestinationType.NamedDestination;
		}

		/// <summary>
		/// Builds an item from an existing dictionary; the name object is not set here but assigned
		/// by the collection right after.
		/// </summary>
		internal PdfNamedDestination(PdfCosDictionary destination)
		{
			this.DestinationArray = null;

			this.cosDictionary = destination;
			PdfCosArray value = destination[PdfNames.D] as PdfCosArray;
			if (value != null)
			{
				// A number in the first slot selects PdfPageNumberDestination, anything else
				// PdfPageDirectDestination; if /D is missing or not an array, Destination stays
				// null.
				if (value[0] is PdfCosNumber)
				{
					this.destination = new PdfPageNumberDestination(value);
				}
				else
				{
					this.destination = new PdfPageDirectDestination(value);
				}
			}
            this.type = PdfDestinationType.NamedDestination;
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        internal PdfCosDictionary Dictionary
		{
			get
			{
				return this.cosDictionary;
			}
		}

        /// <summary>
        /// Gets or sets the name object.
        /// </summary>
        internal PdfCosObject NameObject
		{
			get
			{
				return this.destinationName;
			}
			set
			{				
				this.destinationName = value;				
			}
		}

        /// <summary>
        /// Gets or sets the destination name.
        /// </summary>
        public string Name
		{
			get
			{
				string s = "";
				// String and name objects both yield their text; any other object type gives "".
				switch (this.destinationName.Type)
				{
					case PdfCosObjectType.String:
						s = (this.destinationName as PdfCosString).Value;
						break;
					case PdfCosObjectType.Name:
						s = (this.destinationName as PdfCosName).Value;
						break;
				}
				return s;
			}
			set
			{
			    if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Name");
				}
				// For any other object type the name is left unchanged.
				switch (this.destinationName.Type)
				{
					case PdfCosObjectType.String:
						(this.destinationName as PdfCosString).Value = value;
						break;
					case PdfCosObjectType.Name:
						(this.destinationName as PdfCosName).Value = value;
						break;
				}
			}
		}

        /// <summary>
        /// Gets or sets the destination associated with this name.
        /// </summary>
        public PdfDestination Destination
        {
			get
			{
				return this.destination;
			}
			set
			{
			    if (value == null)
				{
					throw new ArgumentNullException("Destination");
				}
				this.destination = value;

				// The /D entry is replaced with the new destination's array, so the dictionary
				// follows the property.
				this.cosDictionary[PdfNames.D] = this.destination.DestinationArray;
			}
		}

        #endregion

        #region Private

        /// <summary>
        /// Dictionary written for this entry; its /D holds the target array.
        /// </summary>
        private PdfCosDictionary cosDictionary;
	    /// <summary>
	    /// A PdfCosString or PdfCosName; Name reads and writes through it.
	    /// </summary>
	    private PdfCosObject destinationName;
	    private PdfDestination destination;

	    #endregion
    }

    /// <summary>
    /// Represents the collection of named destinations in pdf document.
    /// </summary>
    public class PdfNamedDestinationCollection : Collection<PdfNamedDestination>
    {
        #region Constructors

        /// <summary>
        /// Reads the destinations found under the given dictionary; isDocument additionally builds
        /// a name map for lookups.
        /// </summary>
        internal PdfNamedDestinationCollection(PdfCosDictionary cosDictionary, bool isDocument)
		{
            // A /Dests dictionary is used first; its name keys become strings so that both sources
            // give the same [name, value, ...] layout.
            var dictionary = cosDictionary[PdfNames.Dests] as PdfCosDictionary;
			if (dictionary != null)
			{
				this.array = new PdfCosArray();
                foreach (KeyValuePair<PdfCosName, PdfCosObject> kv in dictionary.Items)
				{
					this.array.Add(new PdfCosString(kv.Key.Value));
					this.array.Add(kv.Value);
				}
			}
			else
			{
				// Otherwise the /Dests name tree under /Names is flattened into the same layout.
				PdfCosDictionary dests = cosDictionary[PdfNames.Names] as PdfCosDictionary;
				if (dests != null)
				{
					dictionary = dests[PdfNames.Dests] as PdfCosDictionary;
					if (dictionary != null)
					{
						this.array = this.ReadNameTree(dictionary);
					}
				}
			}

			// With neither source the collection starts empty but still has an array for later
			// inserts.
			if (this.array == null)
			{
				this.array = new PdfCosArray();
			}

			int index = 0;
			for (int i = 0; i < this.array.Length; i += 2)
			{
                // A dictionary value is used as is, and a bare array is wrapped in a new
                // dictionary under /D; other values produce no item.
                var value = this.array[i+1] as PdfCosDictionary;
				if (value == null)
				{
					PdfCosArray destarray = this.array[i+1] as PdfCosArray;
					if (destarray != null)
					{
					    value = new PdfCosDictionary {[PdfNames.D] = destarray};
					}
				}
				if (value != null)
				{
					PdfNamedDestination iValue = new PdfNamedDestination(value);
					iValue.NameObject = this.array[i] as PdfCosString;
                    // base.InsertItem bypasses the override below, which would insert the pair
                    // into the array again while it is being read.
                    base.InsertItem(index, iValue);
					index++;
				}
			}
			
			if (isDocument)
			{
                this.dictionary = new Dictionary<string, PdfNamedDestination>();
				for (int i = 0; i < base.Count; i++)
				{
					// A name that occurs twice maps to the later item.
					this.dictionary[base[i].Name] = base[i];
				}
			}
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets or sets the destination with the specified name.
        /// </summary>
        public PdfNamedDestination this[string name]
        {
			get
			{
				PdfNamedDestination pdfnd = null;
				// With the map the lookup is by key; without it a linear scan returns the first
				// item of that name. An unknown name gives null.
				if (this.dictionary != null)
				{
					if (this.dictionary.ContainsKey(name))
					{
						pdfnd = this.dictionary[name];
					}
				}
				else
				{
					for (int i = 0; i < base.Count; i++)
					{
						if (base[i].Name == name)
						{
							pdfnd = base[i];
							break;
						}
					}
				}
				return pdfnd;
			}
		}

        internal PdfCosArray NamesArray
		{
			get
			{
				return this.array;
			}
		}

		#endregion

        #region Protected

        protected override void InsertItem(int index, PdfNamedDestination item)
        {
            // Inserting an instance already in the collection does nothing.
            if (base.IndexOf(item) == -1)
            {
                base.InsertItem(index, item);
                if (string.IsNullOrEmpty(item.Name))
                {
                    // A nameless item gets a tick-based string key in the array only. item.NameObject
                    // itself is left unchanged.
                    this.array.Insert(index*2, new PdfCosString(DateTime.Now.Ticks + Count.ToString()));
                }
                else
                {
                    array.Insert(index*2, item.NameObject);
                }
                // The item at collection index i occupies array slots 2i (name) and 2i+1
                // (dictionary), e.g. index 3 uses slots 6 and 7.
                this.array.Insert(index*2 + 1, item.Dictionary);
                this.RefreshMap();
            }
        }

        protected override void SetItem(int index, PdfNamedDestination item)
        {
            base.SetItem(index, item);
            this.array[index*2] = item.NameObject;
            this.array[index*2 + 1] = item.Dictionary;
            // The whole map is rebuilt because the replaced item may have had another name.
            this.RefreshMap();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The value slot goes first; removing 2i first would shift the value into 2i, and the
            // second call would then delete the next pair's name.
            this.array.RemoveAt(index*2 + 1);
            this.array.RemoveAt(index*2);
            this.RefreshMap();
        }

        protected override void ClearItems()
        {
            this.array.Clear();
            base.ClearItems();
            this.RefreshMap();
        }

        private void RefreshMap()
        {
            // Collections built without isDocument have no map and skip the rebuild.
            if (this.dictionary == null)
            {
                return;
            }
            this.dictionary.Clear();
            for (int i = 0; i < base.Count; i++)
            {
                this.dictionary[base[i].Name] = base[i];
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Name-to-destination map, present only when isDocument was true.
        /// </summary>
        private Dictionary<string, PdfNamedDestination> dictionary;
	    /// <summary>
	    /// Flat name/dictionary pairs mirroring the items in order.
	    /// </summary>
	    private PdfCosArray array;

	    private PdfCosArray ReadNameTree(PdfCosDictionary dictionary)
		{
			PdfCosArray array = new PdfCosArray();
			this.CollectNameTreeEntries(array, dictionary);
			return array;
		}

		/// <summary>
		/// Depth-first: a node's own /Names pairs come before those of its /Kids, and each kid is
		/// fully read before the next.
		/// </summary>
		private void CollectNameTreeEntries(PdfCosArray array, PdfCosDictionary node)
		{
            var names = node[PdfNames.Names] as PdfCosArray;
			if (names != null)
			{
                // Integer division drops an unpaired trailing element, e.g. a length of 5 gives 2
                // pairs.
                var count = names.Length/2;
				for (int i = 0; i < count; i++)
				{
					PdfCosString name = names[(i*2)] as PdfCosString;
					PdfCosObject destination = names[(i*2) + 1] as PdfCosDictionary;
					if (destination == null)
					{
						destination = names[(i*2) + 1] as PdfCosArray;
					}
					// A pair needs a string key and a dictionary or array value; e.g. (a) [...]
					// (b) 5 keeps only (a).
					if (name != null && destination != null)
					{
						array.Add(name);
						array.Add(destination);
					}
				}
			}
            var kidsindirect = node[PdfNames.Kids] as PdfCosArray;
			if (kidsindirect != null)
			{
				for (int i = 0; i < kidsindirect.Length; i++)
				{
					PdfCosDictionary dict = kidsindirect[i] as PdfCosDictionary;
					if (dict != null)
					{
						this.CollectNameTreeEntries(array, dict);
					}
				}
			}
		}

		/// <summary>
		/// A bubble sort by Name using ordinal comparison. Each swap goes through SetItem,
		/// so the array stays in the same order.
		/// </summary>
		internal void SortByName()
		{
			bool done = false;
			while (!done)
			{
				// Any swap clears the flag, so sorting ends after the first full pass with no
				// swaps.
				done = true;
                for (var i = 0; i < base.Count - 1; i++)
                {
                    // Ordinal order compares UTF-16 code units, so "B" sorts before "a".
                    if (string.CompareOrdinal(base[i].Name, base[i+1].Name) > 0)
                    {
						PdfNamedDestination dest = base[i];
						base[i] = base[i+1];
						base[i+1] = dest;
						done = false;
					}
				}
			}
		}
		
		#endregion
	}
}
