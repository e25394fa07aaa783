/*
 * Implements the CryptoManager operations on an RSACryptoServiceProvider. Encryption, decryption
 * and hash signing stay inside the provider, while PrivateKeyInfo, PublicKeyInfo and Verify
 * convert the key to BouncyCastle form through exported parameters.
 */
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;

namespace Pelranex.ICPBravo.cert.algorithms
{
    /// <summary>
    /// Operações com uma chave RSACryptoServiceProvider (repositório de certificados do sistema).
    /// </summary>
    public class CryptoRsaCspManager : CryptoManager
    {
        public new RSACryptoServiceProvider Key
        {
            get { return (RSACryptoServiceProvider)base.Key; }
        }

        public CryptoRsaCspManager(BravoOid cryptoSystemAlgorithm, BravoOid signatureAlgorithm, RSACryptoServiceProvider key)
            : base(key)
        {
            CryptoSystemAlgorithm = cryptoSystemAlgorithm;
            SignatureAlgorithm = signatureAlgorithm;
            if (signatureAlgorithm != null)
            {
                // The digest comes from the signature algorithm; for example, SHA256WITHRSA yields
                // SHA-256. Without a signature algorithm DigestManager stays null, and Sign or
                // SignHash then need an explicit algorithm.
                DigestManager = DigestManager.GetInstance(signatureAlgorithm);
            }
        }

        public override PrivateKeyInfo PrivateKeyInfo
        {
            get
            {
                // Converting to a BouncyCastle key pair needs the private parameters exported. A
                // public-only key returns null instead.
                return HasPrivateKey() ? PrivateKeyInfoFactory.CreatePrivateKeyInfo(DotNetUtilities.GetRsaKeyPair(Key).Private) : null;
            }
        }

        public override SubjectPublicKeyInfo PublicKeyInfo
        {
            get { return SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(DotNetUtilities.GetRsaPublicKey(Key)); }
        }

        public override byte[] Decrypt(byte[] toDecrypt, bool fOAEP = true)
        {
            // fOAEP true selects OAEP padding; false selects PKCS#1 v1.5.
            return Key.Decrypt(toDecrypt, fOAEP);
        }

        public override byte[] Encrypt(byte[] toEncrypt, bool fOAEP = true)
        {
            return Key.Encrypt(toEncrypt, fOAEP);
        }

        public override bool HasPrivateKey()
        {
            return !Key.PublicOnly;
        }

        public override bool IsExportable()
        {
            // The check short-circuits, so a public-only key reports false without reading the
            // container info.
            return HasPrivateKey() && Key.CspKeyContainerInfo.Exportable;
        }

        public override int KeyLenght()
        {
            // This is the modulus size in bits, for example 2048.
            return Key.KeySize;
        }

        public override RSAParameters RsaPrivateKeyParameters()
        {
            return Key.ExportParameters(true);
        }

        public override RSAParameters RsaPublicKeyParameters()
        {
            return Key.ExportParameters(false);
        }

        public override byte[] Sign(byte[] toSign, BravoOid SignAlgorithm = null)
        {
            DigestManager digest = SignAlgorithm != null ? DigestManager.GetInstance(SignAlgorithm) : DigestManager;
            // Hashes with the chosen digest and passes that digest's OID on, so the signature's
            // DigestInfo names the algorithm actually used.
            return SignHash(digest.ComputeHash(toSign), digest.DigestAlgorithmOid);
        }

        public override byte[] SignHash(byte[] hash, BravoOid digestAlgorithm = null)
        {
            BravoOid digest = digestAlgorithm != null ? DigestManager.GetInstance(digestAlgorithm).DigestAlgorithmOid : DigestManager.DigestAlgorithmOid;
            // The provider builds the PKCS#1 DigestInfo itself from the dotted OID, so the private
            // key never has to be exported, unlike the base implementation.
            return Key.SignHash(hash, digest.Id);
        }

        public override BravoValidationReport Verify(byte[] toSignData, byte[] signature, BravoOid signatureAlgorithm = null)
        {
            return Verify(toSignData, signature, RsaPublicKeyParameters(), signatureAlgorithm);
        }
    }
}
