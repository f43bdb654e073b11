using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentGroup
#endregion
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents the Optional Content Groups for the document.
    /// </summary>
	public class PdfOptionalContentGroupCollection : Collection<PdfOptionalContentGroup>
	{
		/// <summary>
		/// A switch used inside the library. While it is false, public insertion or replacement
		/// throws, and removal and clearing always throw.
		/// </summary>
		bool allowInsert;
        internal PdfOptionalContentGroupCollection() : base()
        {
            allowInsert = false;
        }
        internal bool AllowInsert
        {
            get
            {
                return allowInsert;
            }
            set 
            {
                allowInsert = value;
            }
        }
        /// <summary>
        /// This method adds new element to the collection.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Optional content group.</param>
        protected override void InsertItem(int index, PdfOptionalContentGroup item)
        {
            // Callers outside the library cannot add groups unless the switch is on. This keeps
            // the collection in step with the document's groups.
            if (!allowInsert)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }
            base.InsertItem(index, item);
        }
        /// <summary>
        /// This method changes the element in collection.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Optional content group.</param>
		protected override void SetItem(int index, PdfOptionalContentGroup item)
		{
            if (!allowInsert)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }
            base.SetItem (index, item);
		}
        /// <summary>
        /// This method clears the collection.
        /// </summary>
		protected override void ClearItems()
		{
			// Clearing is refused unconditionally, even when the switch is on.
			throw new NotSupportedException("Optional content groups cannot be removed.");
		}
        /// <summary>
        /// This method removes an optional content group.
        /// </summary>
        /// <param name="index">Index.</param>
        protected override void RemoveItem(int index)
        {
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }
	}
}
