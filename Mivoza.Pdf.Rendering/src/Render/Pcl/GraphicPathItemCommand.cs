using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Item commands used when path items are built outside GraphicPath; the values are the
	/// GraphicPathItem command codes (v and y curves keep their own codes, since each omits a
	/// different control point).
	/// </summary>
	internal static class GraphicPathItemCommand
	{
		internal const byte MoveTo = GraphicPathItem.CmdMoveTo;
		internal const byte Line = GraphicPathItem.CmdLineTo;
		internal const byte BezierCurve = GraphicPathItem.CmdCCurve;
		internal const byte BezierCurve2 = GraphicPathItem.CmdVCurve;
		internal const byte BezierCurve3 = GraphicPathItem.CmdYCurve;
		internal const byte ClosePath = GraphicPathItem.CmdClose;
		internal const byte Closed = GraphicPathItem.CmdClose;
	}
}
