/*
 * Wraps the Subject Key Identifier extension, either decoded from an existing extension or
 * computed from a public key. GetInstance parses the raw value into the library's
 * SubjectKeyIdentifier, and the two key constructors compute it instead. KeyIdentifier returns the
 * identifier bytes.
 */
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System.Security.Cryptography;
using Pelranex.ICPBravo.security;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Utilities.IO;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Cms;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoSubjectKeyIdentifier : BravoX509Extension
    {
        private SubjectKeyIdentifier _subjectKeyIdentifier = null;
        public byte[] KeyIdentifier
        {
            get { return this._subjectKeyIdentifier.GetKeyIdentifier(); }
        }
        public static BravoSubjectKeyIdentifier GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoSubjectKeyIdentifier bravoX509Extension = new BravoSubjectKeyIdentifier(extension, extnId);

            bravoX509Extension._subjectKeyIdentifier = SubjectKeyIdentifier.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoSubjectKeyIdentifier(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoSubjectKeyIdentifier(RSACryptoServiceProvider rsaCsp)
        {
            // Converts the CSP's RSA key to library parameters and then to SubjectPublicKeyInfo,
            // after which it follows the same path as the other constructor.
            RsaKeyParameters keyParams = BravoPrivateKeyFactory.ToRsaKeyParameters(rsaCsp);
            _subjectKeyIdentifier = new SubjectKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyParams));

        }


        public BravoSubjectKeyIdentifier(SubjectPublicKeyInfo subjectPublicKeyInfo)
        {
            // The library hashes the key bits with SHA-1. BravoAuthorityKeyIdentifier derives the
            // same value from the same key, so an issuer's identifier matches its child's
            // authority key identifier.
            _subjectKeyIdentifier = new SubjectKeyIdentifier(subjectPublicKeyInfo);
        }

        public SubjectKeyIdentifier EncodedExtension
        {
            get { return this._subjectKeyIdentifier; }
        }
    }
}
