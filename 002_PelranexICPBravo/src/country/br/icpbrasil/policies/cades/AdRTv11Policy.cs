using System;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Uma política de assinatura padrão de arquivo das assinaturas qualificadas ICP-Brasil.
    /// </summary>
    /// <remarks>Versão 1.1</remarks>
    public class AdRTv11Policy : AdRTPolicy
    {
        /// <summary>
        /// Gera o atributo signing-certificate hash
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            // This overrides the base choice of signing-certificate-v2. For this version, both the
            // must-signed list and the generated attribute use the first signing-certificate form.
            return BravoOidBase.SigningCertificate;
        }

        /// <summary>
        /// Gera os atributos signed properties
        /// </summary>
        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateAttribute(Certificate);
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public AdRTv11Policy()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v1_1.der";
            policyOid = BravoOidBase.CadesADRTv11;
            // 28 Base64 characters with one pad decode to 20 bytes, which matches the SHA-1
            // HashAlg.
            HashB64 = "ZM2zxzfWEhWIPNvI4f3TRxunRMc=";
            HashAlg = BravoOidBase.Sha1;
            NotBefore = DateTimeOffset.ParseExact("20111226000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20141231000000Z", DateTimeFormat, FormatProvider);
        }
    }
}
