/*
 * Declares an internal contract of six read-only int properties and methods that map int arguments
 * to int results, plus a few that take or return PartitionProvider or PartitionContext values. The
 * interface itself holds no state and fixes no call order.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal interface QueueConverter
    {
        int SplitActivity { get; }
        int DetachServer { get; }
        int RemoveServer { get; }
        int AddOptions { get; }
        int CheckOptions { get; }
        int AllocateAssembly { get; }
        int InsertContext(int activeValues);
        int DisposeMenu(int activeValues);
        int DisposeNetwork(int activeValues);
        int SplitPane(int activeValues);
        int ClearLine(int activeValues);
        int UncheckQueue(int activeValues);
        int CopyOutline(int activeValues, int lastUri, int activeGenerator);
        int TestDialog(int activeValues, int lastUri, int activeGenerator);
        int SplitView(int activeValues, int lastUri);
        int CloseTemplate(int activeValues, int lastUri);
        void ExitVector(int activeValues, int lastUri);
        void AddDialog();
        PartitionProvider AddToolbox(PartitionProvider activeValues);
        int IncreaseComponent(int activeValues, int lastUri);
        int UncheckDevice(int activeValues, int lastUri);
        int ViewAddin(int activeValues);
        int Change(int activeValues);
        /// <summary>
        /// DisableOptions is overloaded: this form maps a PartitionProvider to a PartitionProvider,
        /// and the next form takes nothing and returns an int.
        /// </summary>
        PartitionProvider DisableOptions(PartitionProvider activeValues);
        int DisableOptions();
        PartitionContext OpenPage(int activeValues, int lastUri);
    }
}
