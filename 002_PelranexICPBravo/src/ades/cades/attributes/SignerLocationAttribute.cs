/*
 * Represents a signer-location attribute, parsed from the first value of an existing attribute or
 * built from a country, a locality and postal address lines. The building constructor turns each
 * part into DER UTF-8 strings and omits the parts left empty. GenerateAttribute then wraps the
 * SignerLocation in a single-value DER set stored as the inherited Attribute.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Pelranex.ICPBravo.util;
using System.Collections.Generic;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;


namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class SignerLocationAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.SignerLocation;

        private SignerLocation _signerlocation;

        public SignerLocationAttribute(Attribute att)
            : base(att, Oid)
        {
            _signerlocation = SignerLocation.GetInstance(att.AttrValues[0].ToAsn1Object());   
        }

        public SignerLocationAttribute(string countryName = "", string localityName= "", List<string> postalAddress = null)
            : base(null, Oid)
        {
            Asn1EncodableVector vv = new Asn1EncodableVector();
            if (postalAddress != null)
            {
                foreach (string postal in postalAddress)
                {
                    vv.Add(new DerUtf8String(postal));
                }    
            }

            // A null or empty country or locality becomes an absent field. An empty postal list
            // still yields an empty sequence, since only a null list is omitted.
            _signerlocation = new SignerLocation
                (
                string.IsNullOrEmpty(countryName) ? null : new DerUtf8String(countryName), 
                string.IsNullOrEmpty(localityName)? null : new DerUtf8String(localityName), 
                postalAddress == null? null : new DerSequence(vv)
                );

            // Runs last, so GenerateAttribute sees the fully built _signerlocation.
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {

            DerSet attributeValues = new DerSet(_signerlocation.ToAsn1Object());

            return new Attribute(Oid.Oid, attributeValues);
        }


        
    }
}
