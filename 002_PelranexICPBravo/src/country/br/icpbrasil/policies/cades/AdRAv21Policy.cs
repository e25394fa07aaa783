using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy version 2.1.
    /// 
    /// <para>You should use this policy version only when certificate is not compatible with the latest policy.</para>
    /// <para>More info specification section 3.7:</para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAv21Policy : AdRAPolicy
    {
        /// <summary>
        /// HashB64 is the Base64 SHA-256 digest expected for the document at Url: 44 characters
        /// decode to 32 bytes. The date strings must match DateTimeFormat, or ParseExact throws
        /// FormatException.
        /// </summary>
        public AdRAv21Policy ()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_1.der";
            policyOid = BravoOidBase.CadesADRAv21;
            HashB64 = "ckqFf5cZ2oOhb/HFmexZ74qxUozy1Ugx9HbhqTpt0/8=";
            HashAlg = BravoOidBase.Sha256;

            NotBefore = DateTimeOffset.ParseExact("20120307000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20230621000000Z", DateTimeFormat, FormatProvider);
        }

        /// <summary>
        /// Must name the same attribute that GenProperSigningCertificate builds, or the two will
        /// disagree.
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
