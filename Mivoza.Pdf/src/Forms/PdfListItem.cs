using System;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents new single item that can be added to list box or combo box field.
    /// </summary>
    /// <remarks>See also <seealso cref="PdfListItemCollection" /></remarks>
    public class PdfListItem
    {
        /// <summary>
        /// Creates new item that can be added to list box or combo box field.
        /// </summary>
        /// <param name="name">Item visible name.</param>
        /// <param name="value">Item export value</param>
        public PdfListItem(string name, string value)
        {
            // A null value throws, but the constructor accepts an empty string, which the Value
            // setter would reject.
            if (value == null)
            {
                throw new ArgumentNullException("Value cannot be null.");
            }

            // A null name is stored as an empty string, so Name never returns null.
            itemName = (name == null) ? "" : name;
            itemValue = value;
        }


        internal static PdfListItem Create(string name, string value)
        {
            return new PdfListItem(name, value);
        }

        private string itemName;
        /// <summary>
        /// Gets or sets visible name of list item.
        /// </summary>
        public string Name
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = (value == null) ? "" : value;
            }
        }

        private string itemValue;
        /// <summary>
        /// Gets or sets value of list item (exported for later use in <seealso cref="PdfListField.Value" /> property).
        /// </summary>
        public string Value
        {
            get
            {
                return itemValue;
            }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    throw new ArgumentNullException("Value", "Value cannot be null or empty.");
                }
                itemValue = value;
            }
        }
    }
}
