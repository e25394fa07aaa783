using System;
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models
{
  /// <summary>
  /// Json object to be sent via external application call.
  /// </summary>
  public  class RequestModel
  {
    public  string requestId { get; set; }
    
    public  string  internalId{ get; set; }

    public RequestCommands command { get; set; }
    
    public string  license{ get; set; }
    
    public string  domain{ get; set; }

    public string content { get; set; }
    
    /// <summary>
    /// For main app call (JS, SW). Browser blocks this parameter.
    /// </summary>
    public util.Browser browser { get; set; }

    
    /// <summary>
    /// Validates the Request object.
    /// <para>License can be null</para>
    /// </summary>
    public BravoValidationReport ValidateRequestModel()
    {
      // Collects every problem instead of stopping at the first: requestId and domain must be
      // present, and license, when given, must be Base64.
      BravoValidationReport report = new BravoValidationReport();
      
      if (string.IsNullOrEmpty(requestId))
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = util.Message.GetString("MissingRequestId");
        report.AddError(item);
      }

      try
      {
        //If license exists, checks its base64
        if (!string.IsNullOrEmpty(license))
        {
          // Decoded only to test the format; the bytes are discarded.
          Convert.FromBase64String(license);
        }
      }
      catch (Exception)
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = util.Message.GetString("InvalidLicenseb64");
        report.AddError(item);
      }

      if (string.IsNullOrEmpty(domain))
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = util.Message.GetString("MissingDomain");
        report.AddError(item);
      }
      return report;
    }
  }
}
