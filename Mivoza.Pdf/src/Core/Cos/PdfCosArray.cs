/*
 * Holds an ordered list of PDF objects and keeps a modified flag that marks when the array has
 * changed. Editing members change the list and set the flag. IsModified also looks into nested
 * dictionaries and arrays, and SetModified pushes one flag value down through them. Accessors read
 * elements with fallback defaults, and WriteObject and ToString render the array in PDF syntax,
 * with dictionary containers shown as references instead of inline.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	public class PdfCosArray : PdfCosObject
	{

	#region Constructors

		public PdfCosArray()
			: this(new List<PdfCosObject>())
		{
		}

		/// <summary>
		/// Keeps the given list itself, not a copy, so later changes to that list show in this
		/// array; every new array starts flagged as modified.
		/// </summary>
		internal PdfCosArray(List<PdfCosObject> list)
		{
			if (list == null)
			{
				throw new ArgumentNullException("Items cannot be null");
			}
			items = list;
			isModified = true;
		    this.type = PdfCosObjectType.Array;
		}

		internal PdfCosArray(params double[] values)
			: this()
		{
			if (values == null)
			{
				throw new ArgumentNullException("Items cannot be null");
			}
			for (int i = 0; i < values.Length; i++)
			{
				items.Add(new PdfCosNumber(values[i]));
			}
		}

		internal PdfCosArray(int[] values)
			: this()
		{
			if (values == null)
			{
				throw new ArgumentNullException("Items cannot be null");
			}
			for (int i = 0; i < values.Length; i++)
			{
				items.Add(new PdfCosNumber(values[i]));
			}
		}

	#endregion // Constructors

	#region Internal

		/// <summary>
		/// The getter returns true when this array's own flag is set. Otherwise it returns true
		/// when any nested dictionary or array reports itself modified, checked depth first. Other
		/// element kinds are not inspected. The setter changes only this array's flag.
		/// </summary>
		internal bool IsModified
		{
			get
			{
				if (isModified)
				{
					return isModified;
				}

				for (int i = 0; i < items.Count; i++)
				{
					PdfCosDictionary dict = items[i] as PdfCosDictionary;
					if (dict != null)
					{
						if (dict.Type == PdfCosObjectType.Dictionary)
						{
							if (dict.IsModified)
							{
								return dict.IsModified;
							}
						}
					}
					else
					{
						PdfCosArray array = items[i] as PdfCosArray;
						if (array != null && array.IsModified)
						{
							return array.IsModified;
						}
					}
				}

				return false;
			}

			set
			{
				isModified = value;
			}
		}

		/// <summary>
		/// Unlike the IsModified setter, this gives every nested dictionary and array the same
		/// flag, so passing false resets the whole tree.
		/// </summary>
		internal void SetModified(bool modified)
		{
			isModified = modified;

			for (int i = 0; i < items.Count; i++)
			{
				PdfCosDictionary dict = items[i] as PdfCosDictionary;
				if (dict != null)
				{
					dict.SetModified(modified);
					continue;
				}

				PdfCosArray array = items[i] as PdfCosArray;
				if (array != null)
				{
					array.SetModified(modified);
				}
			}
		}

	#endregion // Internal

	#region Public

		public int Length
		{
			get { return items.Count; }
		}

		public PdfCosObject this[int index]
		{
			get
			{
				if (index < 0 || index >= items.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				return items[index];
			}

			set
			{
				if (index < 0 || index >= items.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				items[index] = value;
				isModified = true;
			}
		}

		public void Add(PdfCosObject item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item", "item cannot be null.");
			}

			items.Add(item);
			isModified = true;
		}

		/// <summary>
		/// An index outside 0 to Length is rejected by the list; an index equal to Length appends.
		/// </summary>
		public void Insert(int index, PdfCosObject item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item", "item cannot be null.");
			}

			items.Insert(index, item);
			isModified = true;
		}

		public void Clear()
		{
			items.Clear();
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= items.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			
			items.RemoveAt(index);
			isModified = true;
		}

		/// <summary>
		/// The flag is set even when obj is not found and nothing is removed.
		/// </summary>
		public void Remove(PdfCosObject obj)
		{
			items.Remove(obj);
			isModified = true;
		}

		/// <summary>
		/// Matching uses Equals, so names and numbers, which override Equals, are found by value.
		/// </summary>
		public int IndexOf(PdfCosObject obj)
		{
			return items.IndexOf(obj);
		}

		#endregion // Public

	#region Accessors

		internal PdfCosObject GetElement(int index)
		{
			if (index < 0 || index >= items.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			return items[index];
		}

		/// <summary>
		/// Returns 0.0 when the element is not a number; an index out of range still throws through
		/// GetElement.
		/// </summary>
		public double GetElementAsNumber(int index)
		{
			PdfCosNumber num = GetElement(index) as PdfCosNumber;
			if (num == null)
			{
				return 0.0;
			}

			return num.Value;
		}

		/// <summary>
		/// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2; elements that are not
		/// numbers give 0.
		/// </summary>
		internal int GetElementAsInt(int index)
		{
			PdfCosNumber num = GetElement(index) as PdfCosNumber;
			if (num == null)
			{
				return 0;
			}

			return (int)num.Value;
		}

		public string GetElementAsString(int index)
		{
			PdfCosObject obj2 = GetElement(index);
			if (obj2 != null)
			{
				return obj2.ToString();
			}

			return null;
		}

		public bool GetElementAsBool(int index)
		{
			PdfCosBoolean boolean = GetElement(index) as PdfCosBoolean;
			if (boolean == null)
			{
				return false;
			}

			return boolean.Value;
		}

		#endregion // Accessors

	#region Helpers

		/// <summary>
		/// Each element is cast to a number and truncated toward zero, so [1.9 2] gives {1, 2}.
		/// </summary>
		internal int[] ToIntArray()
		{
			int[] numArray = new int[items.Count];
			for (int i = 0; i < numArray.Length; i++)
			{
				PdfCosNumber num2 = items[i] as PdfCosNumber;
				numArray[i] = (int)num2.Value;
			}

			return numArray;
		}

		/// <summary>
		/// Slots whose element is not a number stay 0.0, so [1 /X 3] gives {1, 0, 3}.
		/// </summary>
		internal Double[] ToDoubleArray()
		{
			double[] values = new Double[items.Count];
			for (int i = 0; i < values.Length; i++)
			{
				PdfCosNumber num = items[i] as PdfCosNumber;
				if (num != null)
				{
					values[i] = num.Value;	
				}
			}

			return values;
		}

		#endregion // Helpers

		#region Implementation

		/// <summary>
		/// A dictionary container is written as a reference made of its ObjectNumber followed by 0
		/// R. Every other element writes itself, receiving the same objectNumber, and is followed
		/// by a space.
		/// </summary>
		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, "[");

			for (int i = 0; i < items.Count; i++)
			{
				PdfCosDictionaryContainer container = items[i] as PdfCosDictionaryContainer;
				if (container != null)
				{
					PdfTokenWriter.WriteIntegers(saveContext.OutputStream, container.ObjectNumber);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 R ");
				}
				else
				{
					items[i].WriteObject(saveContext, objectNumber);
					PdfTokenWriter.WriteText(saveContext.OutputStream, " ");
				}
			}

			PdfTokenWriter.WriteText(saveContext.OutputStream, "]");
		}

		/// <summary>
		/// Children clear their own contents first, then the list is emptied; the modified flag is
		/// left as it was.
		/// </summary>
		internal override void ClearContents()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].ClearContents();
			}

			items.Clear();
		}

		#endregion // Implementation
		
		#region Frameworks

		/// <summary>
		/// Each element is deep-cloned and added through Add, so the copy starts flagged as
		/// modified.
		/// </summary>
		internal override PdfCosObject DeepClone()
		{
			PdfCosArray array = new PdfCosArray();

			for (int i = 0; i < items.Count; i++)
			{
				array.Add(items[i].DeepClone());
			}

			return array;
		}

		/// <summary>
		/// Matches only an array of the same length whose elements match position by position.
		/// Because a binary string never matches, arrays holding one never match.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosArray array = objectToMatch as PdfCosArray;
			if (array == null)
			{
				return false;
			}
			
			if (array.Length != Length)
			{
				return false;
			}

			for (int i = 0; i < Length; i++)
			{
				PdfCosObject c1 = array.GetElement(i);
				PdfCosObject c2 = GetElement(i);

				if (!c2.IsLogicalMatch(c1))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A container shows ObjectNumber, or FileObjectNumber when ObjectNumber is 0. So a
		/// container with object number 0 and file object number 7 shows as "7 0 R ", while
		/// WriteObject always uses ObjectNumber.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("[");
			for (int i = 0; i < items.Count; i++)
			{
				PdfCosDictionaryContainer container = items[i] as PdfCosDictionaryContainer;
				if (container != null)
				{
					builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} 0 R ", (container.ObjectNumber != 0L) ? container.ObjectNumber : container.FileObjectNumber);
				}
				else
				{
					builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} ", new object[] { items[i].ToString() });
				}
			}

			builder.Append("]");

			return builder.ToString();
		}

		#endregion Frameworks

		#region Fields

		private bool isModified;

		private List<PdfCosObject> items;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
