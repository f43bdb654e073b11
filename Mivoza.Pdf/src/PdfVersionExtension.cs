/*
 * Reads and writes a developer-extension description: the extension level and base version live as
 * entries in a wrapped dictionary, while the developer identifier is held in a separate name
 * object. The parameterless constructor builds a fresh dictionary and sets level 3 and version
 * 1.7. The three-argument constructor runs that first and then overwrites all three values. The
 * internal constructor wraps an existing dictionary, and both public constructors reach it through
 * chaining. Version values are mapped both ways between the enum and names such as "/1.7".
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents the PdfVersionExtension class.
    /// </summary>
    public class PdfVersionExtension
    {
        #region Fields

        private PdfCosDictionary dictionary;
        /// <summary>
        /// Created as "/ADBE" in the internal constructor; ExtensionDeveloperID reads and writes
        /// its Value rather than a dictionary entry.
        /// </summary>
        private PdfCosName developerId;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the PdfVersionExtension class.
        /// </summary>
        public PdfVersionExtension()
           : this(new PdfCosDictionary())
        {
            // The chained constructor has already run, so the dictionary exists before these
            // setters write into it.
            this.Level = 3;
            this.PdfVersion = PdfVersion.Version17;
        }

        /// <summary>
        /// Initializes a new instance of the PdfVersionExtension class.
        /// </summary>
        /// <param name="extensionDeveloperID">The ADBE extension developer identifier.</param>
        /// <param name="level">The extension level.</param>
        /// <param name="version">The PDF version.</param>
        public PdfVersionExtension(string extensionDeveloperID, int level, PdfVersion version)
            : this()
        {
            // The defaults from this() are set first and then replaced here, so level 3 and
            // version 1.7 survive only if they are passed again.
            this.ExtensionDeveloperID = extensionDeveloperID;
            this.Level = level;
            this.PdfVersion = version;
        }

        internal PdfVersionExtension(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            developerId = new PdfCosName("/ADBE");
        }
        #endregion

        #region Properties

        /// <summary>
        /// Replacing the dictionary makes Level and PdfVersion use the new one, but leaves
        /// developerId untouched.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.dictionary; }
            set { this.dictionary = value; }
        }

        /// <summary>
        /// Gets or sets the ADBE extension developer identifier.
        /// </summary>
        public string ExtensionDeveloperID
        {
            get
            {
                return developerId.Value;
            }

            set
            {
               developerId.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the extension level.
        /// </summary>
        public int Level
        {
            get
            {
                // A missing entry reads as 0.
                return this.dictionary.GetIntValue("/ExtensionLevel", 0);
            }

            set
            {
                // Negative levels are clamped, so setting -5 stores 0.
                if (value < 0)
                {
                    value = 0;
                }

                this.dictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the PDF version.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                PdfVersion result = PdfVersion.Unknown;
                string version = this.dictionary.GetStringValue("/BaseVersion", "");

                // Any stored value not listed below leaves the result as Unknown.
                switch (version)
                {
                    case "/1.0":
                        result = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        result = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        result = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        result = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        result = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        result = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        result = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        result = PdfVersion.Version17;
                        break;
                    case "/2.0":
                        result = PdfVersion.Version20;
                        break;
                }

                return result;
            }

            set
            {
                // Unknown is rejected because it has no name to write, so the getter can only
                // return Unknown for missing or unlisted values.
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                // "/1.4" is the fallback for any enum value that the switch does not list.
                string version = "/1.4";
                switch (value)
                {
                    case PdfVersion.Version10:
                        version = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        version = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        version = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        version = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        version = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        version = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        version = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        version = "/1.7";
                        break;
                    case PdfVersion.Version20:
                        version = "/2.0";
                        break;
                }

                // Always writes a new name object, replacing whatever base version was stored
                // before.
                this.dictionary[PdfNames.BaseVersion] = new PdfCosName(version);
            }
        }
        #endregion
    }
}
