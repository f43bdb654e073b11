using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions {

	/// <summary>
	/// Represents submit form action.
	/// </summary>
	public class PdfSubmitFormAction : PdfAction {

		protected List<string> fields;

		/// <summary>
		/// Initializes a new instance of the PdfSubmitFormAction class.
		/// </summary>
		public PdfSubmitFormAction() {
			CosAction[PdfNames.S] = PdfNames.SubmitForm;
			fields = new List<string>();
			SubmitFields = false;
			DataFormat = PdfSubmitDataFormat.FDF;
		}

		internal PdfSubmitFormAction(PdfCosDictionary cosAction)
			: base(cosAction) {

			fields = new List<string>();

			// load fields
			PdfCosArray cosFields = cosAction.GetArrayValue("/Fields", null) as PdfCosArray;
			if (cosFields != null) {
				for (int i = 0; i < cosFields.Length; i++) {
					PdfCosString str = cosFields.GetElement(i) as PdfCosString;
					if (str != null) {
						fields.Add(str.Value);
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets URL.
		/// </summary>
		public string Url {
			get {
				string url = "";

				// get F dictionary
				PdfCosDictionary urlDict = CosAction[PdfNames.F] as PdfCosDictionary;
				if (urlDict != null) {
					url = urlDict.GetStringValue("/F", "");
				}
				else {
					url = CosAction.GetStringValue("/F", "");
				}

				return url;
			}
			set {

				// get F dictionary
				PdfCosDictionary urlDict = CosAction[PdfNames.F] as PdfCosDictionary;
				if (urlDict == null) {
					urlDict = new PdfCosDictionary();
					urlDict[PdfNames.FS] = PdfNames.URL;
					CosAction[PdfNames.F] = urlDict;
				}

				urlDict[PdfNames.F] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets and sets submit data format.
		/// </summary>
		public PdfSubmitDataFormat DataFormat {
			get {
				PdfSubmitDataFormat fF = PdfSubmitDataFormat.FDF;

				int flags = CosAction.GetIntValue("/Flags", 0);
				if ((flags & 256) == 256) {
					fF = PdfSubmitDataFormat.Pdf;
				}
				else if ((flags & 32) == 32) {
					fF = PdfSubmitDataFormat.XFDF;
				}
				else if ((flags & 4) == 4) {
					fF = PdfSubmitDataFormat.HTML;
				}
				else {
					fF = PdfSubmitDataFormat.FDF;
				}
				return fF;
			}
			set {

				int flags = CosAction.GetIntValue("/Flags", 0);

				switch (value) {
					case PdfSubmitDataFormat.FDF:
						flags = flags & ~4;
						flags = flags & ~32;
						flags = flags & ~256;
						break;
					case PdfSubmitDataFormat.HTML:
						flags = flags | 4;
						flags = flags & ~32;
						flags = flags & ~256;
						break;
					case PdfSubmitDataFormat.Pdf:
						flags = flags & ~4;
						flags = flags & ~32;
						flags = flags | 256;
						break;
					case PdfSubmitDataFormat.XFDF:
						flags = flags & ~4;
						flags = flags | 32;
						flags = flags & ~256;
						break;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets and sets submit fields list.
		/// </summary>
		public List<string> Fields {
			get {
				return fields;
			}
			set {

				// null
				if (value == null) {
					CosAction[PdfNames.Fields] = null;
					return;
				}

				fields = value;

				// get existing cos array
				PdfCosArray cosFields = CosAction[PdfNames.Fields] as PdfCosArray;
				if (cosFields == null) {
					cosFields = new PdfCosArray();
					CosAction[PdfNames.Fields] = cosFields;
				}
				if (cosFields != null) {
					cosFields.Clear();

					// populate cos array
					for (int i = 0; i < fields.Count; i++) {
						PdfCosString str = new PdfCosString(fields[i]);
						cosFields.Add(str);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action will submit individual fields or the entire document.
		/// </summary>
		public bool SubmitFields {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 1) != 1;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags & 65534;
				}
				else {
					flags = flags | 1;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action will include fields without values.
		/// </summary>
		public bool IncludeNoValueFields {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 2) == 2;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 2;
				}
				else {
					flags = flags & ~2;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action will submit via HTTP GET method.
		/// </summary>
		public bool UseHttpGet {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 8) == 8;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 8;
				}
				else {
					flags = flags & ~8;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action should submit mouse coordinates.
		/// </summary>
		public bool SubmitCoordinates {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 16) == 16;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 16;
				}
				else {
					flags = flags & ~16;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action should include incremental changes.
		/// </summary>
		public bool IncludeAppendSaves {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 64) == 64;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 64;
				}
				else {
					flags = flags & ~64;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether submit fields action may submit annotations.
		/// </summary>
		public bool IncludeAnnotations {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 128) == 128;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 128;
				}
				else {
					flags = flags & ~128;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the submit fields action should export all date and time fields to canonical format.
		/// </summary>
		public bool UseCanonicalDateTimeFormat {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 512) == 512;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 512;
				}
				else {
					flags = flags & ~512;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the submit fields action should exclude non-user added annotations.
		/// </summary>
		public bool ExcludeNonUserAnnotations {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 1024) == 1024;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 1024;
				}
				else {
					flags = flags & ~1024;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the submit fields action should embed form in the submitted data or only the newly submitted data.
		/// </summary>
		public bool EmbedForm {
			get {
				int flags = CosAction.GetIntValue("/Flags", 0);
				return (flags & 8192) == 8192;
			}
			set {
				int flags = CosAction.GetIntValue("/Flags", 0);

				if (value) {
					flags = flags | 8192;
				}
				else {
					flags = flags & ~8192;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
			}
		}

	}

}
