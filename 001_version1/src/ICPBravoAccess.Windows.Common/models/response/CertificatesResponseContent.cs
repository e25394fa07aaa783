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
      using (var enumerator = certDictionary.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          //O certificado é um certificado do ICP Brasil
          if (enumerator.Current.Value is BrCertificate)
          {
            certificates.Add((CertificatesInfo) new ICPBrasilCertificatesInfo(enumerator.Current.Value as BrCertificate));
          }
          else
          {
            certificates.Add(new CertificatesInfo(enumerator.Current.Value));
          }
        }
      }
    }
  }
}
