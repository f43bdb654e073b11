/*
 * Wraps a coordinate-system dictionary and exposes its /EPSG code and /WKT text as properties that
 * read and write that dictionary directly. CreateFromDictionary picks the geographic or projected
 * subclass from the dictionary's /Type name.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents coordinate system defined by coordinate system dictionary.
    /// </summary>
    public abstract class PdfCoordinateSystem
    {
        #region Protected fields

        /// <summary>
        /// Every property reads and writes this dictionary. The internal constructor replaces it
        /// with the caller's dictionary, so edits go to that object.
        /// </summary>
        protected PdfCosDictionary cosCoodinateSystem;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCoordinateSystem base class.
        /// </summary>
        public PdfCoordinateSystem()
        {
            this.cosCoodinateSystem = new PdfCosDictionary();
        }

        #endregion

        #region Internal static methodss

        /// <summary>
        /// /GEOGCS and /PROJCS each select a subclass. A missing /Type, a /Type that is not a name,
        /// or any other value returns null.
        /// </summary>
        internal static PdfCoordinateSystem CreateFromDictionary(PdfCosDictionary cosDictionary)
        {
            PdfCoordinateSystem coordinateSystem = null;
            PdfCosName type = cosDictionary[PdfNames.Type] as PdfCosName;
            if (type != null)
            {
                string value = type.Value;

                if (value == "/GEOGCS")
                {
                    coordinateSystem = new PdfGeographicCoordinateSystem(cosDictionary);
                }
                else if (value == "/PROJCS")
                {
                    coordinateSystem = new PdfProjectedCoordinateSystem(cosDictionary);
                }
            }
            return coordinateSystem;
        }

        #endregion

        #region Internal properties

        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosCoodinateSystem; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets EPSG.
        /// </summary>
        public int EPSG
        {
            get
            {
                // An absent /EPSG reads as 0.
                return this.cosCoodinateSystem.GetIntValue("/EPSG", 0);
            }
            set
            {
                this.cosCoodinateSystem[PdfNames.EPSG] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets Well Known Text.
        /// </summary>
        public string WellKnownText
        {
            // Returns null when /WKT is absent. Assigning null stores null under /WKT instead of a
            // string.
            get { return this.cosCoodinateSystem.GetStringValue("/WKT", null); }
            set
            {
                if (value == null)
                    this.cosCoodinateSystem[PdfNames.WKT] = null;
                else
                {
                    this.cosCoodinateSystem[PdfNames.WKT] = new PdfCosString(value);
                }
            }
        }

        #endregion
    }

    public class PdfGeographicCoordinateSystem : PdfCoordinateSystem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfGeographicCoordinateSystem class.
        /// </summary>
        public PdfGeographicCoordinateSystem()
            : base()
        {
            // A new geographic system is given /Type /GEOGCS, which is the value
            // CreateFromDictionary recognizes.
            this.cosCoodinateSystem[PdfNames.Type] = PdfNames.GEOGCS;
        }

        /// <summary>
        /// Initializes a new instance of the PdfGeographicCoordinateSystem class using given
        /// coordinate system dictionary.
        /// </summary>
        internal PdfGeographicCoordinateSystem(PdfCosDictionary cosGeographicCoodinateSystem)
            : base()
        {
            // The base constructor's fresh dictionary is discarded in favour of the given one, and
            // that dictionary's /Type is left as it was.
            this.cosCoodinateSystem = cosGeographicCoodinateSystem;
        }

        #endregion
    }
}
