/*
 * Wraps the Authority Key Identifier extension, either decoded from an existing certificate
 * extension or built from a public key. GetInstance parses the raw value through the base class
 * into the library's AuthorityKeyIdentifier, and wraps the issuer name list as BravoGeneralNames
 * when one is present. The two public constructors build the library object from a key instead and
 * leave the base extension unset, so IsCritical, Value and GetExtensionValue work only on
 * instances made by GetInstance.
 */
using Org.BouncyCastle.Asn1.X509;
using System.Security.Cryptography;
using Pelranex.ICPBravo.security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities.Encoders;
using System.Security.Policy;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.cert.structure;


namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoAuthorityKeyIdentifier : BravoX509Extension
    {
        private AuthorityKeyIdentifier _authorityKeyIdentifier = null;
        /// <summary>
        /// Stays null when the identifier carries no issuer names, so callers must check for null
        /// before using it.
        /// </summary>
        private BravoGeneralNames _authorityCertIssuer = null;
        public byte[] KeyIdentifier {
            get { return this._authorityKeyIdentifier.GetKeyIdentifier(); }
        }
        public AuthorityKeyIdentifier EncodedExtension
        {
            get { return this._authorityKeyIdentifier; }
        }
        public BravoGeneralNames AuthorityCertIssuer
        {
            get { return this._authorityCertIssuer; }
        }
        public BigInteger CertificateSerialNumber
        {
            // Null when the identifier has no serial number field.
            get { return this._authorityKeyIdentifier.AuthorityCertSerialNumber; }
        }

        public static BravoAuthorityKeyIdentifier GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoAuthorityKeyIdentifier bravoX509Extension = new BravoAuthorityKeyIdentifier(extension, extnId);

            bravoX509Extension._authorityKeyIdentifier = AuthorityKeyIdentifier.GetInstance(bravoX509Extension.GetExtensionValue());
            if (bravoX509Extension._authorityKeyIdentifier.AuthorityCertIssuer != null)
            {
                bravoX509Extension._authorityCertIssuer = BravoGeneralNames.GetInstance(bravoX509Extension._authorityKeyIdentifier.AuthorityCertIssuer);
            }

            return bravoX509Extension;
        }
        #region Constructors

        private BravoAuthorityKeyIdentifier(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        /// <summary>
        ///     Generates an Authroity Key Identifier extension 
        ///     corresponding to the provided Subject public key info.
        /// </summary>
        /// <param name="subjectPublicKeyInfo">The subject public key info</param>
        public BravoAuthorityKeyIdentifier(SubjectPublicKeyInfo subjectPublicKeyInfo)
        {
            // The library hashes the key bits with SHA-1 to form the key identifier. This is the
            // same value BravoSubjectKeyIdentifier computes for the same key, so a child
            // certificate's identifier lines up with its issuer's.
            _authorityKeyIdentifier = new AuthorityKeyIdentifier(subjectPublicKeyInfo);
            if (_authorityKeyIdentifier.AuthorityCertIssuer != null)
            {
                _authorityCertIssuer= BravoGeneralNames.GetInstance(_authorityKeyIdentifier.AuthorityCertIssuer);
            }

        }

        /// <summary>
        ///     Generates an Authroity Key Identifier extension 
        ///     corresponding to the provided RSA CSP.
        /// </summary>
        /// <param name="rsaCsp">RSA Crypto Service Provider.</param>
        public BravoAuthorityKeyIdentifier(RSACryptoServiceProvider rsaCsp)
        {
            // Converts the CSP's RSA key to library parameters and wraps it as
            // SubjectPublicKeyInfo; after that the steps match the other constructor.
            SubjectPublicKeyInfo subjectPublicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(BravoPrivateKeyFactory.ToRsaKeyParameters(rsaCsp));
            _authorityKeyIdentifier = new AuthorityKeyIdentifier(subjectPublicKeyInfo);
            if (_authorityKeyIdentifier.AuthorityCertIssuer != null)
            {
                _authorityCertIssuer = BravoGeneralNames.GetInstance(_authorityKeyIdentifier.AuthorityCertIssuer);
            }

        }
        #endregion
    }
}
