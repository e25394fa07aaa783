using System;

namespace ICPBravoAccess.Windows.Common.models.response
{
  /// <summary>
  /// Response content for signature request.
  /// </summary> 
  internal class SignatureResponseContent : ResponseContent
  {
    #region parameters
    public string signature { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Signature Response Content.
    /// </summary>
    public SignatureResponseContent(string value)
    {
      signature = value;
    }
    
    /// <summary>
    /// The string overload stores value as given; this one Base64-encodes the bytes.
    /// </summary>
    public SignatureResponseContent(byte[] value)
    {
      signature = Convert.ToBase64String(value);
    }
    #endregion
    
  }
}
