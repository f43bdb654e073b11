namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// TrueType collection header: the tag (ttcf), the version and the offset of each font's
	/// table directory. A single font is read as a collection of one.
	/// </summary>
	internal class TrueTypeCollectionHeader
	{
		internal int Tag { get; set; }

		internal int Version { get; set; }

		internal long[] TableDirectoryOffsets { get; set; }

		internal TrueTypeCollectionHeader()
		{
			this.TableDirectoryOffsets = new long[0];
		}
	}
}
