/*
 * Holds a CAdES CertificateValues structure, either decoded from the first value of an existing
 * attribute or built from a list of BravoCertificate objects. The building path parses each
 * certificate's encoding as an X.509 structure and wraps the list in a DER sequence.
 * GenerateAttribute then packs it into a single-value DER set under Oid and stores the result in
 * the inherited Attribute property.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;
using System.Collections.Generic;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;


namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class CertificateValuesAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.CertificateValues;

        private CertificateValues _certificateValues;

        public CertificateValuesAttribute(Attribute att)
            : base(att, Oid)
        {
            _certificateValues = CertificateValues.GetInstance(att.AttrValues[0].ToAsn1Object());
        }

        public CertificateValuesAttribute(List<BravoCertificate> certificates)
            : base(null, Oid)
        {
            Asn1EncodableVector vv = new Asn1EncodableVector();
            foreach (BravoCertificate cert in certificates )
            {
                vv.Add(X509CertificateStructure.GetInstance(cert.Encoded));
            }
            _certificateValues = CertificateValues.GetInstance(new DerSequence(vv));
            // Must come after _certificateValues is assigned, because GenerateAttribute reads it.
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {

            DerSet attributeValues = new DerSet(_certificateValues.ToAsn1Object());

            return new Attribute(Oid.Oid, attributeValues);
        }


        
    }
}
