/*
 * Holds one TIFF directory entry as four plain settable values: tag, field type, count and the
 * value-or-offset word; nothing is checked.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class TiffDirectoryEntry
	{
		private TiffTagNumber tag;
		private TiffFieldType fieldType;
		private uint valueOffset;
		private int count;

		internal TiffDirectoryEntry()
		{
		}

		internal TiffTagNumber Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		internal TiffFieldType FieldType
		{
			get
			{
				return fieldType;
			}
			set
			{
				fieldType = value;
			}
		}

		/// <summary>
		/// Unsigned, matching the 32-bit TIFF value-or-offset word.
		/// </summary>
		internal uint ValueOffset
		{
			get
			{
				return valueOffset;
			}
			set
			{
				valueOffset = value;
			}
		}

		internal int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}
	}
}
