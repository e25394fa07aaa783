using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy version 1.2.
    /// 
    /// <para>You should use this policy version only when certificate is not compatible with the latest policy.</para>
    /// <para>More info specification section 3.5:</para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAv12Policy : AdRAPolicy
    {
        /// <summary>
        /// HashB64 and HashAlg form one pair and change together. A malformed NotBefore or NotAfter
        /// string makes this constructor throw FormatException.
        /// </summary>
        public AdRAv12Policy ()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v1_2.der";
            policyOid = BravoOidBase.CadesADRAv12;
            HashB64 = "70JzkotjFOLE5zGbJv3w7/r+V6A=";
            HashAlg = BravoOidBase.Sha1;

            NotBefore = DateTimeOffset.ParseExact("20120921000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20150101000000Z", DateTimeFormat, FormatProvider);
        }

        /// <summary>
        /// This OID and the attribute built below must name the same signing-certificate form.
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            return BravoOidBase.SigningCertificate;
        }

        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateAttribute(Certificate);
        }
    }
}
