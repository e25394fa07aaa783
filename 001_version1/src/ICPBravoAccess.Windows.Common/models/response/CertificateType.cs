/*
 * Certificate classification, either ICP-Brasil or Unknown, the zero default.
 */
namespace ICPBravoAccess.Windows.Common.models.response
{
    public enum CertificateType
    {
        Unknown,
        ICPBrasil
    }
}
