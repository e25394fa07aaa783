/*
 * Models a signature policy as two lists of policy attributes, signed and unsigned, plus
 * descriptive data such as a URL, OID, hash and validity window. Subclasses decide which attribute
 * OIDs are mandatory or optional and how the signed and unsigned attribute bytes are generated.
 * Attributes are added through the two Add methods. The Encode methods wrap each attribute's ASN.1
 * value into a DER SET. VerifyAttributes compares both lists against the subclass rules and
 * collects every violation into one report, so attributes must be added before encoding or
 * verifying.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ess;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pelranex.ICPBravo.ades
{
    public abstract class Policy
    {
        #region Members

        /// <summary>
        /// Used together with the invariant culture below, so that dates written or parsed by
        /// subclasses do not change with the machine's locale.
        /// </summary>
        protected readonly string DateTimeFormat = "yyyyMMddHHmmssZ";
        protected readonly CultureInfo FormatProvider = System.Globalization.CultureInfo.InvariantCulture;

        #endregion Members

        #region Properties
        
        public BravoCertificate Certificate;
        public string Url { get; protected set; }
        public SignaturePurpose Purpose;
        public BravoOid policyOid { get; protected set; }
        public string HashB64 { get; protected set; }
        public BravoOid HashAlg { get; protected set; }
        public DateTimeOffset NotBefore { get; protected set; }
        public DateTimeOffset NotAfter { get; protected set; }
        public List<SignaturePolicyAttribute> SignedAttributes { get; internal set; }
        public List<SignaturePolicyAttribute> UnsignedAttributes { get; internal set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Both lists start empty rather than null, so the Add, lookup, Encode and Verify methods
        /// can iterate them without null checks.
        /// </summary>
        protected Policy()
        {
            SignedAttributes = new List<SignaturePolicyAttribute>();
            UnsignedAttributes = new List<SignaturePolicyAttribute>();
        }

        #endregion Constructors

        #region Methods

        public void AddSignedAttribute(SignaturePolicyAttribute attribute)
        {
            SignedAttributes.Add(attribute);
        }

        /// <summary>
        /// Appends to the unsigned list with no duplicate check, like AddSignedAttribute.
        /// </summary>
        public void AddUnignedAttribute(SignaturePolicyAttribute attribute)
        {
            UnsignedAttributes.Add(attribute);
        }

        /// <summary>
        /// VerifyAttributes calls these four for every attribute it checks, so subclasses should
        /// return the same contents on every call.
        /// </summary>
        public abstract List<BravoOid> GetMustSigned();
        public abstract List<BravoOid> GetMustUnsigned();
        public abstract List<BravoOid> GetOptionalSigned();
        public abstract List<BravoOid> GetOptionalUnsigned();

        public abstract byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate);
        public abstract byte[] GenUnsignedAttributes();

        /// <summary>
        /// The signed set is always encoded, even when the list is empty, unlike the unsigned set
        /// below, which yields null when empty.
        /// </summary>
        public byte[] GetEncodedSignedAttributes()
        {
            return EncodeSignedAttributes().GetDerEncoded();
        }

        public byte[] GetEncodedUnsignedAttributes()
        {
            var unsignedSet = EncodeUnsignedAttributes();
            return unsignedSet == null ? null : unsignedSet.GetDerEncoded();
        }

        /// <summary>
        /// Linear search by OID equality. With duplicate OIDs the first one added wins, and null
        /// means no match.
        /// </summary>
        public SignaturePolicyAttribute GetSignedAttributeById(BravoOid attrOid)
        {
            foreach (var attr in SignedAttributes)
            {
                if (attr._attributeOid.Equals(attrOid))
                    return attr;
            }
            return null;
        }

        public SignaturePolicyAttribute GetUnsignedAttributeById(BravoOid attrOid)
        {
            foreach (var attr in UnsignedAttributes)
            {
                if (attr._attributeOid.Equals(attrOid))
                    return attr;
            }
            return null;
        }

        internal Asn1Set EncodeSignedAttributes()
        {
            var v = new Asn1EncodableVector();
            foreach (SignaturePolicyAttribute attr in SignedAttributes)
                v.Add(attr.Attribute);
            return new DerSet(v);
        }

        /// <summary>
        /// Returning null for an empty list lets callers leave the unsigned attributes out entirely
        /// instead of emitting an empty SET.
        /// </summary>
        internal Asn1Set EncodeUnsignedAttributes()
        {
            if (UnsignedAttributes.Count == 0)
                return null;
            var v = new Asn1EncodableVector();
            foreach (SignaturePolicyAttribute attr in UnsignedAttributes)
                v.Add(attr.Attribute);
            return new DerSet(v);
        }

        /// <summary>
        /// Runs four independent passes: disallowed signed, missing signed, disallowed unsigned,
        /// missing unsigned. Example: mandatory signed {A,B}, optional {C}, present {A,D} gives two
        /// errors, one for D not being allowed and one for B missing.
        /// </summary>
        public BravoValidationReport VerifyAttributes()
        {
            var vr = new BravoValidationReport();

            // An attribute is allowed only if its OID appears in either the mandatory or the
            // optional list for its kind.
            var notAllowed = SignedAttributes.FindAll(c => !GetMustSigned().Contains(c._attributeOid) && !GetOptionalSigned().Contains(c._attributeOid));

            notAllowed.ForEach(c => vr.AddError(new BravoValidationItem(ReportType.Policy, Operation.AttributeNowAllowed, string.Format("Attr {0} não permitido em {1}", c._attributeOid, this.policyOid?.Info))));

            // Each mandatory OID with no matching attribute produces one error naming that OID and
            // the policy.
            GetMustSigned().FindAll(c => !SignedAttributes.Exists(d => d._attributeOid == c)).ForEach(c => vr.AddError(new BravoValidationItem(ReportType.Policy, Operation.AttributeNotFound, string.Format("Attr {0} obrigatório para a politica {1}", c.Id, this.policyOid?.Info))));

            notAllowed = UnsignedAttributes.FindAll(c => !GetMustUnsigned().Contains(c._attributeOid) && !GetOptionalUnsigned().Contains(c._attributeOid));
            notAllowed.ForEach(c => vr.AddError(new BravoValidationItem(ReportType.Policy, Operation.AttributeNowAllowed, string.Format("Attr {0} não permitido em {1}", c._attributeOid, this.policyOid?.Info))));

            GetMustUnsigned().FindAll(c => !UnsignedAttributes.Exists(d => d._attributeOid == c)).ForEach(
                c => vr.AddError(new BravoValidationItem(ReportType.Policy, Operation.AttributeNotFound, string.Format("Attr {0} obrigatório para a politica {1}", c.Id, this.policyOid?.Info))));

            // The report is returned even when it holds no errors, so callers decide based on its
            // contents.
            return vr;
        }

        #endregion Methods
    }
}
