/*
 * Carries the client and auditor signature strings from the view back to SetSignaturesViewModel.
 * That view model raises SaveSignature with an empty instance and reads back whatever the handler
 * assigned. Unassigned values stay null.
 */
using System;

namespace TorleMex.Mobile.Shared
{
    /// <summary>
    /// Class for signature event information
    /// </summary>
    public class SignatureEventArgs : EventArgs
    {
        private string _clientSignature;

        private string _auditorSignature;
        public SignatureEventArgs()
        {

        }

        public SignatureEventArgs(string clientSignature, string auditorSignature)
        {
            ClientSignature = clientSignature;
            AuditorSignature = auditorSignature;
        }

        public string ClientSignature { get { return _clientSignature; } set { _clientSignature = value; } }

        public string AuditorSignature { get { return _auditorSignature; } set { _auditorSignature = value; } }
    }

}
