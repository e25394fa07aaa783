using System;
using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  /// Return a proper implementation of the AdRCv1/v2 policies. These are Common Use policies, according to ICP-Brasil
  /// Official Documentation, and can be used in any kind of CMS-based signature, like CMS (CAdES), S/MIME  and PDF.
  /// Unlike mandatory use policies, the properties of Common Use  Policies can be extended or modified,
  /// that's why they work as templates, as you can see in the code below.
  /// The decision of the proper implementation is done by the type of the certificate received by
  /// GetProperVersion. You can verify how the code made the decision by reading the code below.
  /// </summary>
  public class AdRCPolicy : ICPBrasilPolicy {

    /// <summary>
    /// Null until set, and GenSignedAttributes adds each one only when present. Unlike AD-RB, there
    /// is no certificate-values setter.
    /// </summary>
    SignerLocationAttribute _signerLocationAttribute;
    SigningTimeAttribute _signingTimeAttribute;

    /// <summary>
    ///   Returns the AD-RC policy version that can be used with the given certificate.
    /// </summary>
    /// <param name="certificate">The signer's certificate.</param>
    /// <returns>The matching AD-RC policy.</returns>
    /// <exception cref="System.NotSupportedException">No AD-RC version fits the certificate.</exception>
    public static AdRCPolicy GetProperVersion(BravoCertificate certificate) {
      // RSA-SHA256 with 2048+ bits gives v2.1, and RSA-SHA1 with 1024+ bits gives v1.0. For
      // example, RSA-SHA1 with a 512-bit key throws NotSupportedException. Other versions are
      // reachable only through RetrivePolicyByOid.
      var signatureAlgorithm = certificate.SignatureAlgorithm;
      int keyLenght = certificate.KeyLenght;
      if (signatureAlgorithm == BravoOidBase.RsaWithSha256Encryption && keyLenght >= 2048)
        // return policy v2.1
        return new AdRCv21Policy();
      if (signatureAlgorithm == BravoOidBase.RsaWithSha1Encryption && keyLenght >= 1024)
        // return policy v1.0
        return new AdRCv10Policy();
      // nothing found
      throw new NotSupportedException("Não há nenhuma versão da política AD-RC que pode ser usada " +
          "com o certificado especificado.");
    }


    public override List<BravoOid> GetMustSigned() {
      var mustSigned = new List<BravoOid>();
      // As in AD-RB, signatures use the virtual signing-certificate OID and counter-signatures use
      // the fixed v1 OID. Any other Purpose yields an empty list.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          mustSigned.Add(BravoOidBase.ContentType);
          mustSigned.Add(BravoOidBase.MessageDigest);
          mustSigned.Add(GetProperSigningCertificate());
          mustSigned.Add(BravoOidBase.SignaturePolicyIdentifier);
          break;
        case SignaturePurpose.CounterSignature:
          mustSigned.Add(BravoOidBase.MessageDigest);
          mustSigned.Add(BravoOidBase.SigningCertificate);
          mustSigned.Add(BravoOidBase.SignaturePolicyIdentifier);
          break;
      }
      return mustSigned;
    }

    public override List<BravoOid> GetOptionalSigned() {
      var optionalSigned = new List<BravoOid>();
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
      var mustUnsigned = new List<BravoOid>();
      // These mandatory timestamps, complete references and values are what set AD-RC apart from
      // AD-RB. Both purposes require all six.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          mustUnsigned.Add(BravoOidBase.SignatureTimestampToken);
          mustUnsigned.Add(BravoOidBase.CompleteCertificateRefs);
          mustUnsigned.Add(BravoOidBase.CompleteRevocationRefs);
          mustUnsigned.Add(BravoOidBase.SigAndRefsTimeStamp);
          mustUnsigned.Add(BravoOidBase.CertificateValues);
          mustUnsigned.Add(BravoOidBase.RevocationValues);
          break;
        case SignaturePurpose.CounterSignature:
          mustUnsigned.Add(BravoOidBase.SignatureTimestampToken);
          mustUnsigned.Add(BravoOidBase.CompleteCertificateRefs);
          mustUnsigned.Add(BravoOidBase.CompleteRevocationRefs);
          mustUnsigned.Add(BravoOidBase.SigAndRefsTimeStamp);
          mustUnsigned.Add(BravoOidBase.CertificateValues);
          mustUnsigned.Add(BravoOidBase.RevocationValues);
          break;
      }
      return mustUnsigned;
    }

    public override List<BravoOid> GetOptionalUnsigned() {
      var policyOptionalUnsigned = new List<BravoOid>();
      // Certificate and revocation values are mandatory here, so only counter-signature and the
      // attribute refs stay optional.
      switch (Purpose) {
        case SignaturePurpose.Signature:
          policyOptionalUnsigned.Add(BravoOidBase.CounterSignature);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeRevocationRefs);
          break;
        case SignaturePurpose.CounterSignature:
          policyOptionalUnsigned.Add(BravoOidBase.CounterSignature);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeCertificateRefs);
          policyOptionalUnsigned.Add(BravoOidBase.AttributeRevocationRefs);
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

    /// <summary>
    /// Uses the local clock with its current offset.
    /// </summary>
    public void SetSigningTimeNow() {
      _signingTimeAttribute = new SigningTimeAttribute(System.DateTimeOffset.Now);
    }

    public void SetSignerLocation(String countryName = "", string localityName = "", List<string> postalAddress = null) {
      _signerLocationAttribute = new SignerLocationAttribute(countryName, localityName, postalAddress);
    }

    public override byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate) {
      // Appends to SignedAttributes without clearing it, so call this once per instance. Invalid
      // Base64 in HashB64 throws FormatException.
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
            SignedAttributes.Add(_signingTimeAttribute);
          if (_signerLocationAttribute != null)
            SignedAttributes.Add(_signerLocationAttribute);
          break;
      }
      return GetEncodedSignedAttributes();
    }

    /// <summary>
    /// Adds nothing itself. The must-unsigned attributes above appear only if they are already in
    /// UnsignedAttributes before this call.
    /// </summary>
    public override byte[] GenUnsignedAttributes() {
      return GetEncodedUnsignedAttributes();
    }

    /// <summary>
    ///   The signing-certificate attribute of the current version (v2.1): signing-certificate-v2.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificateV2;
    }

    /// <summary>
    /// The v2 attribute matches GetProperSigningCertificate, and subclasses override both together.
    /// </summary>
    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateV2Attribute(certificate);
    }

    public override Policy RetrivePolicyByOid(String policyOid) {
      // This is an exact string match covering v1.0 through v2.1. An unknown OID returns null, and
      // a null argument throws NullReferenceException.
      if (policyOid.Equals(BravoOidBase.CadesADRCv10.Id))
        // retrieve v1.0 policy
        return new AdRCv10Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRCv11.Id))
        // retrieve v1.1 policy
        return new AdRCv11Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRCv20.Id))
        // retrieve v2.0 policy
        return new AdRCv20Policy();
      if (policyOid.Equals(BravoOidBase.CadesADRCv21.Id))
        // retrieve v2.1 policy
        return new AdRCv21Policy();
      return null;
    }
  }
}
