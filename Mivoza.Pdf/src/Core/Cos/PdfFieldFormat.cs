namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Choice field flags (/Ff) of the list box format: bit 20 sorts the items, bit 27 commits
    /// the value as soon as the selection changes.
    /// </summary>
    public enum PdfFieldFormat : long
    {
        Sort = 1 << 19,
        CommitOnSelChange = 1 << 26
    }
}
