namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Store standard rubber stamps names.
	/// </summary>
	public class PdfRubberStampAnnotationName
	{
		/// <summary>
		/// Only constants and the check are offered, so no instances are made.
		/// </summary>
		private PdfRubberStampAnnotationName()
		{

		}

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Approved = "Approved";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string AsIs = "AsIs";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Confidential = "Confidential";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Departmental = "Departmental";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Draft = "Draft";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Experimental = "Experimental";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Expired = "Expired";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Final = "Final";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string ForComment = "ForComment";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string ForPublicRelease = "ForPublicRelease";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string NotApproved = "NotApproved";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string NotForPublicRelease = "NotForPublicRelease";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string Sold = "Sold";

		/// <summary>
		/// Standard rubber stamp name.
		/// </summary>
		public const string TopSecret = "TopSecret";

		/// <summary>
		/// Returns true only for an exact, case-sensitive match with one of the fourteen standard
		/// names; null and custom names give false. A true result lets the stamp generate its own
		/// appearance, while other names are stored as given without redrawing.
		/// </summary>
		internal static bool IsStandardName(string name)
		{
			return name == Approved || 
				name == AsIs||
				name == Confidential ||
				name == Departmental ||
				name == Draft ||
				name == Experimental ||
				name == Expired ||
				name == Final ||
				name == ForComment ||
				name == ForPublicRelease ||
				name == NotApproved || 
				name == NotForPublicRelease || 
				name == Sold || 
				name == TopSecret;
		}
	}
}
