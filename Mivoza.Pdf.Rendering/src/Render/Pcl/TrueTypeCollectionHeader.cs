namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// TrueType collection header: the tag (ttcf), the version and the offset of each font's
	/// table directory. A single font is read as a collection of one.
	/// </summary>
	internal class TrueTypeCollectionHeader
	{
		internal int NavigateClient { get; set; }

		internal int OrderDrive { get; set; }

		internal long[] ChangeToolbar { get; set; }

		internal TrueTypeCollectionHeader()
		{
			this.ChangeToolbar = new long[0];
		}
	}
}
