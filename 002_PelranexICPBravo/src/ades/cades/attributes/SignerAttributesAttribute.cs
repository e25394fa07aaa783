/*
 * Decodes the first value of a signer-attributes attribute into an ESF SignerAttribute held
 * privately; nothing else in the class reads or exposes it.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class SignerAttributesAttribute :SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.SignerAttributes;

        private SignerAttribute _signerAttributes;

        public SignerAttributesAttribute(Attribute att)
            :base(att, Oid)
        {
            _signerAttributes = SignerAttribute.GetInstance(att.AttrValues[0].ToAsn1Object());
        }
    }
}
