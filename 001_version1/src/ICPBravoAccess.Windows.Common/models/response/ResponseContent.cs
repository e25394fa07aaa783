namespace ICPBravoAccess.Windows.Common.models.response
{
  /// <summary>
  /// Abstract class for response content
  /// </summary>
  public abstract class ResponseContent
  {

  }
}
