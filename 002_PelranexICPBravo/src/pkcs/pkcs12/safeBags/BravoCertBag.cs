using System.Linq;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    /// <summary>
    /// A Cert Bag holding a Certificate instance.
    /// </summary>
    public class BravoCertBag : BravoSafeBag
    { 
   
        /// <summary>
        /// The CertBag loaded
        /// </summary>
        private CertBag CertBag;

        /// <summary>
        /// The Cert ID.
        /// </summary>
        public BravoOid CertId;

        /// <summary>
        /// The Bravo Certificate
        /// </summary>
        public BravoCertificate Certificate;

        /// <summary>
        /// Most common constructor.
        /// </summary>
        /// <param name="certificate"></param>
        public BravoCertBag(BravoCertificate certificate)
        {
            // The certificate's DER encoding goes inside an octet string, tagged with the X.509
            // certificate type id, which is the form GetInstance reads back.
            CertBag = new CertBag(BravoOidBase.X509Certificate.Oid, new DerOctetString(certificate._x509CertStructure.GetEncoded()));
            _safeBag = new SafeBag(BravoOidBase.CertBag.Oid, CertBag.ToAsn1Object()); 
        }

        /// <summary>
        /// Empty contructor for make instances
        /// </summary>
        private BravoCertBag() 
        {
           
        }

        /// <summary>
        /// Static method to recover an instance from an ASN1 Sequence
        /// </summary>
        /// <param name="sequence">The ASN1 sequence with the certbag</param>
        /// <returns></returns>
        public static BravoCertBag GetInstance(Asn1Sequence sequence)
        {
                BravoCertBag newBc = new BravoCertBag();
                newBc._safeBag = new SafeBag(sequence);
                // The bag value must be a sequence, or the cast throws.
                newBc.CertBag = new CertBag((Asn1Sequence)newBc._safeBag.BagValue); 
                // Casts to an octet string, matching what the constructor writes; a cert value of
                // any other ASN.1 type throws InvalidCastException here.
                byte[] certificateBytes = ((Asn1OctetString)newBc.CertBag.CertValue).GetOctets();
                newBc.Certificate = new BravoCertificate(certificateBytes, null);
                // The type id is read as given and not checked against X.509.
                newBc.CertId = BravoOidBase.GetBravoOid(newBc.CertBag.CertID); 
                return newBc;
        }
    }
}
