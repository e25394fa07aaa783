/*
 * Lazily creates one shared repository, filled with the current user's CertificateAuthority store
 * followed by its Root store. SystemMyRepository uses it as the default source for chain
 * completion.
 */
using Pelranex.ICPBravo.cert;

namespace Pelranex.ICPBravo.repository
{
    using System.Security.Cryptography.X509Certificates;

    public class SystemRootRepository : BravoCertificateRepository
    {
        private static SystemRootRepository _instance;

        public static SystemRootRepository Instance
        {
            get { return _instance ?? (_instance = new SystemRootRepository()); }
        }
        private void LoadCertificates(StoreName type)
        {
            X509Store store = new X509Store(type);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 x509 in store.Certificates)
            {
                // Unlike SystemMyRepository.Load, an exception here is not caught and stops the
                // load; private keys are never loaded.
                BravoCertificate certificate = new BravoCertificate(x509, null, false);
                Certificates.Add(certificate);
            }
            store.Close();
        }
        /// <summary>
        /// Public, so calling it again appends the Root certificates a second time.
        /// </summary>
        public void LoadRootCertificates()
        {
            LoadCertificates(StoreName.Root);
        }

        private void LoadInterCertificates()
        {
            LoadCertificates(StoreName.CertificateAuthority);
        }
        private SystemRootRepository()
        {
            LoadInterCertificates();
            LoadRootCertificates();
        }
    }
}
