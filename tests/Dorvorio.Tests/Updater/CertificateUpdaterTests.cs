/*
 * Makes ECDSA certificate authorities and writes two of them as PEM into
 * StreamingAssets/cacert.pem. It then starts a CertificateUpdater, whose frame sets the global
 * ServicePointManager validation callback. The tests call that callback directly with server
 * certificates and policy error flags. Dispose clears the global callback after each test, so it
 * does not carry over into the next.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Updater
{
    /// <summary>
    /// The bundled CA certificates (StreamingAssets/cacert.pem) as the trust anchors of the TLS
    /// validation callback.
    /// </summary>
    [Collection("FrameLoop")]
    public class CertificateUpdaterTests : IDisposable
    {
        /// <summary>
        /// One shared timestamp, so every certificate's validity window starts from the same
        /// instant.
        /// </summary>
        private static readonly DateTimeOffset Now = DateTimeOffset.UtcNow;

        /// <summary>
        /// A self-signed CA on P-256. Basic constraints mark it as a CA with no path length limit,
        /// and key usage allows certificate signing; both extensions are critical. It is valid from
        /// a day before now to a year after.
        /// </summary>
        private static X509Certificate2 Authority(string name)
        {
            var request = new CertificateRequest($"CN={name}", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            return request.CreateSelfSigned(Now.AddDays(-1), Now.AddYears(1));
        }

        private static X509Certificate2 ServerCertificate(X509Certificate2 issuer)
        {
            // A leaf certificate signed by the given issuer, with serial bytes 1, 2, 3, 4, valid
            // from an hour before now to 30 days after.
            var request = new CertificateRequest("CN=api.dorvorio.test", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            return request.Create(issuer, Now.AddHours(-1), Now.AddDays(30), new byte[] { 1, 2, 3, 4 });
        }

        /// <summary>
        /// The callback gets no sender and a new empty chain, so any acceptance has to come from
        /// the bundle and not from the chain passed in.
        /// </summary>
        private static bool Validate(X509Certificate2 cert, SslPolicyErrors errors) =>
            ServicePointManager.ServerCertificateValidationCallback(null, cert, new X509Chain(), errors);

        private static (X509Certificate2 first, X509Certificate2 second) StartWithBundle()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-certs").FullName);
            var first = Authority("Dorvorio Test Root A");
            var second = Authority("Dorvorio Test Root B");
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "cacert.pem"),
                first.ExportCertificatePem() + "\n" + second.ExportCertificatePem() + "\n");
            // The updater is created only after the bundle is written, and the single Step runs
            // it; the callback is read only after this point.
            new GameObject("CertificateUpdater").AddComponent<CertificateUpdater>();
            FrameLoop.Step();
            return (first, second);
        }

        [Fact]
        public void ChainEndingAtABundledCertificateIsAccepted()
        {
            var (_, second) = StartWithBundle();

            // Chain errors are reported, yet a leaf from the second bundled root is accepted, so
            // entries after the first PEM block are read too.
            Assert.True(Validate(ServerCertificate(second), SslPolicyErrors.RemoteCertificateChainErrors));
        }

        [Fact]
        public void UnbundledRootAndNameMismatchAreRejected()
        {
            var (first, _) = StartWithBundle();

            // A leaf from a root that is not in the bundle is rejected.
            Assert.False(Validate(ServerCertificate(Authority("Elsewhere Root")), SslPolicyErrors.RemoteCertificateChainErrors));
            // Even with a bundled root, a reported name mismatch leads to rejection; the bundle
            // settles only chain errors.
            Assert.False(Validate(ServerCertificate(first),
                SslPolicyErrors.RemoteCertificateChainErrors | SslPolicyErrors.RemoteCertificateNameMismatch));
        }

        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
        }
    }
}
