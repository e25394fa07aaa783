using System;
using Pelranex.ICPBravo.cert;

namespace ICPBravoAccess.Windows.Common.models.response
{
  /// <summary>
  /// Response content sent via request.
  /// </summary>
  public class CertificateResponseContent : ResponseContent
  {
    /// <summary>
    /// Certificate .CER file in base 64.
    /// </summary>
    public string certificate { get; set; }
    
    /// <summary>
    /// Response content sent via request.
    /// </summary>
    /// <param name="certBytes">Certificate .CER file in bytes.</param>
    public CertificateResponseContent(byte[] certBytes)
    {
      // Convert.ToBase64String throws on null, so certBytes must not be null.
      certificate = Convert.ToBase64String(certBytes);
    }
  }
}
