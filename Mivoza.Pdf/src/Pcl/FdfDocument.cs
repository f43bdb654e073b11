/*
 * Reads an FDF stream into a flat list of FdfField entries. Load creates the document, sets
 * FileName and runs Parse. Parse rebuilds the cross-reference from the stream's current position,
 * loads and resolves the objects, then walks the /Fields array of the /FDF dictionary.
 * CollectFields descends /Kids recursively and turns each leaf into an FdfField with a dotted full
 * name, its value or values, and six flag entries. The /F entry of the /FDF dictionary becomes
 * TargetFileName.
 */
using System.IO;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents memory helper values.
	/// </summary>
	internal class FdfField
	{
		/// <summary>
		/// Holds one leaf field: its full dotted name, a single value or an array of values, and
		/// flag entries that stay at long.MaxValue when absent.
		/// </summary>
		internal FdfField()
		{
		}

		internal string FieldName
		{
			get
			{
				return this.fieldName;
			}

			set
			{
				this.fieldName = value;
			}
		}
		
		internal string Value
		{
			get 
			{
				return this.value;
			}

			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Set only when /V is an array, in which case Value is left null.
		/// </summary>
		internal string[] Values
		{
			get
			{
				return this.values;
			}

			set
			{
				this.values = value;
			}
		}
		
		internal long FieldFlags
		{
			get
			{
				return this.fieldFlags;
			}

			set
			{
				this.fieldFlags = value;
			}
		}
		
		internal long SetFieldFlags
		{
			get
			{
				return this.setFieldFlags;
			}

			set
			{
				this.setFieldFlags = value;
			}
		}
		
		internal long ClearFieldFlags
		{
			get
			{
				return this.clearFieldFlags;
			}

			set
			{
				this.clearFieldFlags = value;
			}
		}
		
		internal long AnnotationFlags
		{
			get
			{
				return this.annotationFlags;
			}

			set
			{
				this.annotationFlags = value;
			}
		}
		
		internal long SetAnnotationFlags
		{
			get
			{
				return this.setAnnotationFlags;
			}

			set
			{
				this.setAnnotationFlags = value;
			}
		}
	
		internal long ClearAnnotationFlags
		{
			get
			{
				return this.clearAnnotationFlags;
			}

			set
			{
				this.clearAnnotationFlags = value;
			}
		}
		
		internal Mivoza.Pdf.Core.Cos.PdfCosArray ArrayValue
		{
			get
			{
				return this.arrayValue;
			}

			set
			{
				this.arrayValue = value;
			}
		}

		private string fieldName;
		private string value;
		private string[] values;
		/// <summary>
		/// long.MaxValue marks an entry that is missing from the field dictionary, which is what
		/// ReadFlag returns for absent keys.
		/// </summary>
		private long fieldFlags = long.MaxValue; // /Ff
		private long setFieldFlags = long.MaxValue; // /SetFf
		private long clearFieldFlags = long.MaxValue; // /ClrFf
		private long annotationFlags = long.MaxValue; // /F
		private long setAnnotationFlags = long.MaxValue; // /SetF
		private long clearAnnotationFlags = long.MaxValue; // /ClrF
		private Mivoza.Pdf.Core.Cos.PdfCosArray arrayValue;
	}

	internal class FdfFieldCollection : System.Collections.Generic.List<FdfField>
	{
		internal FdfFieldCollection()
		{
		}
	}

	/// <summary>
	/// Represents XFDF file helper.
	/// </summary>
	internal class FdfDocument
	{
		private string fileName;
		private FdfFieldCollection fieldValues;
		private string targetFile;

		/// <summary>
		/// Initialize a new instance of FdfDocument class.
		/// </summary>
		protected FdfDocument()
		{
			// An empty FileName keeps Parse from disposing the stream; Load replaces it before
			// parsing.
			this.fileName = "";
			this.fieldValues = new FdfFieldCollection();
		}

		internal string FileName
		{
			get
			{
				return this.fileName;
			}

			set
			{
				this.fileName = value;
			}
		}

		public FdfFieldCollection Fields
		{ 
			get
			{
				return this.fieldValues;
			}
		}

		/// <summary>
		/// Empty when the /FDF dictionary or its /F entry is missing.
		/// </summary>
		internal string TargetFileName
		{
			get
			{
				return this.targetFile;
			}
		}

		internal static FdfDocument Load(System.IO.Stream stream)
		{
			// Passes an empty name, so Parse leaves the stream open for the caller.
			return FdfDocument.Load("", stream);
		}

		internal static FdfDocument Load(string file, System.IO.Stream stream)
		{
			FdfDocument file1 = new FdfDocument();

			// FileName must be set before Parse, because Parse disposes the stream when the name
			// is not empty.
			file1.FileName = file;

			try
			{
				file1.Parse(stream);
			}
			catch
			{
				throw;
			}
			finally
			{
				// Runs after both success and failure. Load(stream) passes an empty string, which
				// is not null, so Close runs there too.
				if (file != null)
				{
					file1.Close();
				}
			}

			return file1;
		}

		internal void Close()
		{
		}

		private void Parse(System.IO.Stream stream)
		{
			// The start position is taken before parsing, so the cross-reference is rebuilt from
			// where the FDF data begins rather than from offset zero.
			long streamPosition = stream.Position;

			PdfDocumentParser lexer = new PdfDocumentParser(stream);
			lexer.ReconstructCrossReference(streamPosition);

			lexer.LoadAllObjects();
			lexer.ResolveAllReferences();
			lexer.ReadCatalogFromObjectTable();

			Mivoza.Pdf.Core.Cos.PdfCosDictionary fdf = lexer.Document[Mivoza.Pdf.Core.PdfNames.FDF] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if (fdf != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosArray fields = fdf[Mivoza.Pdf.Core.PdfNames.Fields] as Mivoza.Pdf.Core.Cos.PdfCosArray;

				if (fields != null)
				{
					// Top-level fields start with an empty parent name, so their names carry no
					// leading dot.
					CollectFields(fields, "", this.fieldValues);
				}
			}

			// This reads the /F entry of the FDF dictionary when that dictionary is present.
			this.targetFile = fdf != null ? fdf.GetStringValue("/F", "") : "";

			// A non-empty FileName disposes the stream here; with an empty name the caller keeps
			// ownership of it.
			if (this.fileName != "")
			{
				stream.Dispose();
			}
		}

		private static long ReadFlag(Mivoza.Pdf.Core.Cos.PdfCosDictionary field, string key)
		{
			// An absent key defaults to long.MaxValue as a double, which rounds up to 2^63. The
			// comparison maps that value back to long.MaxValue instead of casting an out-of-range
			// double. For example, /Ff 2 returns 2.
			double flag = field.GetNumberValue(key, (double)long.MaxValue);
			return flag >= (double)long.MaxValue ? long.MaxValue : (long)flag;
		}

		/// <summary>
		/// Depth-first walk. A dictionary with a non-empty /Kids array is a branch whose name
		/// prefixes its kids; anything else is a leaf added to fieldCollection. For parent
		/// "address" and /T "city" the name is "address.city".
		/// </summary>
		internal void CollectFields(Mivoza.Pdf.Core.Cos.PdfCosArray kids, string parentFieldName, FdfFieldCollection fieldCollection)
		{
			for (int i = 0; i < kids.Length; i++)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary field = kids[i] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

				string fieldName = field.GetStringValue("/T", "");

				if (parentFieldName != "")
				{
					fieldName = parentFieldName + "." + fieldName;
				}

				Mivoza.Pdf.Core.Cos.PdfCosArray derivedKids = field[Mivoza.Pdf.Core.PdfNames.Kids] as Mivoza.Pdf.Core.Cos.PdfCosArray;

				bool isField = derivedKids == null || derivedKids.Length == 0;

				if (isField)
				{
					FdfField form = new FdfField();

					form.FieldName = fieldName;

					Mivoza.Pdf.Core.Cos.PdfCosArray Vs = field[Mivoza.Pdf.Core.PdfNames.V] as Mivoza.Pdf.Core.Cos.PdfCosArray;

					if (Vs != null)
					{
						// Each array element is stored as its ToString text.
						form.Values = new string[Vs.Length];

						for (int j = 0; j < Vs.Length; j++)
						{
							form.Values[j] = Vs[j].ToString();
						}
					}
					else
					{
						// A /V that is not an array is read as a string, or "" when missing.
						form.Value = field.GetKeyValueAsString(Mivoza.Pdf.Core.PdfNames.V, "");
					}

					// The defaults pass through double, and a value at or above long.MaxValue is
					// mapped back to the sentinel, marking the flag as absent.
					form.FieldFlags = ReadFlag(field, "/Ff");
					form.SetFieldFlags = ReadFlag(field, "/SetFf");
					form.ClearFieldFlags = ReadFlag(field, "/ClrFf");
					form.AnnotationFlags = ReadFlag(field, "/F");
					form.SetAnnotationFlags = ReadFlag(field, "/SetF");
					form.ClearAnnotationFlags = ReadFlag(field, "/ClrF");

					fieldCollection.Add(form);
				}
				else
				{
					CollectFields(derivedKids, fieldName, fieldCollection);
				}
			}
		}
	}
}
