/*
 * Exposes a PDF sound annotation as typed properties over its annotation dictionary and over an
 * embedded sound stream held in the sound field. Both constructors point that field at the stream
 * stored under the Sound key and stamp its Type entry, so the sampling, channel, bit-depth,
 * encoding and payload accessors can use it without null checks. Color setters, and icon names
 * that pass the standard-name check, rebuild the drawn appearance through CreateAppearanceStream.
 * NormalAppearance replaces that appearance with one the caller supplies. SoundPayload
 * Flate-compresses bytes on write and reads them back from the stream's decoded form.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a sound annotation.
    /// </summary>
    public class PdfSoundAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Set by both constructors to the same stream object that sits under the Sound key, so
        /// writes through this field land in the annotation dictionary.
        /// </summary>
        private PdfCosStream sound;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSoundAnnotation"/> class.
        /// </summary>
        public PdfSoundAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Sound;
            AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
            // These defaults (a 20 by 20 box at the origin and a black C color) are in place
            // before CreateAppearanceStream is called at the end of the constructor, so the first
            // appearance is built from them.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 0, 0, 0 });
            // The stream is stored in the dictionary before its Type entry is set; since the
            // dictionary holds this same object, the later Type write still reaches the stored
            // stream.
            sound = new PdfCosStream();
            AnnotationDictionary[PdfNames.Sound] = sound;
            sound[PdfNames.Type] = PdfNames.Sound;
            annotationType = PdfAnnotationType.Sound;
            // These are the standard PDF annotation flags: the icon keeps a fixed size under zoom,
            // keeps its orientation under page rotation, and is included when printing.
            NoZoom = true;
            NoRotate = true;
            Print = true;
            CreateAppearanceStream();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSoundAnnotation"/> class.
        /// </summary>
        /// <param name="container">The pdf cos dictionary container.</param>
        internal PdfSoundAnnotation(PdfCosDictionary container)
            : base(container)
        {
            annotationType = PdfAnnotationType.Sound;
            // On load, an existing Sound entry is reused when it is a stream; a missing entry, or
            // one of another type, is replaced by a fresh empty stream, so the field is never
            // null.
            sound = AnnotationDictionary[PdfNames.Sound] as PdfCosStream;

            if (sound == null)
            {
                sound = new PdfCosStream();
                AnnotationDictionary[PdfNames.Sound] = sound;
            }

            // Type is forced to Sound even on a loaded stream, overwriting whatever value it had.
            sound[PdfNames.Type] = PdfNames.Sound;
        }

        /// <summary>
        /// Gets or sets the name of an icon to be used in displaying the annotation.
        /// The only icons defined by PDF are speaker and microphone.
        /// Other values may be supported by viewer applications.
        /// </summary>
        /// <value>The name of the icon.</value>
        public string IconName
        {
            get
            {
                // The default of a single slash makes a missing Name entry read as an empty string
                // after the leading slash is cut off; a stored /Speaker reads back as Speaker once
                // escapes are decoded.
                string iconName = AnnotationDictionary.GetStringValue("/Name", "/").Substring(1);
                return PdfSyntaxHelper.UnescapeName(iconName);
            }

            set
            {
                // Null and empty strings are both rejected with ArgumentNullException.
                if (value == null || value == string.Empty)
                {
                    throw new ArgumentNullException("Name");
                }

                // Comparing against the current decoded name skips the dictionary write and the
                // appearance rebuild when the name does not change.
                if (value != IconName)
                {
                    // Only names that PdfTextAnnotationName.IsStandardName accepts are stored as given and
                    // trigger an appearance rebuild; any other name is encoded first and the
                    // appearance is left as is.
                    if (PdfTextAnnotationName.IsStandardName(value))
                    {
                        AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);
                        CreateAppearanceStream();
                    }
                    else
                    {
                        string encodedName = PdfSyntaxHelper.EscapeName(value);
                        AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + encodedName);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the C entry, the same entry the constructor sets to black. The array
        /// length picks the color model: 1 gives gray, 3 gives RGB, 4 gives CMYK, and any other
        /// length, or a missing entry, gives null.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            // Each RGB component in 0..1 is scaled to a byte with rounding; for
                            // example, 0.5 becomes (byte)(127.5 + 0.5) = 128.
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    // Only gray, RGB and CMYK are accepted, because they map onto the 1, 3 and 4
                    // component arrays that the getter knows how to read back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    double[] components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else
                {
                    // Null is stored in place of the array, and the getter then reports null.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                // The appearance is rebuilt on every write, even when the color is the same.
                CreateAppearanceStream();
            }
        }
        /// <summary>
        /// Kept under a custom dictionary key rather than a standard annotation entry. When that
        /// key is missing or its length is not 1, 3 or 4, the getter falls back to black RGB
        /// instead of null.
        /// </summary>
        public PdfColor OutlineColor
        {
            get
            {
                PdfColor color = new PdfRgbColor((byte)0, (byte)0, (byte)0);
                PdfCosArray colorArray = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                // The outline cannot be cleared: null throws rather than removing the entry.
                if (value == null)
                {
                    throw new ArgumentNullException("OutlineColor");
                }

                if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
                }

                double[] components = value.Components;
                AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(components);
                CreateAppearanceStream();
            }
        }
        /// <summary>
        /// Gets or sets the normal appearance, used when the annotation is not interacted with.
        /// </summary>
        /// <value>The normal appearance.</value>
        public override PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return appearance;
            }

            set
            {
                // Assigning the same instance again does nothing.
                if (appearance != value)
                {
                    appearance = value;

                    if (appearance != null)
                    {
                        // A new AP dictionary holding only N replaces any existing AP entry, so
                        // any other appearance entries it held are dropped.
                        PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
                        appearanceDictionary[PdfNames.N] = appearance.ContentStreamContainer;
                        AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
                        isStandardAppearance = false;
                        // The visual rectangle is resized to the appearance's size and then
                        // converted back to page coordinates to update Rect; without a page, the
                        // Rect entry is left unchanged.
                        PdfVisualRectangle visualRectangle = VisualRectangle;

                        if (visualRectangle != null)
                        {
                            visualRectangle.Width = appearance.Width;
                            visualRectangle.Height = appearance.Height;

                            if (page != null)
                            {
                                PdfStandardRectangle standardRectangle = PageGeometry.ToStandardRectangle(visualRectangle, page);
                                AnnotationDictionary[PdfNames.Rect] = standardRectangle.CosArray;
                            }
                        }
                    }
                    else
                    {
                        // Clearing the appearance removes AP but leaves Rect as it was.
                        AnnotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }
        public double SamplingRate
        {
            get
            {
                // A missing R entry reads as 0.
                return sound.GetNumberValue("/R", 0);
            }

            set
            {
                // Zero is accepted; only negative rates throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("SamplingRate", "SamplingRate cannot be less than zero.");
                }

                sound[PdfNames.R] = new PdfCosNumber(value);
            }
        }
        public int SoundChannels
        {
            get
            {
                // A missing C entry in the sound stream reads as 0, a value the setter itself
                // would reject.
                return sound.GetIntValue("/C", 0);
            }

            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("SoundChannels", "SoundChannels cannot be less than 1.");
                }

                // The integer is stored as a PDF number; BitsPerSample below follows the same
                // pattern under B.
                sound[PdfNames.C] = new PdfCosNumber((double)value);
            }
        }
        public int BitsPerSample
        {
            get
            {
                return sound.GetIntValue("/B", 0);
            }

            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("BitsPerSample", "BitsPerSample cannot be less than 1.");
                }

                sound[PdfNames.B] = new PdfCosNumber((double)value);
            }
        }
        public PdfSoundAnnotationDataEncoding SoundEncoding
        {
            get
            {
                // A missing or unrecognized E name falls back to Raw; the match is case-sensitive,
                // so /mulaw also reads as Raw.
                PdfSoundAnnotationDataEncoding encoding = PdfSoundAnnotationDataEncoding.Raw;
                string encodingName = sound.GetStringValue("/E", string.Empty);

                switch (encodingName)
                {
                    case "/Raw":
                        encoding = PdfSoundAnnotationDataEncoding.Raw;
                        break;

                    case "/Signed":
                        encoding = PdfSoundAnnotationDataEncoding.Signed;
                        break;

                    case "/muLaw":
                        encoding = PdfSoundAnnotationDataEncoding.MuLaw;
                        break;

                    case "/ALaw":
                        encoding = PdfSoundAnnotationDataEncoding.ALaw;
                        break;
                }

                return encoding;
            }

            set
            {
                // Raw, and any enum value not listed below, is written as /Raw, so E is always
                // present after a write.
                string encodingName = "/Raw";

                switch (value)
                {
                    case PdfSoundAnnotationDataEncoding.ALaw:
                        encodingName = "/ALaw";
                        break;

                    case PdfSoundAnnotationDataEncoding.Signed:
                        encodingName = "/Signed";
                        break;

                    case PdfSoundAnnotationDataEncoding.MuLaw:
                        encodingName = "/muLaw";
                        break;
                }

                sound[PdfNames.E] = new PdfCosName(encodingName);
            }
        }
        public byte[] SoundPayload
        {
            get
            {
                // Reads the stream's decoded form as a block stream and copies its bytes into a
                // new array.
                PdfBlockStream soundStream = sound.DecodedStream as PdfBlockStream;
                return soundStream.ToArray();
            }

            set
            {
                // Null throws, while an empty array is accepted and encoded like any other.
                if (value == null)
                {
                    throw new ArgumentNullException("SoundPayload", "SoundPayload cannot be null.");
                }

                // The bytes are wrapped, Flate-compressed into the sound stream, and Filter is set
                // to FlateDecode so that readers inflate them. The wrapper is disposed once
                // encoding has produced the new stream.
                MemoryStream memoryStream = new MemoryStream(value);
                sound.InternalStream = StreamFilters.FlateEncode(memoryStream);
                sound[PdfNames.Filter] = PdfNames.FlateDecode;
                memoryStream.Dispose();
                memoryStream = null;
            }
        }
    }
}
