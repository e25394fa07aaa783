/*
 * Wraps any attribute under its own type identifier string with no decoding, passing it straight
 * to the base class.
 */
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class UnknowAttr : SignaturePolicyAttribute
    {
        public UnknowAttr(Attribute att)
            : base(att, att.AttrType.Id)
        {
        }
    }
}
