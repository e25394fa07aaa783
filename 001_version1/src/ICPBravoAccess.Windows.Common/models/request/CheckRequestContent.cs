using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  public class CheckRequestContent : RequestContent
  {
    /// <summary>
    /// Indica a minima versão do IE com suporte ao App
    /// </summary>
    public string ieMinSupportedVersion { set; get; }
    
    /// <summary>
    /// Indica a versão ICP Bravo Access JS utilizada pelo cliente
    /// </summary>
    public string jsClientVersion { set; get; }

    /// <summary>
    /// Always returns an empty report; both version fields may be null.
    /// </summary>
    public override BravoValidationReport ValidateRequestContent()
    { 
      return new BravoValidationReport();
    }
  }
}
