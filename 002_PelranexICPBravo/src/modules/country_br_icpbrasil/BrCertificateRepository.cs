using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.country.br.icpbrasil.certificates;
using Pelranex.ICPBravo.repository;

namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    /// <summary>
    ///     Implementation of the main certificate repository for Brazilian projects.
    /// </summary>
    public partial class BrCertificateRepository : BravoCertificateRepository
    {
        /// <summary>
        ///     Loads the Brazilian certificates from the repository folder.
        /// </summary>
        private BrCertificateRepository ()
        {
            LoadInterCertificates();
            LoadRootCertificates();
        }

    }
}
