namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies form field type.
	/// </summary>
	public enum PdfFieldType
	{
		/// <summary>
		/// A text field is a box or space for text fill-in data typically entered from a keyboard.
		/// </summary>
		TextBox,

		/// <summary>
		/// A push-button field is an interactive control that responds immediately to user input without retaining a permanent value.
		/// </summary>
		PushButton,

		/// <summary>
		/// A checkbox field is a small field, usually square, with some sort of symbol within it; typically an X,
		/// a check, or a star.
		/// </summary>
		CheckBox,

		/// <summary>
		/// A radio button field is one of a group of fields corresponding to a single field name and the current
		/// value indicates which of the radio buttons is on. Radio buttons in Acrobat mimic the behavior of older
		/// car radio station selector buttons, when one is pushed, any other is released. Choices are in field's kids
		/// fields where radio buttons are the widget annotations of the kid's fields.
		/// </summary>
		RadioButton,

		/// <summary>
		/// A combo box field enables the user either to select one option from a pull-down menu or to type explicit
		/// data into the text field.
		/// </summary>
		ComboBox,

		/// <summary>
		/// A list box field contains one or more options, presented as lines of text in a scrollable view, from which
		/// the text user selects one or more by clicking with the mouse or by using the arrow keys on the
		/// keyboard.
		/// </summary>
		ListBox,

		/// <summary>
		/// Signature field.
		/// </summary>
		Signature,

		/// <summary>
		/// Unknown form field type.
		/// </summary>
		Unknown
	}
}
