using System;
using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy.
    /// 
    /// <para>Generic representation of the ICP-Brazil AD-RA policies. This class tries to represent the common behaviours of
    /// all the versions of the policy. To use this policy you should select a proper version.
    /// </para>
    /// <para>
    /// The policy is defined by the specification of ICP-Brazil. Recomended to read all the specifications, but the
    /// following is more then enough (Section 3.3):
    /// </para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAPolicy : ICPBrasilPolicy
    {
        #region Class variables

        /// <summary>
        /// <see cref="SignerLocationAttribute"/> to use with the AdRA policy.
        /// </summary>
        /// <example>
        /// Set the location to ICP-Brazil office in Asuncion city, Commerce and Industry Ministry, Paraguay.
        /// <code>
        /// adRAv22Policy.SetSignerLocation("Paraguay", "Asuncion", new List&lt;string&gt; { "Ministerio da Industria e do Comerio", "ICP-Brasil" });
        /// </code>
        /// </example>
        private SignerLocationAttribute _signerLocationAttribute;

        /// <summary>
        /// <see cref="SigningTimeAttribute"/> to use with the AdRA policy.
        /// </summary>
        private SigningTimeAttribute _signingTimeAttribute;

        #endregion

        /// <summary>
        /// Get a proper instance of the policy
        /// </summary>
        /// <param name="certificate">Certificate to be used to decide the proper policy</param>
        /// <returns>Will return a instance</returns>
        /// <exception cref="NotSupportedException">Thow an exception when no proper AD-RA policy was not found.</exception>
        public static AdRAPolicy GetProperVersion (BravoCertificate certificate)
        {
            // Check for SHA256 RSA certificates
            if (certificate.SignatureAlgorithm == BravoOidBase.RsaWithSha256Encryption && certificate.KeyLenght >= 2048)
                return new AdRAv22Policy();

            // Order matters. RSA-SHA256 with at least 2048 bits is taken first. For example,
            // RSA-SHA256 with 2048 bits gives v2.2, RSA-SHA1 with 2048 bits gives v1.2, and
            // RSA-SHA256 with 1024 bits falls through to the check below and also gives v1.2.
            if (certificate.SignatureAlgorithm == BravoOidBase.RsaWithSha1Encryption && certificate.KeyLenght >= 1024)
                return new AdRAv12Policy();

            // Check for SHA256 certificates
            if (certificate.SignatureAlgorithm == BravoOidBase.RsaWithSha256Encryption && certificate.KeyLenght >= 1024)
                return new AdRAv12Policy();

            // Reached for any other signature algorithm, or for a key shorter than 1024 bits.
            throw new NotSupportedException(
                "Não há nenhuma versão da política AD-RA que pode ser usada com o certificado especificado.");
        }

        /// <summary>
        /// <para>Gets the attributes mandatory signed in the specified signature purpose.</para>
        /// <para>ICP-Brazil defines in section 7.3 the following for default purpose:</para>
        /// <para>Attributes mandatory signed:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.ContentType"/></item>
        /// <item><see cref="BravoOidBase.MessageDigest"/></item>
        /// <item><see cref="BravoOidBase.SigningCertificate"/> or <see cref="BravoOidBase.SigningCertificateV2"/></item>
        /// <item><see cref="BravoOidBase.SignaturePolicyIdentifier"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally signed:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.SignerAttributes"/></item>
        /// <item><see cref="BravoOidBase.SigningTime"/></item>
        /// <item><see cref="BravoOidBase.SignerLocation"/></item>
        /// <item><see cref="BravoOidBase.ContentTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>For the Countersignature ICP-Brazil defines in section 7.3</para>
        /// <para>Attributes mandatory signed:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.MessageDigest"/></item>
        /// <item><see cref="BravoOidBase.SignaturePolicyIdentifier"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally signed:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.SignerAttributes"/> or <see cref="BravoOidBase.SigningCertificateV2"/></item>
        /// <item><see cref="BravoOidBase.SigningTime"/></item>
        /// <item><see cref="BravoOidBase.SignerLocation"/></item>
        /// </list>
        /// </para>
        /// </summary>
        /// <returns>List fo the manner signed attributes.</returns>
        public override List<BravoOid> GetMustSigned ()
        {
            // A new list is built on every call, so callers may change it without affecting the
            // policy.
            var result = new List<BravoOid>();

            // A Purpose other than these two returns an empty list.
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    result.Add(BravoOidBase.ContentType);
                    result.Add(BravoOidBase.MessageDigest);
                    // Taken from the virtual GetProperSigningCertificate, so a version can choose
                    // the signing-certificate form. Here it is SigningCertificateV2.
                    result.Add(GetProperSigningCertificate());
                    result.Add(BravoOidBase.SignaturePolicyIdentifier);
                    break;
                case SignaturePurpose.CounterSignature:
                    result.Add(BravoOidBase.MessageDigest);
                    // The counter-signature always lists SigningCertificate, not
                    // GetProperSigningCertificate. GenSignedAttributes builds the same attribute
                    // for this purpose, and the two must stay in step.
                    result.Add(BravoOidBase.SigningCertificate);
                    result.Add(BravoOidBase.SignaturePolicyIdentifier);
                    break;
            }

            return result;
        }

        /// <summary>
        /// <para>Gets the attributes optional signed in the specified signature purpose.</para>
        /// <para>ICP-Brazil defines in section 7.3 the following for default purpose:</para>
        /// <para>Attributes mandatory signed:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.ContentType"/></item>
        /// <item><see cref="BravoOidBase.MessageDigest"/></item>
        /// <item><see cref="BravoOidBase.SigningCertificate"/> or <see cref="BravoOidBase.SigningCertificateV2"/></item>
        /// <item><see cref="BravoOidBase.SignaturePolicyIdentifier"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally signed:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.SignerAttributes"/></item>
        /// <item><see cref="BravoOidBase.SigningTime"/></item>
        /// <item><see cref="BravoOidBase.SignerLocation"/></item>
        /// <item><see cref="BravoOidBase.ContentTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>For the Countersignature ICP-Brazil defines in section 7.3</para>
        /// <para>Attributes mandatory signed:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.MessageDigest"/></item>
        /// <item><see cref="BravoOidBase.SignaturePolicyIdentifier"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally signed:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.SignerAttributes"/> or <see cref="BravoOidBase.SigningCertificateV2"/></item>
        /// <item><see cref="BravoOidBase.SigningTime"/></item>
        /// <item><see cref="BravoOidBase.SignerLocation"/></item>
        /// </list>
        /// </para>
        /// </summary>
        /// <returns>List fo the manner signed attributes.</returns>
        public override List<BravoOid> GetOptionalSigned ()
        {
            var result = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    result.Add(BravoOidBase.SignerAttributes);
                    result.Add(BravoOidBase.SigningTime);
                    result.Add(BravoOidBase.SignerLocation);
                    // ContentTimeStamp is offered only for a signature, not a counter-signature.
                    result.Add(BravoOidBase.ContentTimeStamp);
                    break;
                case SignaturePurpose.CounterSignature:
                    result.Add(BravoOidBase.SignerAttributes);
                    result.Add(BravoOidBase.SigningTime);
                    result.Add(BravoOidBase.SignerLocation);
                    break;
            }

            return result;
        }

        /// <summary>
        /// <para>Gets the attributes mandatory unsigned in the specified signature purpose.</para>
        /// <para>According to ICP-Brazil section 6:</para>
        /// <para>CAdES-A:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.SignatureTimeStamp"/></item>
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.ArchiveTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>ICP-Brazil defines in section 7.3.2 the following for the default purpose.</para>
        /// <para>Attributes mandatory unsigned:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.CounterSignature"/></item>
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.ArchiveTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally unsigned:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.AttributeCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.AttributeRevocationRefs"/></item>
        /// </list>
        /// </para>
        /// <para>For the Countersignature ICP-Brazil defines in section 7.3.2</para>
        /// <para>Attributes mandatory unsigned:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.SignatureTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally unsigned:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.CounterSignature"/></item>
        /// <item><see cref="BravoOidBase.AttributeCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.AttributeRevocationRefs"/></item>
        /// </list>
        /// </para>
        /// </summary>
        /// <returns>List fo the manner unsigned attributes.</returns>
        public override List<BravoOid> GetMustUnsigned ()
        {
            var result = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    result.Add(BravoOidBase.CompleteCertificateRefs);
                    result.Add(BravoOidBase.CompleteRevocationRefs);
                    result.Add(BravoOidBase.CertificateValues);
                    result.Add(BravoOidBase.RevocationValues);
                    // ArchiveTimeStamp is required only for a signature. The counter-signature
                    // list ends at RevocationValues.
                    result.Add(BravoOidBase.ArchiveTimeStamp);
                    break;
                case SignaturePurpose.CounterSignature:
                    result.Add(BravoOidBase.CompleteCertificateRefs);
                    result.Add(BravoOidBase.CompleteRevocationRefs);
                    result.Add(BravoOidBase.CertificateValues);
                    result.Add(BravoOidBase.RevocationValues);
                    break;
            }

            return result;
        }

        /// <summary>
        /// <para>Gets the attributes optional unsigned in the specified signature purpose.</para>
        /// <para>According to ICP-Brazil section 6:</para>
        /// <para>CAdES-A:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.SignatureTimeStamp"/></item>
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.ArchiveTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>ICP-Brazil defines in section 7.3.2 the following for the default purpose.</para>
        /// <para>Attributes mandatory unsigned:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.CounterSignature"/></item>
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.ArchiveTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally unsigned:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.AttributeCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.AttributeRevocationRefs"/></item>
        /// </list>
        /// </para>
        /// <para>For the Countersignature ICP-Brazil defines in section 7.3.2</para>
        /// <para>Attributes mandatory unsigned:
        /// <list type="number">
        /// <item><see cref="BravoOidBase.CompleteCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.CompleteRevocationRefs"/></item>
        /// <item><see cref="BravoOidBase.CertificateValues"/></item>
        /// <item><see cref="BravoOidBase.RevocationValues"/></item>
        /// <item><see cref="BravoOidBase.SignatureTimeStamp"/></item>
        /// </list>
        /// </para>
        /// <para>
        /// Attributes optionally unsigned:
        /// <list type="bullet">
        /// <item><see cref="BravoOidBase.CounterSignature"/></item>
        /// <item><see cref="BravoOidBase.AttributeCertificateRefs"/></item>
        /// <item><see cref="BravoOidBase.AttributeRevocationRefs"/></item>
        /// </list>
        /// </para>
        /// </summary>
        /// <returns>List fo the manner unsigned attributes.</returns>
        public override List<BravoOid> GetOptionalUnsigned ()
        {
            var result = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    // Both purposes return the same three optional unsigned attributes.
                    result.Add(BravoOidBase.CounterSignature);
                    result.Add(BravoOidBase.AttributeCertificateRefs);
                    result.Add(BravoOidBase.AttributeRevocationRefs);
                    break;
                case SignaturePurpose.CounterSignature:
                    result.Add(BravoOidBase.CounterSignature);
                    result.Add(BravoOidBase.AttributeCertificateRefs);
                    result.Add(BravoOidBase.AttributeRevocationRefs);
                    break;
            }

            return result;
        }

        /// <summary>
        ///     Sets the SigningTime attribute.
        /// </summary>
        /// <param name="signingTime">Specifies the point in time when the signer claims to have performed the signing process.</param>
        public void SetSigningTime (DateTimeOffset signingTime)
        {
            // Replaces any earlier value. The attribute is used only when GenSignedAttributes
            // runs.
            _signingTimeAttribute = new SigningTimeAttribute(signingTime);
        }

        /// <summary>
        ///     Sets the SigningTime attribute with the current time.
        /// </summary>
        public void SetSigningTimeNow ()
        {
            // The time is read from the local clock when this is called, not when the attributes
            // are generated.
            _signingTimeAttribute = new SigningTimeAttribute(DateTimeOffset.Now);
        }

        /// <summary>
        ///     Sets the SignerLocation attribute.
        /// </summary>
        /// <param name="countryName">country of origin of the signature of the document</param>
        /// <param name="localityName">locality of origin of the signature of the document.</param>
        /// <param name="postalAddress">Specifies the postal address of the signer's country of origin.</param>
        public void SetSignerLocation (string countryName = "", string localityName = "",
            List<string> postalAddress = null)
        {
            // Replaces any earlier location. With the defaults, the country and locality are empty
            // and the postal address is null.
            _signerLocationAttribute = new SignerLocationAttribute(countryName, localityName, postalAddress);
        }

        public override byte[] GenSignedAttributes (byte[] content, DigestManager algorithm, BravoCertificate certificate)
        {
            // Attributes are appended to SignedAttributes, which is not cleared here, so every
            // call adds another full set to the same instance.
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    SignedAttributes.Add(new ContentType());
                    // The digest covers content with the caller's algorithm, so content must be
                    // exactly the bytes that are signed.
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    // A signature uses the certificate argument. The counter-signature branch uses
                    // the Certificate property instead.
                    SignedAttributes.Add(GenProperSigningCertificate(certificate));
                    // HashB64 must be valid base64, or Convert.FromBase64String throws
                    // FormatException before anything is encoded.
                    SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg,
                        Convert.FromBase64String(HashB64), Url));
                    // Optional attributes are added only if SetSigningTime, SetSigningTimeNow or
                    // SetSignerLocation ran first, and always after the mandatory ones.
                    if (_signingTimeAttribute != null)
                        SignedAttributes.Add(_signingTimeAttribute);
                    if (_signerLocationAttribute != null)
                        SignedAttributes.Add(_signerLocationAttribute);
                    break;
                case SignaturePurpose.CounterSignature:
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    // Builds the v1 signing-certificate attribute whatever
                    // GetProperSigningCertificate returns, matching GetMustSigned for this
                    // purpose.
                    SignedAttributes.Add(new SigningCertificateAttribute(Certificate));
                    SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg,
                        Convert.FromBase64String(HashB64), Url));
                    if (_signingTimeAttribute != null)
                        SignedAttributes.Add(_signingTimeAttribute);
                    if (_signerLocationAttribute != null)
                        SignedAttributes.Add(_signerLocationAttribute);
                    break;
            }

            // The encoding covers everything now in SignedAttributes, including entries added
            // before this call.
            return GetEncodedSignedAttributes();
        }

        public override byte[] GenUnsignedAttributes ()
        {
            // Adds nothing itself. It only encodes the unsigned attributes already collected.
            return GetEncodedUnsignedAttributes();
        }

        /// <summary>
        ///     The signing-certificate attribute of the current versions (v2.1 and v2.2): signing-certificate-v2.
        /// </summary>
        public override BravoOid GetProperSigningCertificate ()
        {
            // Must agree with GenProperSigningCertificate, so the listed OID and the attribute
            // actually built describe the same v2 structure.
            return BravoOidBase.SigningCertificateV2;
        }

        public override SignaturePolicyAttribute GenProperSigningCertificate (BravoCertificate certificate)
        {
            // Built from the certificate passed to GenSignedAttributes for the signature purpose.
            return new SigningCertificateV2Attribute(certificate);
        }

        /// <summary>
        ///     Returns the AD-RA policy version of the given OID, or null when there is none.
        /// </summary>
        public override Policy RetrivePolicyByOid (string policyOid)
        {
            // Uses an exact, case-sensitive comparison, and a null policyOid throws
            // NullReferenceException. Each match returns a new instance without this instance's
            // signing time, location or purpose.
            if (policyOid.Equals(BravoOidBase.CadesADRAv10.Id))
                return new AdRAv10Policy();
            if (policyOid.Equals(BravoOidBase.CadesADRAv11.Id))
                return new AdRAv11Policy();
            if (policyOid.Equals(BravoOidBase.CadesADRAv12.Id))
                return new AdRAv12Policy();
            if (policyOid.Equals(BravoOidBase.CadesADRAv20.Id))
                return new AdRAv20Policy();
            if (policyOid.Equals(BravoOidBase.CadesADRAv21.Id))
                return new AdRAv21Policy();
            if (policyOid.Equals(BravoOidBase.CadesADRAv22.Id))
                return new AdRAv22Policy();
            // An OID that is not an AD-RA version gives null, so callers must check before use.
            return null;
        }
    }
}
