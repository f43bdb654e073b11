namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One field value read from XFDF: the field's full name, its value, and for fields with
    /// several values (list boxes) all of them; Values is null for a single value.
    /// </summary>
    internal class XfdfFieldValue
    {
        /// <summary>Full field name, parent names joined by dots.</summary>
        internal string FullName { get; set; }

        /// <summary>The (first) value.</summary>
        internal string Value { get; set; }

        /// <summary>All values when there are several, else null.</summary>
        internal string[] Values { get; set; }
    }
}
