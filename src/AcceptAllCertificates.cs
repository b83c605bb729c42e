/*
 * Certificate handler whose check passes only when the bytes parse as an X.509 certificate and a
 * chain can be built for it.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

internal class AcceptAllCertificates : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // Empty or missing data is rejected before parsing is attempted.
        if (certificateData == null || certificateData.Length == 0)
            return false;

        try
        {
            using (var certificate = new X509Certificate2(certificateData))
            {
                var chain = new X509Chain();
                return chain.Build(certificate);
            }
        }
        catch (CryptographicException)
        {
            // Bytes that fail to parse count as a rejection, not an error.
            return false;
        }
    }
}
