/*
 * Event data that carries one signature as a point-data string and as image bytes; the constructor
 * sets only the points.
 */
using System;

namespace TorleMex.Mobile.Shared
{
    public class SignatureBytesEventArgs : EventArgs
    {
        public SignatureBytesEventArgs() { }

        public SignatureBytesEventArgs(string signaturePointData)
        {
            SignaturePoints = signaturePointData;
        }

        public string SignaturePoints { get; set; }

        public byte[] SignatureImage { get; set; }
    }

}
