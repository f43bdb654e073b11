namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-2 with a 384 or 512 bit result.
    /// </summary>
    internal class SHA512 : HashFunction
    {
        internal SHA512(int bits)
            : base(bits == 384 ? (System.Security.Cryptography.HashAlgorithm)System.Security.Cryptography.SHA384.Create() : System.Security.Cryptography.SHA512.Create())
        {
        }

        internal SHA512() : this(512)
        {
        }
    }
}
