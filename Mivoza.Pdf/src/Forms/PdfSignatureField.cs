/*
 * Models a signature form field whose single dictionary holds both the field keys and the widget
 * keys. The public constructor builds a new field from a name. The internal constructor wraps a
 * parsed dictionary, turning an existing /Lock into a lock action and a /V dictionary into a
 * digital signature. Setting Signature writes /V and then calls CreateAppearance, which clears or
 * rebuilds the first widget's normal appearance. Setting LockFieldAction only writes /Lock.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureField : PdfField
	{
		/// <summary>
		/// Mirrors /V. It is loaded by the internal constructor and kept in step by the Signature
		/// setter.
		/// </summary>
		private PdfDigitalSignature signature;

		/// <summary>
		/// Mirrors /Lock, in the same way that signature mirrors /V.
		/// </summary>
		private PdfSignatureLockFieldAction lockFieldAction;

		public PdfSignatureField(string name)
			: base(name)
		{
			ValidateName(name);
			Type = PdfFieldType.Signature;
			// Field keys (/FT, /T) and widget keys (/Type, /Subtype, /Rect, /F) go into the same
			// dictionary, so it acts as both.
			CosDictionary[PdfNames.FT] = PdfNames.Sig;
			CosDictionary[PdfNames.T] = new PdfCosString(name);
			CosDictionary[PdfNames.Type] = PdfNames.Annot;
			CosDictionary[PdfNames.Subtype] = PdfNames.Widget;
			CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			CosDictionary[PdfNames.F] = new PdfCosNumber(4);

			PdfCosDictionary borderStyleDictionary = new PdfCosDictionary();
			borderStyleDictionary[PdfNames.S] = PdfNames.S;
			borderStyleDictionary[PdfNames.W] = new PdfCosNumber(1);
			CosDictionary[PdfNames.BS] = borderStyleDictionary;

			// The widget must exist before LoadWidgets runs, because CreateAppearance reads
			// Widgets[0].
			RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);

			LoadWidgets();
		}

		/// <summary>
		/// Unlike the public constructor, this one does not validate the name. When
		/// initializeWidget is false, RootDictionary is left as the base constructor set it.
		/// </summary>
		internal PdfSignatureField(string name, PdfCosDictionary fieldDictionary, bool initializeWidget)
			: base(name)
		{
			Type = PdfFieldType.Signature;
			CosDictionary = fieldDictionary;

			PdfCosDictionary lockDictionary = CosDictionary[PdfNames.Lock] as PdfCosDictionary;
			if (lockDictionary != null)
				lockFieldAction = new PdfSignatureLockFieldAction(lockDictionary);

			if (initializeWidget)
				RootDictionary = FormFieldHelper.BuildParentHierarchy(CosDictionary);

			// A /V that is missing or not a dictionary leaves signature null.
			PdfCosDictionary valueDictionary = CosDictionary[PdfNames.V] as PdfCosDictionary;
			if (valueDictionary != null)
				signature = new PdfDigitalSignature(valueDictionary);

			LoadWidgets();
		}

		public PdfDigitalSignature Signature
		{
			get { return signature; }
			set
			{
				// The field and /V are updated before CreateAppearance, because the widget reads
				// the field's Signature when it rebuilds.
				signature = value;

				if (signature == null)
					CosDictionary[PdfNames.V] = null;
				else
					CosDictionary[PdfNames.V] = signature.SignatureDictionary;

				CreateAppearance();
			}
		}

		public PdfSignatureLockFieldAction LockFieldAction
		{
			get { return lockFieldAction; }
			set
			{
				lockFieldAction = value;

				if (lockFieldAction == null)
					CosDictionary[PdfNames.Lock] = null;
				else
					CosDictionary[PdfNames.Lock] = lockFieldAction.CosDictionary;

			}
		}

		/// <summary>
		/// Only the first widget's appearance is updated. With no signature its normal appearance
		/// is set to null; otherwise the widget regenerates it from the signature.
		/// </summary>
		protected internal override void CreateAppearance()
		{
			PdfSignatureWidget widget = Widgets[0] as PdfSignatureWidget;

			if (signature == null)
				widget.NormalAppearance = null;
			else
				widget.CreateAppearanceStream();
		}
	}
}
