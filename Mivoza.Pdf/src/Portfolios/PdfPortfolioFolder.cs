/*
 * Wraps a portfolio folder dictionary so that the folder's properties read and write its entries
 * directly. It also exposes the folder's subfolders as a collection built over the same
 * dictionary. A new folder gets a fresh dictionary typed as a folder, with both dates set to the
 * current time. A loaded folder wraps an existing dictionary, and its collection reads the /Child
 * and /Next chain when it is constructed. GetMaxID, AssignIDs and FindFolder each recurse
 * depth-first through the subfolder collections, so numbering and lookup cover the whole subtree
 * below the folder they are called on.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolder
    {
        /// <summary>
        /// Backing dictionary that the scalar properties read from and write to directly; nothing
        /// is cached except the wrappers held in the fields below.
        /// </summary>
        private PdfCosDictionary cosObject;
        /// <summary>
        /// Wrapper for the /Parent entry, kept so that Parent returns the same folder object the
        /// collection assigned, not a new wrapper over the dictionary.
        /// </summary>
        private PdfPortfolioFolder parent;
        private PdfPortfolioFolderCollection folders;
        /// <summary>
        /// Held alongside the /CI entry; the setter compares references, so assigning the current
        /// object again writes nothing.
        /// </summary>
        private PdfPortfolioItemAttributes pAttributes;

        private PdfImage thumbnail;

        /// <summary>
        /// The chained constructor runs first, so the subfolder collection is built over the
        /// still-empty dictionary and starts with no items; /Type and both dates are added
        /// afterwards.
        /// </summary>
        public PdfPortfolioFolder(): this(new PdfCosDictionaryContainer())
        {
            cosObject[PdfNames.Type] = PdfNames.Folder;
            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;
        }
        public PdfPortfolioFolder(string name): this()
        {
            Name = name;
        }

        /// <summary>
        /// The subfolder collection reads this dictionary's /Child chain as it is constructed, so
        /// cosObject has to be assigned before it.
        /// </summary>
        internal PdfPortfolioFolder(PdfCosDictionary cosObject)
        {
            this.cosObject = cosObject;
            folders = new PdfPortfolioFolderCollection(this);
        }

        /// <summary>
        /// Replacing the dictionary here does not rebuild folders, which still holds the subfolders
        /// read from the earlier dictionary.
        /// </summary>
        internal PdfCosDictionary CosObject { get { return cosObject; } set { cosObject = value; } }

        /// <summary>
        /// Returns -1 when the dictionary has no /ID, which lets GetMaxID treat an unnumbered
        /// folder as lower than any assigned ID.
        /// </summary>
        internal int ID
        {
            get
            {
                return cosObject.GetIntValue("/ID", -1);
            }
            set
            {
                cosObject[PdfNames.ID] = new PdfCosNumber(value);
            }
        }

        public string Name
        {
            get
            {
                return cosObject.GetStringValue("/Name", "");
            }
            set
            {
                // An empty string is rejected as well as null, both with ArgumentNullException.
                if (string.IsNullOrEmpty(value)) 
                    throw new ArgumentNullException("Name");
                cosObject[PdfNames.Name] = new PdfCosString(value);
            }
        }

        public string Description
        {
            get
            {
                return cosObject.GetStringValue("/Desc", ""); 
            }
            set
            {
                // Null writes null into /Desc rather than an empty string, while the getter
                // returns an empty string when the entry is missing.
                if (value != null)
                    cosObject[PdfNames.Desc] = new PdfCosString(value);
                else
                    cosObject[PdfNames.Desc] = null;
            }
        }

        public  DateTime CreationDate
        {
            get
            {
                // A missing or empty /CreationDate yields DateTime.MinValue without calling the
                // parser.
                DateTime dt = DateTime.MinValue;
                string str = cosObject.GetStringValue("/CreationDate", "");
                if (str != "")
                {
                    dt = PdfDate.ParseDate(str);
                }

                return dt;
            }
            set
            {
                cosObject[PdfNames.CreationDate] = new PdfCosString(PdfDate.InternalToString(value));
            }
        }

        public DateTime ModifyDate
        {
            get
            {
                // Same rule as CreationDate: a missing or empty /ModDate gives DateTime.MinValue.
                DateTime dt = DateTime.MinValue;
                string str = cosObject.GetStringValue("/ModDate", "");
                if (str != "")
                {
                    dt = PdfDate.ParseDate(str);
                }
                return dt;
            }
            set
            {
                cosObject[PdfNames.ModDate] = new PdfCosString(PdfDate.InternalToString(value));
            }
        }
        public PdfPortfolioFolder Parent {
            get
            {
                return parent;
            }
            internal set
            {
                // Reference comparison, so re-assigning the current parent leaves /Parent
                // untouched; null writes null into /Parent.
                if (value != parent)
                {
                    parent = value;
                    if (parent != null)
                    {
                        cosObject[PdfNames.Parent] = parent.CosObject;
                    }
                    else
                    {
                        cosObject[PdfNames.Parent] = null;
                    }
                }
            }
        }
        public PdfPortfolioFolderCollection Folders { get { return folders; } }

        public PdfPortfolioItemAttributes PortfolioAttributes
        {
            get
            {
                return pAttributes;
            }
            set
            {
                if (pAttributes != value)
                {
                    pAttributes = value;
                    if (pAttributes != null)
                    {
                        cosObject[PdfNames.CI] = pAttributes.CosObject;
                    }
                    else
                    {
                        cosObject[PdfNames.CI] = null;
                    }
                }
            }
        }

        public PdfImage Thumbnail
        {
            get
            {
                return thumbnail;
            }
            set
            {
                // Reference comparison; only a different image object rewrites /Thumb.
                if (thumbnail != value)
                {
                    thumbnail = value;
                    if (thumbnail != null)
                    {
                        // The thumbnail is referenced through the dictionary that ImageXObject
                        // returns; clearing the thumbnail removes /Thumb.
                        cosObject[PdfNames.Thumb] = thumbnail.ImageXObject;
                    }
                    else
                    {
                        cosObject[PdfNames.Thumb] = null;
                    }
                }
            }
        }

        internal int GetMaxID()
        {
            // Starting at -1 makes a subtree without any numbered folder return -1. For example,
            // this folder with ID 0 and two children with IDs 3 and 1, having no numbered
            // descendants, returns 3.
            int maxID = -1;

            if (maxID < ID)
            {
                maxID = ID;
            }

            for (int i = 0; i < folders.Count; i++)
            {
                int temp = folders[i].GetMaxID();
                if (maxID < temp)
                {
                    maxID = temp;
                }
            }
            return maxID;
        }


        /// <summary>
        /// Numbers this folder and then its subtree in depth-first pre-order, overwriting any
        /// existing /ID. nextID is passed by ref so every recursive call sees the advanced counter.
        /// Starting at 5, a folder with children A (which has child C) and B gets 5, A gets 6, C
        /// gets 7, B gets 8, and nextID ends at 9.
        /// </summary>
        internal void AssignIDs(ref int nextID)
        {
            ID = nextID;
            nextID = nextID + 1;

            for (int i = 0; i < folders.Count; i++)
            {
                folders[i].AssignIDs(ref nextID);
            }
        }

        /// <summary>
        /// Returns this folder if it matches, otherwise the first match found depth-first among the
        /// subfolders in list order, or null when nothing in the subtree has that ID; with
        /// duplicate IDs the earliest in pre-order wins.
        /// </summary>
        internal PdfPortfolioFolder FindFolder(int id)
        {
            PdfPortfolioFolder foundFolder = null;
            if (ID == id)
            {
                foundFolder = this;
            }
            else
            {
                for (int i = 0; i < folders.Count; i++)
                {
                    foundFolder = folders[i].FindFolder(id);

                    // Stops at the first child subtree that produced a match, so later siblings
                    // are not searched.
                    if (foundFolder != null)
                    {
                        break;
                    }
                }
            }

            return foundFolder;
        }
    }
}
