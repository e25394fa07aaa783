using System;
using System.Linq;
using Pelranex.ICPBravo.cert.crl;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
   /// <summary>
   /// A Crl Bag for embedded in a safe bag.
   /// </summary>
    public class BravoCrlBag : BravoSafeBag
    {
        /// <summary>
        /// The CrlBag Object.
        /// </summary>
        public BravoCrl Crl { get; private set; }

        /// <summary>
        /// CrlBag CrlID.
        /// </summary>
        public BravoOid CrlId { get; private set; }

        /// <summary>
        /// Gets an BravoCrlBag Instance from an Asn1Sequence.
        /// </summary>
        /// <param name="sequence">An ASN1 Sequence instance.</param>
        /// <returns>A BravoCrlBag parsed instance.</returns>
        public static BravoCrlBag GetInstance(Asn1Sequence sequence)
        {
            BravoCrlBag newBc = new BravoCrlBag();
            // The SafeBag is kept so that the bag can be written back out unchanged.
            newBc._safeBag = new SafeBag(sequence);
            Asn1Sequence bagValue = (Asn1Sequence)newBc._safeBag.BagValue;
            // bagValue is a CRLBag: a type OID, then the CRL as an OCTET STRING wrapped in an
            // explicit [0] tag.
            Org.BouncyCastle.Asn1.DerObjectIdentifier crlId = DerObjectIdentifier.GetInstance(bagValue[0]);
            newBc.CrlId = Pelranex.ICPBravo.util.BravoOidBase.GetBravoOid(crlId);
            newBc.Crl = BravoCrl.GetInstance(Asn1OctetString.GetInstance((Asn1TaggedObject)bagValue[1], true).GetOctets());

            return newBc;
        }

        public BravoCrlBag() { }

    }
}
