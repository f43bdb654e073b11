namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
 using System.ComponentModel ;
 using System.IO ;
 using Mivoza.Pdf.Content ;
 using Mivoza.Pdf.Graphics ;
 using Mivoza.Pdf.Rendering.Core.PixelProviders ;

 /// <summary>
 /// Represents rendering surface that is backed by the image.
 /// </summary>
 [ EditorBrowsable ( EditorBrowsableState.Never ) ]
 public class ImageRenderingSurface : PdfRenderingSurface {
  private bool isMask ;
  private PixelProvider pixelProvider ;
  private bool interpolate ;
  /// <summary>
  /// Initializes a new instance of the <see cref="T:Mivoza.Pdf.Rendering.RenderingSurfaces.ImageRenderingSurface" /> class.
  /// </summary>
  /// <param name="image">The image.</param>
  /// <param name="isMask">if set to <c>true</c> [is mask].</param>
  [ EditorBrowsable ( EditorBrowsableState.Never ) ]
  public ImageRenderingSurface ( PdfVisualImage image , bool isMask ) {
   this . isMask = isMask ;
   this . colorSpace = image . ColorSpace ;
   if ( image . ColorSpace != null ) {
    // ICC-based images are handled through their alternate colour space, so the channel count and
    // the compatible surface type follow that space rather than the profile.
    if ( image . ColorSpace . Type == PdfColorSpaceType . ICCBased ) {
     this . colorSpace = ( image . ColorSpace as PdfIccColorSpace ) . AlternateColorSpace ;
    }
   }
   this . surfaceWidth = image . Width ;
   this . surfaceHeight = image . Height ;
   // With no colour space, one channel is assumed.
   this . channelCount = ( this . colorSpace != null ) ? this . colorSpace . ColorComponentCount : 1 ;
   // Non-mask images get one extra channel on top of the colour components; masks keep the plain
   // count. Example: an RGB image gives 3 + 1 = 4, and the same image as a mask gives 3.
   if ( ! isMask ) {
    this . channelCount ++ ;
   }
   // Bounds always start at the origin and span the image's own width and height.
   this . Bounds = new Rendering . Core . BoundingBox ( 0 , 0 , this . surfaceWidth , this . surfaceHeight ) ;
   this . interpolate = image . Interpolate ;
   this . pixelProvider = PixelProvider . GetPixelProvider ( image , isMask );
  }

  /// <summary>
  /// Gets the pixel provider.
  /// </summary>
  /// <value>
  /// The pixel provider.
  /// </value>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public PixelProvider PixelProvider { get { return this . pixelProvider ; } }

  /// <summary>
  /// Gets if image interpolation is requested.
  /// </summary>
  /// <value>
  /// The interpolate.
  /// </value>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public bool Interpolate { get { return this . interpolate ; } }

  internal override PdfRenderingSurface CreateCloneInstance () {
   // The clone is built anew from the provider's image and mask flag, so it gets its own pixel
   // provider rather than sharing this one.
   ImageRenderingSurface clone = new ImageRenderingSurface ( this . pixelProvider . Image , this . isMask ) ;
   return clone ;
  }

  /// <summary>
  /// Creates the compatible surface given coordinates, width and height.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  /// <param name="copyData">if set to <c>true</c> copies surface data, if existing.</param>
  /// <returns></returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override PdfRenderingSurface CreateCompatibleSurface ( int x , int y , int width , int height , bool copyData ) {
   // Picks the surface kind from the colour layout: no colour space or one channel gives a
   // single-channel surface, Separation gives a two-channel surface, anything else gives ARGB
   // integers. The copyData, x and y offsets do not cause any pixels to be copied here.
   return ( this . colorSpace == null || this . channelCount == 1 ) ? new SingleChannelRenderingSurface ( x , y , width , height ) : ( ( this . colorSpace . Type == Graphics . PdfColorSpaceType . Separation ) ? ( (PdfRenderingSurface)new NChannelRenderingSurface ( x , y , width , height , 2 ) ) : ( (PdfRenderingSurface)new PdfArgbIntRenderingSurface ( x , y , width , height ) ) );
  }

  /// <summary>
  /// Gets pixel channels to destination buffer.
  /// </summary>
  /// <param name="x">The x coordinate.</param>
  /// <param name="y">The y coordinate.</param>
  /// <param name="color">The destination buffer.</param>
  /// <param name="colorOffset">Offset in destination buffer.</param>
  /// <returns></returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override int GetPixel ( int x , int y , byte[ ] color , int colorOffset ) {
   // The returned count is this surface's channel count, including the extra channel added for
   // non-mask images.
   this . pixelProvider . GetPixel ( x , y , color , colorOffset );
   return this . channelCount ;
  }

  /// <summary>
  /// Gets span of pixels to destination buffer.
  /// </summary>
  /// <param name="x">The x offset.</param>
  /// <param name="y">The y offset.</param>
  /// <param name="width">The width.</param>
  /// <param name="span">The destination buffer.</param>
  /// <param name="spanOffset">The destination buffer offset.</param>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public override void GetSpan ( int x , int y , int width , byte[ ] span , int spanOffset ) {
   this . pixelProvider . GetPixels ( x , y , width , span , spanOffset );
  }

  internal override void WriteBitmap ( Stream stream ) {
   // Writes the image's stored stream as it is, not pixels decoded by the provider.
   this . pixelProvider . Image . ImageStream . WriteTo ( stream ) ;
  }

  /// <summary>
  /// Creates a copy of image surface.
  /// </summary>
  /// <returns></returns>
  [ EditorBrowsableAttribute ( EditorBrowsableState.Never ) ]
  public ImageRenderingSurface Copy(){
   // The copy wraps a new image object built from the provider's image, and takes its mask flag
   // from the provider.
   PdfVisualImage image = new PdfVisualImage ( this . pixelProvider . Image ) ;
   ImageRenderingSurface pdfImage = new ImageRenderingSurface ( image , this . pixelProvider . IsMask ) ;
   return pdfImage ;
  }
 }
}
