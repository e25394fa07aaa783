/*
 * Represents the complete-revocation-refs attribute. The first attribute value is read as a
 * sequence, and each entry is re-parsed as a CrlOcspRef. The entries are collected into a new DER
 * sequence, which Size counts and CrlOcspRefs returns.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class CompleteRevocationRefsAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.CompleteRevocationRefs;

        /** 
         * It is a sequence of references to the revocation information for all certificates in the path except the end entity;
        * CADES: crlOrefs 
        */
        private Asn1Sequence _crlOcspRefs;

        public CompleteRevocationRefsAttribute(Attribute att)
            :base(att, Oid)
        {
            // Only AttrValues[0] counts; any other values in the set are dropped.
            Asn1Sequence attrValues = Asn1Sequence.GetInstance(att.AttrValues[0]);
            Asn1EncodableVector v = new Asn1EncodableVector();

            for (int i = 0; i < attrValues.Count; i++)
            {
                // Each entry has to decode as a CrlOcspRef, so one bad entry stops the whole
                // parse.
                CrlOcspRef crlOcspRef = CrlOcspRef.GetInstance(attrValues[i]);
                v.Add(crlOcspRef);
            }

            _crlOcspRefs = new DerSequence(v);
        }

        public int Size
        {
            get {return _crlOcspRefs.Count;}
        }

        public Asn1Sequence CrlOcspRefs
        {
            get { return _crlOcspRefs; }
        }
    }
}
