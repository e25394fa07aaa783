/*
 * Names the commands a request may carry; Controller handles all but authorize.
 */
namespace ICPBravoAccess.Windows.Common.models
{
    public enum RequestCommands
    {
        certificate,
        certificates,
        sign,
        remove,
        check,
        tryExport,
        authorize,
        decrypt,
        encrypt
    }
}
