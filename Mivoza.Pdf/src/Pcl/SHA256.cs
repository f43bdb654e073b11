namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-256 digest (AES-256 password and key computations).
    /// </summary>
    internal class SHA256 : HashFunction
    {
        private System.Security.Cryptography.SHA256 algorithm = System.Security.Cryptography.SHA256.Create();

        internal SHA256()
        {
        }

        protected override System.Security.Cryptography.HashAlgorithm Algorithm
        {
            get { return this.algorithm; }
        }
    }

    /// <summary>
    /// The AES handler's name for the same SHA-256 digest.
    /// </summary>
    internal class Sha256 : SHA256
    {
        internal Sha256()
        {
        }
    }
}
