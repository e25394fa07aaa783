using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy version 1.1 and depricated since 20/01/2012.
    /// 
    /// <para>Applicable only until <see cref="DateTimeOffset"/>.2012, after that please url the proper version.</para>
    /// <para>More info specification section 3.4:</para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAv11Policy : AdRAPolicy
    {
        /// <summary>
        /// HashB64 must stay the Base64 policy digest computed with HashAlg, SHA-1 here. ParseExact
        /// throws FormatException at construction if either validity string stops matching
        /// DateTimeFormat.
        /// </summary>
        public AdRAv11Policy ()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v1_1.der";
            policyOid = BravoOidBase.CadesADRAv11;
            HashB64 = "ZKz9wqYT1ZqkmxnKk/uxeAhvH38=";
            HashAlg = BravoOidBase.Sha1;

            NotBefore = DateTimeOffset.ParseExact("20111226000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20141231000000Z", DateTimeFormat, FormatProvider);
        }

        /// <summary>
        /// Reports signing-certificate (v1), keeping it paired with the attribute built below.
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
