/*
 * Request payload for listing certificates; reload is carried as data only, and validation always
 * returns an empty report.
 */
using Pelranex.ICPBravo.util.validation;


namespace ICPBravoAccess.Windows.Common.models.request
{
  public class CertificatesRequestContent : RequestContent
  {    
    public bool reload { set; get; }
    
    public override BravoValidationReport ValidateRequestContent()
    {
      return new BravoValidationReport();
    }
  }
}
