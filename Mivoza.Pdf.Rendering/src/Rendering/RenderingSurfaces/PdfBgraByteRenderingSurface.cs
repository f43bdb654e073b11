namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System.ComponentModel ;
 using System.IO ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core ;

 /// <summary>
 /// Represents rendering surface backed by array of bytes, organized as packed 4 bytes: blue, green, red, alpha, i.e BBBB GGGG RRRR AAAA ... BBBB GGGG RRRR AAAA.
 /// </summary>
 public class PdfBgraByteRenderingSurface : PdfRenderingSurface , Render . Pcl . IByteBitmapSurface {
  /// <summary>
  /// Bgras the byte rendering surface.
  /// </summary>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  public PdfBgraByteRenderingSurface ( int width , int height ) : this ( 0 , 0 , width , height ) {
  }

  /// <summary>
  /// Bgras the byte rendering surface.
  /// </summary>
  public PdfBgraByteRenderingSurface () {
   this . Initialize ( 0 , 0 , 0 , 0 ) ;
  }
  internal PdfBgraByteRenderingSurface ( int x , int y , int width , int height ) {
   this . Initialize ( x , y , width , height );
  }

  /// <summary>
  /// Gets the byte buffer backing rendering surface. Channels are packed sequentially, i.e BBBB GGGG RRRR AAAA ... BBBB GGGG RRRR AAAA.
  /// </summary>
  /// <value>
  /// The byte buffer.
  /// </value>
  public byte[] Bitmap { get { return this.bitmap ; } }
  private byte[ ] bitmap ;
  internal override void Initialize ( int x , int y , int width , int height ) {
   this . hasAlphaChannel = true ;
   this . surfaceWidth = width ;
   this . surfaceHeight = height ;
   // Four bytes per pixel, stored as B, G, R, A.
   this . bitmap = new byte [ width * height * 4 ] ;
   this . channelCount = 4 ;
   this . colorSpace = new PdfRgbColorSpace ( ) ;
   this . type = PdfRenderingSurfaceType . BgraByte ;
   this . Bounds = new Rendering . Core . BoundingBox ( x , y , x + this . surfaceWidth , y + this . surfaceHeight ) ;
  }

  internal override PdfRenderingSurface CreateCloneInstance () {
   PdfBgraByteRenderingSurface clone = new PdfBgraByteRenderingSurface ( 0 , 0 ) ;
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
   PdfBgraByteRenderingSurface surface = new PdfBgraByteRenderingSurface ( x , y , width , height ) ;
   if ( copyData ) {
    for ( int offset = 0 ; offset < height ; offset ++ ) {
     // Byte offsets relative to this surface's Bounds origin, four per pixel.
     System . Array . Copy ( this . bitmap , ( y - this . Bounds . Y1 + offset ) * this . surfaceWidth * 4 + ( x - this . Bounds . X1 ) * 4 , ( surface as PdfBgraByteRenderingSurface ) . bitmap , offset * width * 4 , width * 4 ) ;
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
   byte a = (byte)( ( color >> 24 ) & 0xff ) ;
   byte r = (byte)( ( color >> 16 ) & 0xff ) ;
   byte g = (byte)( ( color >> 8 ) & 0xff ) ;
   byte b = (byte)( ( color >> 0 ) & 0xff ) ;
   for ( int i = 0 ; i < this . bitmap . Length ; i += 4 ) {
    this . bitmap [ i ] = b ;
    this . bitmap [ i + 1 ] = g ;
    this . bitmap [ i + 2 ] = r ;
    this . bitmap [ i + 3 ] = a ;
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
   int offset = 4 * ( y * this . surfaceWidth + x ) ;
   // The buffer stores B, G, R, A; callers receive R, G, B, A, so red and blue swap places and
   // alpha stays last.
   color [ colorOffset ] = this . bitmap [ offset + 2 ] ;
   color [ colorOffset + 1 ] = this . bitmap [ offset + 1 ] ;
   color [ colorOffset + 2 ] = this . bitmap [ offset ] ;
   color [ colorOffset + 3 ] = this . bitmap [ offset + 3 ] ;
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
   int offset = 4 * ( y * this . surfaceWidth + x ) ;
   // Reverse of GetPixel: caller bytes R, G, B, A are stored as B, G, R, A.
   this . bitmap [ offset ] = color [ 2 + colorOffset ] ;
   this . bitmap [ offset + 1 ] = color [ 1 + colorOffset ] ;
   this . bitmap [ offset + 2 ] = color [ colorOffset ] ;
   this . bitmap [ offset + 3 ] = color [ 3 + colorOffset ] ;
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
   int offset = 4 * ( y * this . surfaceWidth + x ) ;
   for ( int i = 0 ; i < width ; i ++ ) {
    span [ spanOffset ] = this . bitmap [ offset + 2 ] ;
    span [ spanOffset + 1 ] = this . bitmap [ offset + 1 ] ;
    span [ spanOffset + 2 ] = this . bitmap [ offset ] ;
    span [ spanOffset + 3 ] = this . bitmap [ offset + 3 ] ;
    spanOffset += 4 ;
    offset += 4 ;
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
   int offset = 4 * ( y * this . surfaceWidth + x ) ;
   while ( width -- > 0 ) {
    this . bitmap [ offset ] = span [ 2 + spanOffset ] ;
    this . bitmap [ offset + 1 ] = span [ 1 + spanOffset ] ;
    this . bitmap [ offset + 2 ] = span [ spanOffset ] ;
    this . bitmap [ offset + 3 ] = span [ 3 + spanOffset ] ;
    spanOffset += 4 ;
    offset += 4 ;
   }
  }

  internal override void WriteBitmap ( Stream stream ) {
   int offset = 0 ;
   // One row-sized buffer is reused for every row; the stream receives R, G, B, A per pixel.
   byte[ ] writeBuffer = new byte[ 4 * this.surfaceWidth];
   for ( int j = 0 ; j < this . surfaceHeight; j++ ) {
    offset = 4 * j * this . surfaceWidth ;
    int i;
    for ( i = 0 ; i < this . surfaceWidth ; i++ ) {
     writeBuffer[ 4 * i ] = this . bitmap[offset + 2];
     writeBuffer[ 4 * i + 1 ] = this . bitmap[offset + 1];
     writeBuffer[ 4 * i + 2 ] = this . bitmap[offset];
     writeBuffer[ 4 * i + 3 ] = this . bitmap[offset + 3];
     offset += 4 ;
    }
    stream.Write(writeBuffer, 0, writeBuffer.Length);
   }
  }

  internal override Render . Pcl . RgbaSurfaceStream OpenRgbaStream () {
   return new Render . Pcl . BgraByteToRgbaStream ( this ) ;
  }

  internal override Render . Pcl . SurfaceStream OpenImageStream () {
   return new Render . Pcl . BgraByteToRgbaStream ( this ) ;
  }

  internal override bool CanHoldSize ( int width , int height ) {
   // Capacity test in bytes: four per pixel.
   return width * height * 4 <= this . bitmap . Length ;
  }

  internal override void SetBitmap ( object data ) {
   // Only the buffer is replaced; size and Bounds are left unchanged.
   this . bitmap = (byte[])data;
  }
 }
}
