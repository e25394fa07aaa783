/*
 * Request payload for exporting a certificate with its private key. Validation reports one
 * "Thumbprint" error for a null or empty thumbprint, and Api.TryExport uses this thumbprint for
 * its lookup.
 */
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  public class TryExportRequestContent : RequestContent
  {
    #region parameters

    public string thumbprint { set; get;}
    
    #endregion

    #region Methods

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
    #endregion
  }
}
