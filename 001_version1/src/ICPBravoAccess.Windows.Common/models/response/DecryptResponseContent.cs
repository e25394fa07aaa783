using System;

namespace ICPBravoAccess.Windows.Common.models.response
{
  /// <summary>
  /// Response content sent via Decrypt request
  /// </summary>
  public class DecryptResponseContent: ResponseContent
  {
    public string decryptedData { get; set; }

    /// <summary>
    /// Response content for Decrypt request
    /// </summary>
    /// <param name="decryptedData">Decrypted data in bytes.</param>
    public DecryptResponseContent(byte[] decryptedData)
    {
      // Convert.ToBase64String throws on null input.
      this.decryptedData = Convert.ToBase64String(decryptedData);
    }
  }
}
