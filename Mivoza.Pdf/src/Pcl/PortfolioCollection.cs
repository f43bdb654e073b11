/*
 * Keeps a PDF collection dictionary in step with typed wrappers. The setters for sort information,
 * attribute schema and root folder store the wrapper in a field and write its dictionary under
 * /Sort, /Schema or /Folders. The reading constructor builds those wrappers from the entries it
 * finds. The view mode is not cached and goes to /View on every access, while the startup document
 * is held only in a field.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Wraps the portfolio's collection dictionary: sort order, attribute schema, root folder and
    /// view mode.
    /// </summary>
    internal class PortfolioCollection
    {
        /// <summary>
        /// Every setter writes into this dictionary.
        /// </summary>
        private PdfCosDictionary cosObject;
        /// <summary>
        /// Backs StartupDocument only; nothing in this class writes it into the dictionary.
        /// </summary>
        private PdfPortfolioItem item;
        private PdfPortfolioSortInformation sortInformation;
        private PdfPortfolioAttributeDefinitions portfolioAttributeDefinitions;
        private PdfPortfolioFolder folders;

        internal PortfolioCollection()
        {
            cosObject = new PdfCosDictionary();
            // /Type /Collection is set only for new dictionaries; the reading constructor leaves
            // /Type as it finds it.
            cosObject[PdfNames.Type] = PdfNames.Collection;
            // The property setter is used rather than the field, so the root folder also gets
            // written under /Folders.
            RootFolder = new PdfPortfolioFolder();
        }

        internal PortfolioCollection(PdfCosDictionary cosObject)
        {
            this.cosObject = cosObject;

            // Sort and schema wrappers are built only when those entries are dictionaries.
            // Otherwise their fields stay null and the getters return null.
            PdfCosDictionary coll = cosObject[PdfNames.Sort] as PdfCosDictionary;
            if (coll != null)
            {
                sortInformation = new PdfPortfolioSortInformation(coll);
            }

            coll = cosObject[PdfNames.Schema] as PdfCosDictionary;
            if (coll != null)
            {
                portfolioAttributeDefinitions = new PdfPortfolioAttributeDefinitions(coll);
            }

            coll = cosObject[PdfNames.Folders] as PdfCosDictionary;
            if (coll != null)
            {
                // Wrapping an existing /Folders entry bypasses RootFolder, so the dictionary is
                // left unchanged here.
                folders = new PdfPortfolioFolder(coll);
            }
            else
            {
                // A dictionary with no /Folders gets an empty root folder added, which changes the
                // dictionary being read.
                RootFolder = new PdfPortfolioFolder();
            }
        }

        /// <summary>
        /// Returns the field itself, so entries changed through it are what DisplayMode later reads
        /// from /View.
        /// </summary>
        internal PdfCosDictionary Dictionary { get { return cosObject; } }

        internal PdfPortfolioDisplayMode DisplayMode
        {
            get
            {
                PdfPortfolioDisplayMode display = PdfPortfolioDisplayMode.Details;

                // A missing /View is treated as /D, the details view.
                string strDisplay = cosObject.GetStringValue("/View", "/D");

                // Any /View value other than /D, /T or /H also yields Details.
                switch (strDisplay)
                {
                    case ("/D"):                        display = PdfPortfolioDisplayMode.Details;
                        break;
                    case ("/T"):                        display = PdfPortfolioDisplayMode.Tile;
                        break;
                    case ("/H"):                        display = PdfPortfolioDisplayMode.Hidden;
                        break;
                }
                return display;
            }
            set
            {
                // Stores the first letter of the enum name as a name object. Example: Tile becomes
                // /T, which the getter maps back to Tile.
                string strDisplay = "/" + value.ToString().Substring(0, 1);
                cosObject[PdfNames.View] = PdfNames.GetMatchingName(strDisplay);
            }
        }

        internal PdfPortfolioItem StartupDocument
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        internal PdfPortfolioSortInformation SortInformation
        {
            get
            {
                return sortInformation;
            }
            set
            {
                // Assigning the current value writes nothing. Null stores null under /Sort; any
                // other value stores its CosDictionary there.
                if (sortInformation != value)
                {
                    sortInformation = value;
                    if (sortInformation != null)
                    {
                        cosObject[PdfNames.Sort] = sortInformation.CosDictionary;
                    }
                    else
                    {
                        cosObject[PdfNames.Sort] = null;
                    }
                }
            }
        }

        internal PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get
            {
                return portfolioAttributeDefinitions;
            }
            set
            {
                // Same pattern as SortInformation, writing under /Schema.
                if(portfolioAttributeDefinitions != value)
                {
                    portfolioAttributeDefinitions = value;
                    if(portfolioAttributeDefinitions != null)
                    {
                        cosObject[PdfNames.Schema] = portfolioAttributeDefinitions.CosDictionary;
                    }
                    else
                    {
                        cosObject[PdfNames.Schema] = null;
                    }
                }
            }
        }

        internal PdfPortfolioFolder RootFolder
        {
            get
            {
                return folders;
            }
            set
            {
                // Same pattern for the root folder, writing its CosObject under /Folders. Both
                // constructors rely on this setter to create that entry when it is missing.
                if (folders != value)
                {
                    folders = value;

                    if (folders != null)
                    {
                        cosObject[PdfNames.Folders] = folders.CosObject;
                    }
                    else
                    {
                        cosObject[PdfNames.Folders] = null;
                    }

                }
            }
        }
    }
}
