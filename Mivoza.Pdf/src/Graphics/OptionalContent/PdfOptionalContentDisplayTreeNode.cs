using System;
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
    /// Represents a display tree node.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNode
    {
        /// <summary>
        /// At most one of label and group is set; each setter clears the other.
        /// </summary>
        string label;
        PdfOptionalContentGroup group;
        PdfOptionalContentDisplayTreeNodeCollection nodes;
        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTreeNode class. This node represents a group of optional content.
        /// </summary>
        /// <param name="group">Optional content group.</param>
        public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
        {
            Group = group;
            label = null;
            nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }
        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTreeNode class. This node represents a new nested collection.
        /// </summary>
        /// <param name="label">Label.</param>
        public PdfOptionalContentDisplayTreeNode(string label)
        {
            Label = label;
            group = null;
            nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }
        /// <summary>
        /// Gets or sets node label.
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set 
            {
                // Null is rejected so a node always keeps either a label or a group.
                if (value == null)
                {
                    throw new ArgumentNullException("Label");
                }
                label = value;
                // Clearing the group turns this into a label node, and BuildEntries then writes
                // it as a string.
                group = null;
            }
        }
        /// <summary>
        /// Gets or sets node optional content group.
        /// </summary>
        public PdfOptionalContentGroup Group
        {
            get
            {
                return group;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Group");
                }
                group = value;
                // Clearing the label turns this into a group node.
                label = null;
            }
        }
        /// <summary>
        /// Gets nested nodes collection.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get
            {
                return nodes;
            }
            internal set
            {
                nodes = value;
            }
        }
        /// <summary>
        /// Produces the entries this node adds to its parent's array. A group gives its dictionary,
        /// followed by an array of children if it has any. A label with children gives one array
        /// that starts with the label, for example [(Title) g1 g2]. A label with no children gives
        /// a bare string.
        /// </summary>
        internal PdfCosArray BuildEntries()
        {
            PdfCosArray array = new PdfCosArray();
            if (group != null)
            {
                array.Add(group.CosDictionary);
                if(nodes.Count > 0)
                {
                    array.Add(nodes.Build());
                }
            }
            else if(nodes.Count > 0)
            {
                PdfCosArray nav = new PdfCosArray();
                nav.Add(new PdfCosString(label));
                PdfCosArray nodesArray = nodes.Build();
                for (int x = 0; x < nodesArray.Length; x++)
                {
                    nav.Add(nodesArray[x]);
                }
                array.Add(nav);
            }
            else
            {
                array.Add(new PdfCosString(label));
            }
            return array;
        }
    }
}
