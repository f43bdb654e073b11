/*
 * Resolves the disk-loaded predefined CMaps. Each factory passes a collection and a CMap name to
 * LoadInstalled, which probes a fixed list of folders in order and parses the first file it finds
 * into a new CMap. Every call reads and parses the file again, because nothing is cached here.
 */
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
        /// <summary>
        /// Searched in this order, and the first folder holding the file wins, so a file in an
        /// earlier folder hides one in a later folder.
        /// </summary>
        private static readonly string[] cmapFolders =
        {
            "/usr/share/poppler/cMap",
            "/usr/share/fonts/cmap",
            "/usr/local/share/poppler/cMap",
        };

        private static CMap CreateAdobeCns1Ucs2() { return LoadInstalled("Adobe-CNS1", "Adobe-CNS1-UCS2"); }

        private static CMap CreateAdobeGb1Ucs2() { return LoadInstalled("Adobe-GB1", "Adobe-GB1-UCS2"); }

        private static CMap CreateAdobeJapan1Ucs2() { return LoadInstalled("Adobe-Japan1", "Adobe-Japan1-UCS2"); }

        private static CMap CreateAdobeKorea1Ucs2() { return LoadInstalled("Adobe-Korea1", "Adobe-Korea1-UCS2"); }

        private static CMap CreateUniGbUcs2H() { return LoadInstalled("Adobe-GB1", "UniGB-UCS2-H"); }

        private static CMap CreateUniGbUtf16H() { return LoadInstalled("Adobe-GB1", "UniGB-UTF16-H"); }

        private static CMap CreateGbkEucH() { return LoadInstalled("Adobe-GB1", "GBK-EUC-H"); }

        private static CMap CreateUniJisUcs2H() { return LoadInstalled("Adobe-Japan1", "UniJIS-UCS2-H"); }

        private static CMap CreateKscpcEucH() { return LoadInstalled("Adobe-Korea1", "KSCpc-EUC-H"); }

        private static CMap CreateKscmsUhcH() { return LoadInstalled("Adobe-Korea1", "KSCms-UHC-H"); }

        private static CMap CreateUniKsUtf16H() { return LoadInstalled("Adobe-Korea1", "UniKS-UTF16-H"); }

        private static CMap LoadInstalled(string collection, string name)
        {
            foreach (string folder in cmapFolders)
            {
                // Tries folder/collection/name first, then folder/name, before moving to the next
                // folder. For example, Adobe-GB1 and GBK-EUC-H give
                // /usr/share/poppler/cMap/Adobe-GB1/GBK-EUC-H.
                string path = Path.Combine(Path.Combine(folder, collection), name);
                if (!File.Exists(path))
                    path = Path.Combine(folder, name);
                if (File.Exists(path))
                {
                    PdfCosStream stream = new PdfCosStream();
                    stream.InternalStream = new PdfBlockStream(File.ReadAllBytes(path));
                    CMap result = CMap.Parse(stream);
                    // Set after parsing, so the result carries the requested name whatever the
                    // file declares.
                    result.Name = name;
                    return result;
                }
            }
            // Reached only when no folder holds the file under either layout.
            throw new NotSupportedException("The predefined CMap " + name + " is not installed (poppler-data).");
        }
    }
}
