using System;
using System.Collections.Generic;
using System.Resources;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core; 
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the base class for all PDF annotation types.
    /// </summary>
    public class PdfAnnotation
    {
        /// <summary>
        /// Allocate a small buffer to be reused to store transformation matrices or other double items without reallocating.
        /// </summary>
        protected double[] doubleBuffer = new double[32];

        protected PdfAnnotationType annotationType = PdfAnnotationType.Unknown;

        /// <summary>
        /// The PdfCosDictionary being wrapped by the current <see cref="PdfAnnotation"/>.
        /// </summary>
        private PdfCosDictionary annotationDictionary;
        private PdfAction mouseEnterAction;
        private PdfAction mouseLeaveAction;
        private PdfAction mouseDownAction;
        private PdfAction mouseUpAction;
        private PdfAction pageOpenAction;
        private PdfAction pageCloseAction;
        private PdfAction pageVisibleAction;
        private PdfAction pageInvisibleAction;

        /// <summary>
        /// A reference to the <see cref="Mivoza.Pdf.PdfPage"/> object to which the current annotation belongs.
        /// </summary>
        protected PdfPage page;
        /// <summary>
        /// Holds the location and size of the annotation.
        /// </summary>
        protected PdfVisualRectangle visualRectangle;
        protected PdfAnnotationAppearance appearance;
        /// <summary>
        /// Determines whether to use an automatically generated or a customized appearance stream 
        /// for the current form field when flattening it. 
        /// </summary>
        protected bool isStandardAppearance = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PdfAnnotation"/> class.
        /// </summary>
        protected PdfAnnotation()
        {
            // New annotations default to /F 4 (Print), a fresh GUID /NM, the current time in /M,
            // and a 1x1 /Rect.
            this.annotationDictionary = new PdfCosDictionaryContainer();
            this.annotationDictionary[PdfNames.Type] = PdfNames.Annot;
            this.annotationDictionary[PdfNames.F] = new PdfCosNumber(4);
            this.annotationDictionary[PdfNames.M] = new PdfCosString(PdfStrings.FormatDate(System.DateTime.Now));
            this.annotationDictionary[PdfNames.NM] = new PdfCosString(System.Guid.NewGuid().ToString("D"));
            this.annotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

            this.visualRectangle = new PdfVisualRectangle(0, 0, 1, 1);
            this.annotationType = PdfAnnotationType.Unknown;
            this.CreationDate = System.DateTime.Now;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PdfAnnotation"/> class with specific PdfCosDictionary.
        /// </summary>
        /// <param name="annotationDictionary">Specifies a the PdfCosDictionary to initialize the annotation with.</param>
        internal PdfAnnotation(PdfCosDictionary annotationDictionary)
        {
            this.annotationDictionary = annotationDictionary;
            this.annotationType = PdfAnnotationType.Unknown;

            // The appearance and actions are loaded from the given dictionary; both are virtual,
            // so a subclass override runs before the subclass constructor body.
            this.doubleBuffer = new double[32];
            this.LoadAppearance();
            this.LoadActions();
        }

        #region PdfAnnotation Members
        /// <summary>
        /// Gets the annotation type.
        /// </summary>
        public PdfAnnotationType Type
        {
            get
            {
                return this.annotationType;
            }
        }

        /// <summary>
        /// Gets or sets the annotation internal PdfCosDictionary.
        /// </summary>
        /// <remarks>
        /// <para>Generally this should not be used, but it is provided for limited scenarios that requires accessing some functionality not explicitly exposed by the public APIs. 
        /// Inappropriate use of this property can lead to unpredictable results, including corrupt and unreadable PDF content.</para>
        /// </remarks>
        internal PdfCosDictionary AnnotationDictionary
        {
            get
            {
                return this.annotationDictionary;
            }
            set
            {
                this.annotationDictionary = value;
            }
        }
        /// <summary>
        /// Gets the internal PdfCosObject of the annotation. 
        /// </summary>
        /// <remarks>
        /// <para>This method is provided for limited scenarios that requires accessing functionality that is not exposed by the public APIs. 
        /// Generally this should not be used, however inappropriate use of this method can lead to unpredictable results, including corrupt and unreadable PDF content.</para>
        /// </remarks>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return this.annotationDictionary;
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the mouse enters the annotation region. 
        /// </summary>
        public PdfAction MouseEnter
        {
            get
            {
                return this.mouseEnterAction;
            }
            set
            {
                this.mouseEnterAction = value;
                this.SetAdditionalAction("/E", this.mouseEnterAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the mouse exits the annotation region. 
        /// </summary>
        public PdfAction MouseLeave
        {
            get
            {
                return this.mouseLeaveAction;
            }
            set
            {
                this.mouseLeaveAction = value;
                this.SetAdditionalAction("/X", this.mouseLeaveAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the mouse down inside the annotation region. 
        /// </summary>
        public PdfAction MouseDown
        {
            get
            {
                return this.mouseDownAction;
            }
            set
            {
                this.mouseDownAction = value;
                this.SetAdditionalAction("/D", this.mouseDownAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the mouse up inside the annotation region.
        /// </summary>
        public PdfAction MouseUp
        {
            get
            {
                return this.mouseUpAction;
            }
            set
            {
                this.mouseUpAction = value;
                this.SetAdditionalAction("/U", this.mouseUpAction);
                // Setting MouseUp also removes /A, because LoadActions loads /A into
                // mouseUpAction; without this a stale /A could still fire on release.
                this.annotationDictionary[PdfNames.A] = null;
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the page containing the annotation is opened.
        /// </summary>
        public PdfAction PageOpen
        {
            get
            {
                return this.pageOpenAction;
            }
            set
            {
                this.pageOpenAction = value;
                this.SetAdditionalAction("/PO", this.pageOpenAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the page containing the annotation is closed.
        /// </summary>
        public PdfAction PageClose
        {
            get
            {
                return this.pageCloseAction;
            }
            set
            {
                this.pageCloseAction = value;
                this.SetAdditionalAction("/PC", this.pageCloseAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the annotation is displayed or bacomes visible in a page.
        /// </summary>
        public PdfAction PageVisible
        {
            get
            {
                return this.pageVisibleAction;
            }
            set
            {
                this.pageVisibleAction = value;
                this.SetAdditionalAction("/PV", this.pageVisibleAction);
            }
        }
        /// <summary>
        /// Gets or sets a PdfAction object that is performed when the annotation is not visible in a page.
        /// </summary>
        public PdfAction PageInvisible
        {
            get
            {
                return this.pageInvisibleAction;
            }
            set
            {
                this.pageInvisibleAction = value;
                this.SetAdditionalAction("/PI", this.pageInvisibleAction);
            }
        }
        /// <summary>
        /// Gets or sets a reference to the <see cref="Mivoza.Pdf.PdfPage"/> object to which the current annotation belongs.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return this.page;
            }
            internal set
            {
                this.page = value;
                if (this.page != null)
                {
                    if (this.visualRectangle != null)
                    {
                        // The dictionary /Rect is recomputed from the visual rectangle whenever
                        // the page is attached, because the mapping depends on the page.
                        this.StandardRectangle = PageGeometry.ToStandardRectangle(this.visualRectangle, this.page);
                    }
                    // Page rotation is copied only when the annotation has no rotation of its own
                    // and the dictionary has no "/P" entry.
                    if (this.Rotation == 0 && this.page.Rotation != 0)
                    {
                        if (this.annotationDictionary["/P"] == null)
                        {
                            this.Rotation = this.page.Rotation;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the clockwise rotation of the annotation in relation to the page in which it is defined. 
        /// </summary>
        /// <remarks>
        /// <para>The rotation should be a multiple of value 90 degrees current. </para>
        /// </remarks>
        public virtual int Rotation
        {
            get
            {
                // A negative /Rotate is normalized into 0..359; for example -90 reads as 270.
                int tempInt = this.annotationDictionary.GetIntValue("/Rotate", 0);
                if (tempInt < 0)
                {
                    tempInt = (360 + tempInt);
                }
                return tempInt;
            }
            set
            {
                // Only 0, 90, 180 and 270 are accepted; anything else, including -90 or 360,
                // throws.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        this.annotationDictionary[PdfNames.Rotate] = new PdfCosNumber(value);
                        // The appearance gets the same rotation so that it stays consistent with
                        // /Rotate.
                        if (this.appearance != null)
                        {
                            this.appearance.Rotation = value;
                        }
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException("Rotation");
                }
            }
        }
        /// <summary>
        /// Gets or sets the annotation unique identifier string. Setting it to null removes the identifier.
        /// </summary>
        public string ID
        {
            get
            {
                return this.annotationDictionary.GetKeyValueAsString(PdfNames.NM, "");
            }
            set
            {
                if (value != null)
                {
                    this.annotationDictionary[PdfNames.NM] = new PdfCosString(value);
                }
                else
                {
                    this.annotationDictionary[PdfNames.NM] = null;
                }
            }
        }
        /// <summary>
        /// Gets or sets the text associated with the annotation. The text will be shown in the bubble when the mouse pointer hovers over the annotation.
        /// </summary>
        public virtual string Contents
        {
            get
            {
                return this.annotationDictionary.GetStringValue("/Contents", "");
            }
            set
            {
                // The value is compared with the current text so an unchanged value does not
                // rewrite the entry; a null value that differs is still stored as a PdfCosString.
                if (value != this.Contents)
                {
                    this.annotationDictionary[PdfNames.Contents] = new PdfCosString(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets the date and time that annotation was created. 
        /// </summary>
        public System.DateTime CreationDate
        {
            get
            {
                String creationDateString = this.annotationDictionary.GetStringValue("/CreationDate", "");
                return PdfStrings.ParseDate(creationDateString);
            }
            set
            {
                // Nothing is written when the value equals what is read back from /CreationDate.
                if (value != this.CreationDate)
                {
                    this.annotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfStrings.FormatDate(value));
                }
            }
        }
        /// <summary>
        /// Gets or sets the date and time that annotation was last modified.
        /// </summary>
        public System.DateTime ModifiedDate
        {
            get
            {
                String modifyDateString = this.annotationDictionary.GetStringValue("/M", "");
                return PdfStrings.ParseDate(modifyDateString);
            }
            set
            {
                if (value != this.ModifiedDate)
                {
                    this.annotationDictionary[PdfNames.M] = new PdfCosString(PdfStrings.FormatDate(value));
                }
            }
        }
        /// <summary>
        /// Gets or sets the Invisible flag of the annotation.
        /// </summary>
        public bool Invisible
        {
            get
            {
                return this.GetFlag(0x00000001);
            }
            set
            {
                this.SetFlag(0x00000001, value);
            }
        }
        /// <summary>
        /// Gets or sets whether to not display the annotation on the screen or allow it to respond to user input.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return this.GetFlag(0x00000002);
            }
            set
            {
                this.SetFlag(0x00000002, value);
            }
        }
        /// <summary>
        /// Indicates whether to print the annotation when the page is printed. 
        /// </summary>
        public bool Print
        {
            get
            {
                return this.GetFlag(0x00000004);
            }
            set
            {
                this.SetFlag(0x00000004, value);
            }
        }
        /// <summary>
        /// Gets or sets the NoZoom flag of the annotation.
        /// </summary>
        public bool NoZoom
        {
            get
            {
                return this.GetFlag(0x00000008);
            }
            set
            {
                this.SetFlag(0x00000008, value);
            }
        }
        /// <summary>
        /// Gets or sets the NoRotate flag of the annotation.
        /// </summary>
        public bool NoRotate
        {
            get
            {
                return this.GetFlag(0x00000010);
            }
            set
            {
                this.SetFlag(0x00000010, value);
            }
        }
        /// <summary>
        /// Gets or sets whether to not display the annotation on the screen.
        /// </summary>
        public bool NoView
        {
            get
            {
                return this.GetFlag(0x00000020);
            }
            set
            {
                this.SetFlag(0x00000020, value);
            }
        }
        /// <summary>
        /// Gets or sets whether the annotation is read only, so it cannot be edited or deleted. 
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.GetFlag(0x00000040);
            }
            set
            {
                this.SetFlag(0x00000040, value);
            }
        }
        /// <summary>
        /// Gets or sets whether the annotation is locked, so it cannot be edited, hidden or deleted.
        /// </summary>
        public bool Locked
        {
            get
            {
                return this.GetFlag(0x00000080);
            }
            set
            {
                this.SetFlag(0x00000080, value);
            }
        }
        /// <summary>
        /// Gets or sets whether the view of the annotation is toggled on when NoView flag is set, and toggled off when NoView is not set.
        /// </summary>
        public bool ToggleNoView
        {
            get
            {
                return this.GetFlag(0x00000100);
            }
            set
            {
                this.SetFlag(0x00000100, value);
            }
        }
        /// <summary>
        /// Gets or sets whether the contents of the annotation are locked.
        /// </summary>
        public bool LockedContents
        {
            get
            {
                return this.GetFlag(0x00000200);
            }
            set
            {
                this.SetFlag(0x00000200, value);
            }
        }

        /// <summary>
        /// Gets or sets a rectangle in the underlying page where the annotation was originally specified to be displayed at the time it was created. 
        /// The location and size of the annotation may be different to what is set through the VisualRectangle property.
        /// </summary>
        internal virtual PdfStandardRectangle StandardRectangle
        {
            get
            {
                PdfStandardRectangle tempRect = null;
                PdfCosArray rectArray = this.annotationDictionary[PdfNames.Rect] as PdfCosArray;
                if (rectArray != null)
                {
                    tempRect = new PdfStandardRectangle(rectArray);
                }
                return tempRect;
            }
            set
            {
                // A null rectangle throws; the /Rect entry can never be cleared through this
                // setter.
                if (value == null)
                {
                    throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
                }

                // The corners are swapped in place on the caller's rectangle so that the
                // lower-left is never greater than the upper-right; for example, LLX 50 and URX 10
                // become 10 and 50.
                if (value.LLX > value.URX)
                {
                    double temp = value.LLX;
                    value.LLX = value.URX;
                    value.URX = temp;
                }
                if (value.LLY > value.URY)
                {
                    double temp = value.LLY;
                    value.LLY = value.URY;
                    value.URY = temp;
                }

                this.annotationDictionary[PdfNames.Rect] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets a rectangle for the visual location of the annotation on the page. 
        /// </summary>
        public virtual PdfVisualRectangle VisualRectangle
        {
            get
            {
                // When no page is attached, the cached visual rectangle is returned, because
                // page-relative mapping needs the page.
                if (this.page == null)
                {
                    return this.visualRectangle;
                }

                return PageGeometry.ToVisualRectangle(this.StandardRectangle, this.Page);
            }
            set
            {
                this.visualRectangle = value;
                if (this.page != null)
                {
                    this.StandardRectangle = PageGeometry.ToStandardRectangle(value, this.page);
                }
            }
        }

        /// <summary>
        /// Gets or sets a normal PdfAnnotationAppearance of the current annotation.
        /// </summary>
        /// <remarks>
        /// Setting this property to null will cause the annotation to be drawn using auto generated appearance.
        /// </remarks>
        public virtual PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return this.appearance;
            }
            set
            {
                // Assigning the same instance again does nothing, so isStandardAppearance is not
                // reset.
                if (this.appearance != value)
                {
                    this.appearance = value;
                    if (this.appearance != null)
                    {
                        // A new /AP holding only /N is built, so any existing /R or /D appearances
                        // are dropped.
                        PdfCosDictionary tempDictionary = new PdfCosDictionary();
                        tempDictionary[PdfNames.N] = this.appearance.ContentStreamContainer;
                        this.annotationDictionary[PdfNames.AP] = tempDictionary;

                        // Once a custom appearance has been assigned, this flag stays false even
                        // if the appearance is later set to null.
                        this.isStandardAppearance = false;
                    }
                    else
                    {
                        this.annotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Burns the annotation into the appropriate pdf page content.                 
        /// </summary>
        public virtual void Flatten()
        {
            PdfCosStream layerStream = null;
            bool isNewLayer = true;
            // Flatten needs Page set and a page /Contents stored as an array; the stream type is
            // read from each element.
            PdfCosArray pageContents = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            for (int i = 0; i < pageContents.Length; i++)
            {
                PdfCosStream stream = pageContents[i] as PdfCosStream;
                // Annotations are drawn into one shared layer stream per page, so repeated
                // flattening appends to that stream instead of adding new streams.
                if (stream.GetStringValue("/XFSPDF:Type", "") == "/AnnotationsLayer")
                {
                    layerStream = stream;
                    isNewLayer = false;
                }
            }
            if (layerStream == null)
            {
                layerStream = new PdfCosStream();
                layerStream["/XFSPDF:Type"] = new PdfCosName("/AnnotationsLayer");
                layerStream.InternalStream = new PdfBlockStream();
            }

            this.DrawAppearance(layerStream.InternalStream);
            
            // The annotation is removed from the page after it is drawn into the content, so it is
            // not shown twice.
            this.Page.Annotations.Remove(this);

            // Only a newly created layer is appended; a found layer is already part of /Contents.
            if (isNewLayer)
            {
                pageContents.Add(layerStream);
            }
        }

        /// <summary>
        /// Creates a default appearance for the annotation if one does not already exist.
        /// </summary>
        /// <param name="overrideExisting">Specifies whether to override the existing annotation appearance.</param>
        public void CreateAppearance(bool overrideExisting)
        {
            // The appearance is regenerated only when /AP is absent or not a dictionary, unless
            // overrideExisting is set.
            if (this.annotationDictionary[PdfNames.AP] as PdfCosDictionary == null || overrideExisting)
            {
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Factory method that creates a PdfAnnotation of the matching type for the given annotation dictionary.
        /// </summary>
        internal static PdfAnnotation CreateFromDictionary(PdfCosDictionary annotationDictionary)
        {
            PdfAnnotation tempAnnot = null;
            string subtype = annotationDictionary.GetStringValue("/Subtype", "");

            if (subtype == "/Text")
            {
                tempAnnot = new PdfTextAnnotation(annotationDictionary);
            }
            else if (subtype == "/Stamp")
            {
                tempAnnot = new PdfRubberStampAnnotation(annotationDictionary);
            }
            else if (subtype == "/FileAttachment")
            {
                tempAnnot = new PdfFileAttachmentAnnotation(annotationDictionary);
            }
            else if (subtype == "/Circle")
            {
                tempAnnot = new PdfCircleAnnotation(annotationDictionary);
            }
            else if (subtype == "/Square")
            {
                tempAnnot = new PdfSquareAnnotation(annotationDictionary);
            }
            else if (subtype == "/Ink")
            {
                tempAnnot = new PdfInkAnnotation(annotationDictionary);
            }
            else if (subtype == "/Line")
            {
                tempAnnot = new PdfLineAnnotation(annotationDictionary);
            }
            else if (subtype == "/Link")
            {
                tempAnnot = new PdfLinkAnnotation(annotationDictionary);
            }
            else if (subtype == "/Highlight")
            {
                tempAnnot = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subtype == "/Underline")
            {
                tempAnnot = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subtype == "/StrikeOut")
            {
                tempAnnot = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subtype == "/Squiggly")
            {
                tempAnnot = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subtype == "/FreeText")
            {
                tempAnnot = new PdfFreeTextAnnotation(annotationDictionary);
            }
            else if (subtype == "/Screen")
            {
                tempAnnot = new PdfScreenAnnotation(annotationDictionary);
            }
            else if (subtype == "/Sound")
            {
                tempAnnot = new PdfSoundAnnotation(annotationDictionary);
            }
            else if (subtype == "/RichMedia")
            {
                tempAnnot = new PdfRichMediaAnnotation(annotationDictionary);
            }
            else if (subtype == "/Polygon")
            {
                tempAnnot = new PdfPolygonAnnotation(annotationDictionary);
            }
            else if (subtype == "/PolyLine")
            {
                tempAnnot = new PdfPolylineAnnotation(annotationDictionary);
            }
            else if (subtype == "/3D")
            {
                tempAnnot = new Pdf3DAnnotation(annotationDictionary);
            }
            else if (subtype == "/Redact")
            {
                tempAnnot = new PdfRedactionAnnotation(annotationDictionary);
            }
            else
            {
                // Unknown or missing subtypes fall back to the base type, so the factory never
                // returns null.
                tempAnnot = new PdfAnnotation(annotationDictionary);
            }
            return tempAnnot;
        }

        /// <summary>
        /// Gets the normal appearance stream of the annotation, creating the appearance if none exists.
        /// </summary>
        internal virtual PdfCosStream GetNormalAppearance()
        {
            PdfCosStream typeWriter = null;
            PdfCosDictionary value = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            // If no appearance exists, one is generated and /AP is read again; the base
            // CreateAppearanceStream does nothing, so the result may still be null.
            if (value == null)
            {
                this.CreateAppearanceStream();
                value = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            }

            if (value != null)
            {
                PdfCosDictionary normalAp = value[PdfNames.N] as PdfCosDictionary;
                String stateKeyName = this.annotationDictionary.GetStringValue("/AS", "");

                // For an appearance keyed by state, /AS selects the sub-entry; if it is missing,
                // the cast yields null and no stream is returned.
                if (stateKeyName != "" && normalAp != null)
                {
                    normalAp = normalAp[stateKeyName] as PdfCosDictionary;
                }
                typeWriter = normalAp as PdfCosStream;
            }
            return typeWriter;
        }

        /// <summary>
        /// Creates appearance stream for the annotation if none exist.
        /// </summary>
        internal virtual void CreateAppearanceStream()
        {
        }

        internal virtual void LoadAppearance()
        {
            PdfCosDictionary value = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (value != null)
            {
                // Only a plain /N stream becomes the appearance object; a state dictionary under
                // /N is left unwrapped.
                PdfCosStream normalAp = value[PdfNames.N] as PdfCosStream;
                if (normalAp != null)
                {
                    this.appearance = new PdfAnnotationAppearance(normalAp);
                    normalAp.IsModified = false;
                }
            }
        }

        internal virtual void LoadActions()
        {
            PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aaDictionary != null)
            {
                this.InitAdditionalAction(aaDictionary, "/E", ref this.mouseEnterAction);
                this.InitAdditionalAction(aaDictionary, "/X", ref this.mouseLeaveAction);
                this.InitAdditionalAction(aaDictionary, "/D", ref this.mouseDownAction);
                this.InitAdditionalAction(aaDictionary, "/U", ref this.mouseUpAction);
                this.InitAdditionalAction(aaDictionary, "/PO", ref this.pageOpenAction);
                this.InitAdditionalAction(aaDictionary, "/PC", ref this.pageCloseAction);
                this.InitAdditionalAction(aaDictionary, "/PV", ref this.pageVisibleAction);
                this.InitAdditionalAction(aaDictionary, "/PI", ref this.pageInvisibleAction);
            }
            // /A is read after /AA, so when both are present the /A action replaces the one loaded
            // from /AA "/U" in mouseUpAction.
            PdfCosDictionary tempDictionary = this.annotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (tempDictionary != null)
            {
                this.mouseUpAction = PdfAction.CreateAction(tempDictionary);
            }
        }

        protected void InitAdditionalAction(PdfCosDictionary aaDictionary, String actionKey, ref PdfAction action)
        {
            PdfCosDictionary cosAction = aaDictionary[actionKey] as PdfCosDictionary;
            if (cosAction != null)
            {
                action = PdfAction.CreateAction(cosAction);
            }
        }

        internal void SetAdditionalAction(string actionKey, PdfAction action)
        {
            if (action != null)
            {
                PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary == null)
                {
                    aaDictionary = new PdfCosDictionary();
                    this.annotationDictionary[PdfNames.AA] = aaDictionary;
                }
                aaDictionary[actionKey] = action.CosAction;
            }
            else
            {
                PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary != null)
                {
                    aaDictionary[actionKey] = null;

                    if (aaDictionary.Count == 0)
                    {
                        this.annotationDictionary[PdfNames.AA] = null;
                    }
                }
            }
        }

        internal void DrawAppearance(System.IO.Stream contentStream)
        {
            // The appearance XObject is fitted into the /Rect box. Zero width or height, or no
            // appearance stream, writes nothing.
            PdfStandardRectangle activeRect = this.StandardRectangle;
            double offsetX = System.Math.Min(activeRect.LLX, activeRect.URX);
            double offsetY = System.Math.Min(activeRect.LLY, activeRect.URY);
            double width = activeRect.Width;
            double height = activeRect.Height;
            PdfCosStream tempStream = this.GetNormalAppearance();
            if (tempStream != null && width > 0 && height > 0)
            {
                double[] matrixArray = null;
                PdfMatrix matrix = new PdfMatrix();
                PdfCosArray matrixArr = tempStream[PdfNames.Matrix] as PdfCosArray;
                if (matrixArr != null)
                {
                    matrixArray = matrixArr.ToDoubleArray();
                    matrix = new PdfMatrix(matrixArray[0], matrixArray[1], matrixArray[2], matrixArray[3], matrixArray[4], matrixArray[5]);
                }

                PdfCosArray rectArr = tempStream[PdfNames.BBox] as PdfCosArray;
                if (rectArr == null)
                {
                    // A missing /BBox is written back into the appearance stream as a unit box, so
                    // the XObject stays valid when it is drawn.
                    rectArr = new PdfCosArray(new double[] { 0, 0, 1, 1 });
                    tempStream[PdfNames.BBox] = rectArr;
                }
                double[] rectArray = rectArr.ToDoubleArray();

                // The bounding box is transformed by /Matrix first, so the scale maps what the
                // form actually draws onto the rectangle.
                rectArray = matrix.TransformRectangle(rectArray[0], rectArray[1], rectArray[2], rectArray[3]);

                // A degenerate box gives a scale of 0 instead of dividing by zero. Example: a box
                // from 0 to 50 and a width of 100 give scaleX 2.
                double scaleX = rectArray[2] == rectArray[0] ? 0 : width / (rectArray[2] - rectArray[0]);
                double scaleY = rectArray[3] == rectArray[1] ? 0 : height / (rectArray[3] - rectArray[1]);
                double translateX = offsetX - scaleX * rectArray[0];
                double translateY = offsetY - scaleY * rectArray[1];

                // Drawing is appended after the existing layer content.
                contentStream.Seek(0, System.IO.SeekOrigin.End);

                // The q/Q pair isolates the clip and cm, so later page content is not affected.
                PdfTokenWriter.WriteText(contentStream, " q\n");
                PdfTokenWriter.WriteNumbers(contentStream, new double[] { offsetX, offsetY, width, height });
                PdfTokenWriter.WriteText(contentStream, " re W n\n");
                PdfTokenWriter.WriteNumbers(contentStream, new double[] { scaleX, 0, 0, scaleY, translateX, translateY });
                PdfTokenWriter.WriteText(contentStream, " cm\n");

                // A fresh GUID name avoids clashing with existing /XObject resource names on the
                // page.
                string name = "/" + Guid.NewGuid().ToString().ToUpper();
                PdfTokenWriter.WriteText(contentStream, name + " Do\n");

                PdfTokenWriter.WriteText(contentStream, " Q\n");

                // Missing /Resources and /XObject dictionaries are created so that the Do operator
                // resolves.
                PdfCosDictionary pageResources = this.Page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if (pageResources == null)
                {
                    pageResources = new PdfCosDictionary();
                    this.Page.ContentStreamContainer[PdfNames.Resources] = pageResources;
                }
                PdfCosDictionary pageResourcesXObject = pageResources[PdfNames.XObject] as PdfCosDictionary;
                if (pageResourcesXObject == null)
                {
                    pageResourcesXObject = new PdfCosDictionary();
                    pageResources[PdfNames.XObject] = pageResourcesXObject;
                }
                pageResourcesXObject[name] = tempStream;
            }
        }

        internal void EmbedAppearanceFonts()
        {
            PdfCosDictionary value = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (value != null)
            {
                foreach (string key in value.Keys)
                {
                    // Each /AP entry (N, R, D) is inspected; a /Form stream has its resources
                    // handled directly, and a state dictionary is handled per state.
                    PdfCosName cosName = PdfNames.GetMatchingName(key);
                    PdfCosDictionary cosDic = value[cosName] as PdfCosDictionary;

                    if (cosDic != null)
                    {
                        this.ProcessAppearanceResources(cosDic);
                    }

                }
            }
        }

        /// <summary>
        /// Get the flip translate transform matrix.
        /// </summary>
        internal PdfCosArray GetFlipTransformMatrix()
        {
            // With rotation 0 or any other value, the identity matrix is returned. The negative
            // cases cannot come from Rotation, which never returns a negative value.
            PdfCosArray translate = new PdfCosArray(new double[] { 1, 0, 0, 1, 0, 0 });
            switch (this.Rotation)
            {
                case 90:
                case -270:
                    // A rotation of 90 shifts by the rectangle width so that the rotated content
                    // stays in the positive quadrant; for a width of 100, the result is [0 1 -1 0
                    // 100 0].
                    translate = new PdfCosArray(new double[] { 0, 1, -1, 0, this.StandardRectangle.Width, 0 });
                    break;
                case 180:
                case -180:
                    translate = new PdfCosArray(new double[] { -1, 0, 0, -1, this.StandardRectangle.Width, this.StandardRectangle.Height });
                    break;
                case 270:
                case -90:
                    translate = new PdfCosArray(new double[] { 0, -1, 1, 0, 0, this.StandardRectangle.Height });
                    break;
            }
            return translate;
        }

        private void ProcessAppearanceResources(PdfCosDictionary appearanceEntry)
        {            
            String subType = appearanceEntry.GetKeyValueAsString(PdfNames.Subtype, "");
            if (subType == "/Form")
            {
                PdfCosDictionary resources = appearanceEntry[PdfNames.Resources] as PdfCosDictionary;
                if (resources != null)
                {
                    PageGeometry.EmbedPendingFonts(resources);
                }
                return;
            }
            else
            {
                string[] keys = appearanceEntry.Keys;
                PdfCosName key = null;
                for (int i = 0; i < keys.Length; i++)
                {
                    key = PdfNames.GetMatchingName(keys[i]);
                    PdfCosDictionary formXobj = appearanceEntry[key] as PdfCosDictionary;
                    if (formXobj != null)
                    {
                        PdfCosDictionary resources = formXobj[PdfNames.Resources] as PdfCosDictionary;
                        if (resources != null)
                        {
                            PageGeometry.EmbedPendingFonts(resources);
                        }
                    }
                }
            }
        }

        private bool GetFlag(int flag)
        {
            int flags = 0;
            PdfCosNumber valueNumber = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
            if (valueNumber != null)
            {
                flags = (int)valueNumber.Value;
            }
            // The whole mask must be set; a missing /F counts as 0, so every flag then reads
            // false.
            return (flags & flag) == flag;
        }

        internal void SetFlag(int flag, bool value)
        {
            PdfCosNumber valueNumber = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
            if (valueNumber == null)
            {
                // A missing /F is created before the bit is changed, so setting a flag always
                // leaves an /F entry.
                valueNumber = new PdfCosNumber();
                this.annotationDictionary[PdfNames.F] = valueNumber;
            }
            // The bit is set with OR and cleared with AND NOT, so other flag bits are kept.
            int flags = (int)valueNumber.Value;
            if (value)
            {
                flags = flags | flag;
            }
            else
            {
                flags = flags & ~flag;
            }
            valueNumber.Value = flags;
        }

        #endregion
    }
    
}
