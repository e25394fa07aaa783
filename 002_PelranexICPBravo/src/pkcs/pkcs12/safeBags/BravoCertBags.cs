/*
 * Holds the certificate bags of a PKCS#12 safe and finds the end-entity certificate among them.
 * When decoding, BravoSafeContents feeds each certificate bag through Add(Asn1Sequence), and
 * BravoPkcs12.GetCertificate then takes GetCertificateLeaf and completes that certificate's chain
 * from GetPkcs12CertificateChain. When generating, BravoSafeContents.GenCertBag builds an instance
 * from a certificate and, optionally, its chain, and encodes the result of SafeBags. Bag order
 * matters: it sets the encoding order and decides which non-CA certificate is treated as the leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using System.Collections;
using Org.BouncyCastle.X509.Store;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.cert;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.Misc;
using Pelranex.ICPBravo.repository;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    /// <summary>
    /// CertBags definition.
    /// </summary>
    public class BravoCertBags
    {
        /// <summary>
        /// List of ASN1 CertBags.
        /// </summary>
        public List<BravoCertBag> CertBags { get; private set; }

        /// <summary>
        /// Get a list of safebags.
        /// </summary>
        /// <returns></returns>
        public List<SafeBag> SafeBags()
        {
            // The returned SafeBags follow the order of CertBags, so the leaf added first by the
            // certificate constructor is also encoded first.
            List<SafeBag> returnBags = new List<SafeBag>();
            foreach (BravoCertBag certBag in this.CertBags)
            {
                returnBags.Add(certBag.SafeBag);
            }
            return returnBags;
        }

        /// <summary>
        /// Gets a BravoCertBags ob an ASN1 Sequence.
        /// </summary>
        /// <param name="seq"></param>
        /// <returns></returns>
        public static BravoCertBags GetInstance(Asn1Sequence seq)
        {
            BravoCertBags newCbs = new BravoCertBags();

            IEnumerator seqEnum = seq.GetEnumerator();
            while (seqEnum.MoveNext())
            {
                // Each element must be a SafeBag sequence; any other ASN.1 type fails the cast and
                // throws.
                BravoCertBag bravoCertBag = BravoCertBag.GetInstance((Asn1Sequence)seqEnum.Current);
                if (bravoCertBag != null) 
                {
                    newCbs.CertBags.Add(bravoCertBag);
                }
            }
            return newCbs;
        }


        /// <summary>
        /// Constructor by default.
        /// </summary>
        public BravoCertBags() 
        {
            this.CertBags = new List<BravoCertBag>();
        }

        /// <summary>
        /// Constructor with a BravoCertificate.
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="addChain">Boolean for chain of certificates.</param>
        public BravoCertBags(BravoCertificate certificate, bool addChain)
        {
            this.CertBags = new List<BravoCertBag>();
            // The given certificate always goes first. With addChain, each chain member that the
            // != comparison finds different from it follows, in the chain's own order.
            BravoCertBag certBag = new BravoCertBag(certificate);
            this.CertBags.Add(certBag);
            if (addChain)
            {
                foreach (BravoCertificate chainCert in certificate.CertificateChain().Where(c => c != certificate))
                {
                    certBag = new BravoCertBag(chainCert);
                    this.CertBags.Add(certBag);
                }
            }
        }

        /// <summary>
        /// Adds a BravoCertBag.
        /// </summary>
        /// <param name="bcb">The BravoCertBag for adds.</param>
        public void Add(BravoCertBag bcb) 
        {
            this.CertBags.Add(bcb);
        }

        /// <summary>
        /// Adds an ASN1 Sequence with a CertBag.
        /// </summary>
        /// <param name="seq"></param>
        public void Add(Asn1Sequence seq) 
        {
            // Unlike GetInstance, the parsed bag is added without a null check.
            BravoCertBag bravoCertBag = BravoCertBag.GetInstance(seq);
            this.CertBags.Add(bravoCertBag);
        }

        /// <summary>
        /// Get the certificate chain from Pkcs12 CertBags.
        /// </summary>
        /// <returns></returns>
        public BravoCertificateRepository GetPkcs12CertificateChain()
        {
            // Only CA certificates are copied, so a safe with no CA certificate yields an empty
            // repository rather than null.
            BravoCertificateRepository certList = new BravoCertificateRepository();
            foreach (var bravoCertBag in CertBags)
            {
                // Add only Ca Certificates.
                if (bravoCertBag.Certificate.IsCa()) 
                {
                    certList.AddCertificate(bravoCertBag.Certificate);
                }
            }

            return certList;
        }

        /// <summary>
        /// Get the certificate that is not an issuer, in the CertBag list.
        /// </summary>
        /// <param name="chain"></param>
        /// <returns></returns>
        public BravoCertificate GetCertificateLeaf(bool chain = false)
        {
            if (this.CertBags.Count == 0) 
            {
                return null;
            }
            // A single bag is returned as the leaf even if it is a CA certificate, and no chain is
            // completed for it.
            if (this.CertBags.Count == 1)
            {
                return this.CertBags[0].Certificate;
            }
            else
            {
                BravoCertificateRepository certList = new BravoCertificateRepository();
                foreach (BravoCertBag cb in this.CertBags)
                {
                    if (cb.Certificate.IsCa())
                    {
                        certList.AddCertificate(cb.Certificate);
                    }
                    else
                    {
                        // The first non-CA certificate in list order is returned at once, even if
                        // other non-CA bags follow, and the chain flag is not applied on this
                        // path.
                        return cb.Certificate;
                    }
                }

                // Check the certificate that isn't an issuer.
                List<BravoCertificate> bravoCertificates = certList.Certificates;
                // Only CA certificates reach this point. The loop drops each certificate that
                // issued another one, found by matching its SubjectKeyIdentifier against another
                // certificate's AuthorityKeyIdentifier. Example [Root, Int, Sub]: Root issued Int,
                // so Root is removed, giving [Int, Sub]. Int issued Sub, so Int is removed, giving
                // [Sub]. Sub issued nothing, so the loop stops and Sub is returned.
                bool found = true;
                int i = 0;
                int j = 1;
                while (found)
                {
                    while (bravoCertificates.Count > j &&
                        !bravoCertificates[i].SubjectKeyIdentifier.Equals(bravoCertificates[j].AuthorityKeyIdentifier))
                    {
                        j++;
                    }
                    if (bravoCertificates.Count > j)
                    {
                        bravoCertificates.RemoveAt(i);
                        // Removing index i moves every later entry down by one, so j-1 is where
                        // the issued certificate now sits when it came after i.
                        if (i < j) { i = j - 1; } else { i = j; }
                        // The scan restarts from 0 so the newly chosen certificate is compared
                        // with every remaining certificate.
                        j = 0;
                    }
                    else
                    {
                        found = false;
                    }
                }

                if (chain) { bravoCertificates[i].CompleteCertificateChain(this.GetPkcs12CertificateChain()); }
                return bravoCertificates[i];
            }
        }
    }
}
