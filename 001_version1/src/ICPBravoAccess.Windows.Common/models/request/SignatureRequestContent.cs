/*
 * Request payload for signing: a certificate thumbprint, the data to sign as base64, and an
 * optional signature algorithm name. Validation collects every error instead of stopping at the
 * first, so a request missing both fields gets two items.
 */
using System;
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  internal class SignatureRequestContent : RequestContent
  {
    #region parameters

    public string thumbprint {  get; set; }
    public string toSign { set; get; }
    public string signatureAlgorithm { get; set; }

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

      // An empty toSign and one that fails base64 decoding both produce the same "ToSign" error.
      // The decoded bytes are discarded, so this is only a format check, and signatureAlgorithm is
      // not checked here at all.
      try
      {
        if (string.IsNullOrEmpty(toSign))
        {
          BravoValidationItem item = new BravoValidationItem();
          item.Message = "ToSign";
          report.AddError(item);
        }
        else
        {
          Convert.FromBase64String(toSign);
        }
      }
      catch (Exception)
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = "ToSign";
        report.AddError(item);
      }

      //Atualmente não há validação de algoritmo de assinatura.
      return report;
    }

    #endregion
  }
}
