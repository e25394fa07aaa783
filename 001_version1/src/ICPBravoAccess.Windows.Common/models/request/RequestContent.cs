using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  /// <summary>
  /// Abstract class for request content
  /// </summary>
  public abstract class RequestContent
  {
    /// <summary>
    /// Each request type lists its own field errors in the returned report.
    /// </summary>
    public abstract BravoValidationReport ValidateRequestContent();
  }
}
