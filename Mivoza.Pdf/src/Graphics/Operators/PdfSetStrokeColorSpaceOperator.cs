using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the current stroking color space to use for stroking operations.
    /// </summary>
    public class PdfSetStrokeColorSpaceOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Color space ID.
        /// </summary>
        private PdfCosName colorSpaceID;

        /// <summary>
        /// Register flag.
        /// </summary>
        private bool register;

        /// <summary>
        /// Color space.
        /// </summary>
        private PdfColorSpace colorSpace;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorSpaceOperator class.
        /// </summary>
        public PdfSetStrokeColorSpaceOperator():base(PdfContentStreamOperatorType.SetStrokeColorSpace) {}

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorSpaceOperator class.
        /// </summary>
        /// <param name="colorSpaceID">ColorSpace resource ID.</param>
        public PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
        {
            // Nothing is registered for an operator built from an ID alone, because register stays
            // false.
            this.colorSpaceID = colorSpaceID;
        }

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorSpaceOperator class.
        /// </summary>
        /// <param name="colorSpaceID">ColorSpace resource ID.</param>
        /// <param name="colorSpace">Color space.</param>
        internal PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace):this(colorSpaceID)
        {
            // Setting the field directly leaves register false, so a colour space passed here is
            // not added to the resources unless the property is assigned later.
            this.colorSpace = colorSpace;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets ColorSpace resource ID.
        /// </summary>
        public PdfCosName ColorSpaceID
        {
            get
            {
                return colorSpaceID;
            }
            set
            {
                // Rejecting null here keeps an ID that was already set from being cleared through
                // the property.
                if(value == null) throw (new ArgumentNullException("ColorSpaceID"));    

                colorSpaceID = value;
            }
        }

        /// <summary>
        /// Gets or sets color space.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                // Registration is flagged once a different instance is assigned. Assigning the
                // same instance again leaves the flag as it is.
                register = register || value != colorSpace;
                colorSpace = value;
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
            // Without an ID nothing is written, and nothing is registered either.
            if(colorSpaceID != null)
            {
                stream.WriteText(colorSpaceID.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);
   
                // The operator is written before the resources are updated, so registration
                // happens only after the operator has been emitted.
                base.WriteTo(stream);

                // All three must hold. A missing context or colour space skips registration
                // without an error.
                if(register && colorSpace != null && Context != null)
                {
                    // A missing Resources dictionary, or a value of another type, is replaced by a
                    // new empty dictionary.
                    PdfCosDictionary dictionary1 = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if(dictionary1 == null)
                    {
                        dictionary1 = new PdfCosDictionary();
                        Context.ContentStreamContainer[PdfNames.Resources] = dictionary1;
                    }

                    // A missing ColorSpace subdictionary, or a value of another type, is replaced
                    // by a new empty dictionary.
                    PdfCosDictionary dictionary2 = dictionary1[PdfNames.ColorSpace] as PdfCosDictionary;
                    if(dictionary2 == null)
                    {
                        dictionary2 = new PdfCosDictionary();
                        dictionary1[PdfNames.ColorSpace] = dictionary2;
                    }
                    // This overwrites any existing entry under the same ID, so a duplicate ID
                    // points at the last colour space written.
                    dictionary2[colorSpaceID] = colorSpace.ColorSpaceObject;
                }
            }
           
        }

        #endregion
    }
}
