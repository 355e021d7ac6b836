/*
 * Reads a PEM bundle of CA certificates from the streaming assets folder when the component
 * starts, and installs a global server certificate validation callback that uses it. Handshakes
 * with no policy errors pass at once. Handshakes whose only error is a chain error get a chain
 * rebuilt with the bundled certificates added. Such a handshake passes only if that chain ends at
 * one of the bundled certificates.
 */
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class CertificateUpdater : MonoBehaviour
    {
        void Start()
        {
            UpdateCACertificates();
        }

        /// <summary>
        /// The lambda captures the imported collection, and assigning it replaces any callback
        /// already set on ServicePointManager.
        /// </summary>
        void UpdateCACertificates()
        {
            // Specify the path to your CA certificate file in the streamingAssets folder
            string certificateFileName = "cacert.pem";

            // Read the certificate file and add it to the X509Certificate2Collection
            using(var memStream = new MemoryStream(File.ReadAllBytes(GetStreamingAssetsFilePath(certificateFileName))))
            {
                // If the file is missing, File.ReadAllBytes throws before this point, and no
                // callback is installed.
                X509Certificate2Collection certificates = new X509Certificate2Collection();
                certificates.ImportFromPem(System.Text.Encoding.ASCII.GetString(memStream.ToArray()));

                // Set up the server certificate validation callback
                ServicePointManager.ServerCertificateValidationCallback =
                    (message, cert, chain, sslPolicyErrors) =>
                    {
                        if (sslPolicyErrors == SslPolicyErrors.None)
                        {
                            return true;
                        }
                        // A name mismatch, a missing certificate or any other non-chain error is
                        // rejected outright, so only chain errors reach the rebuild below.
                        if (cert == null || chain == null ||
                            (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
                        {
                            return false;
                        }

                        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                        // Allowing an unknown authority lets Build succeed on a root found only in
                        // the bundled set, and the thumbprint check below then limits which roots
                        // are accepted.
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                        foreach (X509Certificate2 caCert in certificates)
                        {
                            chain.ChainPolicy.ExtraStore.Add(caCert);
                        }

                        if (!chain.Build(new X509Certificate2(cert)))
                        {
                            return false;
                        }
                        // Only accept chains that end at one of the bundled CA certificates
                        var root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                        foreach (X509Certificate2 caCert in certificates)
                        {
                            if (caCert.Thumbprint == root.Thumbprint)
                            {
                                return true;
                            }
                        }
                        return false;
                    };
            }
        }

        string GetStreamingAssetsFilePath(string fileName)
        {
            // Get the path to the streamingAssets folder
            return Path.Combine(Application.streamingAssetsPath, fileName);
        }
    }
}
