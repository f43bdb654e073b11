using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the specified shading function as a pattern.
    /// </summary>
    public class PdfSetShadingOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Shading ID.
        /// </summary>
        private PdfCosName shadingID;

        /// <summary>
        /// Context dictionary.
        /// </summary>
        private PdfCosDictionaryContainer container;

        /// <summary>
        /// Shading.
        /// </summary>
        private PdfShading shading;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetShadingOperator class.
        /// </summary>
        public PdfSetShadingOperator() : base(PdfContentStreamOperatorType.SetShading) {}

        /// <summary>
        /// Creates new instance of the PdfSetShadingOperator class.
        /// </summary>
        /// <param name="shadingID">Shading ID.</param>
        public PdfSetShadingOperator(PdfCosName shadingID):this(shadingID, null) {}

        /// <summary>
        /// Creates new instance of the PdfSetShadingOperator class.
        /// </summary>
        /// <param name="shadingID">Shading ID.</param>
        /// <param name="container">Context dictionary.</param>
        internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer container):base(PdfContentStreamOperatorType.SetShading)
        {
            // The container is optional. With a null container the Shading property stays null.
            this.shadingID = shadingID;
            this.container = container;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets shading ID.
        /// </summary>
        public PdfCosName ShadingID
        {
            get
            {
                return shadingID;
            }
            set
            {
                // Rejecting null here keeps a name that was already set from being cleared through
                // the property.
                if(value == null) throw new ArgumentNullException("ShadingID");

                shadingID = value;
            }
        }

        /// <summary>
        /// Gets shading.
        /// </summary>
        public PdfShading Shading
        {
            get
            {
                // The shading is built from the container on first access and then cached. Later
                // reads return the same instance even if the container changes.
                if(shading == null && container != null)
                {
                    // If the container is null, this branch is skipped and null is returned on
                    // every read.
                    shading = PdfShading.CreateFromDictionary(container);
                }
                return shading;
            }
        }

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // Without a shading name nothing is written, not even the operator itself.
            if(shadingID != null)
            {
                // The name operand goes first and the operator token last, through the base call.
                stream.WriteText(shadingID.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);
                base.WriteTo(stream);
            }
        }
        #endregion
    }
}
