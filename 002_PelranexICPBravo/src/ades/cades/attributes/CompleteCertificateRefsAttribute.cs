/*
 * Represents the complete-certificate-refs attribute. The constructor takes the first attribute
 * value as a sequence and re-parses each entry as an OtherCertID. It then stores the entries in a
 * fresh DER sequence, which Size counts and OtherCertIDs returns.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class CompleteCertificateRefsAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.CompleteCertificateRefs;

        /** 
         * It is a sequence of references to the certificates in the path except the end entity;
        * CADES: certRefs
        */
        private Asn1Sequence _otherCertIDs;

        public CompleteCertificateRefsAttribute(Attribute att)
            :base(att, Oid)
        {
            // Values after the first in the attribute set are not looked at.
            Asn1Sequence attrValues = Asn1Sequence.GetInstance(att.AttrValues[0]);
            Asn1EncodableVector v = new Asn1EncodableVector();

            for (int i = 0; i < attrValues.Count; i++)
            {
                // An entry that is not a valid OtherCertID ends construction at that point.
                OtherCertID otherCertID = OtherCertID.GetInstance(attrValues[i]);
                v.Add(otherCertID);
            }

            _otherCertIDs = new DerSequence(v);
        }

        public int Size
        {
            get { return _otherCertIDs.Count; }
        }

        public Asn1Sequence OtherCertIDs
        {
            get { return _otherCertIDs; }
        }

    }
}
