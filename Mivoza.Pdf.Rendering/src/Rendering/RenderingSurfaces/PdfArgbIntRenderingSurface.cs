namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System.ComponentModel ;
 using System.IO ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core ;

 /// <summary>
 /// Represents rendering surface backed by array of integer, organized as packed 32bpp bits: alpha, red, green, blue, i.e AAAA RRRR GGGG BBBB ... AAAA RRRR GGGG BBBB.
 /// </summary>
 public class PdfArgbIntRenderingSurface : PdfRenderingSurface , Render . Pcl . IIntBitmapSurface {
  /// <summary>
  /// Initializes a new instance of the <see cref="PdfArgbIntRenderingSurface"/> class.
  /// </summary>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  public PdfArgbIntRenderingSurface ( int width , int height ) : this ( 0 , 0 , width , height ) {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="PdfArgbIntRenderingSurface"/> class.
  /// </summary>
  public PdfArgbIntRenderingSurface () {
   this . Initialize ( 0 , 0 , 0 , 0 ) ;
  }
  internal PdfArgbIntRenderingSurface ( int x , int y , int width , int height ) {
   this . Initialize ( x , y , width , height ) ;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="PdfArgbIntRenderingSurface"/> class.
  /// </summary>
  /// <param name="bitmap">The bitmap.</param>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public PdfArgbIntRenderingSurface ( int[ ] bitmap , int x , int y , int width , int height ) {
   // The given array becomes the backing buffer; a null array makes the surface allocate its own.
   this . InitializeBitmap ( bitmap , x , y , width , height ) ;
  }
  /// <summary>
  /// Gets the byte buffer backing rendering surface. Channels are packed sequentially, i.e AAAA RRRR GGGG BBBB ... AAAA RRRR GGGG BBBB.
  /// </summary>
  /// <value>
  /// The byte buffer.
  /// </value>
  public int[] Bitmap { get { return this.bitmap ; } }
  private int[ ] bitmap ;
  internal override void Initialize ( int x , int y , int width , int height ) {
   this . InitializeBitmap ( null , x , y , width , height ) ;
  }
  /// <summary>
  /// Shared setup for all constructors; a supplied array is kept as the buffer, otherwise one int
  /// per pixel is allocated.
  /// </summary>
  internal void InitializeBitmap ( int[] bitmap , int x , int y , int width , int height ) {
   this . hasAlphaChannel = true ;
   this . surfaceWidth = width ;
   this . surfaceHeight = height ;
   this . bitmap = bitmap ;
   if ( bitmap == null ) {
    this . bitmap = new int [ width * height ] ;
   }
   this . channelCount = 4 ;
   this . colorSpace = new PdfRgbColorSpace ( ) ;
   this . type = PdfRenderingSurfaceType . ArgbInt ;
   this . Bounds = new Rendering . Core . BoundingBox ( x , y , x + this . surfaceWidth , y + this . surfaceHeight ) ;
  }

  internal override PdfRenderingSurface CreateCloneInstance () {
   PdfArgbIntRenderingSurface clone = new PdfArgbIntRenderingSurface ( 0 , 0 ) ;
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
   PdfArgbIntRenderingSurface surface = new PdfArgbIntRenderingSurface ( x , y , width , height ) ;
   if ( copyData ) {
    // Rows are copied only when this buffer is at least as large as the new one; otherwise the new
    // surface stays zeroed.
    if ( this . bitmap . Length >= surface . Bitmap . Length ) {
     for ( int offset = 0 ; offset < height ; offset ++ ) {
      // Offsets count ints, one per pixel, relative to this surface's Bounds origin.
      System . Array . Copy ( this . bitmap , ( y - this . Bounds . Y1 + offset ) * this . surfaceWidth + ( x - this . Bounds . X1 ) , ( surface as PdfArgbIntRenderingSurface ) . bitmap , offset * width , width ) ;
     }
    }
   }
   return surface ;
  }

  /// <summary>
  /// Clears surface using specified specified color.
  /// </summary>
  /// <param name="color">The color.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void Clear ( int color ) {
   for ( int i = 0 ; i < this . bitmap . Length ; i ++ ) {
    // Each pixel receives the whole packed int unchanged.
    this . bitmap [ i ] = color ;
   }
  }
  /// <summary>
  /// Gets channels of specified pixel.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="color">The destination color buffer.</param>
  /// <param name="colorOffset">Offset in destination color buffer.</param>
  /// <returns>count of color channels written to destination buffer.</returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override int GetPixel ( int x , int y , byte[ ] color , int colorOffset ) {
   int pixel = this . bitmap [ y * this . surfaceWidth + x ] ;
   // The int holds A, R, G, B from high byte to low; callers receive R, G, B, A.
   color [ colorOffset ] = (byte)( ( pixel >> 16 ) & 0xFF ) ;
   color [ colorOffset + 1 ] = (byte)( ( pixel >> 8 ) & 0xFF ) ;
   color [ colorOffset + 2 ] = (byte)( ( pixel >> 0 ) & 0xFF ) ;
   color [ colorOffset + 3 ] = (byte)( ( pixel >> 24 ) & 0xFF ) ;
   return this . channelCount ;
  }
  /// <summary>
  /// Sets the pixel at specified location.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="color">The color buffer.</param>
  /// <param name="colorOffset">Offset in color buffer.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void SetPixel ( int x , int y , byte[ ] color , int colorOffset ) {
   // Alpha goes to the top byte; an alpha of 128 or more makes the int negative, which GetPixel
   // masks back correctly.
   int pixel = ( color [ 3 + colorOffset ] << 24 ) + ( color [ colorOffset ] << 16 ) + ( color [ 1 + colorOffset ] << 8 ) + ( color [ 2 + colorOffset ] << 0 ) ;
   this . bitmap [ y * this . surfaceWidth + x ] = pixel ;
  }

  /// <summary>
  /// Gets channels of specified span of width pixels.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="width">The width of span.</param>
  /// <param name="span">The destination color buffer.</param>
  /// <param name="spanOffset">Offset in destination color buffer.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void GetSpan ( int x , int y , int width , byte[ ] span , int spanOffset ) {
   for ( int i = 0 ; i < width ; i ++ ) {
    int pixel = this . bitmap [ y * this . surfaceWidth + x + i ] ;
    span [ spanOffset ] = (byte)( ( pixel >> 16 ) & 0xFF ) ;
    span [ spanOffset + 1 ] = (byte)( ( pixel >> 8 ) & 0xFF ) ;
    span [ spanOffset + 2 ] = (byte)( ( pixel >> 0 ) & 0xFF ) ;
    span [ spanOffset + 3 ] = (byte)( ( pixel >> 24 ) & 0xFF ) ;
    spanOffset += 4 ;
   }
  }
  /// <summary>
  /// Sets the pixels at specified location and span.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="width">The width.</param>
  /// <param name="span">The color span buffer.</param>
  /// <param name="spanOffset">Offset in color span buffer.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void SetSpan ( int x , int y , int width , byte[ ] span , int spanOffset ) {
   int offset = 0 ;
   while ( width -- > 0 ) {
    // Each pixel takes four bytes of the span, so the span needs width × 4 bytes from spanOffset.
    this . SetPixel ( x + offset , y , span , spanOffset + offset * 4 ) ;
    offset ++ ;
   }
  }

  internal override void WriteBitmap ( Stream stream ) {
   // Converts in chunks of at most 8192 pixels. Example: 20000 pixels are written as 8192, 8192
   // and 3616.
   int count = System.Math.Min ( 8192 , this . bitmap.Length ) ;
   int remaining = this . bitmap. Length ;
   int offset = 0 ;
   int currentCount = 0 ;
   // The fixed buffer of 32768 bytes fits one full chunk at four bytes per pixel.
   byte[ ] writeBuffer = new byte[ 4 * 8192 ];
   while ( remaining > 0 ) {
    currentCount = 0 ;
    for ( int i = 0 ; i < count ; i ++ ) {
     writeBuffer[ 4 * currentCount ] = (byte)( ( this . bitmap[offset] >> 16 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 1 ] = (byte)( ( this . bitmap[offset] >> 8 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 2 ] = (byte)( ( this . bitmap[offset] >> 0 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 3 ] = (byte)( ( this . bitmap[offset] >> 24 ) & 0xFF ) ;
     offset ++ ;
     currentCount ++ ;
    }
    stream . Write ( writeBuffer , 0 , currentCount * 4 ) ;
    remaining -= count ;
    count = System.Math.Min ( 8192 , remaining ) ;
   }
  }
  internal override Render . Pcl . RgbaSurfaceStream OpenRgbaStream () {
   return new Render . Pcl . ArgbIntToRgbaStream ( this ) ;
  }

  internal override Render . Pcl . SurfaceStream OpenImageStream () {
   return new Render . Pcl . ArgbIntToRgbaStream ( this ) ;
  }

  internal override bool CanHoldSize ( int width , int height ) {
   // Capacity test in pixels, since each int holds a whole pixel.
   return width * height <= this . bitmap . Length ;
  }

  internal override void SetBitmap ( object data ) {
   // Only the buffer is replaced; size and Bounds are left unchanged.
   this . bitmap = (int[])data;
  }
 }
}
