namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Specifies possible PDF/A format errors.
    /// </summary>
    public enum PdfAError
    {
        /// <summary>
        /// Invalid PDF/A document.
        /// </summary>
        InvalidPdfADocument = 0,
        /// <summary>
        /// File attachments are not allowed.
        /// </summary>
        DocumentAttachmentsAreNotAllowed = 1,
        /// <summary>
        /// Optional content is not allowed.
        /// </summary>
        OptionalContentIsNotAllowed = 2,
        /// <summary>
        /// Additional actions are not allowed for the document.
        /// </summary>
        DocumentAdditionalActionsAreNotAllowed = 3,
        /// <summary>
        /// Action type for document is not allowed.
        /// </summary>
        DocumentOpenActionTypeIsNotAllowed = 4,
        /// <summary>
        /// Document metadata is missing.
        /// </summary>
        DocumentMetadataIsMissing = 5,
        /// <summary>
        /// 'NeedAppearances' key inside the AcroForm dictionary is not allowed.
        /// </summary>
        DocumentAcroFormNeedAppearancesKeyIsNotAllowed = 6,
        /// <summary>
        /// Form field or annotation actions are not allowed.
        /// </summary>
        FieldWidgetActionIsNotAllowed = 7,
        /// <summary>
        /// Form field or annotation additional actions are not allowed.
        /// </summary>
        FieldWidgetAdditionalActionsAreNotAllowed = 8,
        /// <summary>
        /// Form field or annotation must have appearance.
        /// </summary>
        FieldWidgetAppearanceIsMissing = 9,
        /// <summary>
        /// Form field additional actions are not allowed.
        /// </summary>
        FieldAdditionalActionsAreNotAllowed = 10,
        /// <summary>
        /// Specified annotation type is not allowed.
        /// </summary>
        AnnotationTypeIsNotAllowed = 11,
        /// <summary>
        /// Annotation additional actions are not allowed.
        /// </summary>
        AnnotationAdditionalActionsAreNotAllowed = 12,
        /// <summary>
        /// Annotation opacity setting is not allowed.
        /// </summary>
        AnnotationOpacityIsNotAllowed = 13,
        /// <summary>
        /// Specified annotation is missing 'Flags' (F) key in the annotation dictionary.
        /// </summary>
        AnnotationFKeyIsMissing = 14,
        /// <summary>
        /// Annotation must be visible.
        /// </summary>
        AnnotationIsNotVisible = 15,
        /// <summary>
        /// Annotation is hidden.
        /// </summary>
        AnnotationIsHidden = 16,
        /// <summary>
        /// Annotation must be printable.
        /// </summary>
        AnnotationIsNotPrintable = 17,
        /// <summary>
        /// Text annotation can be zoomed.
        /// </summary>
        TextAnnotationCanBeZoomed = 18,
        /// <summary>
        /// Text annotation can be rotated.
        /// </summary>
        TextAnnotationCanBeRotated = 19,
        /// <summary>
        /// Color for annotation is not RGB.
        /// </summary>
        AnnotationColorIsNotRgb = 20,
        /// <summary>
        /// Interior color for annotation is not RGB.
        /// </summary>
        AnnotationInteriorColorIsNotRgb = 21,
        /// <summary>
        /// Normal appearance for annotation must be specified.
        /// </summary>
        AnnotationNormalAppearanceIsMissing = 22,
        /// <summary>
        /// Annotation appearance entries and 'AS' key is not allowed.
        /// </summary>
        AnnotationAppearancesAreNotAllowed = 23,
        /// <summary>
        /// Form Field or Annotation appearance is invalid because it is not a valid PDF/A XObject.
        /// </summary>
        AnnotationAppearanceIsInvalid = 24,
        /// <summary>
        /// Annotation additional action type is not allowed.
        /// </summary>
        AnnotationActionTypeIsNotAllowed = 25,
        /// <summary>
        /// XObject 'SMask' (soft mask) is not allowed.
        /// </summary>
        XObjectSoftMaskIsNotAllowed = 26,
        /// <summary>
        /// XObject transparency group is not allowed.
        /// </summary>
        XObjectTransparencyGroupIsNotAllowed = 27,
        /// <summary>
        /// ExtGState dictionary 'SMask' (soft mask) is not allowed.
        /// </summary>
        ExtendedGraphicStateSoftMaskIsNotAllowed = 28,
        /// <summary>
        /// ExtGState dictionary 'BM' (blending mode) is not allowed.
        /// </summary>
        ExtendedGraphicStateBlendModeIsNotAllowed = 29,
        /// <summary>
        /// ExtGState dictionary 'CA' or 'ca' (alpha) is not allowed.
        /// </summary>
        ExtendedGraphicStateAlphaChannelIsNotAllowed = 30,
        /// <summary>
        /// ExtGState dictionary 'TR' is not allowed.
        /// </summary>
        ExtendedGraphicStateTRKeyIsNotAllowed = 31,
        /// <summary>
        /// ExtGState dictionary 'TR2' is not allowed.
        /// </summary>
        ExtendedGraphicStateTR2KeyIsNotAllowed = 32,
        /// <summary>
        /// ExtGState dictionary 'RI' is not allowed.
        /// </summary>
        ExtendedGraphicStateRenderingIntentIsNotAllowed = 33,
        /// <summary>
        /// Image 'Alternates' key is not allowed.
        /// </summary>
        ImageAlternatesKeyIsNotAllowed = 34,
        /// <summary>
        /// Image 'OPI' key is not allowed.
        /// </summary>
        ImageOPIKeyIsNotAllowed = 35,
        /// <summary>
        /// Image 'Interpolate' key is not allowed.
        /// </summary>
        ImageInterpolateKeyIsNotAllowed = 36,
        /// <summary>
        /// Image 'Intent' key is not allowed.
        /// </summary>
        ImageRenderingIntentIsNotAllowed = 37,
        /// <summary>
        /// XObject 'OPI' key is not allowed.
        /// </summary>
        XObjectOPIKeyIsNotAllowed = 38,
        /// <summary>
        /// XObject 'Subtype2' key is not allowed.
        /// </summary>
        XObjectSubtype2KeyIsNotAllowed = 39,
        /// <summary>
        /// XObject 'PS' key is not allowed.
        /// </summary>
        XObjectPSKeyIsNotAllowed = 40,
        /// <summary>
        /// XObject 'Ref' key is not allowed.
        /// </summary>
        XObjectRefKeyIsNotAllowed = 41,
        /// <summary>
        /// PostScript form XObject is not allowed.
        /// </summary>
        PostScriptFormXObjectIsNotAllowed = 42,
        /// <summary>
        /// Standard PDF font is not allowed in the document.
        /// </summary>
        StandardPdfFontIsNotAllowed = 43,
        /// <summary>
        /// All embedded Type1 fonts must have FontFile, FontFile2 or FontFile3 entries in their font descriptors.
        /// </summary>
        Type1FontIsNotEmbedded = 44,
        /// <summary>
        /// All embedded TrueType fonts must have FontFile, FontFile2 or FontFile3 entries in their font descriptors.
        /// </summary>
        TrueTypeFontIsNotEmbedded = 45,
        /// <summary>
        /// All embedded CIDFontType0 or CIDFontType2 fonts must have FontFile, FontFile2 or FontFile3 entries inside their CIDFont font descriptor dictionary.
        /// </summary>
        Type0FontIsNotEmbedded = 46,
        /// <summary>
        /// RGB and CMYK color mix is not allowed.
        /// </summary>
        RgbCmykMixIsNotAllowed = 47,
        /// <summary>
        /// Document content RGB color is not compatible with document named output intent RGB profile.
        /// </summary>
        RgbOutputProfileDoesNotMatchDocumentContent = 48,
        /// <summary>
        /// Document content CMYK color is not compatible with document named output intent CMYK profile.
        /// </summary>
        CmykOutputProfileDoesNotMatchDocumentContent = 49,

        // Other names the callers use.
        AnnotationSubtypeIsNotAllowed = AnnotationTypeIsNotAllowed,
        AnnotationFlagIsMissing = AnnotationFKeyIsMissing,
        AnnotationInvisibleFlagIsNotAllowed = AnnotationIsNotVisible,
        AnnotationHiddenFlagIsNotAllowed = AnnotationIsHidden,
        AnnotationNoViewFlagIsNotAllowed = AnnotationIsNotVisible,
        AnnotationNoZoomFlagIsNotValid = TextAnnotationCanBeZoomed,
        AnnotationNoRotateFlagIsNotValid = TextAnnotationCanBeRotated,
        AnnotationPaintingColorIsNotValid = AnnotationColorIsNotRgb,
        AnnotationInteriorColorIsNotValid = AnnotationInteriorColorIsNotRgb,
        AnnotationApNEntryIsMissing = AnnotationNormalAppearanceIsMissing,
        AnnotationApRDEntryIsNotAllowed = AnnotationAppearancesAreNotAllowed,
        AnnotationApNIsValidAppearance = AnnotationAppearanceIsInvalid,
        WidgetActionEntryIsNotAllowed = FieldWidgetActionIsNotAllowed,
        WidgetApEntryIsMissing = FieldWidgetAppearanceIsMissing,
        WidgetAAEntryIsNotAllowed = FieldWidgetAdditionalActionsAreNotAllowed,
        PsXObjectNotAllowed = PostScriptFormXObjectIsNotAllowed,
    }
}
