namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// MD5, for the RC4 and AES-128 key computations.
    /// </summary>
    internal class MD5 : HashFunction
    {
        internal MD5() : base(System.Security.Cryptography.MD5.Create())
        {
        }
    }
}
