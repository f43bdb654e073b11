/*
 * Models a text form field whose dictionary also serves as its widget. Text and DefaultValue map
 * to /V and /DV, MaxLength maps to /MaxLen, and each bool property toggles one bit of Flags. The
 * Multiline, Password, Comb and FileSelect setters turn off options they exclude, so the order of
 * assignments changes the result. Writing a new value regenerates every widget's appearance
 * stream. FDF and XFDF imports write the value with ReadOnly lifted and restored afterwards.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Forms
{
	public class PdfTextBoxField : PdfField
	{
		public PdfTextBoxField(string name)
			: base(name)
		{
			ValidateName(name);
			Type = PdfFieldType.TextBox;
			CosDictionary[PdfNames.FT] = PdfNames.Tx;
			CosDictionary[PdfNames.Type] = PdfNames.Annot;
			CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
			CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			CosDictionary[PdfNames.F] = new PdfCosNumber(4);
			CosDictionary[PdfNames.T] = new PdfCosString(name);

			PdfCosDictionary borderStyleDictionary = new PdfCosDictionary();
			borderStyleDictionary[PdfNames.S] = PdfNames.S;
			borderStyleDictionary[PdfNames.W] = new PdfCosNumber(1);
			CosDictionary[PdfNames.BS] = borderStyleDictionary;

			// Scroll = true clears bit 0x800000, because that bit is stored inverted.
			Scroll = true;
			ReadOnly = false;

			RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);

			LoadWidgets();

			// The font and colour are set after LoadWidgets, because Widgets[0] exists only after
			// that call.
			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// The name is stored only when initializeWidget is true, and it is not validated here.
		/// </summary>
		internal PdfTextBoxField(string fieldName, PdfCosDictionary fieldDictionary, bool initializeWidget)
			: base(fieldName)
		{
			Type = PdfFieldType.TextBox;
			CosDictionary = fieldDictionary;

			if(initializeWidget)
			{
				name = fieldName;
				RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);
			}

			LoadWidgets();
		}

		public string Text
		{
			// Returns null when /V is absent.
			get { return CosDictionary.GetStringValue("/V", null); }
			set
			{
				SetFieldValue(value);
			}
		}

		public bool Multiline
		{
			get
			{
				int value = Flags;
				return (value & 0x1000) == 0x1000;
			}
			set
			{
				int flags = Flags;

				if (value)
					flags |= 0x1000;
				else
					flags &= ~0x1000;

				Flags = flags;

				// When Multiline ends up true, Password and Comb are cleared. Clearing them does
				// not call back into this setter, so the chain stops here.
				if (Multiline)
				{
					Password = false;
					Comb = false;
				}
			}
		}

		public bool Scroll
		{
			get
			{
				int value = Flags;
				// The bit is stored inverted: 0x800000 set means no scrolling. For example, Flags
				// = 0x800000 makes Scroll false.
				return !((value & 0x800000) == 0x800000);
			}
			set
			{
				int flags = Flags;

				if (value)
					flags &= ~0x800000;
				else
					flags |= 0x800000;

				Flags = flags;
			}
		}

		public bool SpellCheck
		{
			get
			{
				int value = Flags;
				// Inverted like Scroll: SpellCheck is true while bit 0x400000 is clear.
				return !((value & 0x400000) == 0x400000);
			}
			set
			{
				int flags = Flags;

				if (value)
					flags &= ~0x400000;
				else
					flags |= 0x400000;

				Flags = flags;
			}
		}

		public bool Password
		{
			get
			{
				int value = Flags;
				return (value & 0x2000) == 0x2000;
			}
			set
			{
				int flags = Flags;

				if (value)
					flags |= 0x2000;
				else
					flags &= ~0x2000;

				Flags = flags;

				// Setting Password true clears Multiline and Comb.
				if (Password)
				{
					Multiline = false;
					Comb = false;
				}
			}
		}

		public bool Comb
		{
			get
			{
				int value = Flags;
				return (value & 0x1000000) == 0x1000000;
			}
			set
			{
				int flags = Flags;

				if (value)
					flags |= 0x1000000;
				else
					flags &= ~0x1000000;

				Flags = flags;

				// Setting Comb true clears Multiline and Password. Because of this, Comb wins when
				// several of these are applied in sequence.
				if (value)
				{
					Multiline = false;
					Password = false;
				}
			}
		}

		public bool FileSelect
		{
			get
			{
				int value = Flags;
				return (value & 0x100000) == 0x100000;
			}
			set
			{
				int flags = Flags;

				if (value)
					flags |= 0x100000;
				else
					flags &= ~0x100000;

				Flags = flags;

				// FileSelect turns spell checking off, scrolling on, and Password and Multiline
				// off. It leaves Comb unchanged.
				if (FileSelect)
				{
					SpellCheck = false;
					Scroll = true;
					Password = false;
					Multiline = false;
				}

			}
		}

		public string DefaultValue
		{
			get { return CosDictionary.GetStringValue("/DV", null); }
			set
			{
				if (value == null)
					CosDictionary[PdfNames.DV] = null;
				else
					CosDictionary[PdfNames.DV] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Bit 0x2000000 in Flags.
		/// </summary>
		internal bool RichText
		{
			get
			{
				int value = Flags;
				return (value & 0x2000000) == 0x2000000;
			}
			set
			{
				int flags = Flags;

				if (value)
					flags |= 0x2000000;
				else
					flags &= ~0x2000000;

				Flags = flags;
			}
		}

		public int MaxLength
		{
			// Returns 0 when /MaxLen is absent. The setter writes only when the value changes, so
			// assigning 0 to a field without /MaxLen adds no entry.
			get { return CosDictionary.GetIntValue("/MaxLen", 0); }
			set
			{
				if (MaxLength != value)
					CosDictionary[PdfNames.MaxLen] = new PdfCosNumber(value);
			}
		}

		protected override void SetFieldValue(object value)
		{
			// Runs only when value differs from Value under !=. A non-null value is stored as its
			// ToString() text, and null writes null into /V; each widget's appearance is then
			// regenerated.
			if (value != Value)
			{
				if (value != null)
					CosDictionary[PdfNames.V] = new PdfCosString(value.ToString());
				else
					CosDictionary[PdfNames.V] = null;

				for (int i = 0; i < Widgets.Count; i++)
					Widgets[i].CreateAppearanceStream();
			}
		}

		internal override void ImportFdfField(FdfField fdfField)
		{
			// ReadOnly is lifted only for the duration of the value writes and restored before the
			// base import runs.
			bool readOnly = ReadOnly;
			ReadOnly = false;

			Value = fdfField.Value;
			Text = fdfField.Value;

			ReadOnly = readOnly;

			base.ImportFdfField(fdfField);

			// long.MaxValue means "not supplied". FieldFlags wins over SetFieldFlags, and when it is
			// present the method returns early.
			if (fdfField.FieldFlags != long.MaxValue)
			{
				// The assignment order matters because Comb, set last, clears Multiline and
				// Password when true. For example, FieldFlags 0x1001000 leaves only Comb set.
				Multiline = (fdfField.FieldFlags & 0x1000) == 0x1000;
				Password = (fdfField.FieldFlags & 0x2000) == 0x2000;
				SpellCheck = !((fdfField.FieldFlags & 0x400000) == 0x400000);
				Scroll = !((fdfField.FieldFlags & 0x800000) == 0x800000);
				Comb = (fdfField.FieldFlags & 0x1000000) == 0x1000000;
				return;
			}
			else if(fdfField.SetFieldFlags != long.MaxValue)
			{
				Multiline = (fdfField.SetFieldFlags & 0x1000) == 0x1000;
				Password = (fdfField.SetFieldFlags & 0x2000) == 0x2000;
				SpellCheck = !((fdfField.SetFieldFlags & 0x400000) == 0x400000);
				Scroll = !((fdfField.SetFieldFlags & 0x800000) == 0x800000);
				Comb = (fdfField.SetFieldFlags & 0x1000000) == 0x1000000;
			}

			// A set clear bit turns off a normal option but turns on an inverted one. For example,
			// ClearFieldFlags 0x800000 makes Scroll true, and 0x1000 makes Multiline false.
			if (fdfField.ClearFieldFlags != long.MaxValue)
			{
				Multiline = Multiline && !((fdfField.ClearFieldFlags & 0x1000) == 0x1000);
				Password = Password && !((fdfField.ClearFieldFlags & 0x2000) == 0x2000);
				SpellCheck = SpellCheck || (fdfField.ClearFieldFlags & 0x400000) == 0x400000;
				Scroll = Scroll || (fdfField.ClearFieldFlags & 0x800000) == 0x800000;
				Comb = Comb && !((fdfField.ClearFieldFlags & 0x1000000) == 0x1000000);
			}

		}

		/// <summary>
		/// Unlike the FDF import, this applies only the value: no flags are read and no base import
		/// is called.
		/// </summary>
		internal override void ImportXfdfValue(XfdfFieldValue xfdfValue)
		{
			bool readOnly = ReadOnly;
			ReadOnly = false;

			Value = xfdfValue.Value;
			// As in ImportFdfField, the value is written while ReadOnly is temporarily cleared.
			Text = xfdfValue.Value;

			ReadOnly = readOnly;
		}
	}
}
