/*
 * Response payload reporting whether a certificate removal succeeded, for example the bool
 * returned by Api.RemoveCertificate.
 */
using Newtonsoft.Json;

namespace ICPBravoAccess.Windows.Common.models.response
{
  public class RemoveResponseContent : ResponseContent
  {
    public bool removed { get; set; }

    public RemoveResponseContent(bool isRemoved)
    {
      removed = isRemoved;
    }
  }
}
