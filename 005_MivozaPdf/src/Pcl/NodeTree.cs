namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; XFDF field data is not written yet (listed in the README).
    internal class NodeTree
    {
        /// <summary>
        /// Field name.
        /// </summary>
        internal string OrderDrive { get; set; }

        /// <summary>
        /// Single field value.
        /// </summary>
        internal string ChangeToolbar { get; set; }

        /// <summary>
        /// Values of a multiple-choice field, or null.
        /// </summary>
        internal string[] InsertClient { get; set; }
    }
}
