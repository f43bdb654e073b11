namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System.ComponentModel ;
 using System.IO ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core ;

 /// <summary>
 /// Represents rendering surface backed by array of bytes, organized as packed 4 bytes: alpha, red, green, blue, i.e AAAA RRRR GGGG BBBB ... AAAA RRRR GGGG BBBB.
 /// </summary>
 public class PdfArgbByteRenderingSurface : PdfRenderingSurface , Render . Pcl . IByteBitmapSurface {
  /// <summary>
  /// Argbs the byte rendering surface.
  /// </summary>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  public PdfArgbByteRenderingSurface ( int width , int height ) : this ( 0 , 0 , width , height ) {
  }

  /// <summary>
  /// Argbs the byte rendering surface.
  /// </summary>
  public PdfArgbByteRenderingSurface () {
   // The parameterless form yields a 0 × 0 surface with an empty buffer.
   this . Initialize ( 0 , 0 , 0 , 0 ) ;
  }

  /// <summary>
  /// Gets the byte buffer backing rendering surface. Channels are packed sequentially, i.e AAAA RRRR GGGG BBBB ... AAAA RRRR GGGG BBBB.
  /// </summary>
  /// <value>
  /// The byte buffer.
  /// </value>
  public byte[] Bitmap { get { return this.bitmap ; } }
  private byte[ ] bitmap ;
  internal PdfArgbByteRenderingSurface ( int x , int y , int width , int height ) {
   this . Initialize ( x , y , width , height );
  }
  /// <summary>
  /// Resets every layout field together; all constructors go through this so size, buffer and
  /// Bounds stay consistent.
  /// </summary>
  internal override void Initialize ( int x , int y , int width , int height ) {
   this . hasAlphaChannel = true ;
   this . surfaceWidth = width ;
   this . surfaceHeight = height ;
   // Four bytes per pixel. Example: 100 × 50 pixels need 20000 bytes.
   this . bitmap = new byte [ width * height * 4 ] ;
   this . channelCount = 4 ;
   this . colorSpace = new PdfRgbColorSpace ( ) ;
   this . type = PdfRenderingSurfaceType . ArgbByte ;
   this . Bounds = new Rendering . Core . BoundingBox ( x , y , x + this . surfaceWidth , y + this . surfaceHeight ) ;
  }

  internal override PdfRenderingSurface CreateCloneInstance () {
   PdfArgbByteRenderingSurface clone = new PdfArgbByteRenderingSurface ( 0 , 0 ) ;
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
   PdfArgbByteRenderingSurface surface = new PdfArgbByteRenderingSurface ( x , y , width , height ) ;
   if ( copyData ) {
    for ( int offset = 0 ; offset < height ; offset ++ ) {
     // Offsets are in bytes, relative to this surface's Bounds origin. Example: Bounds at (0, 0),
     // width 100, request at (10, 2) reads row 0 from (2 × 100 + 10) × 4 = 840.
     System . Array . Copy ( this . bitmap , ( y - this. Bounds . Y1 + offset ) * this . surfaceWidth * 4 + ( x - this . Bounds . X1 ) * 4 , ( surface as PdfArgbByteRenderingSurface ) . bitmap , offset * width * 4 , width * 4 ) ;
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
   // The colour is packed as alpha in the top byte, then red, green, blue.
   byte a = (byte)( ( color >> 24 ) & 0xff ) ;
   byte r = (byte)( ( color >> 16 ) & 0xff ) ;
   byte g = (byte)( ( color >> 8 ) & 0xff ) ;
   byte b = (byte)( ( color >> 0 ) & 0xff ) ;
   for ( int i = 0 ; i < this . bitmap . Length ; i += 4 ) {
    this . bitmap [ i ] = a ;
    this . bitmap [ i + 1 ] = r ;
    this . bitmap [ i + 2 ] = g ;
    this . bitmap [ i + 3 ] = b ;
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
   // The buffer stores A, R, G, B, but callers receive R, G, B, A, so alpha moves from the first
   // byte to the last.
   color [ colorOffset ] = this . bitmap [ offset + 1 ] ;
   color [ colorOffset + 1 ] = this . bitmap [ offset + 2 ] ;
   color [ colorOffset + 2 ] = this . bitmap [ offset + 3 ] ;
   color [ colorOffset + 3 ] = this . bitmap [ offset ] ;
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
   // Reverse of GetPixel: caller bytes R, G, B, A are stored as A, R, G, B.
   this . bitmap [ offset ] = color [ 3 + colorOffset ] ;
   this . bitmap [ offset + 1 ] = color [ colorOffset ] ;
   this . bitmap [ offset + 2 ] = color [ 1 + colorOffset ] ;
   this . bitmap [ offset + 3 ] = color [ 2 + colorOffset ] ;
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
    span [ spanOffset ] = this . bitmap [ offset + 1 ] ;
    span [ spanOffset + 1 ] = this . bitmap [ offset + 2 ] ;
    span [ spanOffset + 2 ] = this . bitmap [ offset + 3 ] ;
    span [ spanOffset + 3 ] = this . bitmap [ offset ] ;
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
    this . bitmap [ offset ] = span [ 3 + spanOffset ] ;
    this . bitmap [ offset + 1 ] = span [ spanOffset ] ;
    this . bitmap [ offset + 2 ] = span [ 1 + spanOffset ] ;
    this . bitmap [ offset + 3 ] = span [ 2 + spanOffset ] ;
    spanOffset += 4 ;
    offset += 4 ;
   }
  }

  internal override void WriteBitmap ( Stream stream ) {
   int offset = 0 ;
   // One row-sized buffer is reused for every row; the stream receives R, G, B, A per pixel.
   byte[ ] writeBuffer = new byte[ 4 * this.surfaceWidth];
   for ( int j = 0 ; j < this . surfaceHeight ; j++ ) {
    offset = 4 * j * this . surfaceWidth ;
    int i;
    for ( i = 0 ; i < this . surfaceWidth ; i++ ) {
     writeBuffer[ 4 * i ] = this . bitmap[offset + 1];
     writeBuffer[ 4 * i + 1 ] = this . bitmap[offset + 2];
     writeBuffer[ 4 * i + 2 ] = this . bitmap[offset + 3];
     writeBuffer[ 4 * i + 3 ] = this . bitmap[offset];
     offset += 4 ;
    }
    stream.Write(writeBuffer, 0, writeBuffer.Length);
   }
  }

  internal override Render . Pcl . RgbaSurfaceStream OpenRgbaStream () {
   return new Render . Pcl . ArgbByteToRgbaStream ( this ) ;
  }

  internal override Render . Pcl . SurfaceStream OpenImageStream () {
   return new Render . Pcl . ArgbByteToRgbaStream ( this ) ;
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
