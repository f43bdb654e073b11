using System;
using System.Globalization;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents Bates number provider.
	/// </summary>
	/// 
	public class PdfBatesNumberProvider
	{
		private int m_startNumber;
		private int m_numberOfDigits;
		private string m_prefix;
		private string m_suffix;

		/// <summary>
		/// Initializes a new instance of the PdfBatesNumberProvider class.
		/// </summary>
		/// 
		public PdfBatesNumberProvider()
		{
			m_startNumber = 1;
			m_numberOfDigits = 6;
			m_prefix = "";
			m_suffix = "";
		}


		/// <summary>
		/// Gets or sets the start number used in Bates numbering.
		/// </summary>
		/// 
		public int StartNumber
		{
			get
			{
				return m_startNumber;
			}
			set
			{
				m_startNumber = value;
			}
		}


		/// <summary>
		/// Gets or sets the number of digits that will be used in Bates numbering.
		/// </summary>
		/// 
		public int NumberOfDigits
		{
			get
			{
				return m_numberOfDigits;
			}
			set
			{
				m_numberOfDigits = value;
			}
		}



		/// <summary>
		/// Gets or sets Bates number prefix.
		/// </summary>
		/// 
		public string Prefix
		{
			get
			{
				return m_prefix;
			}
			set
			{
				m_prefix = value ?? "";
			}
		}

		/// <summary>
		/// Gets or sets Bates number suffix.
		/// </summary>
		/// 
		public string Suffix
		{
			get
			{
				return m_suffix;
			}
			set
			{
				m_suffix = value ?? "";
			}
		}



		/// <summary>
		/// Uses the invariant culture so the numbers in the attributes never pick up
		/// locale-specific formatting.
		/// </summary>
		internal string ToXml()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			String template = @"<Bates start=""{0}"" ndigits=""{1}"" prefix=""{2}"" suffix=""{3}""/>";
			return String.Format(ci, template, m_startNumber, m_numberOfDigits, System.Security.SecurityElement.Escape(m_prefix), System.Security.SecurityElement.Escape(m_suffix));
		}



		/// <summary>
		/// Formats StartNumber + delta and pads it on the left with zeros to NumberOfDigits. For
		/// example, start 1, delta 41 and 6 digits gives "000042" between the prefix and suffix. A
		/// longer number is not cut, and a negative value gets padded zeros before its minus sign.
		/// </summary>
		internal string FormatNumber(int delta)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			String template = @"{0}";
			string res1 = String.Format(ci, template, m_startNumber + delta).PadLeft(m_numberOfDigits, '0');
			return m_prefix + res1 + m_suffix;
		}
	}
}
