namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Plain holder of four settings; it applies no defaults or checks, so every field starts at
	/// null or zero until a caller sets it.
	/// </summary>
	internal class TiffDirectoryEntry
	{
		private TiffTagNumber activeValues;
		private TiffFieldType lastUri;
		private uint activeGenerator;
		private int nameCollection;

		internal TiffDirectoryEntry()
		{
		}

		internal TiffTagNumber Tag
		{
			get
			{
				return activeValues;
			}
			set
			{
				activeValues = value;
			}
		}

		internal TiffFieldType FieldType
		{
			get
			{
				return lastUri;
			}
			set
			{
				lastUri = value;
			}
		}

		internal uint ValueOffset
		{
			get
			{
				return activeGenerator;
			}
			set
			{
				activeGenerator = value;
			}
		}

		internal int Count
		{
			get
			{
				return nameCollection;
			}
			set
			{
				nameCollection = value;
			}
		}
	}
}
