namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Base of the SHA-2 digests used by the revision 6 password hash, which picks one of them
    /// per round.
    /// </summary>
    internal abstract class HashFunction
    {
        internal HashFunction()
        {
        }

        protected abstract System.Security.Cryptography.HashAlgorithm Algorithm { get; }

        internal byte[] ComputeHash(byte[] data)
        {
            return this.Algorithm.ComputeHash(data);
        }

        internal byte[] ComputeHash(byte[] data, int offset, int count)
        {
            return this.Algorithm.ComputeHash(data, offset, count);
        }
    }
}
