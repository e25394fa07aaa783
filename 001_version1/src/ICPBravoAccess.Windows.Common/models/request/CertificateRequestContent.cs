/*
 * Request payload that names one certificate by thumbprint. Validation only rejects a null or
 * empty thumbprint, adding one error whose message is the field name "Thumbprint" rather than a
 * localized text.
 */
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  internal class CertificateRequestContent : RequestContent
  {
    #region parameters

    public string thumbprint { get; set; }

    #endregion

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
