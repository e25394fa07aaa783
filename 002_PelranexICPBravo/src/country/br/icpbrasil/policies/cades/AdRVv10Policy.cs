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
    /// <remarks>Versão 1.0</remarks>
    public class AdRVv10Policy : AdRVPolicy
    {
        /// <summary>
        /// Gera o atributo signing-certificate hash
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            // Returns the version-1 signing-certificate OID, not the V2 one that the PAdES
            // policies ask for.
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
        public AdRVv10Policy()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV.der";
            policyOid = BravoOidBase.CadesADRVv10;
            // The policy hash is kept as base64 and decoded when the policy-identifier attribute
            // is built. It must be a SHA-1 digest to match HashAlg: 20 bytes, 28 base64
            // characters.
            HashB64 = "Z9dhA+5L64UDcT90rdRdQWk2J2U=";
            HashAlg = BravoOidBase.Sha1;
            // Both bounds go through ParseExact with the shared DateTimeFormat, so a new value
            // must keep that exact pattern or construction throws FormatException.
            NotBefore = DateTimeOffset.ParseExact("20081031000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20141231000000Z", DateTimeFormat, FormatProvider);
        }
    }
}
