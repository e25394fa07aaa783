/*
 * Wraps an RSA key behind one API. GetInstance picks a BouncyCastle-backed or
 * CryptoServiceProvider-backed subclass from the key's runtime type, and each subclass fills in
 * the algorithm OIDs and the DigestManager. The shared Verify overload checks signatures through
 * BouncyCastle using exported RSA public parameters. Signature algorithms are resolved by
 * SignatureAlgorithmParser, which turns a digest OID into the matching RSA signature OID.
 */
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.src.cert.algorithms;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;

namespace Pelranex.ICPBravo.cert.algorithms
{
    /// <summary>
    /// Operações criptográficas com a chave de um certificado.
    /// </summary>
    public abstract class CryptoManager
    {
        /// <summary>
        /// Stored as object so either key type fits. Subclasses hide it with a typed property, but
        /// code holding a CryptoManager reference still sees this untyped one.
        /// </summary>
        public object Key { get; private set; }

        public BravoOid CryptoSystemAlgorithm { get; protected set; }

        public BravoOid SignatureAlgorithm { get; protected set; }

        public DigestManager DigestManager { get; protected set; }

        protected CryptoManager(object key)
        {
            Key = key;
        }

        /// <summary>
        /// Cria o gerenciador da chave: BouncyCastle (AsymmetricKeyParameter) ou RSACryptoServiceProvider.
        /// </summary>
        public static CryptoManager GetInstance(BravoOid cryptoSystemAlgorithm, BravoOid signatureAlgorithm, object key)
        {
            // A BouncyCastle key is tested first. Any other key object that is not an
            // RSACryptoServiceProvider makes the method return null, so callers must check the
            // result.
            if (key is AsymmetricKeyParameter keyParameter)
            {
                return new CryptoRsaBCManager(cryptoSystemAlgorithm, signatureAlgorithm, keyParameter);
            }
            if (key is RSACryptoServiceProvider rsa)
            {
                return new CryptoRsaCspManager(cryptoSystemAlgorithm, signatureAlgorithm, rsa);
            }
            return null;
        }

        public abstract PrivateKeyInfo PrivateKeyInfo { get; }

        public abstract SubjectPublicKeyInfo PublicKeyInfo { get; }

        public abstract byte[] Decrypt(byte[] toDecrypt, bool fOAEP = true);

        public abstract byte[] Encrypt(byte[] toEncrypt, bool fOAEP = true);

        public abstract bool HasPrivateKey();

        public abstract bool IsExportable();

        public abstract int KeyLenght();

        public abstract RSAParameters RsaPrivateKeyParameters();

        public abstract RSAParameters RsaPublicKeyParameters();

        public abstract byte[] Sign(byte[] toSign, BravoOid SignAlgorithm = null);

        public abstract BravoValidationReport Verify(byte[] toSignData, byte[] signature, BravoOid signatureAlgorithm = null);

        /// <summary>
        /// Verifica a assinatura com a chave pública informada; o algoritmo pode ser o de resumo ou o de assinatura.
        /// </summary>
        public BravoValidationReport Verify(byte[] toSignData, byte[] signature, RSAParameters publicKey, BravoOid signatureAlgorithm = null)
        {
            BravoValidationReport report = new BravoValidationReport();

            // The signer is looked up by the Info of the resolved OID, so that Info must be a
            // BouncyCastle signer name. For example, passing the SHA-256 digest OID resolves to
            // RsaWithSha256Encryption, whose Info SHA256WITHRSA names the signer.
            ISigner sig = SignerUtilities.GetSigner(SignatureAlgorithmParser(signatureAlgorithm ?? SignatureAlgorithm).Info);
            sig.Init(false, DotNetUtilities.GetRsaPublicKey(publicKey));
            sig.BlockUpdate(toSignData, 0, toSignData.Length);
            // A failed check is added to the report instead of thrown, so a matching signature
            // leaves the report without errors.
            if (!sig.VerifySignature(signature))
            {
                report.AddError(new BravoValidationItem(ReportType.Signature, Operation.InvalidSignature, "Invalid Signature"));
            }
            return report;
        }

        /// <summary>
        /// Assina um resumo já calculado (PKCS#1 v1.5).
        /// </summary>
        public virtual byte[] SignHash(byte[] hash, BravoOid digestAlgorithm = null)
        {
            BravoOid digest = digestAlgorithm != null ? DigestManager.GetInstance(digestAlgorithm).DigestAlgorithmOid : DigestManager.DigestAlgorithmOid;
            // The DigestInfo is the digest OID with NULL parameters, followed by the hash. PKCS#1
            // v1.5 padding wraps it before the RSA operation, so the result verifies as an
            // ordinary RSA signature over that digest.
            byte[] digestInfo = new DigestInfo(new AlgorithmIdentifier(digest.Oid, DerNull.Instance), hash).GetDerEncoded();
            Pkcs1Encoding pkcs1 = new Pkcs1Encoding(new RsaEngine());
            // This exports the private parameters, so a key that cannot export them fails here.
            // CryptoRsaCspManager overrides this method to sign inside the provider instead.
            pkcs1.Init(true, DotNetUtilities.GetRsaKeyPair(RsaPrivateKeyParameters()).Private);
            return pkcs1.ProcessBlock(digestInfo, 0, digestInfo.Length);
        }

        /// <summary>
        /// Converte um algoritmo de resumo no algoritmo de assinatura RSA correspondente; um algoritmo de assinatura é retornado como está.
        /// </summary>
        public BravoOid SignatureAlgorithmParser(BravoOid algorithm)
        {
            if (algorithm == null)
            {
                return SignatureAlgorithm;
            }
            // BouncyCastle knows an encoding name for this OID, so it is already a signature OID
            // and is returned unchanged.
            if (SignerUtilities.GetEncodingName(algorithm.Oid) != null)
            {
                return algorithm;
            }
            string digestName = DigestUtilities.GetAlgorithmName(algorithm.Oid);
            if (digestName == null)
            {
                return algorithm;
            }
            // Maps the digest name to a signer name: SHA-256 loses its hyphen and becomes
            // SHA256WITHRSA. That name's OID is then mapped to the registered BravoOid; an
            // unrecognized OID has already been returned unchanged above.
            return BravoOidBase.GetBravoOid(SignerUtilities.GetObjectIdentifier(digestName.Replace("-", "") + "WITHRSA"));
        }
    }
}
