/*
 * Represents one CMS signer entry, both when a signature is read and when one is produced. Reading
 * starts at GetInstance: it decodes a Bouncy Castle SignerInfo into identifier, algorithms,
 * signature bytes and a Policy that holds the decoded attributes, then picks the signer
 * certificate from a repository. Producing starts from the two-argument constructor: GenSignerInfo
 * calls Sign, which has the Policy build the signed attributes, signs their encoding and verifies
 * the result, and then assembles a SignerInfo. Validate merges certificate, attribute and
 * signature checks into one report.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.src.ades.cades.structure;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.country.br.icpbrasil.policies.cades;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Pelranex.ICPBravo.cert.crl;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.ades.cades.policy;
using System.Collections;

namespace Pelranex.ICPBravo.ades.cades
{
	public class BravoSignerInfo
	{
		/// <summary>
		/// Certificate of the signer. It is null when no certificate in the repository matched the
		/// signer identifier.
		/// </summary>
		public BravoCertificate Signer;
		/// <summary>
		/// Only DecodeSignedInfo fills these four. The generation path takes the identifier and the
		/// algorithms from Signer and Policy instead.
		/// </summary>
		private int version{set;get;}
		private BravoSignerIdentifier signerIdentifier {set;get;}
		private BravoOid digestAlgorithmIdentifier {set;get;}
		private BravoOid signatureAlgorithmIdentifier {set;get;}
		/// <summary>
		/// Holds the signed and unsigned attribute lists in both paths. On decode TryDefinePolicy
		/// picks it; on generation the constructor receives it.
		/// </summary>
		public Policy Policy;
        /// <summary>
        /// If this is already set when Sign runs, Sign keeps it and only verifies it.
        /// </summary>
        public byte[] Signature;
        public BravoValidationReport validationReport;
		public BravoSignerInfo()
		{
		
		}
		
		#region SignerInfo Data Functions
		
        /// <summary>
        /// Decoding must come first because SelectSignerFromChain reads the signer identifier that
        /// decoding sets. A matched certificate then gets its chain completed from the same
        /// repository; with no match, Signer stays null.
        /// </summary>
        public static BravoSignerInfo GetInstance(SignerInfo signerInfo, BravoCertificateRepository certificateChain)
        {
            BravoSignerInfo sInfo = new BravoSignerInfo();
            sInfo.DecodeSignedInfo(signerInfo);
            sInfo.Signer = sInfo.SelectSignerFromChain(certificateChain);
            sInfo.Signer?.CompleteCertificateChain(certificateChain);
            return sInfo;
        }

        /// <summary>
        /// Returns the first matching certificate, or null. Issuer and serial number are compared
        /// with Equals; a subject key identifier is compared byte for byte. When both are present,
        /// only issuer and serial number are used.
        /// </summary>
        public BravoCertificate SelectSignerFromChain(BravoCertificateRepository certificateChain)
        {
            foreach (BravoCertificate cert in certificateChain.Certificates)
            {
                if (signerIdentifier.issuerAndSerialNumber != null)
                {
                    if (signerIdentifier.issuerAndSerialNumber.Equals(cert.IssuerAndSerialNumber))
                    {
                        return cert;
                    }
                }
                else if (signerIdentifier.subjectKeyIdentifier != null)
                {
                    if (Org.BouncyCastle.Utilities.Arrays.AreEqual(signerIdentifier.subjectKeyIdentifier.GetOctets(), cert.SubjectKeyIdentifier))
                    {
                        return cert;
                    }
                }
            }
            return null;
        }
        
		/// <summary>
		/// The signed attributes must be decoded before the policy is chosen from them, and the
		/// Policy must exist before the attribute lists are attached to it. A SignerInfo without
		/// unsigned attributes gives an empty unsigned list.
		/// </summary>
		public void DecodeSignedInfo(SignerInfo signerInfo)
		{
			this.version = signerInfo.Version.Value.IntValue;
			this.signerIdentifier = BravoSignerIdentifier.GetInstance(signerInfo.SignerID);
			this.digestAlgorithmIdentifier = BravoOidBase.GetBravoOid(signerInfo.DigestAlgorithm.ObjectID);
            List<SignaturePolicyAttribute> signedAttributes = DecodeSignedAttrs(signerInfo.AuthenticatedAttributes);
            this.Policy = TryDefinePolicy(signedAttributes);
            this.Policy.SignedAttributes = signedAttributes;
			this.signatureAlgorithmIdentifier = BravoOidBase.GetBravoOid(signerInfo.DigestEncryptionAlgorithm.ObjectID);
			this.Signature = DecodeSignature(signerInfo.EncryptedDigest);
            List<SignaturePolicyAttribute> unsignedAttributes = DecodeUnsignedAttrs(signerInfo.UnauthenticatedAttributes);
            this.Policy.UnsignedAttributes = unsignedAttributes;
        }

        /// <summary>
        /// The first signature-policy-identifier attribute whose OID string starts with
        /// BravoOidBase.ICPBrSigPolicy is resolved by ICPBrasilPolicy. A missing policy attribute,
        /// or one outside that prefix, falls back to a plain CadesBES.
        /// </summary>
        public Policy TryDefinePolicy(List<SignaturePolicyAttribute> signedAttrs)
        {
            foreach (SignaturePolicyAttribute attr in signedAttrs)
            {
                if (attr._attributeOid.Equals(BravoOidBase.SignaturePolicyIdentifier))
                {
                    SignaturePolicyIdentifierAttribute spiAttr = new SignaturePolicyIdentifierAttribute(attr.Attribute);
                    string oid = spiAttr.SigPolicyId.Id;
                    if (oid.StartsWith(BravoOidBase.ICPBrSigPolicy.Id))
                    {
                        return ICPBrasilPolicy.RetrivePolicyFromOid(oid);
                    }
                }
            }
            return new CadesBES();
        }




        /// <summary>
        /// Wraps each set element in set order. Unknown OIDs become a generic wrapper in
        /// SignaturePolicyAttribute.GetInstance, so they are kept.
        /// </summary>
        public List<SignaturePolicyAttribute> DecodeSignedAttrs(Asn1Set signedAttr)
        {
            List<SignaturePolicyAttribute> output = new List<SignaturePolicyAttribute>();
            IEnumerator attrs = signedAttr.GetEnumerator();
            while (attrs.MoveNext())
            {
                SignaturePolicyAttribute att = SignaturePolicyAttribute.GetInstance(Asn1Sequence.GetInstance(attrs.Current));
                if (att != null)
                {
                    output.Add(att);
                }
            }
            return output;
        }
        
        /// <summary>
        /// Decodes the same way as the signed set, but a null set gives an empty list.
        /// </summary>
        public List<SignaturePolicyAttribute> DecodeUnsignedAttrs(Asn1Set unsignedAttr)
        {
            List<SignaturePolicyAttribute> output = new List<SignaturePolicyAttribute>();
            if (unsignedAttr != null)
            {
				IEnumerator attrs = unsignedAttr.GetEnumerator();
				while (attrs.MoveNext())
				{
					SignaturePolicyAttribute att = SignaturePolicyAttribute.GetInstance(Asn1Sequence.GetInstance(attrs.Current));
                    output.Add(att);
				}
            }
            return output;
        }


		public byte[] DecodeSignature(Asn1OctetString signatureOS)
		{
			return signatureOS.GetOctets();
		}
		
		#endregion
		
		public BravoSignerInfo(BravoCertificate signer, Policy policy)
		{
			this.Signer = signer;
			this.Policy = policy;
		}

        /// <summary>
        /// Signed attributes are built only when both Signer and Policy exist. A new signature is
        /// made only when none is set and the presence checks leave the report valid; the key signs
        /// the encoded signed attributes, not the content. Any signature is then verified against
        /// those bytes. A mismatch adds an error but keeps Signature.
        /// </summary>
        private byte[] Sign(byte[] content, BravoValidationReport validationReport)
        {
            byte[] signedAttributes = null;
            if (this.Signer != null && this.Policy != null)
            {
                this.Policy.Certificate = this.Signer;
                signedAttributes = this.Policy.GenSignedAttributes(content, new DigestManager(SelectDigestAlgorithm()), this.Signer);
            }

            if (this.Signature==null)
            {
                if (this.Signer == null)
                {
                    validationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.ObjectNotFound,"Signer not found"));
                }
                if (this.Policy == null)
                {
                    validationReport.AddError(new BravoValidationItem(ReportType.Policy, Operation.ObjectNotFound, "Policy not found"));
                }
                if (this.Signer != null && !this.Signer.HasPrivateKey)
                {
                    validationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.PrivateKeyNotFound, "PrivateKey not found"));
                }

                if (validationReport.IsValid)
                {
                    this.Signature = this.Signer.Crypto.Sign(signedAttributes, null);
                }
            }

            if (this.Signature != null && !this.Signer.Crypto.Verify(signedAttributes, this.Signature, null).IsValid)
            {
                validationReport.AddError(new BravoValidationItem(ReportType.Signature, Operation.InvalidSignature, "Assinatura não correspondente."));
            }
            return this.Signature;
        }

        /// <summary>
        /// Returns null when there is no signature, with the reasons in validationReport. A
        /// signature that failed verification still yields a SignerInfo, so callers must check the
        /// report. Unsigned attributes are generated after signing because they are not covered by
        /// it.
        /// </summary>
        public SignerInfo GenSignerInfo(byte[] content, out BravoValidationReport validationReport)
        {
            validationReport = new BravoValidationReport();
            byte[] signature = Sign(content, validationReport);
            if (signature != null)
            {
                SignerIdentifier sigId = this.genSignerIdentifier();
                AlgorithmIdentifier sigDigestAlg = this.genDigestAlgorithmIdentifier();
                Asn1Set signedAttr = this.Policy.EncodeSignedAttributes();
                AlgorithmIdentifier sigAlg = this.genSignatureAlgorithm();
                Asn1OctetString signatureOs = this.genSignatureValue(signature);
                this.Policy.GenUnsignedAttributes();
                Asn1Set unsignedAttr = this.Policy.EncodeUnsignedAttributes();
                return new SignerInfo(sigId, sigDigestAlg, signedAttr, sigAlg, signatureOs, unsignedAttr);
            }
            return null;
        }
        
        private SignerIdentifier genSignerIdentifier()
        {
			return new SignerIdentifier(this.Signer.IssuerAndSerialNumber);
        }

        /// <summary>
        /// Uses the policy's hash algorithm when it names one, otherwise the signer's default
        /// digest algorithm. Both the message digest and the digestAlgorithm field come from here,
        /// so they agree.
        /// </summary>
        public BravoOid SelectDigestAlgorithm()
        {
            return (this.Policy.HashAlg == null) ? Signer.Crypto.DigestManager.DigestAlgorithmOid : this.Policy.HashAlg;
        }

        private AlgorithmIdentifier genDigestAlgorithmIdentifier()
        {
            return new AlgorithmIdentifier(SelectDigestAlgorithm().Oid);
        }
        
        private AlgorithmIdentifier genSignatureAlgorithm()
        {
            return new AlgorithmIdentifier(Signer.SignatureAlgorithm.Oid);
        }
        private DerOctetString genSignatureValue(byte[] signature)
        {
            return new DerOctetString(signature);
        }

        /// <summary>
        /// With no signing-time attribute this returns the current time, and Validate then checks
        /// certificates at "now". The cast holds for attributes decoded through
        /// SignaturePolicyAttribute.GetInstance.
        /// </summary>
        public DateTimeOffset GetSigningTime()
        {
            SignaturePolicyAttribute sigTime = this.Policy.GetSignedAttributeById(BravoOidBase.SigningTime);
			if(sigTime!=null)
            {
                return ((SigningTimeAttribute) sigTime).Date;
            }
            return DateTimeOffset.Now;
        }

        /// <summary>
        /// Returns early with one error when no signer was found. When validateCertificate is true,
        /// it checks the chain and revocation against trustedChain and crlChain and the validity
        /// period, both at the signing time. It then always checks the policy attributes and
        /// verifies Signature over the re-encoded signed attributes.
        /// </summary>
        public BravoValidationReport Validate(BravoCertificateRepository trustedChain, List<BravoCrl> crlChain, bool validateCertificate)
        {
            this.validationReport = new BravoValidationReport();
            if (this.Signer == null)
            {
                this.validationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.ObjectNotFound, "Signer not found"));
                return this.validationReport;
            }
            DateTimeOffset signingTime = GetSigningTime();
            if (validateCertificate)
            {
                this.validationReport.MergeWith(this.Signer.Validate(signingTime, crlChain, true, trustedChain));
                this.validationReport.MergeWith(this.Signer.IsValid(signingTime));
            }

            this.validationReport.MergeWith(this.Policy.VerifyAttributes());

            this.validationReport.MergeWith(Signer.Crypto.Verify(Policy.GetEncodedSignedAttributes(), Signature, null));

            return this.validationReport;
        }
	}
}
