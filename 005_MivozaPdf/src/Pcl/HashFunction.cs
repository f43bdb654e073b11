namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A hash algorithm of the security handlers; the framework's implementation does the work.
    /// </summary>
    internal class HashFunction
    {
        private readonly System.Security.Cryptography.HashAlgorithm algorithm;

        internal HashFunction(System.Security.Cryptography.HashAlgorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        internal byte[] ComputeHash(byte[] data)
        {
            return this.algorithm.ComputeHash(data);
        }

        internal byte[] ComputeHash(byte[] data, int offset, int count)
        {
            return this.algorithm.ComputeHash(data, offset, count);
        }

        internal void Reset()
        {
            this.algorithm.Initialize();
        }
    }
}
