/*
 * Holds a set of internal double arrays, doubles and integer counters, plus one unsigned value,
 * for other code to fill and read. The class declares no methods and assigns nothing, so every
 * array starts null and every number starts at zero.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal class ViewLayout
	{
		#region Fields

		internal double[] activeValues;
		internal double[] lastUri;
		internal double[] activeGenerator;
		internal double[] nameCollection;

		internal double activePath;

		internal int optionsDisposed;
		internal int nextMessage;
		internal int rootOutput;
		internal int parentUri;
		internal double[] currentOutput;
		internal double[] valuesCollection;
		internal double variableCache;
		internal double currentUrl;
		internal int outputPosition;
		internal int filterPosition;
		internal double messageHeader;
		internal int parentGenerator;
		internal uint activeLine;
		internal int pathAvailable;
		internal int reasonInitialized;

		#endregion
	}
}
