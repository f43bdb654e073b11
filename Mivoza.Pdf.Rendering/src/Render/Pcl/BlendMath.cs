/*
 * Integer blend arithmetic on 0–255 channels and on colors packed as four 8-bit lanes. The alpha
 * helpers widen alpha so that a shift by 8 can replace division by 255. The separable modes build
 * on Multiply, a rounded x*y/255. Luminosity and Color chain SetLuminosity and SetSaturation,
 * which weight red, green and blue by 77, 151 and 28 (summing to 256) and rescale channels with
 * 16.16 fixed-point factors.
 */
using System;
using System.Linq;

namespace Mivoza.Pdf.Render.Pcl
{
    class BlendMath
    {
        public BlendMath()
        {
        }

        /// <summary>
        /// Maps 0–255 onto 0–256: 255 becomes 256, 128 becomes 129, and 127 and below stay
        /// unchanged.
        /// </summary>
        internal static int WidenAlpha(int alpha)
        {
            return alpha + (alpha >> 7);
        }

        /// <summary>
        /// An alpha of 256 returns value unchanged, but 255 does not: 200 * 255 &gt;&gt; 8 gives
        /// 199.
        /// </summary>
        internal static int ScaleByAlpha(int value, int alpha)
        {
            return (value * alpha) >> 8;
        }

        internal static int MixChannels(int first, int firstAlpha, int second, int secondAlpha)
        {
            return (first * firstAlpha >> 8) + (second * secondAlpha >> 8);
        }

