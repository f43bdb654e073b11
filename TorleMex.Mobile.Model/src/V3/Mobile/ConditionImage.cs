/*
 * Describes a condition image by file name, document id, link and expiry text, with a date and
 * optional raw bytes.
 */
using System;
namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class ConditionImage
    {
        public ConditionImage()
        {
        }

        public string FileName { get; set; }
        public string DocumentId { get; set; }
        public string Link { get; set; }
        public string Expires { get; set; }
        public DateTime Date { get; set; }
        public byte[] Data { get; set; }
    }

    public class ConditionImageWithImage : ConditionImage
    {
        public byte[] Data { get; set; }
    }
}
