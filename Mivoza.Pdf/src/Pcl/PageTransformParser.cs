namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The content parser of the transform that collects a page's operators (OperatorCollectorTransform):
    /// the page transform parser, which hands every operator to the transform.
    /// </summary>
    internal class PageTransformParser : TransformContentParser
    {
        internal PageTransformParser(OperatorCollectorTransform transform) : base(transform)
        {
        }
    }
}
