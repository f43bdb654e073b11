namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System.ComponentModel ;
 using System.IO ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core ;

 /// <summary>
 /// Represents rendering surface backed by array of integer, organized as packed 32bpp bits: blue, green, red, alpha, i.e BBBB GGGG RRRR AAAA ... BBBB GGGG RRRR AAAA.
 /// </summary>
 public class PdfBgraIntRenderingSurface : PdfRenderingSurface , Render . Pcl . IIntBitmapSurface {
  /// <summary>
  /// Bgras the int rendering surface.
  /// </summary>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  public PdfBgraIntRenderingSurface ( int width , int height ) : this ( 0 , 0 , width , height ) {
  }

  /// <summary>
  /// Bgras the int rendering surface.
  /// </summary>
  public PdfBgraIntRenderingSurface () {
   this . Initialize ( 0 , 0 , 0 , 0 ) ;
  }
  internal PdfBgraIntRenderingSurface ( int x , int y , int width , int height ) {
   this . Initialize ( x , y , width , height ) ;
  }
  /// <summary>
  /// The given array becomes the backing buffer; a null array makes the surface allocate its own.
  /// </summary>
  internal PdfBgraIntRenderingSurface ( int[ ] bitmap , int x , int y , int width , int height ) {
   this . InitializeBitmap ( bitmap , x , y , width , height ) ;
  }

  /// <summary>
  /// Gets the byte buffer backing rendering surface. Channels are packed sequentially, i.e BBBB GGGG RRRR AAAA ... BBBB GGGG RRRR AAAA.
  /// </summary>
  /// <value>
  /// The underlying buffer.
  /// </value>
  public int[] Bitmap { get { return this.bitmap ; } }
  private int[ ] bitmap ;
  internal override void Initialize ( int x , int y , int width , int height ) {
   this . InitializeBitmap ( null , x , y , width , height ) ;
  }
  internal void InitializeBitmap ( int[] bitmap , int x , int y , int width , int height ) {
   this . hasAlphaChannel = true ;
   this . surfaceWidth = width ;
   this . surfaceHeight = height ;
   this . bitmap = bitmap ;
   if ( bitmap == null ) {
    // One int per pixel when no array is supplied.
    this . bitmap = new int [ width * height ] ;
   }
   this . channelCount = 4 ;
   this . colorSpace = new PdfRgbColorSpace ( ) ;
   this . type = PdfRenderingSurfaceType . BgraInt ;
   this . Bounds = new Rendering . Core . BoundingBox ( x , y , x + this . surfaceWidth , y + this . surfaceHeight ) ;
  }

  internal override PdfRenderingSurface CreateCloneInstance () {
   PdfBgraIntRenderingSurface clone = new PdfBgraIntRenderingSurface ( 0 , 0 ) ;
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
  /// <param name="copyData">if set to <c>true</c> copies data in reusable region.</param>
  /// <returns></returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override PdfRenderingSurface CreateCompatibleSurface ( int x , int y , int width , int height , bool copyData ) {
   PdfBgraIntRenderingSurface surface = new PdfBgraIntRenderingSurface ( x , y , width , height ) ;
   if ( copyData ) {
    for ( int offset = 0 ; offset < height ; offset ++ ) {
     // Offsets count ints, one per pixel, relative to this surface's Bounds origin.
     System . Array . Copy ( this . bitmap , ( y - this . Bounds . Y1 + offset ) * this . surfaceWidth + ( x - this . Bounds . X1 ) , ( surface as PdfBgraIntRenderingSurface ) . bitmap , offset * width , width ) ;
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
   // The ARGB colour is byte-reversed into the packed blue, green, red, alpha order.
   int pixel = ( ( color & 0xff ) << 24 ) | ( ( color & 0xff00 ) << 8 ) | ( ( color >> 8 ) & 0xff00 ) | ( ( color >> 24 ) & 0xff ) ;
   for ( int i = 0 ; i < this . bitmap . Length ; i ++ ) {
    this . bitmap [ i ] = pixel ;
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
   // The int holds B, G, R, A from high byte to low; callers receive R, G, B, A.
   color [ colorOffset ] = (byte)( ( pixel >> 8 ) & 0xFF ) ;
   color [ colorOffset + 1 ] = (byte)( ( pixel >> 16 ) & 0xFF ) ;
   color [ colorOffset + 2 ] = (byte)( ( pixel >> 24 ) & 0xFF ) ;
   color [ colorOffset + 3 ] = (byte)( ( pixel >> 0 ) & 0xFF ) ;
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
   // Blue goes to the top byte and alpha to the low byte; a blue of 128 or more makes the int
   // negative, which GetPixel masks back correctly.
   int pixel = ( color [ 2 + colorOffset ] << 24 ) + ( color [ 1 + colorOffset ] << 16 ) + ( color [ colorOffset ] << 8 ) + ( color [ 3 + colorOffset ] << 0 ) ;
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
    // Each pixel goes through GetPixel, writing four bytes at the current span position.
    int pixel = this . GetPixel ( x + i , y , span , spanOffset ) ;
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
    this . SetPixel ( x + offset , y , span , spanOffset + offset * 4 ) ;
    offset ++ ;
   }
  }

  internal override void WriteBitmap ( Stream stream ) {
   // Converts in chunks of at most 8192 pixels into a fixed 32768-byte buffer; the stream receives
   // R, G, B, A per pixel.
   int count = System.Math.Min ( 8192 , this . bitmap.Length ) ;
   int remaining = this . bitmap.Length;
   int offset = 0;
   int currentCount = 0 ;
   byte[ ] writeBuffer = new byte[ 4 * 8192];
   while ( remaining > 0 ) {
    currentCount = 0 ;
    for ( int i = 0 ; i < count ; i ++ ) {
     writeBuffer[ 4 * currentCount ] = (byte)( ( this . bitmap[offset] >> 8 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 1 ] = (byte)( ( this . bitmap[offset] >> 16 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 2 ] = (byte)( ( this . bitmap[offset] >> 24 ) & 0xFF ) ;
     writeBuffer[ 4 * currentCount + 3 ] = (byte)( ( this . bitmap[offset] >> 0 ) & 0xFF ) ;
     offset ++ ;
     currentCount ++ ;
    }
    stream . Write ( writeBuffer , 0 , currentCount * 4 ) ;
    remaining -= count ;
    count = System.Math.Min ( 8192 , remaining ) ;
   }
  }

  internal override Render . Pcl . RgbaSurfaceStream OpenRgbaStream () {
   return new Render . Pcl . BgraIntToRgbaStream ( this ) ;
  }

  internal override Render . Pcl . SurfaceStream OpenImageStream () {
   return new Render . Pcl . BgraIntToRgbaStream ( this ) ;
  }

  internal override bool CanHoldSize ( int width , int height ) {
   // Capacity test in pixels, since each int holds a whole pixel.
   return width * height <= this . bitmap . Length ;
  }

  internal override void SetBitmap ( object data ) {
   this . bitmap = (int[])data;
  }
 }
}
