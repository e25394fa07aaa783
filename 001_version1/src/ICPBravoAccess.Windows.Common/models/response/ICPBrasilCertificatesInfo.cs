/*
 * Extends the certificate summary with ICP-Brasil fields. cpf and mediaType are always filled.
 * cnpj and respName (from GetResponsavelName) are filled only when IsCNPJ is true and otherwise
 * stay null, and certType becomes ICPBrasil.
 */
using Pelranex.ICPBravo.country.br.icpbrasil;

namespace ICPBravoAccess.Windows.Common.models.response
{
  public class ICPBrasilCertificatesInfo : CertificatesInfo
  {
    public string cpf { get; set; }

    public string cnpj { get; set; }

    public string mediaType { get; set; }

    public string respName { get; set; }

    public ICPBrasilCertificatesInfo(BrCertificate certificate) : base(certificate)
    {
      cpf = certificate.CPF;
      mediaType = certificate.CertificateType.ToString();


      if (certificate.IsCNPJ)
      {
        cnpj = certificate.CNPJ;
        respName = certificate.GetResponsavelName();
      }

      certType = CertificateType.ICPBrasil;
    }
  }
}
