/*
 * Performs RSA operations over a BouncyCastle key parameter: encryption and decryption with OAEP
 * or PKCS#1 v1.5 padding, signing, verification, and export of key information as ASN.1 structures
 * or .NET RSAParameters. The constructor records the cryptosystem and signature algorithm OIDs
 * and, when a signature algorithm is given, a matching DigestManager. Many members branch on
 * HasPrivateKey. With a private key, they cast it to its CRT form and rebuild the public key from
 * the modulus and public exponent; a public-only key is used as it is.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using System;
using System.Security.Cryptography;

namespace Pelranex.ICPBravo.src.cert.algorithms
{
    public class CryptoRsaBCManager : CryptoManager
    {
        public AsymmetricKeyParameter Key
        {
            // Narrows the key held by the base class to the BouncyCastle type that the constructor
            // passes in.
            get { return (AsymmetricKeyParameter)base.Key; }
        }

        public CryptoRsaBCManager(BravoOid cryptoSystemAlgorithm, BravoOid signatureAlgorithm, AsymmetricKeyParameter key)
            : base(key)
        {
            CryptoSystemAlgorithm = cryptoSystemAlgorithm;
            SignatureAlgorithm = signatureAlgorithm;
            if (signatureAlgorithm != null)
            {
                DigestManager = DigestManager.GetInstance(signatureAlgorithm);
            }
        }

        public override PrivateKeyInfo PrivateKeyInfo
        {
            get
            {
                // Gives null for a public-only key instead of throwing.
                return HasPrivateKey() ? PrivateKeyInfoFactory.CreatePrivateKeyInfo(Key) : null;
            }
        }

        public override SubjectPublicKeyInfo PublicKeyInfo
        {
            get
            {
                if (HasPrivateKey())
                {
                    // Expects the private key in CRT form, which carries the public exponent
                    // needed to rebuild the public half.
                    RsaPrivateCrtKeyParameters privateKey = (RsaPrivateCrtKeyParameters)Key;
                    RsaKeyParameters publicKey = new RsaKeyParameters(false, privateKey.Modulus, privateKey.PublicExponent);
                    return SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey);
                }
                return SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(Key);
            }
        }

        public override byte[] Decrypt(byte[] toDecrypt, bool fOAEP = true)
        {
            // OAEP is the default, and OaepEncoding built this way uses SHA-1. ProcessBlock
            // handles a single block, so input must fit one RSA block. For example, a 2048-bit key
            // with OAEP allows at most 256 - 2*20 - 2 = 214 bytes.
            IAsymmetricBlockCipher cipher = fOAEP ? new OaepEncoding(new RsaEngine()) : new Pkcs1Encoding(new RsaEngine());
            cipher.Init(false, Key);
            return cipher.ProcessBlock(toDecrypt, 0, toDecrypt.Length);
        }

        public override byte[] Encrypt(byte[] toEncrypt, bool fOAEP = true)
        {
            IAsymmetricBlockCipher cipher = fOAEP ? new OaepEncoding(new RsaEngine()) : new Pkcs1Encoding(new RsaEngine());
            // The same fOAEP choice must be passed to Decrypt, or the padding check fails there.
            cipher.Init(true, Key);
            return cipher.ProcessBlock(toEncrypt, 0, toEncrypt.Length);
        }

        public override bool HasPrivateKey()
        {
            return Key.IsPrivate;
        }

        public override bool IsExportable()
        {
            return true;
        }

        public override int KeyLenght()
        {
            // Size is the modulus bit count, for example 2048 for a 2048-bit key.
            return ((RsaKeyParameters)Key).Modulus.BitLength;
        }

        public override RSAParameters RsaPrivateKeyParameters()
        {
            if (HasPrivateKey())
            {
                // The CRT parameters let .NET fill in the primes and exponents that RSAParameters
                // needs.
                return DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)Key);
            }
            throw new Exception("PrivateKey not found!");
        }

        public override RSAParameters RsaPublicKeyParameters()
        {
            if (HasPrivateKey())
            {
                // As in PublicKeyInfo, only the modulus and public exponent are kept, so no
                // private material goes into the returned parameters.
                RsaPrivateCrtKeyParameters key = (RsaPrivateCrtKeyParameters)Key;
                RsaKeyParameters publicKey = new RsaKeyParameters(false, key.Modulus, key.PublicExponent);
                return DotNetUtilities.ToRSAParameters(publicKey);
            }
            return DotNetUtilities.ToRSAParameters((RsaKeyParameters)Key);
        }

        public override byte[] Sign(byte[] toSign, BravoOid SignAlgorithm = null)
        {
            if (!Key.IsPrivate)
            {
                throw new Exception("PrivateKey not found!");
            }

            // An algorithm passed in overrides the one given at construction. Its Info text is the
            // name handed to SignerUtilities. If either path gives a null name, the exception
            // below is thrown.
            string signatureAlgorithmName = SignAlgorithm != null ?
                SignatureAlgorithmParser(SignAlgorithm).Info : SignatureAlgorithm?.Info;

            if (signatureAlgorithmName == null)
            {
                throw new Exception("Invalid Signature Algorithm");
            }
       
            ISigner sig = SignerUtilities.GetSigner(signatureAlgorithmName);
            sig.Init(true, Key);
            sig.BlockUpdate(toSign, 0, toSign.Length);
            return sig.GenerateSignature();
        }

        public override BravoValidationReport Verify(byte[] toSignData, byte[] signature, BravoOid signatureAlgorithm = null)
        {
            BravoValidationReport report = new BravoValidationReport();

            ISigner sig = SignerUtilities.GetSigner(signatureAlgorithm != null ?
                SignatureAlgorithmParser(signatureAlgorithm).Info : SignatureAlgorithm.Info);

            // Verification needs the public half, so a private key is first reduced to its modulus
            // and public exponent.
            if (HasPrivateKey())
            {
                RsaPrivateCrtKeyParameters privateKey = (RsaPrivateCrtKeyParameters)Key;
                RsaKeyParameters publicKey = new RsaKeyParameters(false, privateKey.Modulus, privateKey.PublicExponent);
                sig.Init(false, publicKey);
            }
            else{
                sig.Init(false, Key);    
            }

            
            sig.BlockUpdate(toSignData, 0, toSignData.Length);
            // A mismatch is recorded as an error in the report rather than thrown, so callers must
            // inspect the returned report.
            if (!sig.VerifySignature(signature))
            {
                report.AddError(new BravoValidationItem(ReportType.Signature, Operation.InvalidSignature, "Invalid Signature"));
            }
            return report;
        }
    }
}
