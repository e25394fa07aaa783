using System;
using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  ///   Return a proper implementation of the AdRBv1/v2 policies. These are Common Use policies,
  ///   according to ICP-Brasil Official Documentation, and can be used in any kind of CMS-based
  ///   signature, like CMS (CAdES), S/MIME  and PDF. Unlike mandatory use policies, the properties
  ///   of Common Use Policies can be extended or modified, that's why they work as templates, as
  ///   you can see in the code below.
  ///
  ///   The decision of the proper implementation is done by the type of the certificate received by
  ///   GetProperVersion. You can verify how the code made the decision by reading the code below.
  /// </summary>
  public class AdRBPolicy : ICPBrasilPolicy {

    /// <summary>
    /// Optional attributes. Each stays null until its setter runs and is emitted only when set.
    /// </summary>
    SignerLocationAttribute _signerLocationAttribute;
    CertificateValuesAttribute _certificateValuesAttribute;
    SigningTimeAttribute _signingTimeAttribute;

    /// <summary>
    ///   Returns the AD-RB policy version that can be used with the given certificate.
    /// </summary>
    /// <param name="certificate">The signer's certificate.</param>
    /// <returns>The matching AD-RB policy.</returns>
    /// <exception cref="System.NotSupportedException">No AD-RB version fits the certificate.</exception>
    public static AdRBPolicy GetProperVersion(BravoCertificate certificate) {
      // Checked in order: RSA-SHA256 with at least 2048 bits gives v2.2, and RSA-SHA1 with at
      // least 1024 bits gives v1.0. Anything else throws, e.g. RSA-SHA256 with a 1024-bit key, or
      // any other algorithm.
      var signatureAlgorithm = certificate.SignatureAlgorithm;
      int keyLenght = certificate.KeyLenght;
      if (signatureAlgorithm == BravoOidBase.RsaWithSha256Encryption && keyLenght >= 2048)
        // return policy v2.2
        return new AdRBv22Policy();
      if (signatureAlgorithm == BravoOidBase.RsaWithSha1Encryption && keyLenght >= 1024)
        // return policy v1.0
        return new AdRBv10Policy();
      // nothing found
      throw new System.NotSupportedException("Não há nenhuma versão da política AD-RB que pode ser usada com " +
        "o certificado especificado.");
    }

    public override List<BravoOid> GetMustSigned() {
      List<BravoOid> mustSign = new List<BravoOid>();
      // Signature uses the virtual GetProperSigningCertificate, so v1.x subclasses list
      // signing-certificate while this class lists v2. Counter-signatures always list the v1
      // attribute. Any other Purpose yields an empty list.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          mustSign.Add(BravoOidBase.ContentType);
          mustSign.Add(BravoOidBase.MessageDigest);
          mustSign.Add(GetProperSigningCertificate());
          mustSign.Add(BravoOidBase.SignaturePolicyIdentifier);
          break;
        case SignaturePurpose.CounterSignature:
          mustSign.Add(BravoOidBase.MessageDigest);
          mustSign.Add(BravoOidBase.SigningCertificate);
          mustSign.Add(BravoOidBase.SignaturePolicyIdentifier);
          break;
      }
      return mustSign;
    }

    public override List<BravoOid> GetOptionalSigned() {
      List<BravoOid> optionalSigned = new List<BravoOid>();
      switch (Purpose) {
        case SignaturePurpose.Signature:
          optionalSigned.Add(BravoOidBase.SignerAttributes);
          optionalSigned.Add(BravoOidBase.SigningTime);
          optionalSigned.Add(BravoOidBase.SignerLocation);
          optionalSigned.Add(BravoOidBase.ContentTimeStamp);
          break;
        case SignaturePurpose.CounterSignature:
          optionalSigned.Add(BravoOidBase.SignerAttributes);
          optionalSigned.Add(BravoOidBase.SigningTime);
          optionalSigned.Add(BravoOidBase.SignerLocation);
          break;
      }
      return optionalSigned;
    }

    public override List<BravoOid> GetMustUnsigned() {
      var policyMustUnsigned = new List<BravoOid>();
      // AD-RB requires no unsigned attributes, so the list is empty for every purpose.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          break;
        case SignaturePurpose.CounterSignature:
          break;
      }
      return policyMustUnsigned;
    }

    /// <summary>
    /// Lists optional unsigned attributes for the CMS Policy.
    /// </summary>
    public override List<BravoOid> GetOptionalUnsigned() {
      var policyOptionalUnsigned = new List<BravoOid>();
      // Both purposes allow the same seven attributes.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          policyOptionalUnsigned.Add(BravoOidBase.CounterSignature);
          policyOptionalUnsigned.Add(BravoOidBase.CompleteCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.CompleteRevocationRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeRevocationRefs);
          policyOptionalUnsigned.Add(BravoOidBase.CertificateValues);
          policyOptionalUnsigned.Add(BravoOidBase.RevocationValues);
          break;
        case SignaturePurpose.CounterSignature:
          policyOptionalUnsigned.Add(BravoOidBase.CounterSignature);
          policyOptionalUnsigned.Add(BravoOidBase.CompleteCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.CompleteRevocationRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeRevocationRefs);
          policyOptionalUnsigned.Add(BravoOidBase.CertificateValues);
          policyOptionalUnsigned.Add(BravoOidBase.RevocationValues);
          break;
      }
      return policyOptionalUnsigned;
    }

    /// <summary>
    /// Each setter replaces any earlier value, so the last call wins.
    /// </summary>
    public void SetSigningTime(DateTimeOffset signingTime) {
      _signingTimeAttribute = new SigningTimeAttribute(signingTime);
    }

    public void SetSigningTimeNow() {
      // Uses the local clock with its current offset.
      _signingTimeAttribute = new SigningTimeAttribute(System.DateTimeOffset.Now);
    }

    /// <summary>
    /// The defaults pass empty names and a null postal address straight to the attribute.
    /// </summary>
    public void SetSignerLocation(String countryName = "", string localityName = "", List<string> postalAddress = null) {
      _signerLocationAttribute = new SignerLocationAttribute(countryName, localityName, postalAddress);
    }

    public void SetCertificateValues(List<BravoCertificate> certs) {
      _certificateValuesAttribute = new CertificateValuesAttribute(certs);
    }

    public override byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate) {
      // Appends to SignedAttributes without clearing it, so call this once per instance. The order
      // is the must-signed attributes, then whichever optional ones were set.
      // Convert.FromBase64String throws FormatException if HashB64 is not valid Base64.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          SignedAttributes.Add(new Pelranex.ICPBravo.ades.cades.attributes.ContentType());
          SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
          SignedAttributes.Add(GenProperSigningCertificate(certificate));
          SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg,
              Convert.FromBase64String(HashB64), Url));
          if (_signingTimeAttribute != null)
            SignedAttributes.Add(_signingTimeAttribute);
          if (_signerLocationAttribute != null)
            SignedAttributes.Add(_signerLocationAttribute);
          break;
        case SignaturePurpose.CounterSignature:
          SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
          SignedAttributes.Add(new SigningCertificateAttribute(Certificate));
          SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg, Convert.FromBase64String(HashB64), Url));
          if (_signingTimeAttribute != null)
            SignedAttributes.Add(_signingTimeAttribute); if (_signerLocationAttribute != null)
              SignedAttributes.Add(_signerLocationAttribute);
          break;
      }
      return GetEncodedSignedAttributes();
    }

    public override byte[] GenUnsignedAttributes() {
      // Only a signature carries certificate-values, and only after SetCertificateValues.
      // Counter-signatures add nothing here even when it was set.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          if (_certificateValuesAttribute != null)
            UnsignedAttributes.Add(_certificateValuesAttribute);
          break;
        case SignaturePurpose.CounterSignature:
          break;
      }
      return GetEncodedUnsignedAttributes();
    }

    /// <summary>
    ///   The signing-certificate attribute of the current versions (v2.1 and v2.2): signing-certificate-v2.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificateV2;
    }

    /// <summary>
    /// Builds the v2 attribute to match GetProperSigningCertificate. Subclasses override both
    /// together.
    /// </summary>
    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateV2Attribute(certificate);
    }

    public override Policy RetrivePolicyByOid(String policyOid) {
      // This is an exact, case-sensitive match on the dotted OID. An unknown OID returns null, and
      // a null argument throws NullReferenceException. It covers all five versions, more than the
      // two GetProperVersion returns.
      if (policyOid.Equals(BravoOidBase.CadesADRBv10.Id))
        // retrieve v1.0 policy
        return new AdRBv10Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRBv11.Id))
        // retrieve v1.1 policy
        return new AdRBv11Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRBv20.Id))
        // retrieve v2.0 policy
        return new AdRBv20Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRBv21.Id))
        // retrieve v2.1 policy
        return new AdRBv21Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRBv22.Id))
        // retrieve v2.2 policy
        return new AdRBv22Policy();
      return null;
    }

  }
}
