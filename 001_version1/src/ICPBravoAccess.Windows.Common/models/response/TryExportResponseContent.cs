using ICPBravoAccess.Windows.Common.core;

namespace ICPBravoAccess.Windows.Common.models.response
{
  internal class TryExportResponseContent : ResponseContent
  {
    #region parameters
    
    /// <summary>
    /// Certificado e chave privada em XML, caso seja exportável.
    /// </summary>
    public ExportableCertificateData exportable;

    #endregion

    /// <summary>
    /// exportable is null when the certificate has no exportable private key.
    /// </summary>
    public TryExportResponseContent(ExportableCertificateData exportableCertificateData)
    {
      exportable = exportableCertificateData;
    }

    
  }
}
