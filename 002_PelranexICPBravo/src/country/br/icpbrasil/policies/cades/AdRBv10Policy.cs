using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  ///   AD-RB (Assinatura Digital - Requisitos de Base) is the least requisite ICP-Brasil
  ///   Common Use digital signature policy, that defines one simple view of basic attributes and rules that
  ///   should validate a Digital Signature.
  /// </summary>
  public class AdRBv10Policy : AdRBPolicy {
    /// <summary>
    /// Overriding both signing-certificate members together keeps GetMustSigned listing the same v1
    /// attribute that GenSignedAttributes builds.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificate;
    }

    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateAttribute(Certificate);
    }

    /// <summary>
    /// HashB64 is the SHA-1 digest paired with HashAlg. A bad date string makes ParseExact throw
    /// FormatException.
    /// </summary>
    public AdRBv10Policy() {
      Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB.der";
      policyOid = BravoOidBase.CadesADRBv10;
      HashB64 = "INZ4kyVRO7yMKWJOH0C2GBPsXOc=";
      HashAlg = BravoOidBase.Sha1;
      NotBefore = System.DateTimeOffset.ParseExact("20081031000000Z", DateTimeFormat, FormatProvider);
      NotAfter = System.DateTimeOffset.ParseExact("20141231000000Z", DateTimeFormat, FormatProvider);
    }

  }
}
