namespace ICPBravoAccess.Windows.Common.core
{
  /// <summary>
  /// Output of TryExport: both fields are filled together.
  /// </summary>
  public class ExportableCertificateData
  {
    /// <summary>
    /// Certificado encoded em BASE64
    /// </summary>
    public string certificate { get; set; }

    /// <summary>
    /// String XML representando a chave privada
    /// </summary>
    public  string key { get; set; } 
  }
}
