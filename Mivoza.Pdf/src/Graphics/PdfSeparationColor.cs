namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in a separation color space.
    /// </summary>
    public class PdfSeparationColor : PdfColor
    {
        /// <summary>
        /// A new colour starts at full tint.
        /// </summary>
        private double tint = 1.0;

        /// <summary>
        /// Initializes new instance of <see cref="PdfSeparationColor" />.
        /// </summary>
        /// <param name="colorSpace">Separation color space.</param>
        public PdfSeparationColor(PdfSeparationColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the tint, between 0 and 1.
        /// </summary>
        public double Tint
        {
            get
            {
                return this.tint;
            }

            set
            {
                // Out-of-range values are clamped rather than rejected. For example -0.2 is stored
                // as 0 and 3 as 1. NaN passes both tests and is stored as is.
                this.tint = value;

                if (this.tint < 0.0)
                {
                    this.tint = 0.0;
                }

                if (this.tint > 1.0)
                {
                    this.tint = 1.0;
                }
            }
        }

        /// <summary>
        /// Determines whether the object is equal to this color.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if equal.</returns>
        public override bool Equals(object obj)
        {
            PdfSeparationColor other = obj as PdfSeparationColor;
            if (other == null)
            {
                return false;
            }

            // Colours compare equal only in the same colour space instance, not in an equal one.
            if (!object.ReferenceEquals(this.ColorSpace, other.ColorSpace))
            {
                return false;
            }

            // Uses exact double comparison, so tints that differ in the last bit are unequal.
            return other.Tint == this.Tint;
        }

        /// <summary>
        /// Gets the hash code of this color.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // The colour space is left out, which is allowed because equal colours always share a
            // tint.
            return this.tint.GetHashCode();
        }

        /// <summary>
        /// Writes one component, the tint, and returns the number of slots used.
        /// </summary>
        internal override int WriteComponents(double[] values, int offset)
        {
            values[offset] = this.tint;
            return 1;
        }

        /// <summary>
        /// Creates a copy of this color.
        /// </summary>
        /// <returns>The copy.</returns>
        public override PdfColor Copy()
        {
            // The colour space is shared with the copy, not duplicated, so the copy stays Equal to
            // this colour.
            PdfSeparationColor copy = new PdfSeparationColor(this.ColorSpace as PdfSeparationColorSpace);
            copy.Tint = this.Tint;
            return copy;
        }
    }
}
