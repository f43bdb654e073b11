/*
 * Declares an internal contract of two read-only int properties plus methods that return or take
 * byte, short, int, long and double values, and one that takes a byte array with two ints. Any
 * implementing type must supply every member.
 */
namespace Mivoza.Pdf.Pcl
{
	internal interface EmulatorContext
	{
		int RegisterXmlFile { get; }
		int InsertActivity { get; }

		byte ReplaceDatabase();
		byte SelectConfig();
		short HidePage();
		int ToggleDrive();
		int OpenDialog();
		long CleanStub();
		long LoadSolution();
		double NavigateTreeNode();
		double RegisterBookmark();
		int PublishNode(int activeValues);
		void HideOptions(int activeValues);
		void ViewConnection(int activeValues);
		void DisableAssistant(int activeValues);
		void HideActivity(long activeValues);
		void ChangeDatabase(double activeValues);
		void ViewLine(double activeValues);
		void EnableEmulator();
		void BuildStore();
		int CloseStub();
		void CheckCondition(int activeValues);
		byte BatchBuildFile();
		void ReplaceOptions(byte[] activeValues, int lastUri, int activeGenerator);
		void RemoveMethod(byte activeValues);
	}
}
