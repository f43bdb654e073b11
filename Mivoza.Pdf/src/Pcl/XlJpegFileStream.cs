using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Image stream of a large JPEG: the JPEG data is not held in memory but copied from the
    /// source stream, from where the image starts, when the document is written. The owner is
    /// asked (SeekNeeded) to put the source stream at that address first.
    /// </summary>
    internal class XlJpegFileStream : CallbackCosStream
    {
        private long imageStart;

        internal XlJpegFileStream(Stream stream, bool disposeStream) : base(stream, disposeStream)
        {
            this.imageStart = stream.Position;
            this.WriteCallback += new StreamDataWriter(this.WriteJpeg);
        }

        internal event SeekNeededEventHandler SeekNeeded;

        private void WriteJpeg(Stream source, SaveContext context, long objectNumber)
        {
            StreamController controller = new StreamController();
            controller.PageStream = source;
            controller.Locator = new StreamController.PageLocator();
            if (this.SeekNeeded != null)
            {
                this.SeekNeeded(source, controller, this.imageStart);
            }
            else
            {
                source.Position = this.imageStart;
            }

            Stream output = context.OutputStream;
            context.SecurityHandler.BeginObjectEncryption((int)objectNumber, 0);
            byte[] buffer = new byte[65536];
            int read = source.Read(buffer, 0, buffer.Length);
            while (read > 0)
            {
                context.SecurityHandler.EncryptChunk(buffer, 0, read, output);
                read = source.Read(buffer, 0, buffer.Length);
            }
            context.SecurityHandler.EndObjectEncryption(output);
        }
    }
}
