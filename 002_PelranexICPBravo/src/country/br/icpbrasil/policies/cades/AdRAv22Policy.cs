using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy version 2.2.
    /// 
    /// <para>You should use this policy only when certificate is compatible with the latest policy and applicable.</para>
    /// <para>More info specification section 3.8:</para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAv22Policy : AdRAPolicy
    {
        /// <summary>
        /// HashB64 is the Base64 SHA-256 digest expected for the document at Url: 44 characters
        /// give 32 bytes. NotAfter equals the one in AdRAv21Policy; the date strings must match
        /// DateTimeFormat.
        /// </summary>
        public AdRAv22Policy()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_2.der";
            policyOid = BravoOidBase.CadesADRAv22;
            HashB64 = "kHqxIIaVX3IB3V3JY25tEYAPCPt/zR5k237dCh5rG6k=";
            HashAlg = BravoOidBase.Sha256;

            NotBefore = DateTimeOffset.ParseExact("20120921000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
        }

        /// <summary>
        /// Keep in step with GenProperSigningCertificate, which builds the matching attribute.
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            return BravoOidBase.SigningCertificateV2;
        }

        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateV2Attribute(certificate);
        }

    }
}
