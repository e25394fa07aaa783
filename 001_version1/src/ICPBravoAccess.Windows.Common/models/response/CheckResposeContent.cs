/*
 * Response payload for the installation check: the app version string and an InstalationStatus,
 * such as the values returned by Api.CheckIE and Api.CheckDefault. The parameterless constructor
 * leaves both at their defaults.
 */
namespace ICPBravoAccess.Windows.Common.models.response
{
  public class CheckResposeContent : ResponseContent
  {
    public string appVersion { get; set; }

    /// <summary>
    /// Informa o status de instalação do Bravo Access
    /// </summary>
    public InstalationStatus instalationStatus { get; set; }

    public CheckResposeContent()
    {
      
    }
    
    public CheckResposeContent(string version)
    {
      appVersion = version;
    }
    
    public CheckResposeContent(string version, InstalationStatus status)
    {
      appVersion = version;
      instalationStatus = status;
    }
  }
}
