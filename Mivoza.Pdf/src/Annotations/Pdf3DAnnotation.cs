using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the 3D PDF annotation class.
    /// </summary>
    public class Pdf3DAnnotation : PdfAnnotation
    {
        private Pdf3DStream stream3D;
        private Pdf3DActivation activation;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Pdf3DAnnotation"/> class.
        /// </summary>
        public Pdf3DAnnotation()
        {
            // The subtype is written into the dictionary so the factory maps it back to this type
            // when it is reloaded.
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames._3D;
            this.annotationType = PdfAnnotationType._3D;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Pdf3DAnnotation"/> class with specific PdfCosDictionary.
        /// </summary>
        internal Pdf3DAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
            // /3DD and /3DA are wrapped only when they are dictionaries; otherwise Stream and
            // Activation stay null.
            PdfCosDictionary tempValue = this.AnnotationDictionary[PdfNames._3DD] as PdfCosDictionary;
            if (tempValue != null)
            {
                this.stream3D = new Pdf3DStream(tempValue);
            }
            PdfCosDictionary tempValue2 = this.AnnotationDictionary[PdfNames._3DA] as PdfCosDictionary;
            if (tempValue2 != null)
            {
                this.activation = new Pdf3DActivation(tempValue2);
            }
            this.annotationType = PdfAnnotationType._3D;
        }

        #region Pdf3DAnnotation Members
        /// <summary>
        /// Gets or sets the 3D data stream.
        /// </summary>
        public Pdf3DStream Stream
        {
            get
            {
                return this.stream3D;
            }
            set
            {
                this.stream3D = value;
                // Setting null removes /3DD from the dictionary; otherwise the wrapped object's
                // own dictionary is stored, so the two stay in sync.
                if (this.stream3D != null)
                {
                    this.AnnotationDictionary[PdfNames._3DD] = this.stream3D.StreamDictionary;
                }
                else
                {
                    this.AnnotationDictionary[PdfNames._3DD] = null;
                }
            }
        }
        /// <summary>
        /// Gets or sets the activation dictionary.
        /// </summary>
        public Pdf3DActivation Activation
        {
            get
            {
                return this.activation;
            }
            set
            {
                this.activation = value;
                // Setting null removes /3DA from the dictionary.
                if (this.activation != null)
                {
                    this.AnnotationDictionary[PdfNames._3DA] = this.activation.CosDictionary;
                }
                else
                {
                    this.AnnotationDictionary[PdfNames._3DA] = null;
                }
            }
        }
        #endregion
    }
}
