/*
 * Checks a PDF document's object tree against PDF/A rules and collects every violation as a
 * PdfAException instead of stopping at the first one, then marks the XMP metadata with the PDF/A
 * part and conformance level. Save and Validate both run CheckDocument, which inspects the catalog
 * (attachments, optional content, actions, metadata, AcroForm, output intents) and then each
 * page's annotations, content colours and resources. Resource checking recurses through XObjects
 * and tiling patterns, so fonts, graphics states, colour spaces and shadings nested inside forms
 * are checked too. The instance holds state shared by these steps: the error list and the two
 * output-intent flags that the colour checks read. When any error has been collected, one
 * PdfAAggregateException carrying the whole list is thrown.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Represents standard formatter for ISO PDF/A standard.
	/// </summary>
	public class PdfAFormatter : PdfStandardFormatter
	{
		#region fields

		/// <summary>
		/// The PDF/A variant chosen at construction. It selects which checks apply, since several
		/// run only for PdfA1b, and which part and conformance UpdateMetadata writes.
		/// </summary>
		private PdfAFormat m_activeFormat;
		/// <summary>
		/// Format family name used in error messages, e.g. "PDF/A-2" for PdfA2a, PdfA2b and PdfA2u.
		/// It stays "PDF/A" for any format the constructor's switch does not list.
		/// </summary>
		private string m_formatText;
		/// <summary>
		/// Violations found during one run. Every check appends here rather than throwing, so one
		/// pass reports all problems. Validate clears it before each run, and Save uses a fresh
		/// instance.
		/// </summary>
		private List<PdfAException> m_currentExceptions;
		/// <summary>
		/// Set by ReadOutputIntents when an output intent of subtype /GTS_PDFA1 carries a 3-component (/N 3)
		/// profile. Colour checks on pages, annotations, colour spaces and shadings read this, so
		/// ReadOutputIntents must run before them.
		/// </summary>
		private bool m_outputIntentKindRgb;
		/// <summary>
		/// Set by ReadOutputIntents when an output intent of subtype /GTS_PDFA1 carries a 4-component (/N 4)
		/// profile. Both flags can be true when the document has several such output intents.
		/// </summary>
		private bool m_outputIntentKindCmyk;

		#endregion fields

		#region .ctors

		/// <summary>
		/// Only initialises the error list. The public constructor chains to it, so every instance
		/// starts with an empty list.
		/// </summary>
		private PdfAFormatter()
		{
			m_currentExceptions = new List<PdfAException>();
		}

		/// <summary>
		/// Creates instance of the <see cref="PdfAFormatter"/> class.
		/// </summary>
		/// <param name="format">The format that this instance should use.</param>
		public PdfAFormatter(PdfAFormat format)
			: this()
		{
			m_activeFormat = format;

			m_formatText = "PDF/A";
			switch (format)
			{
				case PdfAFormat.PdfA1b:
				m_formatText = "PDF/A-1";
				break;
				case PdfAFormat.PdfA2a:
				case PdfAFormat.PdfA2b:
				case PdfAFormat.PdfA2u:
				m_formatText = "PDF/A-2";
				break;
				case PdfAFormat.PdfA3a:
				case PdfAFormat.PdfA3b:
				case PdfAFormat.PdfA3u:
				m_formatText = "PDF/A-3";
				break;
			}
		}

		#endregion .ctors

		#region public methods

		/// <summary>
		/// Saves the fixed document in .pdf format to specified stream as PDF/A document.
		/// </summary>
		/// <param name="document">The document to save.</param>
		/// <param name="stream">Stream used to save a .pdf document.</param>
		/// <param name="format">The PdfAFormat to use for saving.</param>
		/// <exception cref="PdfAException">If the PDF/A standard is not satisfied.</exception>
		public static void Save(Mivoza.Pdf.PdfFixedDocument document, System.IO.Stream stream, PdfAFormat format)
		{
			// A new formatter per call gives Save its own empty error list and cleared
			// output-intent flags.
			PdfAFormatter formatter = new PdfAFormatter(format);

			// Fonts are embedded before checking so that CheckFont finds their font file streams;
			// otherwise fonts still waiting to be embedded would be reported as not embedded.
			document.EmbedPendingFonts();
			// execute is true here, so missing TrueType font files are reported as errors.
			formatter.CheckDocument(document.CosDictionary, true);
			if (formatter.m_currentExceptions.Count > 0)
			{
				throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", formatter.m_currentExceptions);
			}
			// Metadata is marked as PDF/A only after the document passes every check, and before
			// writing, so the saved file carries the identification.
			formatter.UpdateMetadata(document);
			document.Save(stream);
		}

		#endregion public methods

		#region internal methods

		/// <summary>
		/// Reusable entry point: it resets all per-run state, runs the same checks as Save, and
		/// throws if anything was found. It neither updates metadata nor saves. execute is passed
		/// on to CheckFont, where it decides whether a TrueType font without /FontFile2 counts as
		/// an error.
		/// </summary>
		internal override void Validate(Mivoza.Pdf.PdfFixedDocument document, bool execute)
		{
			// The reset is needed because ReadOutputIntents only ever sets the flags to true.
			// Without it, a previous document's RGB output intent would let this document's RGB
			// colours pass.
			m_currentExceptions.Clear();
			m_outputIntentKindRgb = false;
			m_outputIntentKindCmyk = false;
			CheckDocument(document.CosDictionary, execute);
			if (m_currentExceptions.Count > 0)
			{
				throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", m_currentExceptions);
			}
		}

		/// <summary>
		/// Sets the PDF/A identification in the document's XMP metadata. Example: PdfA2u yields
		/// part "2" and conformance "U". For a format not in the switch, IsPdfA is still set to
		/// true, while part and conformance keep whatever values they had.
		/// </summary>
		internal override void UpdateMetadata(Mivoza.Pdf.PdfFixedDocument document)
		{
			document.XmpMetadata.IsPdfA = true;
			switch (m_activeFormat)
			{
				case PdfAFormat.PdfA1b:
				document.XmpMetadata.PdfAPart = "1";
				document.XmpMetadata.PdfAConformance = "B";
				break;
				case PdfAFormat.PdfA2a:
				document.XmpMetadata.PdfAPart = "2";
				document.XmpMetadata.PdfAConformance = "A";
				break;
				case PdfAFormat.PdfA2b:
				document.XmpMetadata.PdfAPart = "2";
				document.XmpMetadata.PdfAConformance = "B";
				break;
				case PdfAFormat.PdfA2u:
				document.XmpMetadata.PdfAPart = "2";
				document.XmpMetadata.PdfAConformance = "U";
				break;
				case PdfAFormat.PdfA3a:
				document.XmpMetadata.PdfAPart = "3";
				document.XmpMetadata.PdfAConformance = "A";
				break;
				case PdfAFormat.PdfA3b:
				document.XmpMetadata.PdfAPart = "3";
				document.XmpMetadata.PdfAConformance = "B";
				break;
				case PdfAFormat.PdfA3u:
				document.XmpMetadata.PdfAPart = "3";
				document.XmpMetadata.PdfAConformance = "U";
				break;
				default:
				break;
			}
		}

		#endregion internal methods

		#region private methods

		/// <summary>
		/// Runs every check in sequence against the catalog dictionary, and the results go only to
		/// m_currentExceptions. Attachments and optional content are rejected only for PdfA1b;
		/// other formats skip those two checks.
		/// </summary>
		private void CheckDocument(PdfCosDictionary cosdocument, bool execute)
		{
			if (m_activeFormat == PdfAFormat.PdfA1b)
			{
				CheckEmbeddedFiles(cosdocument);
			}

			if (m_activeFormat == PdfAFormat.PdfA1b)
			{
				CheckOptionalContent(cosdocument);
			}

			// These checks must keep this order. ReadOutputIntents sets the output intent flags that
			// CheckPages reads when it checks page colours, annotation colours, colour spaces and
			// shadings. If CheckPages ran first, every colour would be judged as if there were no
			// output profile.
			CheckDocumentActions(cosdocument);
			CheckMetadata(cosdocument);
			CheckAcroForm(cosdocument);
			ReadOutputIntents(cosdocument);
			CheckPages(cosdocument, execute);
		}

		/// <summary>
		/// Reports an error when the catalog's /Names dictionary has an /EmbeddedFiles dictionary.
		/// The entries themselves are not examined, so even an empty name tree is reported.
		/// </summary>
		private void CheckEmbeddedFiles(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosDictionary namesDictionary = cosDocumentDictionary[PdfNames.Names] as PdfCosDictionary;
			if (namesDictionary != null)
			{
				PdfCosDictionary embeddedFilesDict = namesDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;
				if (embeddedFilesDict != null)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed, "Document: File attachments are not allowed in a " + m_formatText + " document."));
				}
			}
		}

		/// <summary>
		/// Any /OCProperties dictionary in the catalog is enough to report optional content.
		/// </summary>
		private void CheckOptionalContent(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosDictionary optionalContentProperties = cosDocumentDictionary[PdfNames.OCProperties] as PdfCosDictionary;
			if (optionalContentProperties != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed, "Document: Optional content is not allowed in a " + m_formatText + " document."));
			}
		}

		/// <summary>
		/// A catalog-level /AA is rejected whatever it contains. /OpenAction is inspected only when
		/// it is a dictionary, and only its /S action type is judged, through
		/// IsForbiddenActionType; e.g. /S /GoTo passes and /S /JavaScript is reported.
		/// </summary>
		private void CheckDocumentActions(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosDictionary additionalActionsDictionary = cosDocumentDictionary[PdfNames.AA] as PdfCosDictionary;
			if (additionalActionsDictionary != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed, "Document: Document additional actions are not allowed in a " + m_formatText + " document."));
			}
			PdfCosDictionary openActionDictionary = cosDocumentDictionary[PdfNames.OpenAction] as PdfCosDictionary;
			if (openActionDictionary != null)
			{
				// A missing /S falls back to the empty string, which is not a forbidden type, so
				// an action dictionary without a type passes.
				string type = openActionDictionary.GetStringValue("/S", "");
				if (IsForbiddenActionType(type))
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed, "Document: The type of the document's open action is not allowed in a " + m_formatText + " document."));
				}
			}
		}

		/// <summary>
		/// Only the presence of a /Metadata stream in the catalog is checked; its XMP content is
		/// not parsed here.
		/// </summary>
		private void CheckMetadata(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosStream metdataStream = cosDocumentDictionary[PdfNames.Metadata] as PdfCosStream;
			if (metdataStream == null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing, "Document: Document metadata is mandatory in a " + m_formatText + " document."));
			}
		}

		private void CheckAcroForm(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosDictionary acroFormDict = cosDocumentDictionary[PdfNames.AcroForm] as PdfCosDictionary;
			if (acroFormDict != null)
			{
				// An absent /NeedAppearances falls back to false and passes; only an explicit true
				// is reported.
				bool needAppearances = acroFormDict.GetBoolValue("/NeedAppearances", false);
				if (needAppearances)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed, "Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a " + m_formatText + " document."));
				}
			}
		}

		/// <summary>
		/// Sets the output-intent flags from the catalog's /OutputIntents array. Only entries whose
		/// /S is /GTS_PDFA1 and that have a /DestOutputProfile stream count. The profile's /N gives
		/// the component count: 3 sets the RGB flag, 4 sets the CMYK flag, and any other value
		/// (e.g. 1, or the 0 fallback when /N is missing) sets neither. The flags are only set,
		/// never cleared, so they accumulate across entries.
		/// </summary>
		private void ReadOutputIntents(PdfCosDictionary cosDocumentDictionary)
		{
			PdfCosArray outputIntentsArray = cosDocumentDictionary[PdfNames.OutputIntents] as PdfCosArray;
			if (outputIntentsArray != null)
			{
				for (int j = 0; j < outputIntentsArray.Length; j++)
				{
					PdfCosDictionary outputIntentDictionary = outputIntentsArray[j] as PdfCosDictionary;
					if (outputIntentDictionary != null)
					{
						string intentSubtype = outputIntentDictionary.GetStringValue("/S", "");
						if (intentSubtype == "/GTS_PDFA1")
						{
							PdfCosStream destinationOutputProfile = outputIntentDictionary[PdfNames.DestOutputProfile] as PdfCosStream;
							if (destinationOutputProfile != null)
							{
								int N = destinationOutputProfile.GetIntValue("/N", 0);
								if (N == 3)
								{
									m_outputIntentKindRgb = true;
								}
								if (N == 4)
								{
									m_outputIntentKindCmyk = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the direct /Kids array of the root /Pages dictionary and checks each page
		/// dictionary. pageNumber starts at 0 and advances for every entry, including entries that
		/// are not dictionaries, so the number in messages matches the entry's index in /Kids.
		/// </summary>
		private void CheckPages(PdfCosDictionary cosDocumentDictionary, bool execute)
		{
			PdfCosDictionary pagesDictionary = cosDocumentDictionary[PdfNames.Pages] as PdfCosDictionary;
			if (pagesDictionary != null)
			{
				int pageNumber = 0;
				PdfCosArray kidsArray = pagesDictionary[PdfNames.Kids] as PdfCosArray;
				if (kidsArray != null)
				{
					for (int i = 0; i < kidsArray.Length; i++)
					{
						PdfCosDictionary pageDictionary = kidsArray[i] as PdfCosDictionary;
						if (pageDictionary != null)
						{
							CheckPage(pageDictionary, pageNumber, execute, m_activeFormat, m_formatText);
						}
						pageNumber++;
					}
				}
			}
		}

		/// <summary>
		/// Checks one page in three steps: its annotations, the device colours used in its content,
		/// and its resource dictionary, which is labelled "Page n" in messages.
		/// </summary>
		private void CheckPage(PdfCosDictionary pageDictionary, int pageNumber, bool execute, PdfAFormat activeFormat, string formatText)
		{
			CheckAnnotations(pageDictionary, pageNumber, execute, activeFormat, formatText);
			CheckPageColors(pageDictionary, pageNumber, formatText);
			PdfCosDictionary resourcesDictionary = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
			CheckResources(resourcesDictionary, "Page " + pageNumber, execute, activeFormat, formatText);
		}

		/// <summary>
		/// Parses the page content to find device RGB or CMYK colour use, and reports that use when
		/// the document has neither output-intent flag.
		/// </summary>
		private void CheckPageColors(PdfCosDictionary pageDictionary, int pageNumber, string formatText)
		{
			// /Contents may be one stream or an array of streams. A single stream is wrapped into
			// a new array below, so the loop handles both forms the same way. With no /Contents
			// the array is empty and no colour is found.
			PdfCosArray contents = pageDictionary[PdfNames.Contents] as PdfCosArray;
			if (contents == null)
			{
				contents = new PdfCosArray();
				PdfCosStream contentStream = pageDictionary[PdfNames.Contents] as PdfCosStream;
				if (contentStream != null)
				{
					contents.Add(contentStream);
				}
			}

			bool foundRgbColorsOnPage = false;
			bool foundCmykColorsOnPage = false;
			bool foundRgbAndCmykColorsOnPage = false;
			// One parser is shared by all content streams of the page, with the page dictionary as
			// its context.
			DeviceColorFinder pageParser = new DeviceColorFinder(); // parser used for identification of colors!
			pageParser.Context = pageDictionary;
			for (int i = 0; i < contents.Length; i++)
			{
				PdfCosStream contentStream = contents[i] as PdfCosStream;
				if (contentStream != null)
				{
					// The internal stream's position is saved and restored around parsing, so
					// reading the content for this check leaves the position as it was for later
					// use.
					long position = contentStream.InternalStream.Position;
					pageParser.ParseContent(contentStream.DecodedStream, false, false);
					contentStream.InternalStream.Position = position;
				}

				// The results are OR-ed, so a colour found in any stream of the page counts for
				// the whole page.
				foundRgbColorsOnPage = foundRgbColorsOnPage || pageParser.UsesRgb;
				foundCmykColorsOnPage = foundCmykColorsOnPage || pageParser.UsesCmyk;
				foundRgbAndCmykColorsOnPage = foundRgbAndCmykColorsOnPage || pageParser.UsesRgbAndCmyk;
			}
			pageParser.HandleEndParsing();

			// Either output intent satisfies this check; e.g. RGB colours on a page pass when only
			// a CMYK output intent exists. The mixed RGB-and-CMYK result is collected but does not
			// affect the decision here.
			if (foundRgbColorsOnPage || foundCmykColorsOnPage)
			{
				if (!m_outputIntentKindRgb && !m_outputIntentKindCmyk)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, "Page " + pageNumber + ": RGB and/or CMYK colors cannot be used if the document does not include an output profile."));
				}
			}
		}

		private void CheckAnnotations(PdfCosDictionary pageDictionary, int pageNumber, bool execute, PdfAFormat activeFormat, string formatText)
		{
			// Runs the general annotation checks on every entry of the page's /Annots array, then
			// the widget-only checks for /Widget subtypes. The index j identifies the annotation
			// in messages.
			PdfCosArray annots = pageDictionary.GetArrayValue("/Annots", null);
			if (annots != null)
			{
				for (int j = 0; j < annots.Length; j++)
				{
					PdfCosDictionary annotationDictionary = annots[j] as PdfCosDictionary;
					string annotationType = annotationDictionary.GetStringValue("/Subtype", "");
					// Every annotation gets the general checks. Widgets also get the form-field
					// checks in CheckWidget.
					CheckAnnotation(annotationDictionary, pageNumber, j, execute, activeFormat, formatText);
					if (annotationType == "/Widget")
					{
						CheckWidget(annotationDictionary, pageNumber, j, activeFormat, formatText);
					}
				}
			}
		}

		/// <summary>
		/// Applies the annotation rules: an allowed subtype, no additional actions, no forbidden
		/// action type, full opacity under PdfA1b, the required print flags, RGB colours backed by
		/// an RGB output intent, and a valid normal appearance whose resources are checked
		/// recursively.
		/// </summary>
		private void CheckAnnotation(PdfCosDictionary annotationDictionary, int pageNumber, int annotationIndex, bool execute, PdfAFormat activeFormat, string formatText)
		{
			string annotationType = annotationDictionary.GetStringValue("/Subtype", "");
			// Any subtype outside this list is reported. That includes an annotation with no
			// /Subtype, whose empty string is not in the list.
			bool valid = annotationType == "/Text" || annotationType == "/Link" || annotationType == "/FreeText" ||
				annotationType == "/Line" || annotationType == "/Square" || annotationType == "/Circle" || annotationType == "/Highlight" ||
				annotationType == "/Underline" || annotationType == "/Squiggly" || annotationType == "/StrikeOut" || annotationType == "/Stamp" ||
				annotationType == "/Ink" || annotationType == "/Popup" || annotationType == "/Widget" || annotationType == "/PrinterMark" || annotationType == "/TrapNet";
			if (!valid)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationSubtypeIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation type \"" + annotationType + "\" is not allowed in a " + formatText + " document."));
			}

			PdfCosDictionary additionalActionsDictionary = annotationDictionary[PdfNames.AA] as PdfCosDictionary;
			if (additionalActionsDictionary != null)
			{
				// An annotation-level /AA is rejected regardless of its contents.
				m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed, ""));
			}

			PdfCosDictionary actionDictionary = annotationDictionary[PdfNames.A] as PdfCosDictionary;
			if (actionDictionary != null)
			{
				string actionType = actionDictionary.GetStringValue("/S", "");
				if (IsForbiddenActionType(actionType))
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation action type \"" + actionType + "\" is not allowed in a " + formatText + " document."));
				}
			}

			// Only PdfA1b rejects transparent annotations. /CA falls back to 1, so a missing key
			// passes while e.g. 0.5 is reported.
			if (activeFormat == PdfAFormat.PdfA1b)
			{
				double opacity = annotationDictionary.GetNumberValue("/CA", 1);
				if (opacity < 1)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationOpacityIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation opacity cannot be less than 1 in a " + formatText + " document."));
				}
			}

			// /F must be present, and its bits are tested one by one: bit 1 (Invisible) and bit 2
			// (Hidden) must be clear, and bit 4 (Print) must be set. Example: F = 4 passes; F = 6
			// has Hidden set and is reported; F = 0 fails the Print test.
			if (annotationDictionary[PdfNames.F] == null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationFlagIsMissing, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation F (Flags) key is mandatory in a " + formatText + " document."));
			}
			else
			{
				int flags = annotationDictionary.GetIntValue("/F", 0);
				if ((flags & 1) == 1)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationInvisibleFlagIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Invisible annotation is not allowed in a " + formatText + " document."));
				}
				if ((flags & 2) == 2)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationHiddenFlagIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation cannot be hidden in a " + formatText + " document."));
				}
				if ((flags & 4) == 0)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationNoViewFlagIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Unprintable annotation is not allowed in a " + formatText + " document."));
				}
				// Text annotations also need bits 8 (NoZoom) and 16 (NoRotate) set. E.g. F = 28 (4
				// + 8 + 16) passes all flag checks, while F = 12 is reported for NoRotate.
				if (annotationType == "/Text")
				{
					if ((flags & 8) == 0)
					{
						m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationNoZoomFlagIsNotValid, "Page " + pageNumber + " Annotation " + annotationIndex + ": Text annotation with NoZoom flag set to false is not allowed in a " + formatText + " document."));
					}
					if ((flags & 16) == 0)
					{
						m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationNoRotateFlagIsNotValid, "Page " + pageNumber + " Annotation " + annotationIndex + ": Text annotation with NoRotate flag set to false is not allowed in a " + formatText + " document."));
					}
				}
			}

			// The colour /C must be a 3-element array, and the document must have an RGB output
			// intent. Example: [1 0 0] passes only when m_outputIntentKindRgb is set, and [0 0 0
			// 1] is always reported. A /C that is not an array leaves valid2 true and passes.
			if (annotationDictionary[PdfNames.C] != null)
			{
				bool valid2 = true;
				PdfCosArray color = annotationDictionary[PdfNames.C] as PdfCosArray;
				if (color != null)
				{
					if (color.Length != 3 ||
						(color.Length == 3 && !m_outputIntentKindRgb))
					{
						valid2 = false;
					}
				}
				if (!valid2)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationPaintingColorIsNotValid, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation color must be RGB and document Output Profile must be RGB in a " + formatText + " document."));
				}
			}

			// The same rule as for /C, applied to the interior colour /IC.
			if (annotationDictionary[PdfNames.IC] != null)
			{
				bool valid2 = true;
				PdfCosArray color = annotationDictionary[PdfNames.IC] as PdfCosArray;
				if (color != null)
				{
					if (color.Length != 3 ||
						(color.Length == 3 && !m_outputIntentKindRgb))
					{
						valid2 = false;
					}
				}
				if (!valid2)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationInteriorColorIsNotValid, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation interior color must be RGB and document Output Profile must be RGB in a " + formatText + " document."));
				}
			}

			// The appearance dictionary is optional here. When present it must hold /N and nothing
			// else, so e.g. /N plus /D gives a Count of 2 and is reported as a down or rollover
			// appearance.
			PdfCosDictionary appearanceStreamDict = annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (appearanceStreamDict != null)
			{
				if (appearanceStreamDict[PdfNames.N] == null)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationApNEntryIsMissing, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + formatText + " document."));
				}
				else
				{
					if (appearanceStreamDict.Count != 1)
					{
						m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationApRDEntryIsNotAllowed, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation down and rollover appearances are not allowed in a " + formatText + " document."));
					}

					PdfCosDictionary apnEntryDict = appearanceStreamDict[PdfNames.N] as PdfCosDictionary;
					if (apnEntryDict == null)
					{
						m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationApNEntryIsMissing, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + formatText + " document."));
					}
					else
					{
						// A /BBox in /N means /N is a single form appearance, whose resources are
						// checked directly. Without /BBox, /N is treated as a set of appearance
						// states; each state must be a stream and has its own resources checked.
						if (apnEntryDict[PdfNames.BBox] != null)
						{
							PdfCosDictionary resources = apnEntryDict[PdfNames.Resources] as PdfCosDictionary;
							CheckResources(resources, "Page " + pageNumber + " Annotation " + annotationIndex, execute, activeFormat, formatText);
						}
						else
						{
							string[] keysArray = apnEntryDict.Keys;
							foreach (string key in keysArray)
							{
								PdfCosStream xObjectStream = apnEntryDict[key] as PdfCosStream;
								if (xObjectStream == null)
								{
									m_currentExceptions.Add(new PdfAException(PdfAError.AnnotationApNIsValidAppearance, "Page " + pageNumber + " Annotation " + annotationIndex + ": Annotation normal appearance must be a form XObject in a " + formatText + " document."));
								}
								else
								{
									PdfCosDictionary resources = xObjectStream[PdfNames.Resources] as PdfCosDictionary;
									CheckResources(resources, "Page " + pageNumber + " Annotation " + annotationIndex, execute, activeFormat, formatText);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Widget-only checks on top of CheckAnnotation: no /A action at all, a non-empty /AP, and
		/// no /AA on any field ancestor.
		/// </summary>
		private void CheckWidget(PdfCosDictionary annotationDictionary, int pageNumber, int annotationIndex, PdfAFormat activeFormat, string formatText)
		{
			PdfCosDictionary actionDictionary = annotationDictionary[PdfNames.A] as PdfCosDictionary;
			if (actionDictionary != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.WidgetActionEntryIsNotAllowed, "Page " + pageNumber + " Widget annotation " + annotationIndex + ": Widget action is not allowed in a " + formatText + " document."));
			}

			PdfCosDictionary appearanceStreamDict = annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			// A missing /AP and an empty one are reported the same way. Unlike in CheckAnnotation,
			// a widget must have an appearance dictionary.
			if (appearanceStreamDict == null || appearanceStreamDict.Count == 0)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.WidgetApEntryIsMissing, "Page " + pageNumber + " Widget annotation " + annotationIndex + ": Widget normal appearance is mandatory in a " + formatText + " document."));
			}

			// Follows the /Parent chain up the field hierarchy and reports each ancestor that has
			// an /AA, so two such ancestors produce two errors. The loop ends at an ancestor
			// without a dictionary /Parent.
			PdfCosDictionary parentDict = annotationDictionary[PdfNames.Parent] as PdfCosDictionary;
			while (parentDict != null)
			{
				PdfCosDictionary additionalActionsDict = parentDict[PdfNames.AA] as PdfCosDictionary;
				if (additionalActionsDict != null)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.WidgetAAEntryIsNotAllowed, "Page " + pageNumber + " Widget annotation " + annotationIndex + ": Widget additional actions are not allowed in a " + formatText + " document."));
				}
				parentDict = parentDict[PdfNames.Parent] as PdfCosDictionary;
			}
		}

		/// <summary>
		/// Sends each resource category to its checker. location is the prefix used in messages,
		/// such as "Page 2" or "Page 2 Annotation 0". Callers may pass a null dictionary, e.g. for
		/// a page without /Resources, and the method then returns without checking.
		/// </summary>
		private void CheckResources(PdfCosDictionary resources, string location, bool execute, PdfAFormat activeFormat, string documentType)
		{
			if (resources == null)
			{
				return;
			}

			PdfCosDictionary xObjectsDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
			if (xObjectsDictionary != null)
			{
				CheckXObjects(xObjectsDictionary, location, execute, activeFormat, documentType);
			}

			PdfCosDictionary fontDictionary = resources[PdfNames.Font] as PdfCosDictionary;
			if (fontDictionary != null)
			{
				CheckFonts(fontDictionary, location, execute, documentType);
			}

			PdfCosDictionary graphicsStateDictionary = resources[PdfNames.ExtGState] as PdfCosDictionary;
			if (graphicsStateDictionary != null)
			{
				CheckGraphicsStates(graphicsStateDictionary, location, activeFormat, documentType);
			}

			PdfCosDictionary resourceColorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
			if (resourceColorSpaces != null)
			{
				CheckColorSpaces(resourceColorSpaces, location, documentType);
			}

			PdfCosDictionary patternDictionary = resources[PdfNames.Pattern] as PdfCosDictionary;
			if (patternDictionary != null)
			{
				CheckPatterns(patternDictionary, location, execute, activeFormat, documentType);
			}

			PdfCosDictionary shadingDictionary = resources[PdfNames.Shading] as PdfCosDictionary;
			if (shadingDictionary != null)
			{
				CheckShadings(shadingDictionary, location);
			}
		}

		/// <summary>
		/// Checks every XObject in the dictionary: transparency under PdfA1b only, then image or
		/// form rules chosen by /Subtype, then rejection of /PS XObjects. Messages use the location
		/// plus the resource key, e.g. "Page 0 /Im1".
		/// </summary>
		private void CheckXObjects(PdfCosDictionary xObjectsDictionary, string location, bool execute, PdfAFormat activeFormat, string documentType)
		{
			string[] keysArray = xObjectsDictionary.Keys;
			foreach (string key in keysArray)
			{
				PdfCosStream xObjectStream = xObjectsDictionary[key] as PdfCosStream;
				if (activeFormat == PdfAFormat.PdfA1b)
				{
					CheckXObjectTransparency(xObjectStream, location + " " + key, documentType);
				}
				string xObjectType = xObjectStream.GetStringValue("/Subtype", "");
				if (xObjectType == "/Image")
				{
					CheckImageXObject(xObjectStream, location + " " + key, documentType);
				}
				if (xObjectType == "/Form")
				{
					CheckFormXObject(xObjectStream, location + " " + key, documentType);
				}
				if (xObjectType == "/PS")
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.PsXObjectNotAllowed, location + " " + key + " XObject resource: PostScript form XObject is not allowed in a " + documentType + " document."));
				}

				// The XObject's resources are checked recursively, so fonts and images used inside
				// form XObjects are covered. The recursion passes the original location, without
				// the key.
				PdfCosDictionary resources = xObjectStream[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					CheckResources(resources, location, execute, activeFormat, documentType);
				}
			}

		}

		/// <summary>
		/// Transparency test used only for PdfA1b. /SMask falls back to /None, so only a soft mask
		/// value other than /None is reported. A /Group dictionary whose /S is /Transparency is
		/// reported as well.
		/// </summary>
		private void CheckXObjectTransparency(PdfCosStream xObjectStream, string location, string documentType)
		{
			string columns = xObjectStream.GetStringValue("/SMask", "/None");
			if (columns != "/None")
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed, location + " XObject Resource: XObject softmask is not allowed in a " + documentType + " document."));
			}
			PdfCosDictionary groupDict = xObjectStream[PdfNames.Group] as PdfCosDictionary;
			if (groupDict != null)
			{
				string groupType = groupDict.GetStringValue("/S", "");
				if (groupType == "/Transparency")
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed, location + " XObject Resource: XObject transparency group is not allowed in a " + documentType + " document."));
				}
			}
		}

		/// <summary>
		/// Image XObjects may not carry /Alternates or /OPI, may not request interpolation, and
		/// must use one of the four standard rendering intents. A missing /Intent falls back to
		/// /RelativeColorimetric and passes.
		/// </summary>
		private void CheckImageXObject(PdfCosStream xObjectStream, string location, string documentType)
		{
			if (xObjectStream[PdfNames.Alternates] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed, location + " XObject Resource: /Alternates key in image XObject is not allowed in a " + documentType + " document."));
			}
			if (xObjectStream[PdfNames.OPI] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in image XObject is not allowed in a " + documentType + " document."));
			}
			bool interpolate = xObjectStream.GetBoolValue("/Interpolate", false);
			if (interpolate)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed, location + " XObject Resource: /Interpolate key in image XObject is not allowed in a " + documentType + " document."));
			}
			string rendering = xObjectStream.GetStringValue("/Intent", "/RelativeColorimetric");
			if (rendering != "/RelativeColorimetric" && rendering != "/AbsoluteColorimetric" && rendering != "/Perceptual" && rendering != "/Saturation")
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed, location + " XObject Resource: /Intent key in image XObject has a value that is not allowed in a " + documentType + " document."));
			}
		}

		/// <summary>
		/// Form XObjects are rejected for each of /OPI, /Subtype2, /PS and /Ref that is present,
		/// and each key found adds its own error.
		/// </summary>
		private void CheckFormXObject(PdfCosStream xObjectStream, string location, string documentType)
		{
			if (xObjectStream[PdfNames.OPI] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in form XObject is not allowed in a " + documentType + " document."));
			}
			if (xObjectStream[PdfNames.Subtype2] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed, location + " XObject Resource: /Subtype2 key in form XObject is not allowed in a " + documentType + " document."));
			}
			if (xObjectStream[PdfNames.PS] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed, location + " XObject Resource: /PS key in form XObject is not allowed in a " + documentType + " document."));
			}
			if (xObjectStream[PdfNames.Ref] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed, location + " XObject Resource: /Ref key in form XObject is not allowed in a " + documentType + " document."));
			}
		}

		/// <summary>
		/// Checks every font in a /Font resource dictionary, labelled with its resource key.
		/// </summary>
		private void CheckFonts(PdfCosDictionary fontDictionary, string location, bool execute, string documentType)
		{
			string[] keysArray = fontDictionary.Keys;
			foreach (string key in keysArray)
			{
				PdfCosDictionary resourceFontDictionary = fontDictionary[key] as PdfCosDictionary;
				CheckFont(resourceFontDictionary, location + " " + key, execute, documentType);
			}
		}

		/// <summary>
		/// Decides whether a font is embedded by finding its font descriptor and the font file
		/// streams the descriptor holds. A composite font has no descriptor of its own, so the
		/// first /DescendantFonts entry is used instead, and that entry's /Subtype (e.g.
		/// /CIDFontType2) then drives the checks below.
		/// </summary>
		private void CheckFont(PdfCosDictionary resourceFontDictionary, string location, bool execute, string documentType)
		{
			PdfCosDictionary fontDescriptorDictionary = resourceFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (fontDescriptorDictionary == null)
			{
				PdfCosArray descendantFontsArray = resourceFontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFontsArray != null)
				{
					resourceFontDictionary = descendantFontsArray[0] as PdfCosDictionary;
					if (resourceFontDictionary != null)
					{
						fontDescriptorDictionary = resourceFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}
			// When neither the font nor its first descendant has a descriptor, the font is taken
			// to be one of the standard 14 and reported, and the embedding checks are skipped.
			if (fontDescriptorDictionary == null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed, location + " Font Resource: Standard base 14 PDF fonts are not allowed in a " + documentType + " document."));
				return;
			}

			bool fontFile = fontDescriptorDictionary[PdfNames.FontFile] as PdfCosStream != null;
			bool fontFile2 = fontDescriptorDictionary[PdfNames.FontFile2] as PdfCosStream != null;
			bool fontFile3 = fontDescriptorDictionary[PdfNames.FontFile3] as PdfCosStream != null;
			string fontType = resourceFontDictionary.GetStringValue("/Subtype", "");
			// Type1 fonts are accepted with either /FontFile or /FontFile3.
			if (fontType == "/Type1")
			{
				if (!fontFile3 && !fontFile)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded, location + " Font Resource: Type1 font must be embedded in a " + documentType + " document."));
				}
			}
			// TrueType and CIDFontType2 fonts need /FontFile2. The error is reported only when
			// execute is true, so Validate with execute set to false lets unembedded TrueType
			// fonts pass.
			if (fontType == "/TrueType" || fontType == "/CIDFontType2")
			{
				if (!fontFile2)
				{
					if (execute)
					{
						m_currentExceptions.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded, location + " Font Resource: TrueType font must be embedded in a " + documentType + " document."));
					}
				}
			}
			// CIDFontType0 fonts need /FontFile3.
			if (fontType == "/CIDFontType0")
			{
				if (!fontFile3)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded, location + " Font Resource: Type0 font must be embedded in a " + documentType + " document."));
				}
			}
		}

		/// <summary>
		/// Checks every extended graphics state in an /ExtGState resource dictionary, labelled with
		/// its resource key.
		/// </summary>
		private void CheckGraphicsStates(PdfCosDictionary graphicsStateDictionary, string location, PdfAFormat activeFormat, string documentType)
		{
			string[] keysArray = graphicsStateDictionary.Keys;
			foreach (string key in keysArray)
			{
				PdfCosDictionary graphicsStateResourceDictionary = graphicsStateDictionary[key] as PdfCosDictionary;
				CheckGraphicsState(graphicsStateResourceDictionary, location + " " + key, activeFormat, documentType);
			}
		}

		/// <summary>
		/// Transfer functions and rendering intents are checked for all formats: any /TR is
		/// reported, /TR2 must be /Default (also the fallback when absent), and /RI must be one of
		/// the four standard intents.
		/// </summary>
		private void CheckGraphicsState(PdfCosDictionary graphicsStateResourceDictionary, string location, PdfAFormat activeFormat, string documentType)
		{
			if (graphicsStateResourceDictionary[PdfNames.TR] != null)
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed, location + " Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a " + documentType + " document."));
			}
			string keyValue = graphicsStateResourceDictionary.GetStringValue("/TR2", "/Default");
			if (keyValue != "/Default")
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed, location + " Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a " + documentType + " document."));
			}
			string rendering = graphicsStateResourceDictionary.GetStringValue("/RI", "/RelativeColorimetric");
			if (rendering != "/RelativeColorimetric" && rendering != "/AbsoluteColorimetric" && rendering != "/Perceptual" && rendering != "/Saturation")
			{
				m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentIsNotAllowed, location + " Extended Graphic State Resource: Rendering intent \"" + rendering + "\" is not allowed in an extended graphic state in a " + documentType + " document."));
			}
			// PdfA1b forbids transparency in graphics states: /SMask must be /None, /BM must be
			// /Normal or /Compatible, and both /CA (stroke) and /ca (fill) must equal exactly 1.
			// E.g. 0.5 and 1.2 are both reported, and absent keys fall back to 1.
			if (activeFormat == PdfAFormat.PdfA1b)
			{
				string columns = graphicsStateResourceDictionary.GetStringValue("/SMask", "/None");
				if (columns != "/None")
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed, location + " Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a " + documentType + " document."));
				}
				string blendMode = graphicsStateResourceDictionary.GetStringValue("/BM", "/Normal");
				if (blendMode != "/Normal" && blendMode != "/Compatible")
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed, location + " Extended Graphic State Resource: Blend mode \"" + blendMode + "\" is not allowed in an extended graphic state in a " + documentType + " document."));
				}
				double alpha = graphicsStateResourceDictionary.GetNumberValue("/CA", 1);
				if (alpha < 1 || alpha > 1)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a " + documentType + " document."));
				}
				alpha = graphicsStateResourceDictionary.GetNumberValue("/ca", 1);
				if (alpha < 1 || alpha > 1)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a " + documentType + " document."));
				}
			}
		}

		/// <summary>
		/// Looks for device colour used as the alternate space of Separation and DeviceN colour
		/// spaces, then checks it against the output-intent flags. Only array definitions are
		/// examined, and the alternate is read from index 2 of the array, e.g. /DeviceCMYK in
		/// [/Separation /Spot /DeviceCMYK fn].
		/// </summary>
		private void CheckColorSpaces(PdfCosDictionary colorSpaceDictionary, string location, string documentType)
		{
			bool foundDeviceRgbColorSpace = false;
			bool foundDeviceCmykColorSpace = false;
			bool foundDeviceGrayColorSpace = false;
			string[] keysArray = colorSpaceDictionary.Keys;
			foreach (string key in keysArray)
			{
				PdfCosArray colorSpaceDefinition = colorSpaceDictionary.GetArrayValue(key, null);
				if (colorSpaceDefinition != null)
				{
					PdfCosName colorSpaceType = colorSpaceDefinition[0] as PdfCosName;
					if (colorSpaceType != null)
					{
						if (colorSpaceType.Value == "/Separation")
						{
							PdfCosName alternateColorSpace = colorSpaceDefinition[2] as PdfCosName;
							if (alternateColorSpace != null)
							{
								if (alternateColorSpace.Value == "/DeviceRGB") 
								{
									foundDeviceRgbColorSpace = true;
								}
								if (alternateColorSpace.Value == "/DeviceCMYK")
								{
									foundDeviceCmykColorSpace = true;
								}
							}
						}
						if (colorSpaceType.Value == "/DeviceN")
						{
							PdfCosName alternateColorSpace = colorSpaceDefinition[2] as PdfCosName;
							if (alternateColorSpace != null)
							{
								if (alternateColorSpace.Value == "/DeviceRGB")
								{
									foundDeviceRgbColorSpace = true;
								}
								if (alternateColorSpace.Value == "/DeviceCMYK")
								{
									foundDeviceCmykColorSpace = true;
								}
							}
						}
					}
				}
			}
			// RGB and CMYK alternates within one /ColorSpace dictionary are reported as a mix,
			// regardless of the output intents.
			if (foundDeviceRgbColorSpace)
			{
				if (foundDeviceCmykColorSpace)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, location + " ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a " + documentType + " document."));
				}
			}
			// RGB use needs the RGB output-intent flag, and CMYK use (checked below) needs the
			// CMYK flag. Example: a /DeviceN space with a /DeviceCMYK alternate, in a document
			// with only an RGB output intent, is reported as a CMYK mismatch.
			if (foundDeviceGrayColorSpace || foundDeviceRgbColorSpace)
			{
				if (!m_outputIntentKindRgb)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
				}
			}
			if (foundDeviceGrayColorSpace || foundDeviceCmykColorSpace)
			{
				if (!m_outputIntentKindCmyk)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
				}
			}
		}

		/// <summary>
		/// Tiling patterns (type 1, also assumed when /PatternType is missing) have their resources
		/// checked recursively. Shading patterns (type 2) have their /ExtGState and /Shading
		/// checked. Other pattern types are ignored.
		/// </summary>
		private void CheckPatterns(PdfCosDictionary patternDictionary, string location, bool execute, PdfAFormat activeFormat, string documentType)
		{
			string[] patternsArray = patternDictionary.Keys;
			foreach (string key in patternsArray)
			{
				PdfCosName matchingName = PdfNames.GetMatchingName(key);
				PdfCosDictionary pattern = patternDictionary[matchingName] as PdfCosDictionary;
				int patternType = pattern.GetIntValue("/PatternType", 1);
				switch (patternType)
				{
					case 1:
						PdfCosDictionary resources = pattern[PdfNames.Resources] as PdfCosDictionary;
						if (resources != null)
						{
							CheckResources(resources, location + " " + key + " Pattern Resource", execute, activeFormat, documentType);
						}
						break;
					case 2:
						PdfCosDictionary graphicsState = pattern[PdfNames.ExtGState] as PdfCosDictionary;
						if (graphicsState != null)
						{
							CheckGraphicsState(graphicsState, location + " " + key, activeFormat, documentType);
						}
						PdfCosDictionary shading = pattern[PdfNames.Shading] as PdfCosDictionary;
						if (shading != null)
						{
							CheckShading(shading, location + " " + key);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Checks every shading in a /Shading resource dictionary, labelled with its resource key.
		/// </summary>
		private void CheckShadings(PdfCosDictionary shadingDictionary, string location)
		{
			string[] shadingsArray = shadingDictionary.Keys;
			foreach (string key in shadingsArray)
			{
				PdfCosDictionary shading = shadingDictionary[key] as PdfCosDictionary;
				CheckShading(shading, location + " " + key);
			}
		}

		/// <summary>
		/// Compares the shading's /ColorSpace with the output-intent flags. /DeviceGray falls under
		/// both tests, so it passes only when both an RGB and a CMYK output intent exist; e.g. gray
		/// with only an RGB intent is reported as a CMYK mismatch. Any value other than these three
		/// names is not judged here.
		/// </summary>
		private void CheckShading(PdfCosDictionary shading, string location)
		{
			string colorSpace = shading.GetKeyValueAsString(PdfNames.ColorSpace, "");
			if (colorSpace == "/DeviceGray" || colorSpace == "/DeviceRGB")
			{
				if (!m_outputIntentKindRgb)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB."));
				}
			}
			if (colorSpace == "/DeviceGray" || colorSpace == "/DeviceCMYK")
			{
				if (!m_outputIntentKindCmyk)
				{
					m_currentExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK."));
				}
			}
		}

		/// <summary>
		/// Lists the action types rejected for document open actions and annotation actions. Other
		/// types such as /GoTo or /URI pass, as does an empty type.
		/// </summary>
		private bool IsForbiddenActionType(string actionType)
		{
			return actionType == "/Launch" || actionType == "/Sound" || actionType == "/Movie" || actionType == "/ResetForm" || actionType == "/ImportData" || actionType == "/JavaScript";
		}

		#endregion private methods
	}
}
