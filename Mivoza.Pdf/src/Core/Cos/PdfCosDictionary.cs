/*
 * Models a PDF dictionary as a map from names to COS values. It offers typed getters that fall
 * back to a caller's default, a modified flag used when saving, and serializers for debug text and
 * PDF output. String keys go through PdfNames.GetMatchingName before any lookup, so both indexers
 * reach the same entries. Setting or removing a value marks the dictionary modified, and the
 * IsModified getter also reports changes in nested dictionaries and arrays. During a save,
 * WriteDictionary writes the brackets and WriteEntries writes each pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosDictionary : PdfCosObject
	{
		/// <summary>
		/// This is this dictionary's own change flag only; the IsModified getter combines it with
		/// the state of nested values.
		/// </summary>
		private bool isModified;

		protected Dictionary<PdfCosName, PdfCosObject> items;

		internal bool IsModified
		{
			get
			{
				if (this.isModified)
				{
					return this.isModified;
				}
				// Returns true at the first nested value that reports a change. A value whose Type
				// is not Dictionary, such as a PdfCosDictionaryContainer whose Type is Cos, is not
				// followed here and only falls through to the array check.
				foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in this.items)
				{
					PdfCosDictionary value = keyValuePair.Value as PdfCosDictionary;
					if (value != null && value.Type == PdfCosObjectType.Dictionary)
					{
						if (!value.IsModified)
						{
							continue;
						}
						return value.IsModified;
					}
					PdfCosArray pdfCosArray = keyValuePair.Value as PdfCosArray;
					if (pdfCosArray == null || !pdfCosArray.IsModified)
					{
						continue;
					}
					return pdfCosArray.IsModified;
				}
				return false;
			}
			// Sets only this dictionary's flag, so the getter can still return true after false is
			// assigned. SetModified clears the whole tree.
			set
			{
				this.isModified = value;
			}
		}

		internal Dictionary<PdfCosName, PdfCosObject> Items
		{
			get
			{
				return this.items;
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		public string[] Keys
		{
			get
			{
				string[] strArrays = new string[this.Count];
				int num = 0;
				foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in this.items)
				{
					strArrays[num] = keyValuePair.Key.Value;
					num++;
				}
				return strArrays;
			}
		}

		public PdfCosObject this[string key]
		{
			get
			{
				PdfCosName matchingName = PdfNames.GetMatchingName(key);
				return this[matchingName];
			}
			set
			{
				// A key is validated only when it is not present yet, so replacing an existing
				// entry skips the leading-slash check. Assigning null removes the entry.
				if (this[key] == null)
				{
					this.ValidateKey(key);
				}
				PdfCosName matchingName = PdfNames.GetMatchingName(key);
				this[matchingName] = value;
			}
		}

		public PdfCosObject this[PdfCosName key]
		{
			get
			{
				if (this.items.ContainsKey(key))
				{
					return this.items[key];
				}
				return null;
			}
			set
			{
				// A null value removes the key, so the map never stores null. Removing an absent
				// key leaves the modified flag as it was.
				if (value != null)
				{
					this.items[key] = value;
					this.isModified = true;
					return;
				}
				if (this.items.ContainsKey(key))
				{
					this.items.Remove(key);
					this.isModified = true;
				}
			}
		}

		public PdfCosDictionary()
		{
			this.items = new Dictionary<PdfCosName, PdfCosObject>();
			// A dictionary created empty counts as modified, so a save that writes only changed
			// objects includes it.
			this.isModified = true;
			this.type = PdfCosObjectType.Dictionary;
		}

		internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> items)
		{
			// Null items give an empty map. Otherwise the caller's map is used as is rather than
			// copied, and the dictionary starts unmodified.
			this.items = (items != null ? items : new Dictionary<PdfCosName, PdfCosObject>());
			this.isModified = false;
			this.type = PdfCosObjectType.Dictionary;
		}

		internal byte[] GetBytesValue(string key, byte[] defaultValue)
		{
			PdfCosString item = this[key] as PdfCosString;
			if (item != null)
			{
				return item.BinaryValue;
			}
			return defaultValue;
		}

		internal int GetIntValue(string key, int defaultValue)
		{
			PdfCosNumber item = this[key] as PdfCosNumber;
			if (item != null)
			{
				// The cast truncates toward zero, so 3.7 gives 3 and -2.5 gives -2.
				return (int)item.Value;
			}
			return defaultValue;
		}

		internal int GetIntValue(PdfCosName key, int defaultValue)
		{
			PdfCosNumber item = this[key] as PdfCosNumber;
			if (item != null)
			{
				return (int)item.Value;
			}
			return defaultValue;
		}

		internal double GetNumberValue(string key, double defaultValue)
		{
			PdfCosNumber item = this[key] as PdfCosNumber;
			if (item != null)
			{
				return item.Value;
			}
			return defaultValue;
		}

		internal string GetStringValue(string key, string defaultValue)
		{
			// Any value type is accepted and formatted with its own ToString, so a nested
			// dictionary comes back as its << >> text.
			PdfCosObject item = this[key];
			if (item != null)
			{
				return item.ToString();
			}
			return defaultValue;
		}

		internal bool GetBoolValue(string key, bool defaultValue)
		{
			PdfCosBoolean item = this[key] as PdfCosBoolean;
			if (item != null)
			{
				return item.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// The default appearance string (/DA), or "" when there is none.
		/// </summary>
		internal string GetDefaultAppearance()
		{
			return this.GetStringValue("/DA", "");
		}

		/// <summary>
		/// The font dictionary named fontName in the default resources (/DR /Font), or null.
		/// </summary>
		internal PdfCosDictionary GetDefaultResourceFont(string fontName)
		{
			PdfCosDictionary resources = this["/DR"] as PdfCosDictionary;
			PdfCosDictionary fonts = resources != null ? resources["/Font"] as PdfCosDictionary : null;
			return fonts != null ? fonts[fontName] as PdfCosDictionary : null;
		}

		internal PdfCosArray GetArrayValue(string key, PdfCosArray defaultValue)
		{
			PdfCosArray item = this[key] as PdfCosArray;
			if (item != null)
			{
				return item;
			}
			return defaultValue;
		}

		internal PdfCosDictionaryContainer GetDictionaryValue(string key, PdfCosDictionaryContainer defaultValue)
		{
			PdfCosDictionaryContainer item = this[key] as PdfCosDictionaryContainer;
			if (item != null)
			{
				return item;
			}
			return defaultValue;
		}

		/// <summary>
		/// Unlike the indexer, this validates even when the key is absent, so a key without a
		/// leading slash throws. It also marks the dictionary modified even if nothing was removed.
		/// </summary>
		internal void RemoveKey(string key)
		{
			this.ValidateKey(key);
			PdfCosName matchingName = PdfNames.GetMatchingName(key);
			this[matchingName] = null;
			this.isModified = true;
		}

		public double GetKeyValueAsNumber(PdfCosName key, double defaultValue)
		{
			PdfCosNumber item = this[key] as PdfCosNumber;
			if (item != null)
			{
				return item.Value;
			}
			return defaultValue;
		}

		public string GetKeyValueAsString(PdfCosName key, string defaultValue)
		{
			PdfCosObject item = this[key];
			if (item != null)
			{
				return item.ToString();
			}
			return defaultValue;
		}

		public bool GetKeyValueAsBool(PdfCosName key, bool defaultValue)
		{
			PdfCosBoolean item = this[key] as PdfCosBoolean;
			if (item != null)
			{
				return item.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Rejects null or empty keys, keys without a leading slash, and a bare "/"; for example
		/// "/Type" passes and "Type" throws ArgumentException.
		/// </summary>
		private void ValidateKey(string key)
		{
			if (key == null || key.Length == 0)
			{
				throw new ArgumentNullException("Dictionary key cannot be null or empty.");
			}
			if (!key.StartsWith("/") || key.Length == 1)
			{
				throw new ArgumentException("Dictionary key must start with /.");
			}
		}

		/// <summary>
		/// Both conversions pass the same map instance, so the new object and this dictionary see
		/// each other's entry changes.
		/// </summary>
		internal PdfCosDictionaryContainer ToDictionaryContainer()
		{
			return new PdfCosDictionaryContainer(this.items);
		}

		internal PdfCosStream ToStream()
		{
			return new PdfCosStream(this.items);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<<\n");
			foreach (KeyValuePair<PdfCosName, PdfCosObject> key in this.items)
			{
				// Container values are printed as references after the key. ObjectNumber is used
				// when it is nonzero, otherwise FileObjectNumber; for example 0 and 12 print "12 0
				// R".
				PdfCosDictionaryContainer value = key.Value as PdfCosDictionaryContainer;
				if (value == null)
				{
					StringBuilder stringBuilder1 = stringBuilder;
					IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
					object[] objArray = new object[2];
					objArray[0] = key.Key;
					objArray[1] = key.Value.ToString();
					stringBuilder1.AppendFormat(invariantCulture, "{0} {1}\n", objArray);
				}
				else
				{
					StringBuilder stringBuilder2 = stringBuilder;
					IFormatProvider formatProvider = CultureInfo.InvariantCulture;
					object[] objArray1 = new object[2];
					objArray1[0] = key.Key;
					objArray1[1] = (value.ObjectNumber != 0L ? value.ObjectNumber : value.FileObjectNumber);
					stringBuilder2.AppendFormat(formatProvider, "{0} {1} 0 R\n", objArray1);
				}
			}
			stringBuilder.Append(">>");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Unlike the IsModified setter, this recurses into every nested dictionary, containers
		/// included, and every array.
		/// </summary>
		internal void SetModified(bool modified)
		{
			this.isModified = modified;
			foreach (KeyValuePair<PdfCosName, PdfCosObject> key in this.items)
			{
				PdfCosObject value = key.Value;
				PdfCosDictionary pdfCosDictionary = value as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					pdfCosDictionary.SetModified(modified);
				}
				else
				{
					PdfCosArray pdfCosArray = value as PdfCosArray;
					if (pdfCosArray == null)
					{
						continue;
					}
					pdfCosArray.SetModified(modified);
				}
			}
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			this.WriteDictionary(saveContext, objectNumber);
		}

		internal void WriteDictionary(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, "<<");
			this.WriteEntries(saveContext, objectNumber);
			PdfTokenWriter.WriteText(saveContext.OutputStream, ">>");
		}

		internal void WriteEntries(SaveContext saveContext, long objectNumber)
		{
			// Each name is escaped and followed by one space byte (32). Values implementing
			// IIndirectObject are written as "N 0 R" using their Number. All other values are
			// written inline and receive the enclosing object's number.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in this.items)
			{
				PdfTokenWriter.WriteText(saveContext.OutputStream, PdfSyntaxHelper.EscapeName(keyValuePair.Key.Value, true));
				saveContext.OutputStream.WriteByte(32);
				IIndirectObject pdfCosObject = keyValuePair.Value as IIndirectObject;
				if (pdfCosObject == null)
				{
					keyValuePair.Value.WriteObject(saveContext, objectNumber);
				}
				else
				{
					System.IO.Stream outputStream = saveContext.OutputStream;
					long[] numArray = new long[1];
					numArray[0] = pdfCosObject.Number;
					PdfTokenWriter.WriteIntegers(outputStream, numArray);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 R");
				}
			}
		}
	}
}
