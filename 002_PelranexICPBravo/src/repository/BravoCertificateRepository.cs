/*
 * Keeps an in-memory list of BravoCertificate objects and searches it linearly by subject text,
 * serial number, subject key identifier or thumbprint. Nothing removes duplicates, so adding the
 * same certificate twice leaves two entries, and lookups that return one certificate return the
 * first match in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities;
using Pelranex.ICPBravo.cert;

namespace Pelranex.ICPBravo.repository
{
    public class BravoCertificateRepository
    {
        public List<BravoCertificate> Certificates { get; private set; }

        public BravoCertificateRepository()
        {
            Certificates = new List<BravoCertificate>();
        }
        public List<BravoCertificate> GetCertificatesBySubjectPart(string subject)
        {
            // Case-insensitive substring match, using ToLower on both sides. An empty string
            // matches every certificate, and a null subject throws.
            return (from cert in Certificates where cert.SubjectName.ToLower().Contains(subject.ToLower()) select cert).ToList();
        }
        public BravoCertificate GetCertificateBySerialNumber(BigInteger serialNumber)
        {
            return Certificates.FirstOrDefault(certificate => certificate.SeriaNumber.Equals(serialNumber));
        }
        public BravoCertificate GetCertificateBySubjectKeyIdentifier(byte[] subjectKeyIdentifier)
        {
            foreach (BravoCertificate cert in Certificates)
            {
                // Certificates with no ExtensionManager are skipped before SubjectKeyIdentifier is
                // read.
                if ((cert.ExtensionManager != null) && (Org.BouncyCastle.Utilities.Arrays.AreEqual(cert.SubjectKeyIdentifier, subjectKeyIdentifier)))
                {
                    return cert;
                }
            }
            return null;
        }
        public void AddCertificate(BravoCertificate cert)
        {
            Certificates.Add(cert);
        }
        public void AddCertificates(List<BravoCertificate> certs)
        {
            Certificates.AddRange(certs);
        }
        public bool IsTrusted(BravoCertificate cert)
        {
            return Certificates.Find(c => c.Thumbprint == cert.Thumbprint) != null;
        }
        /// <summary>
        /// Finds an issuer by matching a child's authority key identifier against each
        /// certificate's subject key identifier, using the same test as
        /// GetCertificateBySubjectKeyIdentifier.
        /// </summary>
        public BravoCertificate FindIssuer(byte[] authorityKeyIdentifier)
        {
            foreach (BravoCertificate cert in Certificates)
            {

                if ((cert.ExtensionManager != null) && (Org.BouncyCastle.Utilities.Arrays.AreEqual(cert.SubjectKeyIdentifier, authorityKeyIdentifier)))
                {
                    return cert;
                }
            }
            return null;
        }
    }
}
