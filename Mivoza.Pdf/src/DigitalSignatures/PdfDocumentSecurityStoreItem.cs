using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// One stream entry of the security store, such as a certificate or a revocation response.
	/// </summary>
	public class PdfDocumentSecurityStoreItem
	{
		#region Fields

		private PdfCosStream cosStream;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfDocumentSecurityStoreItem class.
		/// </summary>
		/// <param name="data">Array that contains the item data.</param>
		public PdfDocumentSecurityStoreItem(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// The data is copied into a new stream and then Flate-compressed. The Filter key tells
			// readers to decompress it.
			this.cosStream = new PdfCosStream();

			this.cosStream.InternalStream = new PdfBlockStream();

			this.cosStream.InternalStream.Write(data, 0, data.Length);

			this.cosStream.InternalStream = FlateCompressor.Compress(this.cosStream.InternalStream);

			this.cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
		}

		internal PdfDocumentSecurityStoreItem(PdfCosStream internalObject)
		{
			this.cosStream = internalObject;
		}

		#endregion

		#region Properties

		internal PdfCosStream CosStream
		{
			get
			{
				return this.cosStream;
			}
		}

		/// <summary>
		/// Gets PDF Digital Signature Store item data stream.
		/// </summary>
		public Stream Data
		{
			get
			{
				// Reading goes through the decoded stream, so the caller gets the bytes
				// uncompressed.
				return this.cosStream.DecodedStream;
			}
		}

		#endregion
	}
}
