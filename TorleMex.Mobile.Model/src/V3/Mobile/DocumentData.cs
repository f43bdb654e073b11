/*
 * Wraps a document's raw bytes in a single property.
 */
namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class DocumentData
    {
        public byte[] Data { get; set; }
    }
}
