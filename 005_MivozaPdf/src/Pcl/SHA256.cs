namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class SHA256 : HashFunction
    {
        internal SHA256() : base(System.Security.Cryptography.SHA256.Create())
        {
        }
    }

    /// <summary>
    /// SHA-256, under the name the AES handler uses.
    /// </summary>
    internal class Sha256 : HashFunction
    {
        internal Sha256() : base(System.Security.Cryptography.SHA256.Create())
        {
        }
    }
}
