using Pelranex.ICPBravo.cert.extensions;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1.X509;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelranex.ICPBravo.cert
{
    /// <summary>
    /// Wraps the certificate extensions that this library recognizes, keyed by dotted OID string.
    /// Extensions with an OID outside the switch in GetInstance are not kept.
    /// </summary>
    public class BravoExtensionManager
    {
        public Dictionary<String, BravoX509Extension> Extensions = new Dictionary<String, BravoX509Extension>();
        public static BravoExtensionManager GetInstance(X509Extensions x509Extensions)
        {
            BravoExtensionManager bravoExtensionManager = new BravoExtensionManager();
            foreach (Org.BouncyCastle.Asn1.DerObjectIdentifier oid in x509Extensions.GetExtensionOids())
            {
                X509Extension extension = x509Extensions.GetExtension(oid);
                // Stays null for any OID not listed below, so such extensions are dropped rather
                // than stored in a generic form.
                BravoX509Extension bravoExtension = null;
                switch (oid.Id)
                {
                    case "2.5.29.17":
                        bravoExtension = BravoAlternativeName.GetInstance(extension, oid);
                        break;
                    case "2.5.29.19":
                        bravoExtension = BravoBasicConstraints.GetInstance(extension, oid);
                        break;
                    case "2.5.29.35":
                        bravoExtension = BravoAuthorityKeyIdentifier.GetInstance(extension, oid);
                        break;
                    case "2.5.29.15":
                        bravoExtension = BravoKeyUsage.GetInstance(extension, oid);
                        break;
                    case "2.5.29.31":
                        bravoExtension = BravoCrlDistributionPoints.GetInstance(extension, oid);
                        break;
                    case "2.5.29.32":
                        bravoExtension = BravoCertificatePolicies.GetInstance(extension, oid);
                        break;
                    case "2.5.29.37":
                        bravoExtension = BravoExtKeyUsage.GetInstance(extension, oid);
                        break;
                    case "1.3.6.1.5.5.7.1.1":
                        bravoExtension = BravoAuthorityInfoAccess.GetInstance(extension, oid);
                        break;
                    case "2.5.29.14":
                        bravoExtension = BravoSubjectKeyIdentifier.GetInstance(extension, oid);
                        break;
                    case "2.5.29.20":
                        bravoExtension = BravoCrlNumber.GetInstance(extension, oid);
                        break;
                }
                // Skips unrecognized OIDs, and also any null result from a GetInstance call.
                if (bravoExtension != null)
                {
                    // Dictionary.Add throws ArgumentException if the same OID key is already
                    // present. Repeated OIDs in the input therefore fail the whole build instead
                    // of keeping one entry.
                    bravoExtensionManager.Extensions.Add(oid.Id, bravoExtension);
                }
            }
            return bravoExtensionManager;
        }

        /**
         * Gets the Authority Info Access extension from the current extension manager.
         *
         * @return An Authority Info Access extension.
         */
        public BravoAuthorityInfoAccess GetAuthorityInfoAccess()
        {
            // Like the other typed getters, this returns null when the extension is absent. It
            // throws InvalidCastException if the entry under this OID is of another type.
            return (BravoAuthorityInfoAccess)GetExtension(BravoOidBase.AuthorityInfoAccess.Id);
        }

        /**
         * Gets the Certificate Policies extension from the current extension manager.
         *
         * @return  A Certificate Policies extension.
         */
        public BravoCertificatePolicies GetCertificatePolicies()
        {
            return (BravoCertificatePolicies)GetExtension(BravoOidBase.CertificatePolicies.Id);
        }

        /**
         * Gets the Ext Key Usage extension from the current extension manager.
         *
         * @return A Ext Key Usage extension.
         */
        public BravoExtKeyUsage GetExtKeyUsage()
        {
            return (BravoExtKeyUsage)GetExtension(BravoOidBase.ExtKeyUsage.Id);
        }

        /**
         * Gets the Subject Alt Name extension from the current extension manager.
         *
         * @return A Subject Alt Name extension.
         */
        public BravoAlternativeName GetSubjectAltName()
        {
            return (BravoAlternativeName)GetExtension(BravoOidBase.SubjectAltName.Id);
        }

        /**
         * Gets the Basic Constraints extension from the current extension manager.
         *
         * @return A Basic Constraint extension.
         */
        public BravoBasicConstraints GetBasicConstraints()
        {
            return (BravoBasicConstraints)GetExtension(BravoOidBase.BasicConstraints.Id);
        }

        /**
         * Gets the Authority Key Identifier extension from the current extension manager.
         *
         * @return A Authority Key Identifier extension.
         */
        public BravoAuthorityKeyIdentifier GetAuthorityKeyIdentifier()
        {
            return (BravoAuthorityKeyIdentifier)GetExtension(BravoOidBase.AuthorityKeyIdentifier.Id);
        }

        /**
         * Gets the Crl Number extension from the current extension manager.
         *
         * @return A Crl Number extension.
         */
        public BravoCrlNumber GetCrlNumber()
        {
            // Unlike the other getters, this uses "as", so a type mismatch yields null instead of
            // an exception.
            return GetExtension(BravoOidBase.CrlNumber.Id) as BravoCrlNumber;
        }

        /**
         * Gets the Key Usage extension from the current extension manager.
         *
         * @return A Key Usage extension.
         */
        public BravoKeyUsage GetKeyUsage()
        {
            return (BravoKeyUsage)GetExtension(BravoOidBase.KeyUsage.Id);
        }

        /**
         * Gets the Subject Key Identifier extension from the current extension manager.
         *
         * @return A Subject Key Identifier extension.
         */
        public BravoSubjectKeyIdentifier GetSubjectKeyIdentifier()
        {
            return (BravoSubjectKeyIdentifier)GetExtension(BravoOidBase.SubjectKeyIdentifier.Id);
        }

        /**
         * Gets the Crl Distribution Points extension from the current extension manager.
         *
         * @return A Crl Distribution Points extension.
         */
        public BravoCrlDistributionPoints GetCrlDistributionPoints()
        {
            return (BravoCrlDistributionPoints)GetExtension(BravoOidBase.CrlDistributionPoints.Id);
        }

        /**
         * Generic method that returns any created extension represented by and Oid
         *
         * @param oid Oid of the extension to be returned.
         * @return The extension with the given Oid.
         */
        public BravoX509Extension GetExtension(String oid)
        {
            // Returns null when no extension is stored under the given OID. Callers must check for
            // null before use.
            BravoX509Extension bravoX509Extension = null;
            if (Extensions.ContainsKey(oid))
            {
                Extensions.TryGetValue(oid, out bravoX509Extension);
            }
            return bravoX509Extension;
        }

        /**
         * Returns all extensions OIDs defined in this BravoExtensionManager.
         *
         * @return A BravoOid list with all extension oids.
         */
        public List<BravoOid> GetExtensionsOids()
        {
            // Lists only the extensions kept by GetInstance, not every extension in the
            // certificate.
            List<BravoOid> bravoOids = new List<BravoOid>();
            // Dictionary enumeration order is not guaranteed, so the result need not follow the
            // certificate's extension order.
            foreach (string key in Extensions.Keys)
            {
                // Each stored key is resolved through BravoOidBase, so the keys here must be the
                // dotted strings used in GetInstance.
                bravoOids.Add(BravoOidBase.GetBravoOid(key));
            }
            return bravoOids;
        }
    }
}
