namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System ;
 using System.ComponentModel ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core ;

 /// <summary>
 /// Represents rendering surface backed by array of bytes, organized as packed N channels, I.e NNNNN ... NNNNN
 /// </summary>
 [ EditorBrowsable ( EditorBrowsableState.Never ) ]
 public class NChannelRenderingSurface : PdfRenderingSurface , Render . Pcl . IByteBitmapSurface {
  private byte[ ] bitmap ;
  /// <summary>
  /// Initializes a new instance of the <see cref="T:Mivoza.Pdf.Rendering.RenderingSurfaces.NChannelRenderingSurface" /> class.
  /// </summary>
  /// <param name="width">The width of surface.</param>
  /// <param name="height">The height of surface.</param>
  /// <param name="channelCount">The channel count.</param>
  [ EditorBrowsable ( EditorBrowsableState.Never ) ]
  public NChannelRenderingSurface ( int width , int height , int channelCount ) : this ( 0 , 0 , width , height , channelCount ) {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="T:Mivoza.Pdf.Rendering.RenderingSurfaces.NChannelRenderingSurface" /> class.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="width">The width of surface.</param>
  /// <param name="height">The height of surface.</param>
  /// <param name="channelCount">The channel count.</param>
  [ EditorBrowsable ( EditorBrowsableState.Never ) ]
  public NChannelRenderingSurface ( int x , int y , int width , int height , int channelCount ) {
   this . surfaceWidth = width ;
   this . surfaceHeight = height ;
   // One byte per channel, packed pixel after pixel. Example: 10 × 5 pixels with 2 channels need
   // 100 bytes.
   this . bitmap = new byte [ width * height * channelCount ] ;
   this . channelCount = channelCount ;
   // Only counts 5 and 2 get a colour space here; any other count leaves the colour space unset by
   // this constructor.
   if ( channelCount == 5 ) {
    this . colorSpace = new PdfCmykColorSpace ( ) ;
   }
   if ( channelCount == 2 ) {
    this . colorSpace = new PdfGrayColorSpace ( ) ;
   }
   // Bounds are absolute: the x and y origin plus the size, so (3, 4) with size 10 × 5 gives (3,
   // 4, 13, 9).
   this . Bounds = new Rendering . Core . BoundingBox ( x , y , x + this . surfaceWidth , y + this . surfaceHeight ) ;
  }

  /// <summary>
  /// Gets the byte buffer backing rendering surface. Channels are packed sequentially, i.e NNNNN NNNNN ... NNNNN.
  /// </summary>
  /// <value>
  /// The byte buffer.
  /// </value>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public byte[ ] Bitmap { get { return this . bitmap ; } }
  internal override PdfRenderingSurface CreateCloneInstance () {
   // The clone is created 0 × 0 with one channel and then shares this buffer, so writes through
   // either surface show in both.
   NChannelRenderingSurface clone = new NChannelRenderingSurface ( 0 , 0 , 1 ) ;
   clone . bitmap = this . bitmap ;
   return clone ;
  }

  /// <summary>
  /// Creates the compatible surface given coordinates, width and height.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  /// <param name="copyData">if set to <c>true</c> copies pixel data for reusable region.</param>
  /// <returns></returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override PdfRenderingSurface CreateCompatibleSurface ( int x , int y , int width , int height , bool copyData ) {
   NChannelRenderingSurface surface = new NChannelRenderingSurface ( x , y , width , height , this . channelCount ) ;
   if ( copyData ) {
    for ( int offset = 0 ; offset < height ; offset ++ ) {
     // Source rows are addressed relative to this surface's Bounds origin. Example: Bounds
     // starting at (2, 2), width 10, 2 channels, and a request at (5, 3) read row 0 from (1 × 10 +
     // 3) × 2 = 26.
     Array . Copy ( this . bitmap , ( y - this . Bounds . Y1 + offset ) * this . surfaceWidth * this . channelCount + ( x - this . Bounds . X1 ) * this . channelCount , ( surface as NChannelRenderingSurface ) . bitmap , offset * width * surface . channelCount , width * surface . channelCount ) ;
    }
   }
   return surface ;
  }

  /// <summary>
  /// Clear surface with specified color.
  /// </summary>
  /// <param name="color">The color.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void Clear ( int color ) {
   for ( int i = 0 ; i < this . bitmap . Length ; i ++ ) {
    // Only the low byte of the colour is written, and it goes into every channel of every pixel.
    this . bitmap [ i ] = (byte)color ;
   }
  }

  /// <summary>
  /// Gets the pixel.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="color">The color.</param>
  /// <param name="colorOffset">The color offset.</param>
  /// <returns>Count of written bytes.</returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override int GetPixel ( int x , int y , byte[ ] color , int colorOffset ) {
   // x and y are local to the buffer, not offset by Bounds. Example: width 10, 2 channels, pixel
   // (3, 1) starts at (1 × 10 + 3) × 2 = 26.
   int offset = ( y * this . surfaceWidth + x ) * this . channelCount ;
   Array . Copy ( this . bitmap , offset , color , colorOffset , this . channelCount ) ;
   return this . channelCount ;
  }

  /// <summary>
  /// Sets the pixel.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="color">The color.</param>
  /// <param name="colorOffset">The color offset.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void SetPixel ( int x , int y , byte[ ] color , int colorOffset ) {
   int offset = ( y * this . surfaceWidth + x ) * this . channelCount ;
   Array . Copy ( color , colorOffset , this . bitmap , offset , this . channelCount ) ;
  }

  /// <summary>
  /// Gets the span of pixels.
  /// </summary>
  /// <param name="x">The x offset.</param>
  /// <param name="y">The y offset.</param>
  /// <param name="width">The width.</param>
  /// <param name="span">The destination buffer.</param>
  /// <param name="spanOffset">The destination buffer offset.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void GetSpan ( int x , int y , int width , byte[ ] span , int spanOffset ) {
   int offset = ( y * this . surfaceWidth + x ) * this . channelCount ;
   // The destination must hold width × channelCount bytes from spanOffset, and the span must not
   // run past the end of the row it starts in, because rows sit back to back.
   Array . Copy ( this . bitmap , offset , span , spanOffset , width * this . channelCount ) ;
  }
  /// <summary>
  /// Sets the span of pixels.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="width">The width.</param>
  /// <param name="span">The span.</param>
  /// <param name="spanOffset">The span offset.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void SetSpan ( int x , int y , int width , byte[ ] span , int spanOffset ) {
   int offset = ( y * this . surfaceWidth + x ) * this . channelCount ;
   Array . Copy ( span , spanOffset , this . bitmap , offset , width * this . channelCount ) ;
  }

  internal override void WriteBitmap ( System . IO . Stream stream ) {
   // Writes the whole buffer raw: rows top to bottom, channels interleaved per pixel.
   stream . Write ( this . bitmap , 0 , this . bitmap . Length ) ;
  }

  internal override bool CanHoldSize ( int width , int height ) {
   // Tells whether the current buffer is large enough for the given size, so it can be reused
   // instead of reallocated.
   return width * height * this . channelCount <= this . bitmap . Length ;
  }

  internal override void SetBitmap ( object data ) {
   // Only the buffer is replaced; width, height, channel count and Bounds stay as they were.
   this . bitmap = (byte[])data;
  }
 }
}
