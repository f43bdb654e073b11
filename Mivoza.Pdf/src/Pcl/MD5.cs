namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// MD5 digest for the standard security handler (key and password computations).
    /// </summary>
    internal class MD5
    {
        private System.Security.Cryptography.MD5 algorithm = System.Security.Cryptography.MD5.Create();

        internal byte[] ComputeHash(byte[] data)
        {
            return this.algorithm.ComputeHash(data);
        }

        /// <summary>
        /// Starts a fresh digest. Each ComputeHash call is already complete on its own.
        /// </summary>
        internal void Reset()
        {
            this.algorithm.Initialize();
        }
    }
}
