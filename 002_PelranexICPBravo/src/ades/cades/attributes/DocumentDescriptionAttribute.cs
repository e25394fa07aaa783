/*
 * Holds a document description string. It is read from the first value of a parsed attribute,
 * which the cast requires to be a BMP string, or given directly by the name constructor. The name
 * constructor passes a null attribute to the base.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class DocumentDescriptionAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.CapiComDocumentDescription;

        public string DocumentDescription { get; private set; }

        public DocumentDescriptionAttribute(Attribute att)
            :base(att, Oid)
        {
            DocumentDescription = ((DerBmpString)att.AttrValues[0].ToAsn1Object()).GetString();
        }

        public DocumentDescriptionAttribute(string name)
            :base(null, Oid)
        {
            DocumentDescription = name;
        }
    }
}
