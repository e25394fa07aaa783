/*
 * A certificate that reads the Elector value from its subject alternative name other-names once
 * the base class has parsed it. Every constructor forwards to the matching base constructor and
 * then calls ParseExtensions, so Elector can be read right after construction. The specific
 * extension manager is built only for end-entity certificates that have extensions.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.repository;

namespace Pelranex.ICPBravo.country.br.pelranex
{
    public class PelranexBrCertificate : BravoCertificate
    {
        public PelranexBrExtensionManager _pelranexBrExtensionManager { get; private set; }

        #region Constructor
        public PelranexBrCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, BravoCertificateRepository repository = null, bool loadPrivateKey = false)
            : base(certificate, repository, loadPrivateKey)
        {
            ParseExtensions();
        }
        public PelranexBrCertificate(string base64, BravoCertificateRepository repository = null) : base(base64, repository)
        {
            ParseExtensions();
        }
        public PelranexBrCertificate(byte[] certificateBytes, BravoCertificateRepository repository = null) : base(certificateBytes, repository)
        {
            ParseExtensions();
        }
        public PelranexBrCertificate(Asn1Object obj, BravoCertificateRepository repository = null) : base(obj, repository)
        {
            ParseExtensions();
        }
        public PelranexBrCertificate(X509CertificateStructure certStructure, BravoCertificateRepository repository = null) : base(certStructure, repository)
        {
            ParseExtensions();
        }
        #endregion

        /// <summary>
        /// Método para pasear as extensões deste certificado
        /// </summary>
        public void ParseExtensions()
        {
            // CA certificates, and certificates with no ExtensionManager, get no specific manager,
            // so for them Elector returns null.
            if (!IsCa() && ExtensionManager != null)
            {
                _pelranexBrExtensionManager = new PelranexBrExtensionManager(ExtensionManager);
            }
        }

        public Elector Elector
        {
            // Returns null either when no manager was built or when the manager found no matching
            // other-name.
            get { return _pelranexBrExtensionManager==null?null:_pelranexBrExtensionManager.Elector; }
        }
    }
}
