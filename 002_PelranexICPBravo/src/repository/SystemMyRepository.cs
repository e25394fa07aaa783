/*
 * Reads the personal (My) certificate store, for the current user or a chosen location, into the
 * inherited Certificates list, and can remove certificates from that store. The store is opened
 * and closed around each operation instead of being kept open.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using Pelranex.ICPBravo.cert;

namespace Pelranex.ICPBravo.repository
{
    public class SystemMyRepository : BravoCertificateRepository
    {
        private readonly X509Store _store;

        public SystemMyRepository()
        {
            _store = new X509Store(StoreName.My);
        }

        public SystemMyRepository(StoreLocation storeLocation)
        {
            _store = new X509Store(StoreName.My, storeLocation);
        }

        /// <summary>
        /// Appends to Certificates without clearing it, so a second Load adds the same certificates
        /// again. A certificate whose wrapping or chain completion throws is skipped without
        /// notice. Chains are completed against the given repository, or against
        /// SystemRootRepository.Instance when repository is null.
        /// </summary>
        public void Load(bool loadChains = false, BravoCertificateRepository repository = null, bool loadPrivateKey = false)
        {
            _store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 x509 in _store.Certificates)
            {
                try
                {
                    BravoCertificate bravoCertificate = new BravoCertificate(x509, null, loadPrivateKey);

                    if (loadChains)
                    {
                        bravoCertificate.CompleteCertificateChain(repository ?? SystemRootRepository.Instance);
                    }
                    Certificates.Add(bravoCertificate);
                }
                catch (Exception)
                {
                }
            }
            _store.Close();
        }

        /// <summary>
        /// Removes the certificate, then reopens the store read-only and returns true when the
        /// certificate is no longer present. The in-memory Certificates list is left unchanged.
        /// </summary>
        public bool RemoveCertificate(X509Certificate2 cert)
        {
            _store.Open(OpenFlags.ReadWrite);
            _store.Remove(cert);
            _store.Close();

            _store.Open(OpenFlags.ReadOnly);
            var certificates = _store.Certificates;
            _store.Close();

            return (!certificates.Contains(cert));
        }
    }
}
