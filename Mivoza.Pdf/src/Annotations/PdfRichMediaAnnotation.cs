/*
 * Holds a RichMedia annotation whose settings and content wrappers live in fields and are mirrored
 * into the RichMediaSettings and RichMediaContent dictionary entries, with a placeholder form
 * stored under MK/I. FlashPayload wraps bytes as the first asset and links the first configuration
 * instance to it; FlashFile then renames that first asset. When isStandardAppearance is set,
 * CreateAppearanceStream draws the placeholder stretched over the rectangle. Otherwise it only
 * updates the Matrix of an appearance loaded from the file. Changing Placeholder switches the
 * annotation to the standard appearance.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a RichMedia annotation object.
    /// </summary>
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfRichMediaAnnotation"/> class.
        /// </summary>
        public PdfRichMediaAnnotation()
        {
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.RichMedia;
            this.annotationType = PdfAnnotationType.RichMedia;

            // A new annotation gets empty content and settings whose dictionaries are attached at
            // once, so both entries are saved with it.
            this.richMediaContent = new PdfRichMediaContent();
            this.AnnotationDictionary[PdfNames.RichMediaContent] = this.richMediaContent.CosDictionary;

            this.mediaSettings = new PdfRichMediaSettings();
            this.AnnotationDictionary[PdfNames.RichMediaSettings] = this.mediaSettings.CosDictionary;
        }

        internal PdfRichMediaAnnotation(PdfCosDictionary annotationDictionary)
            :
            base(annotationDictionary)
        {
            annotationType = PdfAnnotationType.RichMedia;

            // Missing settings are created and attached, so Settings is non-null after loading.
            // Missing content is left null until the FlashPayload setter creates it.
            PdfCosDictionary settings = this.AnnotationDictionary[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (settings != null)
            {
                this.mediaSettings = new PdfRichMediaSettings(settings);
            }
            else
            {
                this.mediaSettings = new PdfRichMediaSettings();
                this.AnnotationDictionary[PdfNames.RichMediaSettings] = this.mediaSettings.CosDictionary;
            }

            PdfCosDictionary richMediaContent = this.AnnotationDictionary[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (richMediaContent != null)
            {
                this.richMediaContent = new PdfRichMediaContent(richMediaContent);
            }

            PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

            if (mk != null)
            {
                // The placeholder is taken from MK/I only when that entry is a stream.
                PdfCosStream icon = mk[PdfNames.I] as PdfCosStream;

                if (icon != null)
                {
                    this.placeholder = new PdfFormXObject(icon);
                }
            }

            // A loaded annotation that already has an appearance is marked non-standard, so
            // CreateAppearanceStream keeps its content and adjusts only the Matrix.
            if (this.appearance != null)
            {
                this.isStandardAppearance = false;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the RichMedia settings.
        /// </summary>
        public PdfRichMediaSettings Settings
        {
            get
            {
                return this.mediaSettings;
            }

            internal set
            {
                this.mediaSettings = value;

                // Keeps the dictionary entry in step with the field, storing null when the
                // settings are cleared.
                this.AnnotationDictionary[PdfNames.RichMediaSettings] = this.mediaSettings == null ? null : this.mediaSettings.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets the RichMedia content.
        /// </summary>
        public PdfRichMediaContent RichMediaContent
        {
            get
            {
                return this.richMediaContent;
            }

            internal set
            {
                // This updates only the field; the RichMediaContent dictionary entry stays as it
                // was.
                this.richMediaContent = value;
            }
        }

        /// <summary>
        /// Gets or sets the flash payload to be attached to the annotation.
        /// </summary>
        public byte[] FlashPayload
        {
            get
            {
                byte[] result = null;

                // Returns null unless content has at least one asset whose file specification
                // carries an embedded file; only the first asset's data is read.
                if (this.richMediaContent != null && this.richMediaContent.Assets != null && this.richMediaContent.Assets.Count > 0 && this.richMediaContent.Assets[0].FileSpecification.EmbeddedFilesEntry != null)
                {
                    result = this.richMediaContent.Assets[0].FileSpecification.EmbeddedFilesEntry.FileEntry.FileData;
                }

                return result;
            }

            set
            {
                // Null is rejected, but an empty array is accepted and stored as an asset.
                if (value == null)
                {
                    throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");
                }

                if (this.richMediaContent == null)
                {
                    this.richMediaContent = new PdfRichMediaContent();
                    this.AnnotationDictionary[PdfNames.RichMediaContent] = this.richMediaContent.CosDictionary;
                }

                PdfRichMediaAsset asset = new PdfRichMediaAsset("FlashData", value);

                // An empty or missing asset list is replaced by a new collection holding the
                // asset; otherwise slot 0 is overwritten with a fresh asset of the same name and
                // data.
                if (this.richMediaContent.Assets == null || this.richMediaContent.Assets.Count == 0)
                {
                    this.richMediaContent.Assets = new PdfRichMediaAssetCollection();
                    this.richMediaContent.Assets.Add(asset);
                }
                else
                {
                    this.richMediaContent.Assets[0] = new PdfRichMediaAsset("FlashData", value);
                }

                // Each assignment appends one configuration and adds one instance to the first
                // configuration, and only that first instance is pointed at asset 0. After two
                // assignments there are two configurations and the first holds two instances.
                this.richMediaContent.Configurations.Add(new PdfRichMediaConfiguration());
                this.richMediaContent.Configurations[0].Instances.Add(new PdfRichMediaInstance());
                this.richMediaContent.Configurations[0].Instances[0].Asset = this.richMediaContent.Assets[0];
            }
        }

        /// <summary>
        /// Gets or sets the flash file to be attached to the annotation.
        /// </summary>
        public string FlashFile
        {
            get
            {
                string result = "";

                // Returns an empty string, not null, unless the first asset has a file
                // specification with an embedded file.
                if (this.richMediaContent != null && this.richMediaContent.Assets != null && this.richMediaContent.Assets.Count > 0 && this.richMediaContent.Assets[0].FileSpecification != null && this.richMediaContent.Assets[0].FileSpecification.EmbeddedFilesEntry != null)
                {
                    result = this.richMediaContent.Assets[0].FileSpecification.FileSpecString;
                }

                return result;
            }

            set
            {
                // Both null and empty throw ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");
                }

                // Requires FlashPayload to have been set, since content and its first asset must
                // exist. The same string becomes both the file specification string and the asset
                // name.
                this.richMediaContent.Assets[0].FileSpecification.FileSpecString = value;
                this.richMediaContent.Assets[0].AssetName = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Mivoza.Pdf.Annotations.PdfRichMediaActivationCondition"/> for Richmedia annotation.
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                // ExplicitActivation is reported when there are no settings or no MediaActivation.
                PdfRichMediaActivationCondition result = PdfRichMediaActivationCondition.ExplicitActivation;

                if (this.mediaSettings != null && this.mediaSettings.MediaActivation != null)
                {
                    result = this.mediaSettings.MediaActivation.ActivationCondition;
                }

                return result;
            }

            set
            {
                // Settings are created and attached on demand before the condition is written
                // through MediaActivation.
                if (this.mediaSettings == null)
                {
                    this.mediaSettings = new PdfRichMediaSettings();
                    this.AnnotationDictionary[PdfNames.RichMediaSettings] = this.mediaSettings.CosDictionary;
                }

                this.mediaSettings.MediaActivation.ActivationCondition = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Mivoza.Pdf.Annotations.PdfRichMediaDeactivationCondition"/> for Richmedia annotation.
        /// </summary>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                // ExplicitDeactivation is reported only when there are no settings at all.
                PdfRichMediaDeactivationCondition result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

                if (this.mediaSettings != null)
                {
                    result = this.mediaSettings.MediaDeactivation.DeactivationCondition;
                }

                return result;
            }

            set
            {
                if (this.mediaSettings == null)
                {
                    this.mediaSettings = new PdfRichMediaSettings();
                    this.AnnotationDictionary[PdfNames.RichMediaSettings] = this.mediaSettings.CosDictionary;
                }

                this.mediaSettings.MediaDeactivation.DeactivationCondition = value;
            }
        }

        /// <summary>
        /// Gets or sets the placeholder of the annotation.
        /// </summary>
        public PdfFormXObject Placeholder
        {
            get
            {
                return this.placeholder;
            }

            set
            {
                // Dictionary updates and the rebuild happen only when the new value differs from
                // the current placeholder.
                if (this.placeholder != value)
                {
                    this.placeholder = value;

                    if (this.placeholder != null)
                    {
                        PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (mk == null)
                        {
                            mk = new PdfCosDictionary();
                            this.AnnotationDictionary[PdfNames.MK] = mk;
                        }

                        mk[PdfNames.I] = this.placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (mk != null)
                        {
                            // Clearing removes I, and then MK itself if nothing else remains, so
                            // no empty MK is written.
                            mk[PdfNames.I] = null;

                            if (mk.Count == 0)
                            {
                                this.AnnotationDictionary[PdfNames.MK] = null;
                            }
                        }
                    }

                    // Any placeholder change switches to the standard appearance, so a loaded
                    // appearance is replaced by the drawn placeholder, or removed when the
                    // placeholder is null.
                    this.isStandardAppearance = true;
                    this.CreateAppearanceStream();
                }
            }
        }

        #endregion

        #region Protected Methods

        internal override void CreateAppearanceStream()
        {
            if (this.isStandardAppearance)
            {
                if (this.placeholder != null)
                {
                    double width = 0;
                    double height = 0;

                    // The size comes from StandardRectangle, falling back to VisualRectangle, and
                    // is 0x0 when neither exists.
                    if (this.StandardRectangle != null)
                    {
                        width = this.StandardRectangle.Width;
                        height = this.StandardRectangle.Height;
                    }
                    else if (this.VisualRectangle != null)
                    {
                        width = this.VisualRectangle.Width;
                        height = this.VisualRectangle.Height;
                    }

                    PdfAnnotationAppearance appear = new PdfAnnotationAppearance(width, height);
                    // The placeholder is stretched to fill the whole appearance box, whatever its
                    // own proportions.
                    appear.Graphics.DrawFormXObject(this.placeholder, 0, 0, appear.Width, appear.Height);

                    this.NormalAppearance = appear;
                }
                else
                {
                    // With no placeholder, the standard appearance is cleared rather than drawn
                    // empty.
                    this.NormalAppearance = null;
                }
            }
            else
            {
                // For a loaded appearance only the Matrix is replaced, using the base class's flip
                // transform; the content itself is unchanged.
                PdfCosArray matrix = this.GetFlipTransformMatrix();
                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }

        #endregion

        #region Private Fields

        private PdfRichMediaSettings mediaSettings;
        private PdfRichMediaContent richMediaContent;
        private PdfFormXObject placeholder;

        #endregion
    }
}
