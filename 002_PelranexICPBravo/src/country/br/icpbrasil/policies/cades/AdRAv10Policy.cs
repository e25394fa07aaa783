using System;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Policy for ICP-Brazil AD-RA policy version 1.0 and depricated since 20/01/2012.
    /// 
    /// <para>Applicable only until <see cref="DateTimeOffset"/>.2012, after that please url the proper version.</para>
    /// <para>More info specification section 3.3:</para>
    /// <see cref="ICPBrasilPolicy"/>
    /// </summary>
    public class AdRAv10Policy : AdRAPolicy
    {
        /// <summary>
        /// HashB64 is the policy document's digest under HashAlg, so the two change together.
        /// ParseExact throws FormatException here if a validity string stops matching
        /// DateTimeFormat.
        /// </summary>
        public AdRAv10Policy ()
        {
            Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA.der";
            policyOid = BravoOidBase.CadesADRAv10;
            HashB64 = "i7Kyyh3tiAudJxhmK+ZjcVIPmc8=";
            HashAlg = BravoOidBase.Sha1;

            NotBefore = DateTimeOffset.ParseExact("20081031000000Z", DateTimeFormat, FormatProvider);
            NotAfter = DateTimeOffset.ParseExact("20141231000000Z", DateTimeFormat, FormatProvider);
        }

        /// <summary>
        /// Version 1.x uses signing-certificate (v1), the same attribute built below.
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
