// Stands in for the public CAs that sign the vendor's HTTPS certificates: a local CA that issues one per host.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Server
{
    public class CertificateAuthority
    {
        public string Folder { get; }
        public string PemPath => Path.Combine(Folder, "ca.pem");
        string PfxPath => Path.Combine(Folder, "ca.pfx");

        readonly X509Certificate2 Ca;
        /// <summary>
        /// One key pair made here serves every host's certificate, whereas a public CA signs a key
        /// that each site makes and keeps itself.
        /// </summary>
        readonly RSA LeafKey = RSA.Create(2048);
        readonly ConcurrentDictionary<string, X509Certificate2> Leaves = new(StringComparer.OrdinalIgnoreCase);

        public CertificateAuthority(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            Ca = File.Exists(PfxPath) ? X509CertificateLoader.LoadPkcs12FromFile(PfxPath, null, X509KeyStorageFlags.Exportable) : Create();
            if (!File.Exists(PemPath))
                File.WriteAllText(PemPath, Ca.ExportCertificatePem() + "\n");
        }

        X509Certificate2 Create()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Smart SMS Server Stand-in CA, O=Example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
            var pfx = cert.Export(X509ContentType.Pfx);
            var tmp = PfxPath + ".tmp";
            File.WriteAllBytes(tmp, pfx);
            File.Move(tmp, PfxPath, true);
            return X509CertificateLoader.LoadPkcs12(pfx, null, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Any host name asked for gets a certificate at once, with no check of who controls that
        /// name, which a public CA makes before it issues one.
        /// </summary>
        public X509Certificate2 For(string host) => Leaves.GetOrAdd(host.ToLowerInvariant(), Issue);

        X509Certificate2 Issue(string host)
        {
            var request = new CertificateRequest("CN=" + host, LeafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(Ca, true, false));
            var serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7f;
            var notAfter = DateTimeOffset.UtcNow.AddYears(2);
            if (notAfter > Ca.NotAfter) notAfter = Ca.NotAfter;
            using var cert = request.Create(Ca, DateTimeOffset.UtcNow.AddDays(-1), notAfter, serial);
            using var withKey = cert.CopyWithPrivateKey(LeafKey);
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);
        }
    }
}
