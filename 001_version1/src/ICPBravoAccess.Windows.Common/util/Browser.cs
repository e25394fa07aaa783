/*
 * Request browser; Default, the zero value, means none named.
 */
namespace ICPBravoAccess.Windows.Common.util
{
    public enum Browser
    {
        Default,
        IE,
        Chrome,
        Firefox
    }
}
