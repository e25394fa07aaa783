/*
 * Wraps CMS attributes used in CAdES signatures in typed classes.
 * SignaturePolicyAttribute.GetInstance decodes: it reads the attribute's type OID and dispatches
 * to the matching subclass, falling back to UnknowAttr. Each subclass shown works in two
 * directions. A constructor taking a decoded Attribute extracts the typed value, and constructors
 * taking a value store it and build Attribute through GenerateAttribute. In both directions the
 * ASN.1 form and the typed value describe the same content.
 */
using System;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.util;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public abstract class SignaturePolicyAttribute
    {
        /// <summary>
        /// Decoded attributes keep their input here; generated ones get a value built by the
        /// subclass, which is why the setter is protected.
        /// </summary>
        public Attribute Attribute {get; protected set;}
        /// <summary>
        /// Compared with Equals when attributes are looked up, for example in
        /// BravoSignerInfo.TryDefinePolicy.
        /// </summary>
        public BravoOid _attributeOid;

        public SignaturePolicyAttribute(Attribute attribute, BravoOid oid)
        {
            this.Attribute = attribute;
            this._attributeOid = oid;
        }

        protected SignaturePolicyAttribute()
        {
        }

        public SignaturePolicyAttribute(Attribute attribute, String oid):this(attribute, BravoOidBase.GetBravoOid(oid))
        {
        }

        /// <summary>
        /// Attribute stays null until a subclass sets it.
        /// </summary>
        public SignaturePolicyAttribute(BravoOid oid)
        {
            this._attributeOid = oid;
            Attribute = null;
        }

		/// <summary>
		/// The first OID constant that equals the attribute type picks the subclass, which then
		/// parses the values. Unrecognised types become UnknowAttr instead of being dropped.
		/// </summary>
		public static SignaturePolicyAttribute GetInstance(Asn1Sequence attr)
		{
			Attribute attribute = Attribute.GetInstance(attr);
			BravoOid id = BravoOidBase.GetBravoOid(attribute.AttrType);
            if (id.Equals(BravoOidBase.ContentType)) {
				return new ContentType(attribute);
			}
			else if (id.Equals(BravoOidBase.MessageDigest)){
				return new MessageDigestAttribute(attribute);
			}
			else if (id.Equals(BravoOidBase.SigningTime))
			{
				return new SigningTimeAttribute(attribute);
			}
			else if (id.Equals(BravoOidBase.SignaturePolicyIdentifier))
			{
				return new SignaturePolicyIdentifierAttribute(attribute);
			}
			else if (id.Equals(BravoOidBase.SigningCertificate))
			{
				return new SigningCertificateAttribute(attribute);
			}
			else if (id.Equals(BravoOidBase.SigningCertificateV2))
			{
				return new SigningCertificateV2Attribute(attribute);
			}
			else if (id.Equals(BravoOidBase.SignerLocation))
			{
				return new SignerLocationAttribute(attribute);
			}
			else if (id.Equals(BravoOidBase.CertificateValues))
			{
				return new CertificateValuesAttribute(attribute);
			}
			else return new UnknowAttr(attribute);
		}
    }
	public class ContentType:SignaturePolicyAttribute
	{
        public static BravoOid Oid = BravoOidBase.ContentType;
		public BravoOid type { get; private set; }

        public ContentType(Attribute att):base(att, Oid)
        {
			// Only the first value is read, and it must be an object identifier for the cast to
			// succeed.
			type = BravoOidBase.GetBravoOid((DerObjectIdentifier)att.AttrValues[0]);
		}

        /// <summary>
        /// Defaults to the CMS data content type.
        /// </summary>
        public ContentType():this(BravoOidBase.CmsData)
        {
        }

        /// <summary>
        /// Passes null to the base and builds Attribute afterwards, because GenerateAttribute needs
        /// type to be set first; the other generating constructors follow the same pattern.
        /// </summary>
        public ContentType(BravoOid oid):base(null, Oid)
        {
            type = oid;
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            DerSet attrVal = new DerSet(type.Oid);
            return new Attribute(Oid.Oid, attrVal);
        }
    }

	public class MessageDigestAttribute:SignaturePolicyAttribute
	{
        public static BravoOid Oid = BravoOidBase.MessageDigest;

        public byte[] Digest {get; private set;}

        public MessageDigestAttribute(Attribute att):base(att, Oid)
        {
            // The first value must be an OCTET STRING; its content bytes are the digest.
            Digest = ((Asn1OctetString) att.AttrValues[0].ToAsn1Object()).GetOctets();
		}

        public MessageDigestAttribute(byte[] digest):base(null, Oid)
        {
            Digest = digest;
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            DerSet attrVal = new DerSet(new DerOctetString(Digest));
            return new Attribute(Oid.Oid, attrVal);
        }
    }

	public class SigningTimeAttribute:SignaturePolicyAttribute
	{
        public static BravoOid Oid = BravoOidBase.SigningTime;

        public DateTimeOffset Date {get; private set;}

        public SigningTimeAttribute(Attribute att):base(att, Oid)
        {
			// The Bouncy Castle Time type accepts both UTCTime and GeneralizedTime values.
			Org.BouncyCastle.Asn1.Cms.Time time = Org.BouncyCastle.Asn1.Cms.Time.GetInstance(att.AttrValues[0].ToAsn1Object());
			Date = time.Date;
		}

        /// <summary>
        /// Defaults to the moment of construction.
        /// </summary>
        public SigningTimeAttribute():this(DateTimeOffset.Now)
        {
        }

        public SigningTimeAttribute(DateTimeOffset date):base(null, Oid)
        {
            Date = date;
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            // Encodes the UTC instant, so the offset held in Date is not kept.
            DerSet attrVal = new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(Date.UtcDateTime));
            return new Attribute(Oid.Oid, attrVal);
        }
    }

	public class SignaturePolicyIdentifierAttribute:SignaturePolicyAttribute
	{
        public static BravoOid Oid = BravoOidBase.SignaturePolicyIdentifier;
        
        private SignaturePolicyIdentifier _spid;

        /// <summary>
        /// Read from the stored structure on each access, as HashValue is.
        /// </summary>
        public BravoOid SigPolicyId {get {return BravoOidBase.GetBravoOid(_spid.SignaturePolicyId.SigPolicyIdentifier); }}

        public BravoAlgorithmIdentifier HashAlgorithmIdentifier {get; private set;}

        public byte[] HashValue {get {return _spid.SignaturePolicyId.SigPolicyHash.GetHashValue(); } }
        

        /// <summary>
        /// Adds a single policy-URI qualifier that carries url as an IA5String.
        /// </summary>
        public SignaturePolicyIdentifierAttribute(BravoOid sigPolicyId, BravoOid digest, byte[] sigHash, string url):this(sigPolicyId, digest, sigHash, new SigPolicyQualifierInfo[]{new SigPolicyQualifierInfo(BravoOidBase.SigPolicyUri.Oid, new DerIA5String(url).ToAsn1Object())})
        {
        }

        /// <summary>
        /// Chains through the private constructors: the OID and hash become OtherHashAlgAndValue,
        /// then SignaturePolicyId, then SignaturePolicyIdentifier, which is then encoded.
        /// sigPolicyQualifiers may be null.
        /// </summary>
        public SignaturePolicyIdentifierAttribute(BravoOid sigPolicyId, BravoOid digest, byte[] sigHash, SigPolicyQualifierInfo[] sigPolicyQualifiers = null) : this(sigPolicyId.Oid, new OtherHashAlgAndValue(new AlgorithmIdentifier(digest.Oid), new DerOctetString(sigHash)), sigPolicyQualifiers)
        {
        }

        public SignaturePolicyIdentifierAttribute(Attribute att):base(att, Oid)
        {
            // The first value is expected to be an explicit SignaturePolicyId.
            SignaturePolicyId spId = SignaturePolicyId.GetInstance(att.AttrValues[0]);
			_spid = SignaturePolicyIdentifier.GetInstance(spId);
			HashAlgorithmIdentifier = BravoAlgorithmIdentifier.GetInstance(_spid.SignaturePolicyId.SigPolicyHash.HashAlgorithm);
		}

        private SignaturePolicyIdentifierAttribute(DerObjectIdentifier sigPolicyId, OtherHashAlgAndValue sigPolicyHash, SigPolicyQualifierInfo[] sigPolicyQualifiers):this(new SignaturePolicyId(sigPolicyId, sigPolicyHash, sigPolicyQualifiers))
        {
        }
        private SignaturePolicyIdentifierAttribute(SignaturePolicyId spid):this(new SignaturePolicyIdentifier(spid))
        {
        }

        private SignaturePolicyIdentifierAttribute(SignaturePolicyIdentifier spid):base(null, Oid)
        {
            _spid = spid;
			HashAlgorithmIdentifier = BravoAlgorithmIdentifier.GetInstance(_spid.SignaturePolicyId.SigPolicyHash.HashAlgorithm);
			Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            DerSet attrVal = new DerSet(_spid.ToAsn1Object());
            return new Attribute(Oid.Oid, attrVal);
        }
    }

	public class SigningCertificateAttribute:SignaturePolicyAttribute
	{
		public static BravoOid Oid = BravoOidBase.SigningCertificate;

        private SigningCertificate _cert;

        public SigningCertificateAttribute(Attribute att):base(att, Oid)
        {
            // Only the first element of the value set is used; the same applies to the V2 form.
            DerSet derset = (DerSet) att.AttrValues;
            _cert = SigningCertificate.GetInstance(derset[0]);
        }

        public SigningCertificateAttribute(BravoCertificate cert):this(cert.EssCertID())
        {
        }

        public SigningCertificateAttribute(EssCertID cert):this(new SigningCertificate(cert))
        {
        }

        public SigningCertificateAttribute(SigningCertificate cert):base(null, Oid)
        {
            _cert = cert;
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            DerSet attrVal = new DerSet(_cert.ToAsn1Object());
            return new Attribute(Oid.Oid, attrVal);
        }
    }

	public class SigningCertificateV2Attribute:SignaturePolicyAttribute
	{
		public static BravoOid Oid = BravoOidBase.SigningCertificateV2;

        private SigningCertificateV2 _cert;

        public SigningCertificateV2Attribute(Attribute att):base(att, Oid)
        {
            DerSet derset = (DerSet) att.AttrValues;
			_cert = SigningCertificateV2.GetInstance(derset[0]);
        }

        public SigningCertificateV2Attribute(BravoCertificate cert):this(cert.EssCertIDv2())
        {
        }

        /// <summary>
        /// Wraps the single identifier in a one-element array.
        /// </summary>
        public SigningCertificateV2Attribute(EssCertIDv2 cert):this(new SigningCertificateV2(new EssCertIDv2[]{cert}))
        {
        }

        public SigningCertificateV2Attribute(SigningCertificateV2 cert):base(null, Oid)
        {
            _cert = cert;
            Attribute = GenerateAttribute();
        }

        private Attribute GenerateAttribute()
        {
            DerSet attrVal = new DerSet(_cert.ToAsn1Object());
            return new Attribute(Oid.Oid, attrVal);
        }
    }
}
