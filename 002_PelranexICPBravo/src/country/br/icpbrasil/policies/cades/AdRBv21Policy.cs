using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  ///   AD-RB (Assinatura Digital - Requisitos de Base) is the least requisite ICP-Brasil
  ///   Common Use digital signature policy, that defines one simple view of basic attributes and rules that
  ///   should validate a Digital Signature. It was last updated by the ICP-Brasil
  ///   community on March 7th, 2012.
  /// </summary>
  public class AdRBv21Policy : AdRBPolicy {
    /// <summary>
    /// Must match the attribute GenProperSigningCertificate builds, so validators look for the OID
    /// that is actually attached.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificateV2;
    }

    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateV2Attribute(certificate);
    }

    public AdRBv21Policy() {
      Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_1.der";
      policyOid = BravoOidBase.CadesADRBv21;
      // A 32-byte SHA-256 digest is 44 Base64 characters with one '='; recompute this value
      // whenever HashAlg changes.
      HashB64 = "3VfJikMTvBOYzmVD04AkWJV89xauMpTsTYwmJRKR5sE=";
      HashAlg = BravoOidBase.Sha256;
      // ParseExact throws in the constructor if this literal stops matching DateTimeFormat.
      NotBefore = System.DateTimeOffset.ParseExact("20120307000000Z", DateTimeFormat, FormatProvider);
      NotAfter = System.DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
    }
  }
}
