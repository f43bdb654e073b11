using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents image that can be drawn using Graphics.DrawImage function.
    /// </summary>
    public class PdfImage
    {
        private PdfCosStream mCosStream;
        private ImageSourceType mSourceType;
        /// <summary>
        /// The colorspace for this image.
        /// </summary>
        protected PdfColorSpace colorSpace;
        private PdfImageMask mMask;
        private PdfAlternateImageCollection mAlternateImages;
        private PdfMeasure mMeasure;
        private PdfPointData mPointData;

        internal PdfImage()
        {
            // Every image starts as an image XObject stream whose source type is taken to be JPEG
            // until a subclass changes it.
            mCosStream = new PdfCosStream();
            mCosStream[PdfNames.Subtype] = PdfNames.Image;
            mSourceType = ImageSourceType.jpeg;
        }

        internal PdfCosStream CosStream
        {
            get { return mCosStream; }
            set { mCosStream = value; }
        }

        /// <summary>
        /// The image XObject stream, as the subclasses name it.
        /// </summary>
        protected PdfCosStream m_imageDictionary
        {
            get { return mCosStream; }
            set { mCosStream = value; }
        }

        /// <summary>
        /// The image XObject that is put in the page resources.
        /// </summary>
        internal PdfCosStream ImageXObject
        {
            get { return mCosStream; }
        }

        /// <summary>
        /// Width and height in pixels as drawn, used for the aspect ratio.
        /// </summary>
        internal double DrawnWidth
        {
            get { return ActualWidth; }
        }

        internal double DrawnHeight
        {
            get { return ActualHeigth; }
        }

        /// <summary>
        /// Orientation of the image; TopLeft draws it as stored.
        /// </summary>
        internal ImageOrientation RotationMode { get; set; } = ImageOrientation.TopLeft;

        internal ImageSourceType SourceType
        {
            get
            {
                return mSourceType;
            }
            set
            {
                mSourceType = value;
            }
        } 

        internal int ActualWidth
        {
            get 
            {
                // For the listed source types the stored width is used as is; for any other source
                // type width and height are swapped, as for an image rotated by 90 degrees.
                if (mSourceType == ImageSourceType.jpeg || mSourceType == ImageSourceType.jpeg2000 || mSourceType == ImageSourceType.xljpeg || mSourceType == ImageSourceType.png)
                {
                    return Width;
                }
                else
                {
                    return Height;
                }
            }
        }

        internal int ActualHeigth
        {
            get
            {
                if (mSourceType == ImageSourceType.jpeg || mSourceType == ImageSourceType.jpeg2000 || mSourceType == ImageSourceType.xljpeg || mSourceType == ImageSourceType.png)
                {
                    return Height;
                }
                else
                {
                    return Width;
                }
            }
        }
            
        /// <summary>
        /// Gets PdfCosDictionary associated with image.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return mCosStream; }
        }

        /// <summary>
        /// Gets or sets width of image in pixels.
        /// </summary>
        public virtual int Width
        {
            get { return mCosStream.GetIntValue("/Width", 0); }
            // On the base class the setters do nothing; only the subclasses write Width and
            // Height, so the getters return 0 until one of them does.
            set { }
        }

        /// <summary>
        /// Gets or sets height of image in pixels.
        /// </summary>
        public virtual int Height
        {
            get { return mCosStream.GetIntValue("/Height", 0); }
            set { }
        }

        /// <summary>
        /// Gets or sets value indicating whether the image should be interpolated.
        /// </summary>
        public bool Interpolate
        {
            get { return mCosStream.GetBoolValue("/Interpolate", false); }
            set { mCosStream[PdfNames.Interpolate] = new PdfCosBoolean(value); }
        }
        /// <summary>
        /// Gets or sets image colorspace.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get 
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
                // Setting null writes a null value under the ColorSpace key.
                if (colorSpace != null)
                {
                    CosStream[PdfNames.ColorSpace] = colorSpace.CosObject;
                }
                else
                {
                    CosStream[PdfNames.ColorSpace] = null;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets bits per colorspace component.
        /// </summary>
        public int BitsPerComponent
        {
            get { return CosStream.GetIntValue("/BitsPerComponent", 0); }
            set
            {
                // Only the bit depths 1, 2, 4, 8 and 16 are allowed; any other value throws before
                // the stream is changed.
                if (value != 1 && value != 2 && value != 4 && value != 8 && value != 16)
                {
                    throw new ArgumentOutOfRangeException("BitsPerComponent", "BitsPerComponent must be 1, 2, 4, 8 or 16.");
                }

                CosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets image mask.
        /// </summary>
        public PdfImageMask Mask
        {
            get { return mMask; }
            set
            {
                // Both mask keys are cleared first so that an image never carries Mask and SMask
                // together, and setting null removes any existing mask.
                mCosStream[PdfNames.Mask] = null;
                mCosStream[PdfNames.SMask] = null;

                mMask = value;

                if (mMask != null)
                {
                    PdfCosObject obj = mMask.GetMaskObject();

                    if (obj != null)
                    {
                        // The soft mask check must come first, because PdfSoftMask derives from
                        // PdfStencilMask and would otherwise take the stencil path.
                        if (mMask as PdfSoftMask != null)
                        {
                            mCosStream[PdfNames.SMask] = obj;
                        }
                        else
                        {
                            PdfCosStream objStream = obj as PdfCosStream;
                            if (objStream != null)
                            {
                                // A stencil stream is marked as an ImageMask and has its colour
                                // space removed, because an image mask must carry no colour space.
                                // This changes the shared mask stream.
                                objStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
                                objStream[PdfNames.ColorSpace] = null;
                            }
                            mCosStream[PdfNames.Mask] = obj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets alternate images or sets collection of alternate images for the image.
        /// </summary>
        public PdfAlternateImageCollection AlternateImages
        {
            get { return mAlternateImages; }
            set 
            { 
                mAlternateImages = value;
                if (mAlternateImages == null)
                {
                    mCosStream[PdfNames.Alternates] = null;
                }
                else
                {
                    mCosStream[PdfNames.Alternates] = mAlternateImages.CosObject;
                }
            }
        }

        /// <summary>
        /// Gets measure information for the image or sets measure information for the image.
        /// </summary>
        public PdfMeasure Measure
        {
            get { return mMeasure; }
            set
            {
                mMeasure = value;
                if (mMeasure != null)
                {
                    mCosStream[PdfNames.Measure] = mMeasure.CosDictionary;
                }
                else
                {
                    mCosStream[PdfNames.Measure] = null;
                }
            }
        }

        /// <summary>
        /// Gets point data for the image or sets point data for the image.
        /// </summary>
        public PdfPointData PointData
        {
            get { return mPointData; }
            set
            {
                mPointData = value;
                if (mPointData != null)
                {
                    mCosStream[PdfNames.PtData] = mPointData.CosDictionary;
                }
                else
                {
                    mCosStream[PdfNames.PtData] = null;
                }
            }
        }
    }

    /// <summary>
    /// Represents JPEG2000 image that can be drawn using Graphics.DrawImage function.
    /// </summary>
    public class PdfJpeg2000Image : PdfImage
    {
        /// <summary>
        /// Creates new instance of PdfJpeg2000Image using specified stream as image source.
        /// </summary>
        /// <param name="stream">Stream containing JPEG2000 image.</param>
        public PdfJpeg2000Image(System.IO.Stream stream)
        {
            Initialize(stream);
        }

        private void Initialize(System.IO.Stream stream)
        {
            // The source is copied in 64 KB chunks until Read returns 0. The stream is read from
            // its current position and is not rewound.
            byte[] tmpbuff = new byte[65536];
            
            CosStream.InternalStream = new PdfBlockStream();
            
            int count = stream.Read(tmpbuff, 0, tmpbuff.Length);
            
            while (count > 0)
            {
                CosStream.InternalStream.Write(tmpbuff, 0, count);

                count = stream.Read(tmpbuff, 0, tmpbuff.Length);
            }

            CosStream[PdfNames.Filter] = PdfNames.JPXDecode;

            // A random GUID gives each JPEG 2000 image its own Name entry.
            var guid = Guid.NewGuid().ToString("N").ToUpper();
            
            CosStream[PdfNames.Name] = new PdfCosName("/Image_" + guid);
        }

        /// <summary>
        /// Gets width of image in pixels.
        /// </summary>
        public override int Width
        {
            get { return CosStream.GetIntValue("/Width", 0); }
            set 
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets height of image in pixels.
        /// </summary>
        public override int Height
        {
            get { return CosStream.GetIntValue("/Height", 0); }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }
    }

    /// <summary>
    /// Represents JPEG image that can be drawn using Graphics.DrawImage function.
    /// </summary>
    public class PdfJpegImage : PdfImage
    {
        /// <summary>
        /// Creates new instance of PdfJpegImage using specified stream as image source.
        /// </summary>
        /// <param name="stream">Stream containing JPEG image.</param>
        public PdfJpegImage(System.IO.Stream stream)
        {
            Initialize(stream);
        }

        private void Initialize(System.IO.Stream stream)
        {
            // This replaces the stream made by the base constructor, so Subtype has to be written
            // again.
            CosStream = new PdfCosStream();
            CosStream[PdfNames.Subtype] = PdfNames.Image;

            PdfBlockStream blockStream = stream as PdfBlockStream;
            if (blockStream != null)
            {
                // An existing PdfBlockStream is used as is, without copying, and is not rewound
                // before the markers are read.
                CosStream.InternalStream = blockStream;
            }
            else
            {
                CosStream.InternalStream = new PdfBlockStream();

                byte[] tmpbuff = new byte[65536];

                int count = stream.Read(tmpbuff, 0, tmpbuff.Length);
                while (count > 0)
                {
                    CosStream.InternalStream.Write(tmpbuff, 0, count);
                    count = stream.Read(tmpbuff, 0, tmpbuff.Length);
                }

                // The copy is rewound so that the marker reader starts at the beginning of the
                // data.
                CosStream.InternalStream.Position = 0;
            }

            CosStream[PdfNames.Filter] = PdfNames.DCTDecode;

            JpegFileStream jpegStream = new JpegFileStream(CosStream.InternalStream);
            jpegStream.ReadJpeg(); //read all markers

            int lower = 0;
            int upper = 1;
            // Inverted four-component JPEGs get a Decode range of 1 to 0 for each component, so
            // the stored values are flipped back when drawn.
            if (jpegStream.IsInverted && jpegStream.Components == 4)
            {
                lower = 1;
                upper = 0;
            }

            PdfCosArray decode = new PdfCosArray();
            for (int i = 0; i < jpegStream.Components; i++)
            {
                decode.Add(new PdfCosNumber(lower));
                decode.Add(new PdfCosNumber(upper));
            }
            CosStream[PdfNames.Decode] = decode;

            // The Width and Height setters throw if the JPEG header gives zero, so a JPEG without
            // usable size information fails here.
            SourceType = (ImageSourceType)jpegStream.DataType;
            Width = jpegStream.Width;
            Height = jpegStream.Height;

            CosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // Images with other component counts get no colour space at all.
            switch (jpegStream.Components)
            {
                case 1:
                    ColorSpace = new PdfGrayColorSpace();
                    break;
                case 3:
                    ColorSpace = new PdfRgbColorSpace();
                    break;
                case 4:
                {
                    // assume CMYK if the system will blow up on you otherwise
                    ColorSpace = new PdfCmykColorSpace();
                }
                break;
            }
        }

        /// <summary>
        /// Gets width of image in pixels.
        /// </summary>
        public override int Width
        {
            get { return CosStream.GetIntValue("/Width", 0); }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets height of image in pixels.
        /// </summary>
        public override int Height
        {
            get { return CosStream.GetIntValue("/Height", 0); }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }
    }
    /// <summary>
    /// Represents JPEG image that can be used with PCL path, using HP RTL JPEG format (aka "PCL JPEG").
    /// </summary>
    public class PdfXLJpegImage : PdfImage
    {
        /// <summary>
        /// Creates new instance of PdfXLJpegImage using specified stream as image source.
        /// </summary>
        /// <param name="stream">Stream containing JPEG image.</param>
        public PdfXLJpegImage(System.IO.Stream stream)
            : this(stream, false)
        {
        }

        /// <summary>
        /// Creates new instance of PdfXLJpegImage using specified stream as image source.
        /// </summary>
        /// <param name="stream">Stream containing JPEG image.</param>
        /// <param name="disposeStream">Indicates whether to dispose the specified stream.</param>
        public PdfXLJpegImage(System.IO.Stream stream, bool disposeStream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            Initialize(stream, disposeStream);
        }

        private void Initialize(System.IO.Stream stream, bool dispose)
        {
            // The position is saved because the marker reader moves through the stream, and the XL
            // stream must start where the caller left it.
            long lastTell = stream.Position;

            // This stream object itself becomes the image stream.
            XlJpegFileStream xljpegStream = new XlJpegFileStream(stream, dispose);
            xljpegStream.SeekNeeded += new SeekNeededEventHandler(xljpegStream_SeekNeeded);
            CosStream = xljpegStream;

            CosStream[PdfNames.Subtype] = PdfNames.Image;
            CosStream[PdfNames.Filter] = PdfNames.DCTDecode;

            JpegFileStream jpegStream = new JpegFileStream(stream);
            jpegStream.ReadJpeg(); //read all markers
            stream.Position = lastTell;

            int lower = 0;
            int upper = 1;
            if (jpegStream.IsInverted && jpegStream.Components == 4)
            {
                lower = 1;
                upper = 0;
            }

            PdfCosArray decode = new PdfCosArray();
            for (int i = 0; i < jpegStream.Components; i++)
            {
                decode.Add(new PdfCosNumber(lower));
                decode.Add(new PdfCosNumber(upper));
            }
            CosStream[PdfNames.Decode] = decode;

            SourceType = (ImageSourceType)jpegStream.DataType;
            Width = jpegStream.Width;
            Height = jpegStream.Height;

            CosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            switch (jpegStream.Components)
            {
                case 1:
                    ColorSpace = new PdfGrayColorSpace();
                    break;
                case 3:
                    ColorSpace = new PdfRgbColorSpace();
                    break;
                case 4:
                    {
                        // assume CMYK if the system will blow up on you otherwise
                        ColorSpace = new PdfCmykColorSpace();
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets width of image in pixels.
        /// </summary>
        public override int Width
        {
            get { return CosStream.GetIntValue("/Width", 0); }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets height of image in pixels.
        /// </summary>
        public override int Height
        {
            get { return CosStream.GetIntValue("/Height", 0); }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                CosStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }

        void xljpegStream_SeekNeeded(System.IO.Stream stream, StreamController controller, long address)
        {
            // The address is cast to int, so positions beyond int.MaxValue wrap around.
            controller.Locator.MoveToPosition(stream, controller.PageStream, (int)address, 0);
        }
    }
}
