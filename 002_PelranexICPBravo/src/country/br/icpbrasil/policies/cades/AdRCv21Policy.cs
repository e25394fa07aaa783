using System;
using Pelranex.ICPBravo.cert.algorithms;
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
    /// <remarks>Versão 2.1</remarks>
    public class AdRCv21Policy : AdRCPolicy
    {
        /// <summary>
        /// Gera o atributo signing-certificate hash
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            // Must name the same attribute that GenProperSigningCertificate builds.
            return BravoOidBase.SigningCertificateV2;
        }

        /// <summary>
        /// Gera os atributos signed properties
        /// </summary>
        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateV2Attribute(certificate);
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public AdRCv21Policy()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_1.der";
            policyOid = BravoOidBase.CadesADRCv21;
            HashB64 = "DDGA3NxARBNBXbw+Opka5tBueb4r/IWz0cNOkMHykrw=";
            // HashAlg names the algorithm behind HashB64. A SHA-256 digest is 32 bytes, which
            // Base64 writes as 44 characters ending in one "=".
            HashAlg = BravoOidBase.Sha256;
            // ParseExact throws FormatException if a literal does not match DateTimeFormat, so a
            // malformed bound makes this constructor fail.
            NotBefore = DateTimeOffset.ParseExact("20120307000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
        }
    }
}
