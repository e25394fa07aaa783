/*
 * Holds one PKCS#12 content block, either as plaintext ready to be encrypted or as parsed ASN.1
 * ready to be decrypted. Both directions hand the cryptography to BravoMacOperations, together
 * with the stored algorithm identifier, the caller's password and the wrongPkcs12Zero flag.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Security;

using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    public class BravoEncryptedContentInfo
    {
        private EncryptedContentInfo _encryptedContentInfo;

        public BravoAlgorithmIdentifier AlgorithmIdentifier { get; private set; }

        /// <summary>
        /// Encode path: _encryptedContentInfo stays null here, so EncryptedContent returns null for
        /// instances built this way.
        /// </summary>
        public BravoEncryptedContentInfo(byte[] data, BravoAlgorithmIdentifier alg)
        {
            DecodedData = data;
            AlgorithmIdentifier = alg;
        }

        public BravoEncryptedContentInfo()
        {

        }

        public byte[] DecodedData;

        public byte[] EncryptedContent
        {
            get
            {
                return _encryptedContentInfo?.EncryptedContent.GetOctets();
            }
        }

        public static BravoEncryptedContentInfo GetInstance(EncryptedContentInfo enc)
        {
            return new BravoEncryptedContentInfo { AlgorithmIdentifier = BravoAlgorithmIdentifier.GetInstance(enc.ContentEncryptionAlgorithm), _encryptedContentInfo = enc };
        }

        public byte[] DecodeContent(string password, bool wrongPkcs12Zero = false)
        {
            // Plaintext supplied through the constructor or the public field takes precedence over
            // decryption. The decrypted result is not stored back, so each call made without
            // DecodedData decrypts again.
            if (DecodedData != null)
                return DecodedData;

            return BravoMacOperations.DecodeContent(password, _encryptedContentInfo.EncryptedContent.GetOctets(), AlgorithmIdentifier, wrongPkcs12Zero);
        }
        public byte[] EncodeContent(string password, bool wrongPkcs12Zero = false)
        {
            return BravoMacOperations.EncodeContent(password, DecodedData, AlgorithmIdentifier, wrongPkcs12Zero);
        }
    }
}
