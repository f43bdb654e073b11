using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents asset of rich media annotation.
    /// </summary>
    public class PdfRichMediaAsset
    {
        /// <summary>
        /// This holds the asset's name and its data.
        /// </summary>
        private FileSpecification specification;

        #region public PdfRichMediaAsset()

        /// <summary>
        /// Initializes a new instance of the PdfRichMediaAsset class with default values.
        /// </summary>
        public PdfRichMediaAsset()
        {
            // The nested containers are created up front so that the data and MimeType setters can
            // write into them without null checks.
            specification = new FileSpecification();
            specification.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
            specification.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();
        }

        #endregion public PdfRichMediaAsset()

        #region public PdfRichMediaAsset(string assetName, byte[] assetData)

        /// <summary>
        /// Initializes a new instance of the PdfRichMediaAsset class.
        /// </summary>
        /// <param name="assetName">The unique asset name.</param>
        /// <param name="assetData">The data of the asset.</param>
        public PdfRichMediaAsset(string assetName, byte[] assetData)
            : this()
        {
            AssetName = assetName;
            AssetData = assetData;
        }

        #endregion public PdfRichMediaAsset(string assetName, byte[] assetData)

        #region internal PdfRichMediaAsset(string name, PdfCosDictionary dictionary)

        /// <summary>
        /// The asset is read from an existing dictionary. Without the default constructor the
        /// nested objects come only from that dictionary.
        /// </summary>
        internal PdfRichMediaAsset(string name, Core.Cos.PdfCosDictionary dictionary)
        {
            this.specification = new FileSpecification(dictionary);
            AssetName = name;
        }

        #endregion internal PdfRichMediaAsset(string name, PdfCosDictionary dictionary)

        #region internal FileSpecification FileSpecification

        internal FileSpecification FileSpecification
        {
            get
            {
                return specification;
            }
            set
            {
                specification = value;
            }
        }

        #endregion internal FileSpecification FileSpecification

        #region public string AssetName

        /// <summary>
        /// Gets or sets the unique name of rich media asset.
        /// </summary>
        public string AssetName
        {
            get
            {
                return specification.FileSpecString;
            }
            set
            {
                // Null and empty names are both rejected.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("AssetName cannot be empty.");
                }

                specification.FileSpecString = value;
            }
        }

        #endregion public string AssetName

        #region public byte[] AssetData

        /// <summary>
        /// Gets or sets the data for rich media asset.
        /// </summary>
        public byte[] AssetData
        {
            get
            {
                return specification.EmbeddedFilesEntry.FileEntry.FileData;
            }
            set
            {
                // Null data is rejected, but an empty array is accepted.
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }

                specification.EmbeddedFilesEntry.FileEntry.FileData = value;
            }
        }

        #endregion public byte[] AssetData

        #region public string MimeType

        /// <summary>
        /// Gets or sets the MIME type of the rich media asset.
        /// </summary>
        public string MimeType
        {
            get
            {
                return specification.EmbeddedFilesEntry.FileEntry.Subtype;
            }
            set
            {
                // Null and empty MIME types are rejected. The type is otherwise unset unless it is
                // assigned.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
                }

                specification.EmbeddedFilesEntry.FileEntry.Subtype = value;
            }
        }

        #endregion public string MimeType
    }
}
