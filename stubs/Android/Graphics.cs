// Part of the Mono.Android stand-in: Android.Graphics and Android.Graphics.Drawables. Bitmaps, canvases and image
// encoding hand on to SkiaSharp, so PNG and JPEG bytes are real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        readonly uint argb;

        public Color(int argb)
        {
            this.argb = unchecked((uint)argb);
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            argb = ((uint)(a & 0xff) << 24) | ((uint)(r & 0xff) << 16) | ((uint)(g & 0xff) << 8) | (uint)(b & 0xff);
        }

        public byte A => (byte)(argb >> 24);

        public byte R => (byte)(argb >> 16);

        public byte G => (byte)(argb >> 8);

        public byte B => (byte)argb;

        public int ToArgb() => unchecked((int)argb);

        public static implicit operator int(Color c) => c.ToArgb();

        public static bool operator ==(Color a, Color b) => a.argb == b.argb;

        public static bool operator !=(Color a, Color b) => a.argb != b.argb;

        public override bool Equals(object obj) => obj is Color c && c.argb == argb;

        public override int GetHashCode() => (int)argb;

        public override string ToString() => "#" + argb.ToString("X8");

        internal SKColor ToSK() => new SKColor(R, G, B, A);

        public static Color Black => new Color(0, 0, 0);

        public static Color White => new Color(255, 255, 255);

        public static Color Red => new Color(255, 0, 0);

        public static Color Green => new Color(0, 255, 0);

        public static Color Blue => new Color(0, 0, 255);

        public static Color Gray => new Color(0x88, 0x88, 0x88);

        public static Color LightGray => new Color(0xcc, 0xcc, 0xcc);

        public static Color DarkGray => new Color(0x44, 0x44, 0x44);

        public static Color Yellow => new Color(255, 255, 0);

        public static Color Transparent => new Color(0);

        /// <summary>
        /// This table is smaller than Android's: aqua, fuchsia, lime, maroon, navy, olive, purple,
        /// silver, teal, lightgrey and darkgrey are not known here, so ParseColor throws for them
        /// where Android accepts them, and "transparent" is accepted here although Android's
        /// parseColor throws for it.
        /// </summary>
        static readonly Dictionary<string, Color> names = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
        {
            { "black", Black }, { "white", White }, { "red", Red }, { "green", Green }, { "blue", Blue },
            { "gray", Gray }, { "grey", Gray }, { "lightgray", LightGray }, { "darkgray", DarkGray },
            { "yellow", Yellow }, { "cyan", new Color(0, 255, 255) }, { "magenta", new Color(255, 0, 255) },
            { "transparent", Transparent }
        };

        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a colour name; throws ArgumentException otherwise (as Android).</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null)
                throw new ArgumentException("Unknown color");
            if (colorString.StartsWith("#"))
            {
                var hex = colorString.Substring(1);
                uint v;
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                {
                    if (hex.Length == 6)
                        v |= 0xff000000;
                    return new Color(unchecked((int)v));
                }
                throw new ArgumentException("Unknown color: " + colorString);
            }
            Color c;
            if (names.TryGetValue(colorString, out c))
                return c;
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public static int Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha).ToArgb();

        public static int Rgb(int red, int green, int blue) => new Color(red, green, blue).ToArgb();
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    public class Typeface : Java.Lang.Object
    {
        internal TypefaceStyle Style;

        public static Typeface Default => new Typeface();

        public static Typeface DefaultBold => new Typeface { Style = TypefaceStyle.Bold };

        /// <summary>
        /// The family argument is ignored; only the style is kept.
        /// </summary>
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface { Style = style };
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public int CenterX() => (Left + Right) / 2;

        public int CenterY() => (Top + Bottom) / 2;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);

        public override string ToString() => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
    }

    /// <summary>Drawing settings: colour, stroke, style, text size, shadow.</summary>
    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            AntiAlias = (flags & PaintFlags.AntiAlias) != 0;
        }

        public sealed class Style : Java.Lang.Object
        {
            internal readonly SKPaintStyle Value;

            Style(SKPaintStyle value)
            {
                Value = value;
            }

            public static readonly Style Fill = new Style(SKPaintStyle.Fill);
            public static readonly Style Stroke = new Style(SKPaintStyle.Stroke);
            public static readonly Style FillAndStroke = new Style(SKPaintStyle.StrokeAndFill);
        }

        public sealed class Align : Java.Lang.Object
        {
            internal readonly SKTextAlign Value;

            Align(SKTextAlign value)
            {
                Value = value;
            }

            public static readonly Align Left = new Align(SKTextAlign.Left);
            public static readonly Align Center = new Align(SKTextAlign.Center);
            public static readonly Align Right = new Align(SKTextAlign.Right);
        }

        [Flags]
        public enum PaintFlags
        {
            AntiAlias = 1
        }

        public bool AntiAlias { get; set; }

        public Color Color { get; set; } = Color.Black;

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12;

        public Typeface Typeface { get; private set; }

        public Style CurrentStyle { get; private set; } = Style.Fill;

        public Align TextAlign { get; set; } = Align.Left;

        public int Alpha
        {
            get { return Color.A; }
            set { Color = new Color(Color.R, Color.G, Color.B, value); }
        }

        internal float ShadowRadius, ShadowDx, ShadowDy;
        internal Color ShadowColor;

        public void SetStyle(Style style) => CurrentStyle = style ?? Style.Fill;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
            ShadowRadius = radius;
            ShadowDx = dx;
            ShadowDy = dy;
            ShadowColor = shadowColor;
        }

        public void ClearShadowLayer() => ShadowRadius = 0;

        internal SKPaint ToSK()
        {
            var p = new SKPaint
            {
                IsAntialias = AntiAlias,
                Color = Color.ToSK(),
                StrokeWidth = StrokeWidth,
                Style = CurrentStyle.Value
            };
            if (ShadowRadius > 0)
                p.ImageFilter = SKImageFilter.CreateDropShadow(ShadowDx, ShadowDy, ShadowRadius / 2, ShadowRadius / 2, ShadowColor.ToSK());
            return p;
        }

        internal SKFont ToFont()
        {
            // Only boldness reaches the font: Italic and the italic part of BoldItalic give an
            // upright face here, unlike Android.
            var bold = Typeface != null && (Typeface.Style == TypefaceStyle.Bold || Typeface.Style == TypefaceStyle.BoldItalic);
            var tf = bold ? SKTypeface.FromFamilyName(null, SKFontStyle.Bold) : SKTypeface.Default;
            return new SKFont(tf, TextSize);
        }

        public float MeasureText(string text)
        {
            using (var font = ToFont())
                return font.MeasureText(text ?? "");
        }

        /// <summary>Bounds of the text (start to end) relative to the baseline origin.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var s = (text ?? "").Substring(start, end - start);
            using (var font = ToFont())
            {
                SKRect r;
                font.MeasureText(s, out r);
                if (r.IsEmpty && s.Length > 0)
                    r = new SKRect(0, -TextSize * 0.7f, TextSize * 0.6f * s.Length, 0);
                bounds.Set((int)Math.Floor(r.Left), (int)Math.Floor(r.Top), (int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
            }
        }
    }

    /// <summary>A bitmap held by an SKBitmap.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap SK { get; private set; }

        internal Bitmap(SKBitmap bitmap)
        {
            SK = bitmap;
        }

        public sealed class Config : Java.Lang.Object
        {
            internal readonly SKColorType ColorType;

            Config(SKColorType colorType)
            {
                ColorType = colorType;
            }

            public static readonly Config Argb8888 = new Config(SKColorType.Rgba8888);
            public static readonly Config Rgb565 = new Config(SKColorType.Rgb565);
            public static readonly Config Alpha8 = new Config(SKColorType.Alpha8);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Format;

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Webp = new CompressFormat(SKEncodedImageFormat.Webp);
        }

        public int Width => SK?.Width ?? 0;

        public int Height => SK?.Height ?? 0;

        public bool IsRecycled => SK == null;

        public int ByteCount => SK?.ByteCount ?? 0;

        /// <summary>A blank (transparent) bitmap of the size.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            // The config argument is ignored and every bitmap is 8-bit RGBA premultiplied, while
            // Android allocates the requested config such as Rgb565 or Alpha8.
            var bm = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
            bm.Erase(SKColors.Transparent);
            return new Bitmap(bm);
        }

        public static Bitmap CreateBitmap(Bitmap source)
        {
            return new Bitmap(source.SK.Copy());
        }

        /// <summary>
        /// Android throws IllegalArgumentException when the rectangle reaches outside the source
        /// bitmap; this stub makes no such check.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var bm = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
            source.SK.ExtractSubset(bm, new SKRectI(x, y, x + width, y + height));
            return new Bitmap(bm.Copy());
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter argument is ignored and linear sampling is always used, while Android
            // uses nearest-neighbour sampling when filter is false.
            var bm = new SKBitmap(new SKImageInfo(dstWidth, dstHeight, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(bm))
            using (var image = SKImage.FromBitmap(src.SK))
                canvas.DrawImage(image, new SKRect(0, 0, dstWidth, dstHeight), new SKSamplingOptions(SKFilterMode.Linear), null);
            return new Bitmap(bm);
        }

        /// <summary>Encodes the bitmap into the stream (PNG ignores quality; JPEG has no alpha, so it is flattened
        /// onto black as Android does).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (SK == null)
                throw new InvalidOperationException("Can't compress a recycled bitmap");
            using (var image = SKImage.FromBitmap(SK))
            using (var data = image.Encode(format.Format, Math.Max(0, Math.Min(100, quality))))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public int GetPixel(int x, int y)
        {
            var c = SK.GetPixel(x, y);
            return new Color(c.Red, c.Green, c.Blue, c.Alpha).ToArgb();
        }

        /// <summary>
        /// This stub has no notion of an immutable bitmap, so pixels can be set on any bitmap,
        /// including decoded ones, where Android throws IllegalStateException for an immutable
        /// bitmap.
        /// </summary>
        public void SetPixel(int x, int y, int color)
        {
            var c = new Color(color);
            SK.SetPixel(x, y, c.ToSK());
        }

        public void EraseColor(int color) => SK.Erase(new Color(color).ToSK());

        public void Recycle()
        {
            SK?.Dispose();
            SK = null;
        }

        /// <summary>
        /// Disposing recycles the pixels here; in Xamarin.Android disposing only releases the
        /// managed handle and leaves the Java bitmap unrecycled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Recycle();
            base.Dispose(disposing);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes PNG, JPEG, GIF, BMP or WebP bytes; null when they are no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Null data gives null here, while Android throws for it.
            if (data == null || length <= 0)
                return null;
            var bytes = offset == 0 && length == data.Length ? data : data.Skip(offset).Take(length).ToArray();
            var bm = SKBitmap.Decode(bytes);
            return bm == null ? null : new Bitmap(Normalize(bm));
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                var bytes = ms.ToArray();
                return DecodeByteArray(bytes, 0, bytes.Length);
            }
        }

        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName))
                return null;
            var bytes = File.ReadAllBytes(pathName);
            return DecodeByteArray(bytes, 0, bytes.Length);
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            return (res.GetDrawable(id) as Drawables.BitmapDrawable)?.Bitmap;
        }

        static SKBitmap Normalize(SKBitmap bm)
        {
            if (bm.ColorType == SKColorType.Rgba8888 && bm.AlphaType == SKAlphaType.Premul)
                return bm;
            var copy = new SKBitmap(new SKImageInfo(bm.Width, bm.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(copy))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(bm, 0, 0);
            }
            bm.Dispose();
            return copy;
        }
    }

    /// <summary>Draws into a bitmap through SKCanvas (a canvas made without a bitmap draws nowhere).</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas canvas;
        readonly Bitmap bitmap;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            canvas = new SKCanvas(bitmap.SK);
        }

        public int Width => bitmap?.Width ?? 0;

        public int Height => bitmap?.Height ?? 0;

        public void DrawColor(Color color)
        {
            canvas?.DrawColor(color.ToSK(), SKBlendMode.SrcOver);
        }

        public void DrawARGB(int a, int r, int g, int b) => DrawColor(new Color(r, g, b, a));

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            if (canvas == null)
                return;
            using (var p = paint.ToSK())
            {
                p.Style = SKPaintStyle.Stroke;
                canvas.DrawLine(startX, startY, stopX, stopY, p);
            }
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            if (canvas == null)
                return;
            using (var p = paint.ToSK())
                canvas.DrawRect(new SKRect(left, top, right, bottom), p);
        }

        public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawRect(RectF r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            if (canvas == null)
                return;
            using (var p = paint.ToSK())
                canvas.DrawCircle(cx, cy, radius, p);
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            if (canvas == null || string.IsNullOrEmpty(text))
                return;
            using (var p = paint.ToSK())
            using (var font = paint.ToFont())
                canvas.DrawText(text, x, y, paint.TextAlign.Value, font, p);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            if (canvas == null)
                return;
            using (var p = paint?.ToSK())
                canvas.DrawBitmap(bitmap.SK, left, top, p);
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            if (canvas == null)
                return;
            using (var image = SKImage.FromBitmap(bitmap.SK))
            using (var p = paint?.ToSK())
                canvas.DrawImage(image, src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height), dst.ToSK(), new SKSamplingOptions(SKFilterMode.Linear), p);
        }

        /// <summary>Draws connected line segments through the points of each stroke (stand-in helper for signature pads).</summary>
        internal void DrawPolyline(IList<System.Drawing.PointF> points, Paint paint)
        {
            if (canvas == null || points.Count == 0)
                return;
            using (var p = paint.ToSK())
            {
                p.Style = SKPaintStyle.Stroke;
                p.StrokeCap = SKStrokeCap.Round;
                p.StrokeJoin = SKStrokeJoin.Round;
                if (points.Count == 1)
                {
                    canvas.DrawPoint(points[0].X, points[0].Y, p);
                    return;
                }
                using (var path = new SKPath())
                {
                    path.MoveTo(points[0].X, points[0].Y);
                    for (int i = 1; i < points.Count; i++)
                        path.LineTo(points[i].X, points[i].Y);
                    canvas.DrawPath(path, p);
                }
            }
        }

        public int Save() => canvas?.Save() ?? 0;

        public void Restore() => canvas?.Restore();

        public void Translate(float dx, float dy) => canvas?.Translate(dx, dy);

        public void Scale(float sx, float sy) => canvas?.Scale(sx, sy);

        protected override void Dispose(bool disposing)
        {
            if (canvas != null)
            {
                canvas.Flush();
                canvas.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>Stand-in only: the resource name it was read from.</summary>
        public string Name { get; set; }

        public Rect Bounds { get; private set; } = new Rect();

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual void Draw(Canvas canvas)
        {
        }

        public virtual bool SetState(int[] stateSet) => false;

        public virtual Drawable Current => this;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            // The bitmap is drawn at its own size from the top-left of the bounds, while Android's
            // BitmapDrawable by default scales it to fill the bounds.
            if (Bitmap != null)
                canvas.DrawBitmap(Bitmap, Bounds.Left, Bounds.Top, null);
        }
    }

    /// <summary>
    /// Draw is not overridden, so this drawable paints nothing, unlike Android, where a
    /// ColorDrawable fills its bounds with its colour.
    /// </summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>Picks a drawable by state: the first entry whose required states all hold.</summary>
    public class StateListDrawable : Drawable
    {
        readonly List<KeyValuePair<int[], Drawable>> states = new List<KeyValuePair<int[], Drawable>>();
        int[] current = new int[0];

        public StateListDrawable()
        {
        }

        public void AddState(int[] stateSet, Drawable drawable) => states.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));

        public override bool SetState(int[] stateSet)
        {
            // This always reports a change, while Android returns true only when the selected
            // drawable changes.
            current = stateSet ?? new int[0];
            return true;
        }

        public override Drawable Current
        {
            get
            {
                foreach (var s in states)
                {
                    bool ok = s.Key.All(req => req >= 0 ? current.Contains(req) : !current.Contains(-req));
                    if (ok)
                        return s.Value;
                }
                return null;
            }
        }
    }
}
