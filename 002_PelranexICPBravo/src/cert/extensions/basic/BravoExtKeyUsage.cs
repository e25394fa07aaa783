/*
 * Wraps the Extended Key Usage extension, exposing the purpose OIDs and one check per common
 * purpose. GetInstance decodes an existing extension into the library's ExtendedKeyUsage. The list
 * constructor builds one from project OID wrappers and keeps their order. Every getter reads the
 * library object again, so nothing is cached.
 */
using Pelranex.ICPBravo.util;
using System;
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoExtKeyUsage : BravoX509Extension
    {
        private ExtendedKeyUsage _extendedKeyUsage = null;

        /// <summary>
        /// ToList builds a new list on each call, so changing the returned list leaves the
        /// extension untouched.
        /// </summary>
        public List<DerObjectIdentifier> KeyPurposeIds { get { return _extendedKeyUsage.GetAllUsages().Cast<DerObjectIdentifier>().ToList(); } }

        /// <summary>
        /// Each check asks the library for the full usage list and compares OIDs by value against
        /// the matching BravoOidBase entry, so a purpose missing from the extension gives false.
        /// </summary>
        public bool HasClientAuthUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.ClientAuth.Oid); } }
        public bool HasServerAuthUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.ServerAuth.Oid); } }
        public bool HasCodeSigningUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.CodeSigning.Oid); } }
        public bool HasEmailProtectionUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.EmailProtection.Oid); } }
        public bool HasTimeStampingUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.TimeStamping.Oid); } }
        public bool HasOcspSigningUsage { get { return _extendedKeyUsage.GetAllUsages().Contains(BravoOidBase.OcspSigning.Oid); } }

        public static BravoExtKeyUsage GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoExtKeyUsage bravoX509Extension = new BravoExtKeyUsage(extension, extnId);

            bravoX509Extension._extendedKeyUsage = ExtendedKeyUsage.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoExtKeyUsage(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoExtKeyUsage(List<BravoOid> bravoOids)
        {
            List<DerObjectIdentifier> derObjectIdentifiers = new List<DerObjectIdentifier>();
            foreach (BravoOid bravoOid in bravoOids)
            { 
                // Only each wrapper's Oid goes into the extension.
                derObjectIdentifiers.Add(bravoOid.Oid);
            }

            _extendedKeyUsage = new ExtendedKeyUsage(derObjectIdentifiers);
        }

        public ExtendedKeyUsage EncodedExtension
        {
            get { return this._extendedKeyUsage; }
        }
    }
}
