/*
 * Wraps a CMS SignerIdentifier and keeps only one of its two forms. An untagged choice fills
 * issuerAndSerialNumber, a tagged one fills subjectKeyIdentifier, and the other property stays
 * null.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;

namespace Pelranex.ICPBravo.src.ades.cades.structure
{
    public class BravoSignerIdentifier
    {
        public IssuerAndSerialNumber issuerAndSerialNumber { get; private set;  }
        public Asn1OctetString subjectKeyIdentifier { get; private set; }

        public static BravoSignerIdentifier GetInstance(SignerIdentifier signerId)
        {
            BravoSignerIdentifier si = new BravoSignerIdentifier();

            if (!signerId.IsTagged)
                si.issuerAndSerialNumber = IssuerAndSerialNumber.GetInstance(signerId.ID);
            else
                si.subjectKeyIdentifier = Asn1OctetString.GetInstance(signerId.ID);

            return si;
        }
    }
}
