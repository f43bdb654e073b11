/*
 * Models an opaque RGB color as three byte components and supplies a large set of named presets.
 * Each instance is built through the parameterless constructor, which hands a new DeviceRGB color
 * space to the base class, and the three-argument constructor then fills in the bytes. Equals and
 * GetHashCode depend only on the components. Because R, G and B have public setters, both results
 * change whenever a component is set. WriteComponents turns the bytes into doubles in 0..1, and
 * PdfRgbColorSpace.CreateColor turns that form back into bytes by scaling and rounding.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// An RGB color held as three bytes, each 0..255, always tied to a fresh DeviceRGB color space.
    /// </summary>
    public class PdfRgbColor : PdfColor
    {

        /// <summary>
        /// Red component, 0..255. Equals, GetHashCode and WriteComponents read it, and only the
        /// three-argument constructor and the R setter write it, so those are the only places that
        /// change what the color writes out.
        /// </summary>
        byte red;
        /// <summary>
        /// Green component, kept in step with the G property and placed in bits 8..15 of the packed
        /// hash value.
        /// </summary>
        byte green;
        /// <summary>
        /// Blue component, kept in step with the B property and placed in the lowest 8 bits of the
        /// packed hash value.
        /// </summary>
        byte blue;

        /// <summary>
        /// Leaves all three components at the byte default of zero, so a color built this way is
        /// black. PdfRgbColorSpace.CreateColor returns such a color when its input is null or not
        /// exactly three values long. Every call passes a new color space to the base, so no two
        /// colors share one space instance.
        /// </summary>
        public PdfRgbColor()
            : base(new PdfRgbColorSpace())
        {
        }


        /// <summary>
        /// Components are stored as given; there is no range check because a byte cannot leave
        /// 0..255.
        /// </summary>
        public PdfRgbColor(byte r, byte g, byte b)
            : this()
        {
            // The chained parameterless constructor has already run at this point, so the color
            // space is in place before the components are assigned.
            red = r;
            green = g;
            blue = b;
        }

        /// <summary>
        /// Any byte is a valid component, so no validation is needed. Setting it changes this
        /// instance in place, which changes what Equals and GetHashCode return. The change is seen
        /// by every holder of the same reference, including callers that got it from ToRgbColor.
        /// </summary>
        public byte R
        {
            get
            {
                return red;
            }
            set
            {
                // If this color is held as a key in a hashed collection, setting R moves its hash.
                // For example, R going from 0 to 1 adds 65536, so the key is no longer found under
                // its stored hash.
                red = value;
            }
        }

        /// <summary>
        /// Same contract as R, for the green byte. A change of 1 here moves the hash by 256.
        /// </summary>
        public byte G
        {
            get
            {
                return green;
            }
            set
            {
                green = value;
            }
        }

        /// <summary>
        /// Same contract as R, for the blue byte. A change of 1 here moves the hash by exactly 1.
        /// </summary>
        public byte B
        {
            get
            {
                return blue;
            }
            set
            {
                blue = value;
            }
        }

        /// <summary>
        /// Equality compares only the three components, so two instances with the same values are
        /// equal regardless of identity.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast gives null both for a null argument and for any object that is not a
            // PdfRgbColor, so the single check below covers both cases.
            PdfRgbColor rgbColor = obj as PdfRgbColor;
            if (rgbColor == null)
            {
                return false;
            }

            // Any non-RGB color, or null, is never equal, even if it would render the same.
            return rgbColor.R == red && rgbColor.G == green && rgbColor.B == blue;
        }

        /// <summary>
        /// Packs the components into one int as 0xRRGGBB, e.g. (1, 2, 3) gives 65536 + 512 + 3 =
        /// 66051, so distinct colors never share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            // The packed value fits in 24 bits, so the additions cannot overflow.
            return ((red << 16) + (green << 8) + blue).GetHashCode();
        }

        /// <summary>
        /// Returns a new instance, so changing R, G or B on the copy leaves this color untouched.
        /// </summary>
        public override PdfColor Copy()
        {
            // Goes through the three-argument constructor, so the copy also gets its own new color
            // space instead of sharing this color's one. The copy compares equal to this color
            // until either of them is changed.
            PdfRgbColor rgbColor = new PdfRgbColor(red, green, blue);

            return rgbColor;
        }

        /// <summary>
        /// Returns this instance, not a copy; setting R, G or B on the result changes this color
        /// too.
        /// </summary>
        public override PdfRgbColor ToRgbColor()
        {
            // The color is already RGB, so no conversion is done. Callers that need an independent
            // color should call Copy instead.
            return this;
        }

        /// <summary>
        /// Writes the components as doubles in 0..1 into values starting at offset, e.g. red 128
        /// becomes 128 / 255 = 0.50196.
        /// </summary>
        internal override int WriteComponents(double[] values, int offset)
        {
            // Each byte maps linearly, so 0 gives 0.0 and 255 gives exactly 1.0. The values array
            // needs room for offset through offset + 2, or the array access throws
            // IndexOutOfRangeException. When these three values are passed as a three-element
            // array, PdfRgbColorSpace.CreateColor reverses the step: 128 gives 0.50196, then
            // 0.50196 × 255 + 0.5 = 128.5, which the cast truncates back to 128.
            values[offset] = red / 255.0;
            // Green goes one past offset, keeping the red, green, blue order in which
            // PdfRgbColorSpace.ConvertToRgb reads its input.
            values[offset + 1] = green / 255.0;
            // Blue goes last, at offset + 2. For example, blue 64 gives 64 / 255 = 0.25098.
            values[offset + 2] = blue / 255.0;

            // Returns the number of entries written, which matches the three components of the RGB
            // color space.
            return 3;
        }



        /// <summary>
        /// Each named color returns a new instance on every read, so a caller may change it without
        /// affecting later reads.
        /// </summary>
        public static PdfRgbColor AliceBlue
        {
            get
            {
                // Like every preset below, this builds the color through the three-argument
                // constructor. Reading the property twice gives two distinct objects that still
                // compare equal through Equals.
                return new PdfRgbColor(240, 248, 255);
            }
        }

        public static PdfRgbColor AntiqueWhite
        {
            get
            {
                return new PdfRgbColor(250, 235, 215);
            }
        }

        /// <summary>
        /// Aqua and Cyan share the same values (0, 255, 255), so they compare equal.
        /// </summary>
        public static PdfRgbColor Aqua
        {
            get
            {
                // Packs to a hash of 0 + 65280 + 255 = 65535, the same value Cyan produces.
                return new PdfRgbColor(0, 255, 255);
            }
        }

        public static PdfRgbColor Aquamarine
        {
            get
            {
                // Red 127 is just under half of 255, so WriteComponents writes 127 / 255 = 0.49804
                // for it, next to 1.0 for green.
                return new PdfRgbColor(127, 255, 212);
            }
        }

        public static PdfRgbColor Azure
        {
            get
            {
                return new PdfRgbColor(240, 255, 255);
            }
        }

        public static PdfRgbColor Beige
        {
            get
            {
                return new PdfRgbColor(245, 245, 220);
            }
        }

        public static PdfRgbColor Bisque
        {
            get
            {
                return new PdfRgbColor(255, 228, 196);
            }
        }

        public static PdfRgbColor Black
        {
            get
            {
                // All three components are zero, so this equals a color from the parameterless
                // constructor and hashes to 0. WriteComponents writes 0.0 three times.
                return new PdfRgbColor(0, 0, 0);
            }
        }

        public static PdfRgbColor BlanchedAlmond
        {
            get
            {
                return new PdfRgbColor(255, 235, 205);
            }
        }

        public static PdfRgbColor Blue
        {
            get
            {
                // Only the low byte is set, so the hash is 255 and WriteComponents writes 0.0,
                // 0.0, 1.0.
                return new PdfRgbColor(0, 0, 255);
            }
        }

        public static PdfRgbColor BlueViolet
        {
            get
            {
                return new PdfRgbColor(138, 43, 226);
            }
        }

        public static PdfRgbColor Brown
        {
            get
            {
                // Red 165 writes 165 / 255 = 0.64706, while green and blue both write 42 / 255 =
                // 0.16471.
                return new PdfRgbColor(165, 42, 42);
            }
        }

        public static PdfRgbColor BurlyWood
        {
            get
            {
                return new PdfRgbColor(222, 184, 135);
            }
        }

        public static PdfRgbColor CadetBlue
        {
            get
            {
                return new PdfRgbColor(95, 158, 160);
            }
        }

        public static PdfRgbColor Chartreuse
        {
            get
            {
                return new PdfRgbColor(127, 255, 0);
            }
        }

        public static PdfRgbColor Chocolate
        {
            get
            {
                return new PdfRgbColor(210, 105, 30);
            }
        }

        public static PdfRgbColor Coral
        {
            get
            {
                return new PdfRgbColor(255, 127, 80);
            }
        }

        public static PdfRgbColor CornflowerBlue
        {
            get
            {
                return new PdfRgbColor(100, 149, 237);
            }
        }

        public static PdfRgbColor Cornsilk
        {
            get
            {
                return new PdfRgbColor(255, 248, 220);
            }
        }

        public static PdfRgbColor Crimson
        {
            get
            {
                return new PdfRgbColor(220, 20, 60);
            }
        }

        public static PdfRgbColor Cyan
        {
            get
            {
                // Same components as Aqua, so Equals and GetHashCode give identical results for
                // the two presets. Only the property name differs.
                return new PdfRgbColor(0, 255, 255);
            }
        }

        public static PdfRgbColor DarkBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 139);
            }
        }

        public static PdfRgbColor DarkCyan
        {
            get
            {
                return new PdfRgbColor(0, 139, 139);
            }
        }

        public static PdfRgbColor DarkGoldenrod
        {
            get
            {
                return new PdfRgbColor(184, 134, 11);
            }
        }

        public static PdfRgbColor DarkGray
        {
            get
            {
                // Each component is 169, higher than Gray's 128, so this preset is lighter than
                // Gray despite its name. WriteComponents gives 169 / 255 = 0.66275 per entry.
                return new PdfRgbColor(169, 169, 169);
            }
        }

        public static PdfRgbColor DarkGreen
        {
            get
            {
                return new PdfRgbColor(0, 100, 0);
            }
        }

        public static PdfRgbColor DarkKhaki
        {
            get
            {
                return new PdfRgbColor(189, 183, 107);
            }
        }

        public static PdfRgbColor DarkMagenta
        {
            get
            {
                return new PdfRgbColor(139, 0, 139);
            }
        }

        public static PdfRgbColor DarkOliveGreen
        {
            get
            {
                return new PdfRgbColor(85, 107, 47);
            }
        }

        public static PdfRgbColor DarkOrange
        {
            get
            {
                return new PdfRgbColor(255, 140, 0);
            }
        }

        public static PdfRgbColor DarkOrchid
        {
            get
            {
                return new PdfRgbColor(153, 50, 204);
            }
        }

        public static PdfRgbColor DarkRed
        {
            get
            {
                // Red 139 writes 139 / 255 = 0.54510, with green and blue at 0.0.
                return new PdfRgbColor(139, 0, 0);
            }
        }

        public static PdfRgbColor DarkSalmon
        {
            get
            {
                return new PdfRgbColor(233, 150, 122);
            }
        }

        public static PdfRgbColor DarkSeaGreen
        {
            get
            {
                return new PdfRgbColor(143, 188, 139);
            }
        }

        public static PdfRgbColor DarkSlateBlue
        {
            get
            {
                return new PdfRgbColor(72, 61, 139);
            }
        }

        public static PdfRgbColor DarkSlateGray
        {
            get
            {
                return new PdfRgbColor(47, 79, 79);
            }
        }

        public static PdfRgbColor DarkTurquoise
        {
            get
            {
                return new PdfRgbColor(0, 206, 209);
            }
        }

        public static PdfRgbColor DarkViolet
        {
            get
            {
                return new PdfRgbColor(148, 0, 211);
            }
        }

        public static PdfRgbColor DeepPink
        {
            get
            {
                return new PdfRgbColor(255, 20, 147);
            }
        }

        public static PdfRgbColor DeepSkyBlue
        {
            get
            {
                return new PdfRgbColor(0, 191, 255);
            }
        }

        public static PdfRgbColor DimGray
        {
            get
            {
                return new PdfRgbColor(105, 105, 105);
            }
        }

        public static PdfRgbColor DodgerBlue
        {
            get
            {
                return new PdfRgbColor(30, 144, 255);
            }
        }

        public static PdfRgbColor Firebrick
        {
            get
            {
                return new PdfRgbColor(178, 34, 34);
            }
        }

        public static PdfRgbColor FloralWhite
        {
            get
            {
                return new PdfRgbColor(255, 250, 240);
            }
        }

        public static PdfRgbColor ForestGreen
        {
            get
            {
                return new PdfRgbColor(34, 139, 34);
            }
        }

        /// <summary>
        /// Fuchsia and Magenta share the same values (255, 0, 255), so they compare equal.
        /// </summary>
        public static PdfRgbColor Fuchsia
        {
            get
            {
                return new PdfRgbColor(255, 0, 255);
            }
        }

        public static PdfRgbColor Gainsboro
        {
            get
            {
                return new PdfRgbColor(220, 220, 220);
            }
        }

        public static PdfRgbColor GhostWhite
        {
            get
            {
                return new PdfRgbColor(248, 248, 255);
            }
        }

        public static PdfRgbColor Gold
        {
            get
            {
                return new PdfRgbColor(255, 215, 0);
            }
        }

        public static PdfRgbColor Goldenrod
        {
            get
            {
                return new PdfRgbColor(218, 165, 32);
            }
        }

        public static PdfRgbColor Gray
        {
            get
            {
                // Equal components give a neutral gray. 128 writes 0.50196 for each entry, and the
                // hash is 8388608 + 32768 + 128 = 8421504.
                return new PdfRgbColor(128, 128, 128);
            }
        }

        public static PdfRgbColor Green
        {
            get
            {
                // Green here is only 128, half intensity. The full-intensity green preset is Lime
                // at (0, 255, 0).
                return new PdfRgbColor(0, 128, 0);
            }
        }

        public static PdfRgbColor GreenYellow
        {
            get
            {
                return new PdfRgbColor(173, 255, 47);
            }
        }

        public static PdfRgbColor Honeydew
        {
            get
            {
                return new PdfRgbColor(240, 255, 240);
            }
        }

        public static PdfRgbColor HotPink
        {
            get
            {
                return new PdfRgbColor(255, 105, 180);
            }
        }

        public static PdfRgbColor IndianRed
        {
            get
            {
                return new PdfRgbColor(205, 92, 92);
            }
        }

        public static PdfRgbColor Indigo
        {
            get
            {
                return new PdfRgbColor(75, 0, 130);
            }
        }

        public static PdfRgbColor Ivory
        {
            get
            {
                return new PdfRgbColor(255, 255, 240);
            }
        }

        public static PdfRgbColor Khaki
        {
            get
            {
                return new PdfRgbColor(240, 230, 140);
            }
        }

        public static PdfRgbColor Lavender
        {
            get
            {
                return new PdfRgbColor(230, 230, 250);
            }
        }

        public static PdfRgbColor LavenderBlush
        {
            get
            {
                return new PdfRgbColor(255, 240, 245);
            }
        }

        public static PdfRgbColor LawnGreen
        {
            get
            {
                return new PdfRgbColor(124, 252, 0);
            }
        }

        public static PdfRgbColor LemonChiffon
        {
            get
            {
                return new PdfRgbColor(255, 250, 205);
            }
        }

        public static PdfRgbColor LightBlue
        {
            get
            {
                return new PdfRgbColor(173, 216, 230);
            }
        }

        public static PdfRgbColor LightCoral
        {
            get
            {
                return new PdfRgbColor(240, 128, 128);
            }
        }

        public static PdfRgbColor LightCyan
        {
            get
            {
                return new PdfRgbColor(224, 255, 255);
            }
        }

        public static PdfRgbColor LightGoldenrodYellow
        {
            get
            {
                return new PdfRgbColor(250, 250, 210);
            }
        }

        public static PdfRgbColor LightGreen
        {
            get
            {
                return new PdfRgbColor(144, 238, 144);
            }
        }

        public static PdfRgbColor LightGray
        {
            get
            {
                return new PdfRgbColor(211, 211, 211);
            }
        }

        public static PdfRgbColor LightPink
        {
            get
            {
                return new PdfRgbColor(255, 182, 193);
            }
        }

        public static PdfRgbColor LightSalmon
        {
            get
            {
                return new PdfRgbColor(255, 160, 122);
            }
        }

        public static PdfRgbColor LightSeaGreen
        {
            get
            {
                return new PdfRgbColor(32, 178, 170);
            }
        }

        public static PdfRgbColor LightSkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 250);
            }
        }

        public static PdfRgbColor LightSlateGray
        {
            get
            {
                // Each component is a little above SlateGray's (112, 128, 144), keeping the same
                // steps of 17 and 16 between red, green and blue.
                return new PdfRgbColor(119, 136, 153);
            }
        }

        public static PdfRgbColor LightSteelBlue
        {
            get
            {
                return new PdfRgbColor(176, 196, 222);
            }
        }

        public static PdfRgbColor LightYellow
        {
            get
            {
                return new PdfRgbColor(255, 255, 224);
            }
        }

        public static PdfRgbColor Lime
        {
            get
            {
                // Full green alone, so the hash is 255 × 256 = 65280 and WriteComponents writes
                // 0.0, 1.0, 0.0.
                return new PdfRgbColor(0, 255, 0);
            }
        }

        public static PdfRgbColor LimeGreen
        {
            get
            {
                return new PdfRgbColor(50, 205, 50);
            }
        }

        public static PdfRgbColor Linen
        {
            get
            {
                return new PdfRgbColor(250, 240, 230);
            }
        }

        public static PdfRgbColor Magenta
        {
            get
            {
                // Same components as Fuchsia. The hash is 16711680 + 255 = 16711935.
                return new PdfRgbColor(255, 0, 255);
            }
        }

        public static PdfRgbColor Maroon
        {
            get
            {
                // Red at 128 only, the half-intensity counterpart of Red, just as Navy is the
                // half-intensity counterpart of Blue.
                return new PdfRgbColor(128, 0, 0);
            }
        }

        public static PdfRgbColor MediumAquamarine
        {
            get
            {
                return new PdfRgbColor(102, 205, 170);
            }
        }

        public static PdfRgbColor MediumBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 205);
            }
        }

        public static PdfRgbColor MediumOrchid
        {
            get
            {
                return new PdfRgbColor(186, 85, 211);
            }
        }

        public static PdfRgbColor MediumPurple
        {
            get
            {
                return new PdfRgbColor(147, 112, 219);
            }
        }

        public static PdfRgbColor MediumSeaGreen
        {
            get
            {
                return new PdfRgbColor(60, 179, 113);
            }
        }

        public static PdfRgbColor MediumSlateBlue
        {
            get
            {
                return new PdfRgbColor(123, 104, 238);
            }
        }

        public static PdfRgbColor MediumSpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 250, 154);
            }
        }

        public static PdfRgbColor MediumTurquoise
        {
            get
            {
                return new PdfRgbColor(72, 209, 204);
            }
        }

        public static PdfRgbColor MediumVioletRed
        {
            get
            {
                return new PdfRgbColor(199, 21, 133);
            }
        }

        public static PdfRgbColor MidnightBlue
        {
            get
            {
                return new PdfRgbColor(25, 25, 112);
            }
        }

        public static PdfRgbColor MintCream
        {
            get
            {
                return new PdfRgbColor(245, 255, 250);
            }
        }

        public static PdfRgbColor MistyRose
        {
            get
            {
                return new PdfRgbColor(255, 228, 225);
            }
        }

        public static PdfRgbColor Moccasin
        {
            get
            {
                return new PdfRgbColor(255, 228, 181);
            }
        }

        public static PdfRgbColor NavajoWhite
        {
            get
            {
                return new PdfRgbColor(255, 222, 173);
            }
        }

        public static PdfRgbColor Navy
        {
            get
            {
                // Blue at 128 only. The hash is simply 128 because both upper bytes are zero.
                return new PdfRgbColor(0, 0, 128);
            }
        }

        public static PdfRgbColor OldLace
        {
            get
            {
                return new PdfRgbColor(253, 245, 230);
            }
        }

        public static PdfRgbColor Olive
        {
            get
            {
                // Half of Yellow's red and green, with blue at zero. The hash is 8388608 + 32768 =
                // 8421376.
                return new PdfRgbColor(128, 128, 0);
            }
        }

        public static PdfRgbColor OliveDrab
        {
            get
            {
                return new PdfRgbColor(107, 142, 35);
            }
        }

        public static PdfRgbColor Orange
        {
            get
            {
                // Green 165 writes 0.64706, the same fraction that Brown's red produces.
                return new PdfRgbColor(255, 165, 0);
            }
        }

        public static PdfRgbColor OrangeRed
        {
            get
            {
                return new PdfRgbColor(255, 69, 0);
            }
        }

        public static PdfRgbColor Orchid
        {
            get
            {
                return new PdfRgbColor(218, 112, 214);
            }
        }

        public static PdfRgbColor PaleGoldenrod
        {
            get
            {
                return new PdfRgbColor(238, 232, 170);
            }
        }

        public static PdfRgbColor PaleGreen
        {
            get
            {
                return new PdfRgbColor(152, 251, 152);
            }
        }

        public static PdfRgbColor PaleTurquoise
        {
            get
            {
                return new PdfRgbColor(175, 238, 238);
            }
        }

        public static PdfRgbColor PaleVioletRed
        {
            get
            {
                return new PdfRgbColor(219, 112, 147);
            }
        }

        public static PdfRgbColor PapayaWhip
        {
            get
            {
                return new PdfRgbColor(255, 239, 213);
            }
        }

        public static PdfRgbColor PeachPuff
        {
            get
            {
                return new PdfRgbColor(255, 218, 185);
            }
        }

        public static PdfRgbColor Peru
        {
            get
            {
                return new PdfRgbColor(205, 133, 63);
            }
        }

        public static PdfRgbColor Pink
        {
            get
            {
                return new PdfRgbColor(255, 192, 203);
            }
        }

        public static PdfRgbColor Plum
        {
            get
            {
                return new PdfRgbColor(221, 160, 221);
            }
        }

        public static PdfRgbColor PowderBlue
        {
            get
            {
                return new PdfRgbColor(176, 224, 230);
            }
        }

        public static PdfRgbColor Purple
        {
            get
            {
                // Half of Magenta's red and blue. The hash is 8388608 + 128 = 8388736.
                return new PdfRgbColor(128, 0, 128);
            }
        }

        public static PdfRgbColor Red
        {
            get
            {
                // Hash is 255 shifted left by 16, 16711680, and WriteComponents writes 1.0, 0.0,
                // 0.0.
                return new PdfRgbColor(255, 0, 0);
            }
        }

        public static PdfRgbColor RosyBrown
        {
            get
            {
                return new PdfRgbColor(188, 143, 143);
            }
        }

        public static PdfRgbColor RoyalBlue
        {
            get
            {
                return new PdfRgbColor(65, 105, 225);
            }
        }

        public static PdfRgbColor SaddleBrown
        {
            get
            {
                return new PdfRgbColor(139, 69, 19);
            }
        }

        public static PdfRgbColor Salmon
        {
            get
            {
                return new PdfRgbColor(250, 128, 114);
            }
        }

        public static PdfRgbColor SandyBrown
        {
            get
            {
                return new PdfRgbColor(244, 164, 96);
            }
        }

        public static PdfRgbColor SeaGreen
        {
            get
            {
                return new PdfRgbColor(46, 139, 87);
            }
        }

        public static PdfRgbColor SeaShell
        {
            get
            {
                return new PdfRgbColor(255, 245, 238);
            }
        }

        public static PdfRgbColor Sienna
        {
            get
            {
                return new PdfRgbColor(160, 82, 45);
            }
        }

        public static PdfRgbColor Silver
        {
            get
            {
                // Components of 192 sit between Gray at 128 and LightGray at 211. 192 / 255 gives
                // 0.75294.
                return new PdfRgbColor(192, 192, 192);
            }
        }

        public static PdfRgbColor SkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 235);
            }
        }

        public static PdfRgbColor SlateBlue
        {
            get
            {
                return new PdfRgbColor(106, 90, 205);
            }
        }

        public static PdfRgbColor SlateGray
        {
            get
            {
                return new PdfRgbColor(112, 128, 144);
            }
        }

        public static PdfRgbColor Snow
        {
            get
            {
                return new PdfRgbColor(255, 250, 250);
            }
        }

        public static PdfRgbColor SpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 255, 127);
            }
        }

        public static PdfRgbColor SteelBlue
        {
            get
            {
                return new PdfRgbColor(70, 130, 180);
            }
        }

        public static PdfRgbColor Tan
        {
            get
            {
                return new PdfRgbColor(210, 180, 140);
            }
        }

        public static PdfRgbColor Teal
        {
            get
            {
                // Half of Cyan's green and blue. The hash is 32768 + 128 = 32896.
                return new PdfRgbColor(0, 128, 128);
            }
        }

        public static PdfRgbColor Thistle
        {
            get
            {
                return new PdfRgbColor(216, 191, 216);
            }
        }

        public static PdfRgbColor Tomato
        {
            get
            {
                return new PdfRgbColor(255, 99, 71);
            }
        }

        public static PdfRgbColor Turquoise
        {
            get
            {
                return new PdfRgbColor(64, 224, 208);
            }
        }

        public static PdfRgbColor Violet
        {
            get
            {
                return new PdfRgbColor(238, 130, 238);
            }
        }

        public static PdfRgbColor Wheat
        {
            get
            {
                return new PdfRgbColor(245, 222, 179);
            }
        }

        public static PdfRgbColor White
        {
            get
            {
                // This is the largest packed value, 16711680 + 65280 + 255 = 16777215, which still
                // fits in 24 bits. WriteComponents writes 1.0 three times.
                return new PdfRgbColor(255, 255, 255);
            }
        }

        public static PdfRgbColor WhiteSmoke
        {
            get
            {
                return new PdfRgbColor(245, 245, 245);
            }
        }

        public static PdfRgbColor Yellow
        {
            get
            {
                // Red and green at full with blue at zero give a hash of 16711680 + 65280 =
                // 16776960.
                return new PdfRgbColor(255, 255, 0);
            }
        }

        public static PdfRgbColor YellowGreen
        {
            get
            {
                // WriteComponents gives 154 / 255 = 0.60392 for red, 205 / 255 = 0.80392 for green
                // and 50 / 255 = 0.19608 for blue.
                return new PdfRgbColor(154, 205, 50);
            }
        }
    }
}
