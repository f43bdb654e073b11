/*
 * Wraps a signature-field lock dictionary and exposes its /Action and /Fields entries as typed
 * properties. The properties read and write that dictionary directly and keep no other state. The
 * public constructor creates a new dictionary that locks all fields. The internal one wraps a
 * dictionary taken from a field's /Lock entry, and PdfSignatureField stores CosDictionary back
 * into /Lock.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureLockFieldAction
	{
		private PdfCosDictionary dictionary;

		/// <summary>
		/// Chaining assigns dictionary before this body writes /Type and /Action into it.
		/// </summary>
		public PdfSignatureLockFieldAction()
			: this(new PdfCosDictionaryContainer())
		{
			dictionary[PdfNames.Type] = PdfNames.SigFieldLock;
			dictionary[PdfNames.Action] = PdfNames.All;
		}

		internal PdfSignatureLockFieldAction(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		internal PdfCosDictionary CosDictionary { get { return dictionary; } }

		public PdfSignatureLockType SignatureLockType
		{
			get
			{
				// A missing /Action reads as "/All", and any unrecognised name also falls back to
				// All.
				PdfSignatureLockType lockType = PdfSignatureLockType.All;

				string action = dictionary.GetStringValue("/Action", "/All");

				if (action == "/All")
					lockType = PdfSignatureLockType.All;
				else if(action == "/Exclude")
					lockType = PdfSignatureLockType.Exclude;
				else if(action == "/Include")
					lockType = PdfSignatureLockType.Include;

				return lockType;
			}
			set
			{
				// The name is built from the enum member name. For example, Exclude becomes
				// "/Exclude", which the getter maps back to Exclude.
				dictionary[PdfNames.Action] = new PdfCosName("/" + value.ToString());
			}
		}


		public string[] Fields
		{
			get
			{
				// Returns an empty array, never null, when /Fields is missing or is not an array.
				List<string> fields = new List<string>();

				PdfCosArray fieldsArray = dictionary[PdfNames.Fields] as PdfCosArray;

				if (fieldsArray != null)
				{
					for (int i = 0; i < fieldsArray.Length; i++)
					{
						fields.Add(fieldsArray.GetElementAsString(i));
					}
				}

				return fields.ToArray();
			}
			set
			{
				// Assigning null writes null to /Fields. Any other array, including an empty one,
				// replaces /Fields with a new array of strings.
				if (value == null)
				{
					dictionary[PdfNames.Fields] = null;
				}
				else
				{
					PdfCosArray fieldsArray = new PdfCosArray();

					for (int i = 0; i < value.Length; i++)
					{
						fieldsArray.Add(new PdfCosString(value[i]));
					}

					dictionary[PdfNames.Fields] = fieldsArray;
				}
			}
		}
	}
}
