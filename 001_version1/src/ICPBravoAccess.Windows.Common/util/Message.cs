/*
 * Looks up localized message strings by resource key in the embedded Messages resources for the
 * current UI culture; an unknown key yields null.
 */
using System.Resources;

namespace ICPBravoAccess.Windows.Common.util
{
  public class Message
  {
    public static string GetString(string str)
    {
      return rm.GetString(str);
    }

    static ResourceManager rm = new ResourceManager("ICPBravoAccess.Windows.Common.resources.internationalization.Messages", typeof (Message).Assembly);
  }
}
