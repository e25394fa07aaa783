using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  ///   AD-RB (Assinatura Digital - Requisitos de Base) is the least requisite ICP-Brasil
  ///   Common Use digital signature policy, that defines one simple view of basic attributes and rules that
  ///   should validate a Digital Signature. It was last updated by the ICP-Brasil
  ///   community on April 27th, 2016.
  /// </summary>
  public class AdRBv22Policy : AdRBPolicy {
    /// <summary>
    /// Keep paired with GenProperSigningCertificate; a mismatch would declare one certificate
    /// attribute OID but attach another.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificateV2;
    }

    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateV2Attribute(certificate);
    }

    public AdRBv22Policy() {
      Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_2.der";
      policyOid = BravoOidBase.CadesADRBv22;
      // Pairs with HashAlg below: 44 Base64 characters decode to the 32 bytes of a SHA-256 digest.
      HashB64 = "D2+ixigZgXFslceYmQOYRFI7HGHCyWIonNrHgR/u4p4=";
      HashAlg = BravoOidBase.Sha256;
      // Both bounds use the same exact format; a malformed literal makes construction itself
      // throw.
      NotBefore = System.DateTimeOffset.ParseExact("20160427000000Z", DateTimeFormat, FormatProvider);
      NotAfter = System.DateTimeOffset.ParseExact("20290302000000Z", DateTimeFormat, FormatProvider);
    }

  }
}
