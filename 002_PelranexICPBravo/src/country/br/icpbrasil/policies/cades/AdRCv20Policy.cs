using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;
using System;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  /// AD-RC (Assinatura Digital - Requisitos de Completude) policy defines the set of ICP-Brasil requisite digital
  /// signature in a way that it also includes all the requisite data to perform a full validation of the
  /// certificate, but has the same applicability of AD-RB.
  /// The "C" letter of AD-RC stands for Complete, as it encloses all certificate references in up to two levels
  /// (chain depth). Revocation refs of all certificates are also provided in the signature. In this sense,
  /// creating a AD-RC signature of a signed document makes easier and less costly (in terms of input/output
  /// file access) to verify the signatures of that document.
  /// It was last updated by the ICP-Brasil community on December 26th, 2011
  /// </summary>
  public class AdRCv20Policy : AdRCPolicy {
    /// <summary>
    /// Must stay paired with GenProperSigningCertificate, which builds the attribute for the OID
    /// returned here.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificate;
    }

    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateAttribute(Certificate);
    }

    public AdRCv20Policy() {
      Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_0.der";
      policyOid = BravoOidBase.CadesADRCv20;
      // 44 Base64 characters with one pad decode to 32 bytes, the SHA-256 digest size that HashAlg
      // declares.
      HashB64 = "3vvmOx72I0bFhwdMlSB6H7w2sagKZyRkv9ZkpZO9+Gs=";
      HashAlg = BravoOidBase.Sha256;
      // ParseExact throws FormatException during construction if either string stops matching
      // DateTimeFormat.
      NotBefore = System.DateTimeOffset.ParseExact("20111226000000Z", DateTimeFormat, FormatProvider);
      NotAfter = System.DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
    }
  }
}
