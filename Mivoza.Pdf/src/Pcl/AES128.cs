namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// AES-128 in CBC mode without padding for the revision 6 password hash (Init with the IV
    /// first, then the key).
    /// </summary>
    internal class AES128 : AesBlockCipher
    {
        internal AES128()
        {
        }
    }
}
