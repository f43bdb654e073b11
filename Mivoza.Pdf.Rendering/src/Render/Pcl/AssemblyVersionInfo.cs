/*
 * Holds the assembly version strings; the file version appends ".1" to AssemblyVersion.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class AssemblyVersionInfo
    {
        internal const string AssemblyFileVersion = AssemblyVersion + ".1";
        private const string AssemblyVersion = "8.4.0";
        internal const string AssemblyInformationalVersion = "8.4.0";
    }
}
