using System.Collections.Generic;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads the TIFF structure of a JPEG's Exif segment: its image file directories, whose
    /// entries (orientation, ...) the JPEG reader looks up.
    /// </summary>
    internal class ExifTiffReader
    {
        internal ExifTiffReader()
        {
            this.Directories = new List<TiffFrame>();
        }

        /// <summary>
        /// The directories, in file order. Exif data that cannot be read gives one empty
        /// directory, so a damaged Exif segment does not stop the image from loading.
        /// </summary>
        internal List<TiffFrame> Directories { get; set; }

        /// <summary>
        /// Reads the TIFF data that starts at offset in the stream (offsets in it count from
        /// there).
        /// </summary>
        internal void Read(System.IO.MemoryStream stream, long offset, bool firstFrameOnly, bool onDemand)
        {
            this.Directories = new List<TiffFrame>();
            try
            {
                TiffDecoder decoder = new TiffDecoder();
                decoder.Initialize(stream, (int)offset, firstFrameOnly, onDemand);
                foreach (TiffDecoder.TiffImageInfo frame in decoder.TiffImageInfos)
                {
                    this.Directories.Add(frame.Frame);
                }
            }
            catch (TiffDecodeException)
            {
                this.Directories.Add(new TiffFrame(null, false));
            }
            catch (System.IO.EndOfStreamException)
            {
                this.Directories.Add(new TiffFrame(null, false));
            }
        }
    }
}
