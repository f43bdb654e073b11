using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; XFDF import is not written yet (listed in the README).
    internal class ClientService
    {
        internal static ClientService CheckQueue(System.IO.Stream stream)
        {
            throw new System.NotImplementedException("ClientService is not written yet.");
        }

        internal List<NodeTree> InsertClient { get; set; }
    }
}
