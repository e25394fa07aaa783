/*
 * Builds the listing response from the thumbprint-keyed dictionary produced by
 * Api.GetCertificates. Values that are BrCertificate instances become ICPBrasilCertificatesInfo
 * with the extra identity fields; all others become plain CertificatesInfo. The list follows the
 * order in which the dictionary enumerates its values.
 */
using System.Collections.Generic;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.country.br.icpbrasil;

namespace ICPBravoAccess.Windows.Common.models.response
{
  internal class CertificatesResponseContent : ResponseContent
  {
    public List<CertificatesInfo> certificates { get; set; }

    public CertificatesResponseContent(Dictionary<string, BravoCertificate> certDictionary)
    {
      certificates = new List<CertificatesInfo>();
      foreach (BravoCertificate certificate in certDictionary.Values)
      {
        //O certificado é um certificado do ICP Brasil
        if (certificate is BrCertificate)
        {
          certificates.Add(new ICPBrasilCertificatesInfo(certificate as BrCertificate));
        }
        else
        {
          certificates.Add(new CertificatesInfo(certificate));
        }
      }
    }
  }
}
