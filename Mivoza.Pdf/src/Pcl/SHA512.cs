/*
 * Picks the .NET SHA-384 or SHA-512 algorithm when the object is built and hands it to
 * HashFunction through the Algorithm property.
 */
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-512 digest, or SHA-384 when made with a size of 384.
    /// </summary>
    internal class SHA512 : HashFunction
    {
        private System.Security.Cryptography.HashAlgorithm algorithm;

        internal SHA512(int size)
        {
            // Only exactly 384 selects SHA-384; any other size, such as 256, falls through to
            // SHA-512.
            if (size == 384)
            {
                this.algorithm = System.Security.Cryptography.SHA384.Create();
            }
            else
            {
                this.algorithm = System.Security.Cryptography.SHA512.Create();
            }
        }

        internal SHA512() : this(512)
        {
        }

        protected override System.Security.Cryptography.HashAlgorithm Algorithm
        {
            get { return this.algorithm; }
        }
    }
}
