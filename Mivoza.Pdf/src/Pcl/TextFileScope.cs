/*
 * Declares an internal contract of twelve read-only int properties and of methods over int,
 * PartitionProvider and DirectorySet values. Its shape parallels QueueConverter, with a void
 * method taking two ints, a parameterless void method, and one name overloaded between a
 * PartitionProvider mapping and a parameterless int.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal interface TextFileScope
    {
        int ToggleAssembly { get; }
        int RebuildEmulator { get; }
        int GenerateComponent { get; }
        int GenerateProcess { get; }
        int FormatDeployment { get; }
        int OpenProcess { get; }
        int SearchDatabase { get; }
        int AddSelection { get; }
        int DisableControl { get; }
        int DetachStream { get; }
        int CopyNetwork { get; }
        int QuoteOutline { get; }
        int ConnectTextFile(int activeValues);
        int CopyToolbar(int activeValues);
        int RemoveConfig(int activeValues, int lastUri);
        int CloseResource(int activeValues, int lastUri);
        int ClearAddin(int activeValues);
        int SaveNode(int activeValues);
        int ConnectPath(int activeValues);
        void UncheckVector(int activeValues, int lastUri);
        void RebuildBookmark();
        PartitionProvider DisconnectDrive(PartitionProvider activeValues);
        int CheckPlugin(int activeValues);
        int SelectDevice(int activeValues);
        PartitionProvider TogglePage(PartitionProvider activeValues);
        int TogglePage();
        int SplitAssembly(int activeValues);
        /// <summary>
        /// ReduceBookmark and CloneAssistant share one signature, each taking a DirectorySet and an
        /// int and returning a DirectorySet.
        /// </summary>
        DirectorySet ReduceBookmark(DirectorySet activeValues, int lastUri);
        DirectorySet CloneAssistant(DirectorySet activeValues, int lastUri);
    }
}
