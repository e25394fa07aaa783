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
    /// <remarks>Versão 2.0</remarks>
    public class AdRVv20Policy : AdRVPolicy
    {
        /// <summary>
        /// Gera o atributo signing-certificate hash
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            // Even with a SHA-256 policy hash, this version still asks for the version-1
            // signing-certificate OID.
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
        public AdRVv20Policy()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_0.der";
            policyOid = BravoOidBase.CadesADRVv20;
            // HashAlg below is SHA-256, so this digest is 32 bytes, written as 44 base64
            // characters. Changing one of the two without the other breaks the policy-hash match.
            HashB64 = "LYoE7hts/wDJHP2yO5SsDL0Lx9k7IpYaDoeahDOuNrg=";
            HashAlg = BravoOidBase.Sha256;
            // Parsed with DateTimeFormat, like the other versions; the window is independent of
            // the hash algorithm.
            NotBefore = DateTimeOffset.ParseExact("20111226000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
        }
    }
}
