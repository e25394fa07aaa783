/*
 * Serializable summary of one certificate for a listing response. The constructor copies subject,
 * issuer, validity dates and thumbprint, sets isValid from the certificate's own IsValid check,
 * and marks the type Unknown, which ICPBrasilCertificatesInfo replaces. isExportable is not set
 * here, so it stays false.
 */
using System;
using Pelranex.ICPBravo.cert;

namespace ICPBravoAccess.Windows.Common.models.response
{
  public class CertificatesInfo
  {
    public CertificateType certType { get; set; }

    public string subjectName { get; set; }

    public DateTimeOffset notAfter { get; set; }

    public DateTimeOffset notBefore { get; set; }

    public string thumbprint { get; set; }

    public string issuerName { get; set; }

    public bool isValid { get; set; }

    /// <summary>
    /// True se o certificado for exportável
    /// </summary>
    public bool isExportable { get; set; }

    public CertificatesInfo(BravoCertificate certificate)
    {
      subjectName = certificate.SubjectName;
      notAfter = certificate.NotAfter;
      notBefore = certificate.NotBefore;
      thumbprint = certificate.Thumbprint;
      issuerName = certificate.IssuerName;
      isValid = certificate.IsValid().IsValid;
      certType = CertificateType.Unknown;
    }
  }
}
