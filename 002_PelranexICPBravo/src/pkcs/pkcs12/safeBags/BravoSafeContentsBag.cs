using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.pkcs.pkcs12;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    /// <summary>
    /// For more info, select RFC 7292
    /// </summary>
    public class BravoSafeContentsBag : BravoSafeBag
    {

        /// <summary>
        /// The pfx safebag collection should contain (i.e.) KeyBag, PKCS8KeyBag, PKCS8EncryptedKeyBag,
        /// CertificateBag, CRLBag, SecretBag and other Safe Contents.
        /// </summary>
        public BravoSafeContents BravoSafeContents { get; private set; }


        /// <summary>
        /// The bag value must be a SEQUENCE, which is parsed as nested safe contents; any other
        /// type makes the cast throw.
        /// </summary>
        public static BravoSafeContentsBag GetInstance(Asn1Sequence sequence)
        {
            var retorno = new BravoSafeContentsBag { _safeBag = new SafeBag(sequence) };


            var s = (Asn1Sequence)retorno._safeBag.BagValue;
            retorno.BravoSafeContents = BravoSafeContents.GetInstance(s);

            return retorno;
        }








    }
}
