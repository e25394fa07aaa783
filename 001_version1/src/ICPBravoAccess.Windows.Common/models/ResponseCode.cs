/*
 * Response outcome; Controller only sets Error or Success, Error being zero.
 */
namespace ICPBravoAccess.Windows.Common.models
{
    public enum ResponseCode
    {
        Error,
        Success,
        Unknown
    }
}
