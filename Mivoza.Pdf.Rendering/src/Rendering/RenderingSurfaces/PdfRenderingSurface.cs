/*
 * Abstract base for the pixel surfaces that rendering draws into. It stores placement bounds,
 * pixel size, channel count, colour space and group state (isolated, knockout, alpha), while
 * subclasses supply the pixel storage and access. The base versions of the access members do
 * nothing, return -1 or null, or throw NotImplementedException, so working surfaces depend on
 * overrides. The Nth-pixel helpers turn a linear index into x and y using the surface width before
 * calling GetPixel, SetPixel, GetSpan or SetSpan. GrowToInclude enlarges a byte or int buffer to
 * the union of the current bounds and a new box, copying the old pixels into place before updating
 * bounds and size.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public abstract class PdfRenderingSurface
    {
        #region Declarations

        /// <summary>
        /// Pixel format. PixelLayout maps it to one of three layouts, and ShallowClone copies it.
        /// </summary>
        protected PdfRenderingSurfaceType type;
        /// <summary>
        /// Pixel width and height, kept apart from Bounds: SetLocation moves Bounds without
        /// touching them, while GrowToInclude resets both to the union size.
        /// </summary>
        internal int surfaceWidth;
        internal int surfaceHeight;
        protected int channelCount;
        /// <summary>
        /// Internal aliases that read and write surfaceWidth and surfaceHeight.
        /// </summary>
        internal int width { get { return this.surfaceWidth; } set { this.surfaceWidth = value; } }
        internal int height { get { return this.surfaceHeight; } set { this.surfaceHeight = value; } }
        #endregion

        #region Public Fields

        /// <summary>
        /// Placement in pixels. X and Y come from X1 and Y1, and GrowToInclude treats these bounds
        /// as the position of the current buffer when copying.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public BoundingBox Bounds;

        #endregion

        #region Protected Fields

        /// <summary>
        /// Storage slot for subclasses. ShallowClone does not copy it, and GrowToInclude reaches
        /// the buffer through the bitmap interfaces instead.
        /// </summary>
        protected object rawBitmap;
        protected PdfColorSpace colorSpace;
        protected bool hasAlphaChannel;

        #endregion

        #region Private Fields

        private bool isIsolated;
        private bool isKnockout;
        private double alpha;

        #endregion

        #region Constructor

        protected PdfRenderingSurface() { }

        #endregion

        #region Public Properties

        public PdfRenderingSurfaceType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Groups surface types by storage: the three Int types use one int per pixel, the
        /// four-channel Byte types use four bytes per pixel, and RGB, BGR, grayscale and
        /// black-white use fewer channel bytes. For example, BgraByte gives FourBytesPerPixel.
        /// </summary>
        internal SurfacePixelLayout PixelLayout
        {
            get
            {
                SurfacePixelLayout result = SurfacePixelLayout.FewChannelBytes;

                // Any type not listed throws, so the initial value is never returned as a
                // fallback.
                switch (type)
                {
                    case PdfRenderingSurfaceType.ArgbInt:
                    case PdfRenderingSurfaceType.RgbaInt:
                    case PdfRenderingSurfaceType.BgraInt:
                        result = SurfacePixelLayout.IntPerPixel;
                        break;

                    case PdfRenderingSurfaceType.ArgbByte:
                    case PdfRenderingSurfaceType.RgbaByte:
                    case PdfRenderingSurfaceType.BgraByte:
                        result = SurfacePixelLayout.FourBytesPerPixel;
                        break;

                    case PdfRenderingSurfaceType.RgbByte:
                    case PdfRenderingSurfaceType.BgrByte:
                    case PdfRenderingSurfaceType.GrayscaleByte:
                    case PdfRenderingSurfaceType.BlackWhiteByte:
                        result = SurfacePixelLayout.FewChannelBytes;
                        break;

                    default:
                        throw new NotImplementedException();
                }

                return result;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int X
        {
            get
            {
                return this.Bounds.X1;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Y
        {
            get
            {
                return this.Bounds.Y1;
            }
        }

        public int Width
        {
            get
            {
                return this.surfaceWidth;
            }
        }

        public int Height
        {
            get
            {
                return this.surfaceHeight;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int ChannelCount
        {
            get
            {
                return this.channelCount;
            }
            internal set
            {
                this.channelCount = value;
            }
        }

        /// <summary>
        /// Bytes stored per pixel in a byte buffer; surfaces that store fewer bytes than they
        /// exchange override it.
        /// </summary>
        internal virtual int StoredPixelSize { get { return this.channelCount; } }



        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfColorSpace ColorSpace
        {
            get { return this.colorSpace; }
            set { this.colorSpace = value; }
        }

        internal bool HasAlphaChannel
        {
            get { return this.hasAlphaChannel; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsIsolated
        {
            get { return this.isIsolated; }
            set { this.isIsolated = value; }
        }




        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsKnockout
        {
            get { return this.isKnockout; }
            set { this.isKnockout = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Alpha
        {
            get { return this.alpha; }
            set { this.alpha = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Goes through Initialize at origin 0,0, which does nothing in this base class, so
        /// resizing depends on the subclass override.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSize(int width, int height)
        {
            this.Initialize(0, 0, width, height);
        }

        /// <summary>
        /// Keeps the size of Bounds while moving it, because X2 and Y2 are computed from the old X1
        /// and Y1 before those are overwritten. Bounds 10,10 to 110,60 moved to 0,0 give 0,0 to
        /// 100,50. Setting X1 and Y1 first would leave X2 and Y2 unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLocation(int x, int y)
        {
            this.Bounds.X2 = x + (this.Bounds.X2 - this.Bounds.X1);
            this.Bounds.Y2 = y + (this.Bounds.Y2 - this.Bounds.Y1);

            this.Bounds.X1 = x;
            this.Bounds.Y1 = y;
        }


        /// <summary>
        /// Hook for subclasses to set up storage for the given rectangle; SetSize reaches it.
        /// </summary>
        internal virtual void Initialize(int x, int y, int width, int height)
        {
        }

        internal virtual void SelectConfig()
        {
        }



        /// <summary>
        /// Subclasses create the instance in CreateCloneInstance; this copies only the descriptive fields, and
        /// what CreateCloneInstance does with pixel data decides whether pixels are shared.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface ShallowClone()
        {
            PdfRenderingSurface result = this.CreateCloneInstance();

            result.Bounds.X1 = this.Bounds.X1;
            result.Bounds.Y1 = this.Bounds.Y1;
            result.Bounds.X2 = this.Bounds.X2;
            result.Bounds.Y2 = this.Bounds.Y2;
            result.surfaceWidth = this.surfaceWidth;
            result.surfaceHeight = this.surfaceHeight;

            result.type = this.type;
            result.channelCount = this.channelCount;
            result.colorSpace = this.colorSpace;
            result.hasAlphaChannel = this.hasAlphaChannel;
            result.isIsolated = this.isIsolated;
            result.isKnockout = this.isKnockout;
            result.alpha = this.alpha;

            return result;
        }

        internal virtual PdfRenderingSurface CreateCloneInstance()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shorthand that passes copyData as false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height)
        {
            return this.CreateCompatibleSurface(x, y, width, height, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Clear(int color)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
        }

        /// <summary>
        /// The base version returns -1 and leaves color untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            return -1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The index runs row by row: with width 100, index 250 is x 50, y 2. A zero width makes
        /// the division throw.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetNthPixel(int pixelIndex, byte[] color, int colorOffset)
        {
            int x = pixelIndex % this.surfaceWidth;
            int y = pixelIndex / this.surfaceWidth;

            return this.GetPixel(x, y, color, colorOffset);
        }

        /// <summary>
        /// Here width is the span length in pixels, not the surface width; the start pixel comes
        /// from the index as in GetNthPixel.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)
        {
            int x = pixelIndex % this.surfaceWidth;
            int y = pixelIndex / this.surfaceWidth;

            this.GetSpan(x, y, width, color, colorOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixel(int pixelIndex, byte[] color, int colorOffset)
        {
            int x = pixelIndex % this.surfaceWidth;
            int y = pixelIndex / this.surfaceWidth;

            this.SetPixel(x, y, color, colorOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)
        {
            int x = pixelIndex % this.surfaceWidth;
            int y = pixelIndex / this.surfaceWidth;

            this.SetSpan(x, y, width, color, colorOffset);
        }

        internal virtual void WriteBitmap(Stream stream)
        {
        }

        /// <summary>
        /// Both base stream openers return null, so callers must handle a surface that does not
        /// override them.
        /// </summary>
        internal virtual RgbaSurfaceStream OpenRgbaStream()
        {
            return null;
        }

        internal virtual SurfaceStream OpenImageStream()
        {
            return null;
        }

        internal virtual bool CanHoldSize(int x, int y)
        {
            throw new NotImplementedException();
        }

        internal virtual void SetBitmap(object bitmap)
        {
        }

        /// <summary>
        /// Returns at once when the union equals the current bounds. Otherwise the surface must
        /// implement IByteBitmapSurface or IIntBitmapSurface. Bounds and size change only after the
        /// copy, because CopyBitmap reads the old Bounds as the source position.
        /// </summary>
        internal void GrowToInclude(BoundingBox bounds)
        {
            BoundingBox a = BoundingBox.Union(this.Bounds, bounds);

            if (BoundingBox.AreEqual(a, this.Bounds) == false)
            {
                // Byte surfaces copy with the bytes they store per pixel; every other surface is
                // treated as one int per pixel.
                IByteBitmapSurface rgbByte = this as IByteBitmapSurface;
                if (rgbByte != null)
                {
                    // For example, a 20 by 20 union with StoredPixelSize 3 needs 1200 bytes.
                    byte[] rawBitmap = new byte[a.Width * a.Height * this.StoredPixelSize];
                    this.CopyBitmap(rawBitmap, a, rgbByte.Bitmap, this.Bounds, this.StoredPixelSize);
                    this.SetBitmap(rawBitmap);
                }
                else
                {
                    IIntBitmapSurface argbInt = this as IIntBitmapSurface;
                    int[] rawBitmap = new int[a.Width * a.Height];
                    this.CopyBitmap(rawBitmap, a, argbInt.Bitmap, this.Bounds);
                    this.SetBitmap(rawBitmap);
                }
                this.Bounds = a;
                this.surfaceWidth = a.Width;
                this.surfaceHeight = a.Height;
            }
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Copies each packed source row into the larger target at the source's offset within it,
        /// so the target bounds must contain the source bounds, as a union does. With the source at
        /// 10,10, the target at 0,0 and target width 20, row 0 starts at pixel 10*20+10 = 210,
        /// times pixelSize bytes.
        /// </summary>
        void CopyBitmap(byte[] target, BoundingBox targetBounds, byte[] source, BoundingBox sourceBounds, int pixelSize)
        {
            int offsetX = sourceBounds.X1 - targetBounds.X1;
            int offsetY = sourceBounds.Y1 - targetBounds.Y1;
            int targetWidth = targetBounds.Width;
            int rowLength = sourceBounds.Width * pixelSize;
            int rowCount = sourceBounds.Height;
            for (int i = 0; i < rowCount; i++)
            {
                Buffer.BlockCopy(source, i * rowLength, target, ((i + offsetY) * targetWidth + offsetX) * pixelSize, rowLength);
            }
        }

        private void CopyBitmap(int[] target, BoundingBox targetBounds, int[] source, BoundingBox sourceBounds)
        {
            int offsetX = sourceBounds.X1 - targetBounds.X1;
            int offsetY = sourceBounds.Y1 - targetBounds.Y1;
            int targetWidth = targetBounds.Width;
            int rowLength = sourceBounds.Width;
            int rowCount = sourceBounds.Height;
            for (int i = 0; i < rowCount; i++)
            {
                // Buffer.BlockCopy counts bytes, so the int offsets and lengths are multiplied by
                // 4.
                Buffer.BlockCopy(source, i * rowLength * 4, target, ((i + offsetY) * targetWidth + offsetX) * 4, rowLength * 4);
            }
        }

        #endregion

    }
}
