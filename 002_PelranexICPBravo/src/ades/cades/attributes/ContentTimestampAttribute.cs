/*
 * Decodes the first value of a content-timestamp attribute as a CMS ContentInfo and keeps it in a
 * private field that no member here exposes.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class ContentTimestampAttribute :SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.ContentTimeStamp;

        private ContentInfo _timeStampToken;

        public ContentTimestampAttribute(Attribute att)
            : base(att, Oid)
        {
            _timeStampToken = ContentInfo.GetInstance(att.AttrValues[0].ToAsn1Object());
        }
    }
}
