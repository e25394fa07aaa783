/*
 * Holds a friendly name, either taken from a parsed attribute whose first value must be a BMP
 * string for the cast to succeed, or supplied directly as a string with a null base attribute.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class FriendlyNameAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.FriendlyName;

        public string FriendlyName { get; private set; }

        public FriendlyNameAttribute(Attribute att)
            :base(att, Oid)
        {
            FriendlyName = ((DerBmpString)att.AttrValues[0].ToAsn1Object()).GetString();
        }

        public FriendlyNameAttribute(string name)
            :base(null, Oid)
        {
            FriendlyName = name;
        }
    }
}
