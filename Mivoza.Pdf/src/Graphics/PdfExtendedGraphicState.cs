using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Extended graphics state dictionary is a resource dictionary which contains parameters of the graphics state.
    /// </summary>
    public class PdfExtendedGraphicState
    {
        private PdfCosDictionaryContainer activeValues;

        /// <summary>
        /// Creates new instance of the PdfExtendedGraphicState class.
        /// </summary>
        public PdfExtendedGraphicState()
            : this(new PdfCosDictionaryContainer())
        {
            // The public constructor marks a fresh dictionary as /ExtGState. The internal
            // constructor leaves an existing dictionary's /Type untouched.
            this.activeValues[PdfNames.Type] = PdfNames.ExtGState;
        }

        /// <summary>
        /// Wraps a dictionary as-is; reads and writes through the properties go straight to this
        /// container.
        /// </summary>
        internal PdfExtendedGraphicState(PdfCosDictionaryContainer activeValues)
        {
            this.activeValues = activeValues;
        }

        /// <summary>
        /// Replacing the container redirects every property, and CosDictionary, to the new
        /// dictionary.
        /// </summary>
        internal PdfCosDictionaryContainer DictionaryContainer
        {
            get { return this.activeValues; }
            set { this.activeValues = value; }
        }

        /// <summary>
        /// Gets CosDictionary associated with the object.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return this.activeValues; }
        }

        /// <summary>
        /// Gets or sets value that specifies whether operation in the stroke mode will cause pigment to be deposited 
        /// on all the process color components. 
        /// </summary>
        public bool StrokeOverprint
        {
            // Keys are case-sensitive: /OP controls stroking and /op filling. An absent entry
            // reads as false.
            get { return this.activeValues.GetBoolValue("/OP", false); }
            set { this.activeValues[PdfNames.OP] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets value that specifies whether operation in the fill mode will cause pigment to be deposited 
        /// on all the process color components.
        /// </summary>
        public bool FillOverprint
        {
            // Lower-case /op is the fill counterpart of /OP; the default when absent is false.
            get { return this.activeValues.GetBoolValue("/op", false); }
            set { this.activeValues[PdfNames.op] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or set mode that specifies that there will be no change in the effect of overprinting when overprinting
        /// occurs with colorants that are not specified by the CMYK process.
        /// A nonzero overprint mode affects only overprinting in a subtractive color space, such as DeviceCMYK or ICC-based CMYK.
        /// Any other painting operation in a device or ICC-separation color space, including ICC-based CMYK but excepting
        /// DeviceCMYK, or a color space based on calibrated CMYK or L*a*b* that has N = 4 components (such as an 
        /// ICC-based color space that maps the process colors to different ICC components) overprints all color components 
        /// (as if the overprint mode were 0).
        /// Painting operations in the DeviceCMYK color space are affected by the overprint mode as described 
        /// for subtractive process-color spaces. Overprinting in additive color spaces is unaffected by the overprint mode.
        /// </summary>
        public int OverprintMode
        {
            // Absent /OPM reads as 0. The setter stores any integer without range checks.
            get { return this.activeValues.GetIntValue("/OPM", 0); }
            set { this.activeValues[PdfNames.OPM] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets blend mode to be used in the transparent imaging mode.
        /// This parameter can be either a name object or an array. For compatibility, a viewer that does not
        /// recognize an element in the array (for example, a name object specifying a blend mode that is not known
        /// to the viewer) uses the next element in the array. If none of the array elements is recognized,
        /// normal blending mode is used.
        /// </summary>
        public PdfBlendMode BlendMode
        {
            get
            {
                // Only a single name is recognised here; unmatched values keep this fallback.
                PdfBlendMode blendMode = PdfBlendMode.None;
                // A missing /BM yields "/None". Any name not listed below, or a value that is not
                // matched here, also ends as None, so the setter and getter only round-trip for
                // listed modes.
                string s = this.activeValues.GetStringValue("/BM", "/None");

                if (s == "/Normal")
                {
                    blendMode = PdfBlendMode.Normal;
                }
                else if (s == "/Multiply")
                {
                    blendMode = PdfBlendMode.Multiply;
                }
                else if (s == "/Screen")
                {
                    blendMode = PdfBlendMode.Screen;
                }
                else if (s == "/Overlay")
                {
                    blendMode = PdfBlendMode.Overlay;
                }
                else if (s == "/Darken")
                {
                    blendMode = PdfBlendMode.Darken;
                }
                else if (s == "/Lighten")
                {
                    blendMode = PdfBlendMode.Lighten;
                }
                else if (s == "/ColorBurn")
                {
                    blendMode = PdfBlendMode.ColorBurn;
                }
                else if (s == "/ColorDodge")
                {
                    blendMode = PdfBlendMode.ColorDodge;
                }
                else if (s == "/HardLight")
                {
                    blendMode = PdfBlendMode.HardLight;
                }
                else if (s == "/SoftLight")
                {
                    blendMode = PdfBlendMode.SoftLight;
                }
                else if (s == "/Difference")
                {
                    blendMode = PdfBlendMode.Difference;
                }
                else if (s == "/Exclusion")
                {
                    blendMode = PdfBlendMode.Exclusion;
                }
                else if (s == "/Hue")
                {
                    blendMode = PdfBlendMode.Hue;
                }
                else if (s == "/Saturation")
                {
                    blendMode = PdfBlendMode.Saturation;
                }
                else if (s == "/Color")
                {
                    blendMode = PdfBlendMode.Color;
                }
                else if (s == "/Luminosity")
                {
                    blendMode = PdfBlendMode.Luminosity;
                }

                return blendMode;
            }
            set
            {
                // None is never written as a name. Assigning it removes /BM, and the getter maps
                // an absent entry back to None through its "/None" default.
                if (value == PdfBlendMode.None)
                {
                    this.activeValues[PdfNames.BM] = null;
                }
                else
                {
                    // The name is built from the enum member's text, so each member other than
                    // None must be spelled exactly as its blend mode name, e.g. ColorBurn becomes
                    // /ColorBurn. Renaming a member changes what is written.
                    this.activeValues[PdfNames.BM] = new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets stroke alpha for constant shape or constant opacity.
        /// </summary>
        public double StrokeAlpha
        {
            // An absent /CA reads as 1, fully opaque.
            get { return this.activeValues.GetNumberValue("/CA", 1); }
            set
            {
                // -1 is a sentinel, not a transparency: it removes /CA so the getter falls back to
                // its default of 1. Any other out-of-range value is clamped instead, so -2 is
                // stored as 0.
                if (value == -1)
                {
                    this.activeValues[PdfNames.CA] = null;
                }
                else
                {
                    // Clamping keeps the stored alpha within 0..1, the range an alpha entry must
                    // take; 0.25 is stored unchanged.
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (value > 1)
                    {
                        value = 1;
                    }
                    this.activeValues[PdfNames.CA] = new PdfCosNumber(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets fill alpha for constant shape or constant opacity.
        /// </summary>
        public double FillAlpha
        {
            // An absent /ca reads as 1, matching the stroke default.
            get { return this.activeValues.GetNumberValue("/ca", 1); }
            set
            {
                // -1 removes /ca rather than storing a value; the getter then reports 1. Other
                // values outside [0, 1] are clamped, so 1.5 is stored as 1.
                if (value == -1)
                {
                    this.activeValues[PdfNames.ca] = null;
                }
                else
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (value > 1)
                    {
                        value = 1;
                    }
                    this.activeValues[PdfNames.ca] = new PdfCosNumber(value);
                }
            }
        }
    }
}