        /// <summary>
        /// The byte cast keeps only the low 8 bits of each lane sum, so 300 becomes 44 and lanes
        /// never carry into each other.
        /// </summary>
        internal static int MixColors(int firstColor, int firstAlpha, int secondColor, int secondAlpha)
        {
            byte redALt = (byte) ((((firstColor >> 24) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 24) & 0xFF) * secondAlpha >> 8));
            byte greenRed = (byte) ((((firstColor >> 16) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 16) & 0xFF) * secondAlpha >> 8));
            byte blueRed = (byte) ((((firstColor >> 8) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 8) & 0xFF) * secondAlpha >> 8));
            byte blackRed = (byte) ((((firstColor) & 0xFF) * firstAlpha >> 8) + (((secondColor) & 0xFF) * secondAlpha >> 8));

            return (redALt << 24) + (greenRed << 16) + (blueRed << 8) + (blackRed);
        }

        /// <summary>
        /// Produces the same packed result as MixColors, lane for lane.
        /// </summary>
        internal static int OrderDrive(int firstColor, int firstAlpha, int secondColor, int secondAlpha)
        {
            var redALt = (byte)((((firstColor >> 24) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 24) & 0xFF) * secondAlpha >> 8));
            var greenRed = (byte)((((firstColor >> 16) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 16) & 0xFF) * secondAlpha >> 8));
            var blueRed = (byte)((((firstColor >> 8) & 0xFF) * firstAlpha >> 8) + (((secondColor >> 8) & 0xFF) * secondAlpha >> 8));
            var blackRed = (byte)((((firstColor) & 0xFF) * firstAlpha >> 8) + (((secondColor) & 0xFF) * secondAlpha >> 8));

            return (redALt << 24) + (greenRed << 16) + (blueRed << 8) + (blackRed);
        }

        /// <summary>
        /// Alpha 0 gives destination and 256 gives source; source 200, destination 100 and alpha
        /// 128 give (12800 + 25600) &gt;&gt; 8 = 150.
        /// </summary>
        internal static int Interpolate(int source, int destination, int alpha)
        {
            return ((source - destination) * alpha + (destination << 8)) >> 8; 
        }

        /// <summary>
        /// Rounds first*second/255 without dividing: 255*255 gives 65153, then 65407, then 255;
        /// 128*128 gives 16512, then 16576, then 64.
        /// </summary>
        internal static int Multiply(int first, int second)
        {
            int t = first * second + 0x80;
            t += t >> 8;
            return t >> 8;
        }

        internal static int Screen(int first, int second)
        {
            return first + second - Multiply(first, second);
        }

        /// <summary>
        /// A source up to 127 multiplies by twice itself; above that it screens with 2s - 255, so a
        /// source of 200 screens with 145.
        /// </summary>
        internal static int HardLight(int backdrop, int source)
        {
            int temp = source << 1;
            if (source <= 0x7F) return Multiply(backdrop, temp);
            else return Screen(backdrop, temp - 255);
        }

        /// <summary>
        /// A backdrop of 0 returns 0 first. An inverted source at or below the backdrop returns
        /// 255, which catches a source of 255 and keeps the divisor nonzero. Otherwise the result
        /// is 255*backdrop/inverted source, rounded: backdrop 100 and source 55 give 51200 / 400 =
        /// 128.
        /// </summary>
        internal static int ColorDodge(int backdrop, int source)
        {
            source = 255 - source;
            if (backdrop == 0)
                return 0;
            else if (backdrop >= source)
                return 255;
            return (510 * backdrop + source) / (source << 1);
        }

        /// <summary>
        /// Mirrors ColorDodge on the inverted backdrop, and the &gt;= test catches a source of 0
        /// before the division. Backdrop 200 and source 110 give 255 - 28160 / 220 = 127.
        /// </summary>
        internal static int ColorBurn(int backdrop, int source)
        {
            backdrop = 255 - backdrop;
            if (backdrop == 0)
                return 255;
            if (backdrop >= source)
                return 0;
            return 255 - (510 * backdrop + source) / (source << 1);

        }

        /// <summary>
        /// Below 128 it darkens by backdrop*(255 - 2s)*(255 - backdrop)/255². Otherwise it moves
        /// toward t, which is a cubic in backdrop below 64 and sqrt(255*backdrop) above. Backdrop
        /// 100 and source 200 give t = 159 and 100 + Multiply(145, 59) = 134. For backdrops below
        /// 64, (backdrop &lt;&lt; 4) - 3060 is negative, and the shifts in Multiply round it toward
        /// negative infinity.
        /// </summary>
        internal static int SoftLight(int backdrop, int source)
        {
            if (source < 0x80)
            {
                return backdrop - Multiply(Multiply(255 - (source << 1), backdrop), 255 - backdrop);
            }
            else
            {
                int t;
                if (backdrop < 64)
                    t = Multiply(Multiply((backdrop << 4) - 12 * 255, backdrop) + 4 * 255, backdrop);
                else
                    t = (int)Math.Sqrt(255 * backdrop);
                return backdrop + Multiply((source << 1) - 255, t - backdrop);
            }
        }

        /// <summary>
        /// Passes the source as the color and the backdrop as the luminosity target, so the result
        /// is the source color moved to the backdrop's luminosity.
        /// </summary>
        internal static void Luminosity(int backdropRed, int backdropGreen, int backdropBlue, int sourceRed, int sourceGreen, int sourceBlue,
            out int resultRed, out int resultGreen, out int resultBlue)
        {
            SetLuminosity(sourceRed, sourceGreen, sourceBlue, backdropRed, backdropGreen, backdropBlue, out resultRed, out resultGreen, out resultBlue);
        }

        /// <summary>
        /// First moves the source color to the backdrop's luminosity, then gives that color the
        /// backdrop's max-minus-min spread.
        /// </summary>
        internal static void Color(int backdropRed, int backdropGreen, int backdropBlue, int sourceRed, int sourceGreen, int sourceBlue,
            out int resultRed, out int resultGreen, out int resultBlue)
        {
            int A, B, C;
            SetLuminosity(sourceRed, sourceGreen, sourceBlue, backdropRed, backdropGreen, backdropBlue, out A, out B, out C);
            SetSaturation(A, B, C, backdropRed, backdropGreen, backdropBlue, out resultRed, out resultGreen, out resultBlue);
        }

        /// <summary>
        /// L is the rounded luminosity difference and is added to every channel; G, B and R hold
        /// the shifted red, green and blue, in that order. Because + binds tighter than &gt;&gt;,
        /// the 0x80 rounds the whole sum.
        /// </summary>
        internal static void SetLuminosity(int red, int green, int blue, int lumRed, int lumGreen, int lumBlue,
            out int resultRed, out int resultGreen, out int resultBlue)
        {
            int L = (lumRed - red) * 77 + (lumGreen - green) * 151 + (lumBlue - blue) * 28 + 0x80 >> 8;

            int t;
            int G = red + L;
            int B = green + L;
            int R = blue + L;
            // With inputs in 0–255, the shifted channels lie in -255..510, and every out-of-range
            // value in that span has bit 8 set.
            if (((G | B | R) & 0x100) != 0)
            {
                int l = lumRed * 77 + lumGreen * 151 + lumBlue * 28 + 0x80 >> 8;
                // When L > 0, a channel can only overflow above 255, so channels are pulled toward
                // l until the largest is 255. Otherwise the smallest is lifted to 0. In both cases
                // the divisor is positive.
                if (L > 0)
                {
                    int mx = Math.Max(G, Math.Max(B, R));
                    t = ((0xFF - l) << 16) / (mx - l);
                }
                else
                {
                    int mn = Math.Min(G, Math.Min(B, R));
                    t = (l << 16) / (l - mn);
                }
                G = l + ((G - l) * t + 0x8000 >> 16);
                B = l + ((B - l) * t + 0x8000 >> 16);
                R = l + ((R - l) * t + 0x8000 >> 16);
            }
            resultRed = G;
            resultGreen = B;
            resultBlue = R;
        }

        internal static void SetSaturation(int red, int green, int blue, int satRed, int satGreen, int satBlue,
            out int resultRed, out int resultGreen, out int resultBlue)
        {
            int mn = Math.Min(red, Math.Min(green, blue));
            int mx = Math.Max(red, Math.Max(green, blue));
            // The three channels are equal, so the gray input is returned as it is and the zero
            // divisor below never arises.
            if (mn == mx)
            {
                resultRed = green;
                resultGreen = green;
                resultBlue = green;
                return;
            }
            int omn = Math.Min(satRed, Math.Min(satGreen, satBlue));
            int omx = Math.Max(satRed, Math.Max(satGreen, satBlue));
            int L;
            // Subtraction binds tighter than <<, so t is (omx - omn)/(mx - mn) in 16.16, applied
            // about the luminosity L rather than about the minimum.
            int t = (omx - omn << 16) / (mx - mn);
            L = red * 77 + green * 151 + blue * 28 + 0x80 >> 8;
            int G = L + ((red - L) * t + 0x8000 >> 16);
            int B = L + ((green - L) * t + 0x8000 >> 16);
            int R = L + ((blue - L) * t + 0x8000 >> 16);

            if (((G | B | R) & 0x100) != 0)
            {
                int tMn = Math.Min(G, Math.Min(B, R));
                int tMx = Math.Max(G, Math.Max(B, R));
                int dn, dx;

                // dn would bring the minimum to 0 and dx the maximum to 255, and the smaller of
                // the two keeps both in range. With L 100, minimum -50 and maximum 300, dn is
                // 43690 and dx is 50790, so -50 becomes 0 and 300 becomes 233.
                if (tMn < 0) dn = (L << 16) / (L - tMn);
                else dn = 1 << 16;

                if (tMx > 255) dx = ((255 - L) << 16) / (tMx - L);
                else dx = 1 << 16;

                t = Math.Min(dn, dx);
                G = L + ((G - L) * t + 0x8000 >> 16);
                B = L + ((B - L) * t + 0x8000 >> 16);
                R = L + ((R - L) * t + 0x8000 >> 16);
            }
            resultRed = G;
            resultGreen = B;
            resultBlue = R;
        }
    }
}
