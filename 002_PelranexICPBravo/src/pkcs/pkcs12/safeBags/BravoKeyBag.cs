/*
 * Parses a PKCS#12 key bag whose value is an unencrypted PKCS#8 PrivateKeyInfo, recording its
 * algorithm and attributes. Keys whose algorithm OID is the RSA one are converted into a .NET
 * RSACryptoServiceProvider. Any other algorithm leaves PrivateKey null.
 */
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    public class BravoKeyBag : BravoSafeBag
    {

        private PrivateKeyInfo _privateKeyInfo;
        public BravoAlgorithmIdentifier AlgorithmIdentifier;
        public Asn1Set Attributes;


        public AsymmetricAlgorithm PrivateKey { get; private set; }


        public static BravoKeyBag GetInstance(Asn1Sequence sequence)
        {
            BravoKeyBag retorno = new BravoKeyBag();

            retorno._safeBag = new SafeBag(sequence);
            // The bag value must be a sequence, otherwise this cast throws.
            Asn1Sequence s = (Asn1Sequence)retorno._safeBag.BagValue;
            retorno._privateKeyInfo = PrivateKeyInfo.GetInstance(s);

            retorno.AlgorithmIdentifier = BravoAlgorithmIdentifier.GetInstance(retorno._privateKeyInfo.AlgorithmID);
            retorno.Attributes = retorno._privateKeyInfo.Attributes;
            // Only this exact OID string triggers the RSA conversion below.
            string oidStr = retorno.AlgorithmIdentifier.Algorithm.Id;

            //RSA 
            if (oidStr == "1.2.840.113549.1.1.1")
                retorno.PrivateKey = DecodeRsaPrivateKey(retorno._privateKeyInfo.GetEncoded());

            return retorno;
        }

        /// <summary>
        /// Re-encodes the key info and parses it through BouncyCastle. Null is returned unless the
        /// key comes out in RSA CRT form.
        /// </summary>
        private static AsymmetricAlgorithm DecodeRsaPrivateKey(byte[] privateKeyBytes)
        {
            var privateKeyP =  PrivateKeyFactory.CreateKey(privateKeyBytes);

            // for RSA 
            var rsaParams = privateKeyP as RsaPrivateCrtKeyParameters;
            if (rsaParams != null)
            {
                RSAParameters rp =  DotNetUtilities.ToRSAParameters(rsaParams);
                var rsaCsp = new RSACryptoServiceProvider();
                rsaCsp.ImportParameters(rp);
                return rsaCsp;

            }
            return null;
        }

        /// <summary>
        /// Reads the same attribute set as the Attributes field, directly from the key info.
        /// </summary>
        public Asn1Set Atributes
        {
            get { return _privateKeyInfo.Attributes; } 
        }


    }
}
