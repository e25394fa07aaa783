/*
 * Generic response payload that carries a single string in its data field.
 */
namespace ICPBravoAccess.Windows.Common.models.response
{
  public class DefaultResponseContent : ResponseContent
  {
    public string data { get; set; }

    public DefaultResponseContent(string data)
    {
      this.data = data;
    }
  }
}
