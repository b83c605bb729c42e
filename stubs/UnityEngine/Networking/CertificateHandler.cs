// Stand-in for UnityEngine.Networking.CertificateHandler (the Unity engine is not available
// here): when a request has one, an https server's certificate is accepted only when
// ValidateCertificate(the certificate's DER bytes) returns true.
using System;

namespace UnityEngine.Networking
{
    public class CertificateHandler : IDisposable
    {
        protected CertificateHandler() { }

        protected virtual bool ValidateCertificate(byte[] certificateData) { return false; }

        internal bool Validate(byte[] certificateData) { return ValidateCertificate(certificateData); }

        public void Dispose() { }
    }
}
