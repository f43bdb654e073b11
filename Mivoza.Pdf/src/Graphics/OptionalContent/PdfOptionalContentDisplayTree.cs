using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentDisplayTreeNodeCollection
#endregion
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents a display tree for organizing optional content groups in a tree-like structure in the 
    /// conforming user interface.
    /// </summary>
	public class PdfOptionalContentDisplayTree
	{
		PdfOptionalContentDisplayTreeNodeCollection nodes;
        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTree class.
        /// </summary>
		public PdfOptionalContentDisplayTree()
		{
            nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }
        /// <summary>
        /// Rebuilds the tree from an order array. A group entry or a string becomes a top-level
        /// node, and an array that follows a node becomes that node's children. Group entries not
        /// found in the list are skipped.
        /// </summary>
        internal PdfOptionalContentDisplayTree(PdfCosArray nodesArray, PdfOptionalContentGroupList ocgList) : this()
        {
            // Holds the last node created, so that a following array attaches to it. It is not
            // reset between entries.
            PdfOptionalContentDisplayTreeNode node = null;
            for (int x = 0; x < nodesArray.Length; x++)
            {
                PdfCosDictionaryContainer ocgItem = nodesArray[x] as PdfCosDictionaryContainer;
                if (ocgItem != null)
                {
                    PdfOptionalContentGroup group = ocgList.GetOptionalContentGroupForCosObject(ocgItem);
                    if (group != null)
                    {
                        node = new PdfOptionalContentDisplayTreeNode(group);
                        nodes.Add(node);
                    }
                }
                PdfCosString label = nodesArray[x] as PdfCosString;
                {
                    if (label != null)
                    {
                        node = new PdfOptionalContentDisplayTreeNode(label.Value);
                        nodes.Add(node);
                    }
                }
                // An array that comes before any node, or that starts with a string (a labelled
                // node), has nothing to attach to. A nested collection is built from it and only
                // its first node is kept.
                PdfCosArray array = nodesArray[x] as PdfCosArray;
                {
                    if (array != null)
                    {
                        if (node != null && !(array.Length > 0 && array[0] is PdfCosString))
                        {
                            node.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(array, ocgList);
                        }
                        else
                        {
                            PdfOptionalContentDisplayTreeNodeCollection collection = new PdfOptionalContentDisplayTreeNodeCollection(array, ocgList);
                            if (collection.Count > 0)
                            {
                                nodes.Add(collection[0]);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets display tree nodes.
        /// </summary>
		public PdfOptionalContentDisplayTreeNodeCollection Nodes
		{
			get
			{
				return nodes;
			}
        }
        /// <summary>
        /// Flattens the nodes back into an order array using the same layout that the constructor
        /// reads.
        /// </summary>
        internal PdfCosArray Build()
        {
            return nodes.Build();
        }
	}
}
