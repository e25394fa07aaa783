/*
 * Request payload for removing a certificate. Validation adds a single error, with "Thumbprint" as
 * its message, when the thumbprint is null or empty, and otherwise returns an empty report.
 */
using Newtonsoft.Json;
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  public class RemoveRequestContent : RequestContent
  {
    public string thumbprint { get; set; }

    public override BravoValidationReport ValidateRequestContent()
    {
      BravoValidationReport report = new BravoValidationReport();

      if (string.IsNullOrEmpty(thumbprint))
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = "Thumbprint";
        report.AddError(item);
      }

      return report;
    }
  }
}
