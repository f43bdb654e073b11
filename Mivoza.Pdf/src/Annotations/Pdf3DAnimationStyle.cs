namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents animation style.
	/// </summary>
	public enum Pdf3DAnimationStyle
	{
		/// <summary>
		/// No animation.
		/// </summary>
		None,
		/// <summary>
		/// Animation along specified path.
		/// </summary>
		Linear,
		/// <summary>
		/// Animation by moving back and forth. 
		/// </summary>
		Oscillating
	}
}
