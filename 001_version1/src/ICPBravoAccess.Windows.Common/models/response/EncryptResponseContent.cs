using System;

namespace ICPBravoAccess.Windows.Common.models.response
{
  /// <summary>
  /// Response content for encrypt request.
  /// </summary>
  public class EncryptResponseContent : ResponseContent
  {
    /// <summary>
    /// Encrypted data in base64.
    /// </summary>
    public string encryptedData { get; set; }
    
    /// <summary>
    /// Encrypt Response Content
    /// </summary>
    /// <param name="encryptedData">Encrypted data in bytes.</param>
    public EncryptResponseContent(byte[] encryptedData)
    {
      // Convert.ToBase64String throws on null input, so a failed encrypt must not reach here.
      this.encryptedData = Convert.ToBase64String(encryptedData);
    }
  }
}
