using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades {
  /// <summary>
  ///   AD-RB (Assinatura Digital - Requisitos de Base) is the least requisite ICP-Brasil
  ///   Common Use digital signature policy, that defines one simple view of basic attributes and rules that
  ///   should validate a Digital Signature. It was last updated by the ICP-Brasil
  ///   community on December 26th, 2011.
  /// </summary>
  public class AdRBv11Policy : AdRBPolicy {
    /// <summary>
    /// Version 1.x uses signing-certificate (v1). The OID and the builder below change together.
    /// </summary>
    public override BravoOid GetProperSigningCertificate() {
      return BravoOidBase.SigningCertificate;
    }

    public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate) {
      return new SigningCertificateAttribute(Certificate);
    }

    /// <summary>
    /// HashB64 and HashAlg form one pair. A malformed validity string throws FormatException during
    /// construction.
    /// </summary>
    public AdRBv11Policy() {
      Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v1_1.der";
      policyOid = BravoOidBase.CadesADRBv11;
      HashB64 = "OX5uqFDHisROfzhy2zae3+y1DmM=";
      HashAlg = BravoOidBase.Sha1;
      NotBefore = System.DateTimeOffset.ParseExact("20111226000000Z", DateTimeFormat, FormatProvider);
      NotAfter = System.DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
    }
  }
}
