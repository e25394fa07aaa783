using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    public class BravoSecretBag : BravoSafeBag
    {
        /// <summary>
        /// These are the secret types defined in NIST Special Publiction 800-32, most probably
        /// not relevant for Legal Acts.
        /// From RFC 7292:
        ///     safeContents-id = 1.2.840.113549.1.12.10.1.6
        ///     secretBag-id = 1.2.840.113549.1.12.10.1.5
        /// </summary>
        public BravoOid SecretType { get; private set; }

        /// <summary>
        /// The encoded secret.
        /// </summary>
        public byte[] SecretBytes { get; private set; }

        /// <summary>
        /// The bag value is SEQUENCE { secretTypeId, secretValue }; element 0 must be an OID.
        /// </summary>
        public static BravoSecretBag GetInstance(Asn1Sequence sequence)
        {
            var retorno = new BravoSecretBag { _safeBag = new SafeBag(sequence) };

            var s = (Asn1Sequence)retorno._safeBag.BagValue;
            var secretType = DerObjectIdentifier.GetInstance(s[0]);

            retorno.SecretType = BravoOidBase.GetBravoOid(secretType);
            // Holds the full encoding of the second element, including its tag and length, not
            // just the inner value.
            retorno.SecretBytes = s[1].GetEncoded();

            return retorno;
        }


    }
}
