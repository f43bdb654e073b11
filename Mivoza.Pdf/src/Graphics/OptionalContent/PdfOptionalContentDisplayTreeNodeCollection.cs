using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentDisplayTreeNode
#endregion
namespace Mivoza.Pdf.Graphics.OptionalContent
{
	///<summary>
	///Represents a collection of PdfOptionalContentDisplayTreeNode objects.                                     
	///</summary>
    public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
    {
        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTreeNodeCollection class.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection()
        {
        }
        /// <summary>
        /// Reads one nested array. A string in the first position becomes the label node, and the
        /// following entries become its children. Strings in later positions become siblings
        /// instead.
        /// </summary>
        internal PdfOptionalContentDisplayTreeNodeCollection(PdfCosArray nodesArray, PdfOptionalContentGroupList ocgList)
        {
            PdfOptionalContentDisplayTreeNodeCollection currentCollection = this;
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
                        currentCollection.Add(node);
                    }
                }
                PdfCosString label = nodesArray[x] as PdfCosString;
                {
                    if (label != null)
                    {
                        node = new PdfOptionalContentDisplayTreeNode(label.Value);
                        currentCollection.Add(node);
                        // Only a leading string is treated as the title of the nested list. From
                        // here on, entries go into that label's Nodes.
                        if (x == 0)
                        {
                            currentCollection = node.Nodes;
                        }
                    }
                }
                PdfCosArray array = nodesArray[x] as PdfCosArray;
                {
                    if (array != null)
                    {
                        // An array that starts with a string is a labelled node and is added as a
                        // sibling. Any other array replaces the children of the node created just
                        // before it, and is ignored when it appears before any node.
                        if (array.Length > 0 && array[0] is PdfCosString)
                        {
                            PdfOptionalContentDisplayTreeNodeCollection labelled = new PdfOptionalContentDisplayTreeNodeCollection(array, ocgList);
                            for (int n = 0; n < labelled.Count; n++)
                            {
                                currentCollection.Add(labelled[n]);
                            }
                        }
                        else if (node != null)
                        {
                            node.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(array, ocgList);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This method adds new PdfOptionalContentDisplayTreeNode object to collection.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="newItem">PdfOptionalContentDisplayTreeNode object.</param>
        protected override void InsertItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            // The same node instance is added only once; a duplicate add is ignored silently.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
        }
        /// <summary>
        /// This method changes PdfOptionalContentDisplayTreeNode object in collection.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="newItem">PdfOptionalContentDisplayTreeNode object.</param>
        protected override void SetItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            base.SetItem(index, newItem);
        }
        /// <summary>
        /// This method removes an item.
        /// </summary>
        /// <param name="index">Index.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }
        /// <summary>
        /// This method clears the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }
        /// <summary>
        /// Concatenates the entries of each child, so label nodes with children show up as nested
        /// arrays.
        /// </summary>
        internal PdfCosArray Build()
        {
            PdfCosArray array = new PdfCosArray();
            for (int x = 0; x < Count; x++)
            {
                PdfCosArray currentArray = this[x].BuildEntries();
                for (int n = 0; n < currentArray.Length; n++)
                {
                    array.Add(currentArray[n]);
                }
            }
            return array;
        }
    }
}
