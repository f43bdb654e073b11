using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Predefined CJK CMaps listed in GetPredefined whose tables are not compiled in: they are read
    /// from the CMap files installed on the machine (Debian package poppler-data, folder
    /// /usr/share/poppler/cMap/&lt;collection&gt;/&lt;name&gt;) and parsed like an embedded CMap stream.
    /// A missing file throws NotSupportedException.
    /// </summary>
    internal partial class CMap
    {
        private static readonly string[] cmapFolders =
        {
            "/usr/share/poppler/cMap",
            "/usr/share/fonts/cmap",
            "/usr/local/share/poppler/cMap",
        };

        private static CMap ChangeDatabase() { return LoadInstalled("Adobe-CNS1", "Adobe-CNS1-UCS2"); }

        private static CMap ViewLine() { return LoadInstalled("Adobe-GB1", "Adobe-GB1-UCS2"); }

        private static CMap EnableEmulator() { return LoadInstalled("Adobe-Japan1", "Adobe-Japan1-UCS2"); }

        private static CMap BuildStore() { return LoadInstalled("Adobe-Korea1", "Adobe-Korea1-UCS2"); }

        private static CMap BatchBuildFile() { return LoadInstalled("Adobe-GB1", "UniGB-UCS2-H"); }

        private static CMap ReplaceOptions() { return LoadInstalled("Adobe-GB1", "UniGB-UTF16-H"); }

        private static CMap RemoveMethod() { return LoadInstalled("Adobe-GB1", "GBK-EUC-H"); }

        private static CMap ViewDialog() { return LoadInstalled("Adobe-Japan1", "UniJIS-UCS2-H"); }

        private static CMap RemoveComponent() { return LoadInstalled("Adobe-Korea1", "KSCpc-EUC-H"); }

        private static CMap DisablePciture() { return LoadInstalled("Adobe-Korea1", "KSCms-UHC-H"); }

        private static CMap CopyDeployment() { return LoadInstalled("Adobe-Korea1", "UniKS-UTF16-H"); }

        private static CMap LoadInstalled(string collection, string name)
        {
            foreach (string folder in cmapFolders)
            {
                string path = Path.Combine(Path.Combine(folder, collection), name);
                if (!File.Exists(path))
                    path = Path.Combine(folder, name);
                if (File.Exists(path))
                {
                    PdfCosStream stream = new PdfCosStream();
                    stream.InternalStream = new PdfBlockStream(File.ReadAllBytes(path));
                    CMap result = CMap.Parse(stream);
                    result.Name = name;
                    return result;
                }
            }
            throw new NotSupportedException("The predefined CMap " + name + " is not installed (poppler-data).");
        }
    }
}
