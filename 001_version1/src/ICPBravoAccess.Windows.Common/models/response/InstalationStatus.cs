/*
 * Install state from check; numbers explicit, with 1 and 2 undefined.
 */
namespace ICPBravoAccess.Windows.Common.models.response
{
    public enum InstalationStatus
    {
        NONE = 0,
        NATIVE_OUTDATED = 3,
        JS_OUTDATED = 4,
        INSTALLED = 5
    }
}
