using System.IO;
using System.Security.Cryptography.X509Certificates;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.repository;

namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    /// <summary>
    ///     Implementation of the main certificate repository for Brazilian projects.
    /// </summary>
    public partial class BrCertificateRepository : BravoCertificateRepository
    {
        /// <summary>
        /// Built on first access to Instance, so the certificate folders are read once per process,
        /// through the private constructor.
        /// </summary>
        private static BrCertificateRepository _instance;

        /// <summary>
        ///     Pasta, ao lado da biblioteca, com os certificados das ACs ICP-Brasil (subpastas root e inter).
        /// </summary>
        public static string RepositoryFolder
        {
            // The path comes from the assembly's own location, so the icpbrasil folder must be
            // deployed next to the library file.
            get { return Path.Combine(Path.GetDirectoryName(typeof(BrCertificateRepository).Assembly.Location), "icpbrasil"); }
        }

        public static BrCertificateRepository Instance
        {
            get { return _instance ?? (_instance = new BrCertificateRepository()); }
        }

        /// <summary>
        ///     Loads the Brazilian certificates from the repository folder.
        /// </summary>
        private BrCertificateRepository ()
        {
            // Intermediate certificates are added before the root certificates.
            LoadInterCertificates();
            LoadRootCertificates();
        }

        public void LoadRootCertificates()
        {
            LoadCertificates(Path.Combine(RepositoryFolder, "root"));
        }

        public void LoadInterCertificates()
        {
            LoadCertificates(Path.Combine(RepositoryFolder, "inter"));
        }

        private void LoadCertificates(string folder)
        {
            // A missing folder is skipped without error, leaving only what the other folder
            // supplied.
            if (!Directory.Exists(folder))
            {
                return;
            }
            // Only files directly in the folder are read, not subfolders, and every one is loaded
            // as a certificate. A file X509Certificate2 cannot parse throws, which aborts the
            // first call to Instance.
            foreach (string file in Directory.GetFiles(folder))
            {
                AddCertificate(new BravoCertificate(new X509Certificate2(file)));
            }
        }
    }
}
