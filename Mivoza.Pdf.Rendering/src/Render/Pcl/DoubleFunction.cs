/*
 * Delegate type for a function that maps one double to another double.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate double DoubleFunction(double d);
}
