namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// Defines the XML node type.
	/// </summary>
	internal enum XmlNodeType
	{
		/// <summary>
		/// Element node.
		/// </summary>
		Element,

		/// <summary>
		/// Text node.
		/// </summary>
		Text
	}
}
