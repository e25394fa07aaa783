/*
 * Represents a content-hints attribute carrying a content type OID and an optional description.
 * Parsing an existing attribute decodes its first value as ContentHints and maps the type through
 * BravoOidBase. The public constructors turn a string OID and a plain string description, step by
 * step, into DER forms. They end in the private constructor, which only stores them and builds no
 * Attribute.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ess;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class ContentHintAttribute :SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.ContentHints;

        private ContentHints _ch;

        private DerUtf8String _contentDescription;

        public BravoOid ContentType { get; private set; }


        public ContentHintAttribute(Attribute att)
            :base(att, Oid)
        {
            // The decoded ContentHints is kept alongside the mapped type and description copied
            // out of it.
            _ch = ContentHints.GetInstance(att.AttrValues[0].ToAsn1Object());
            ContentType = BravoOidBase.GetBravoOid(_ch.ContentType);
            _contentDescription = _ch.ContentDescription;
        }

        public ContentHintAttribute(string type, string description)
            : this(new DerObjectIdentifier(type), description)
        {
        }

        public ContentHintAttribute(DerObjectIdentifier type, string description)
            : this(type, new DerUtf8String(description))
        {
        }

        private ContentHintAttribute(DerObjectIdentifier type, DerUtf8String description)
            : base(null, Oid)
        {
            _contentDescription = description;
            ContentType = BravoOidBase.GetBravoOid(type);
        }

        public string ContentDescription
        {
            // Returns null when the parsed hints had no description.
            get { return _contentDescription?.GetString(); }
        }

    }
}
