/*
 * Wraps the Name Constraints extension, exposing the permitted and excluded subtrees as
 * BravoGeneralSubtrees. GetInstance decodes an existing extension into the library's
 * NameConstraints and wraps both subtree lists. The optional-argument constructor works the other
 * way, passing each list to the library object and keeping the wrappers. Either list may be left
 * out.
 */
using Org.BouncyCastle.Asn1.X509;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Pelranex.ICPBravo.security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using System.Security.Policy;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoNameConstraints : BravoX509Extension
    {
        public BravoGeneralSubtrees PermittedSubtrees { get; private set; }
        public BravoGeneralSubtrees ExcludedSubtrees { get; private set; }

        private NameConstraints _nameConstraints = null;

        public static BravoNameConstraints GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoNameConstraints bravoX509Extension = new BravoNameConstraints(extension, extnId);

            bravoX509Extension._nameConstraints = NameConstraints.GetInstance(bravoX509Extension.GetExtensionValue());
            bravoX509Extension.PermittedSubtrees = BravoGeneralSubtrees.GetInstance(bravoX509Extension._nameConstraints.PermittedSubtrees);
            bravoX509Extension.ExcludedSubtrees = BravoGeneralSubtrees.GetInstance(bravoX509Extension._nameConstraints.ExcludedSubtrees);

            return bravoX509Extension;
        }

        /// <summary>
        /// Unlike GetInstance, this public constructor parses nothing, so EncodedExtension and both
        /// subtree properties stay null until they are set.
        /// </summary>
        public BravoNameConstraints(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoNameConstraints(BravoGeneralSubtrees permittedSubtrees = null, BravoGeneralSubtrees excludedSubtrees = null)
        {
            // A null wrapper becomes a null list, which the library treats as an absent field, so
            // calling this with no arguments gives a constraint with neither list.
            _nameConstraints = new NameConstraints(permittedSubtrees == null ? null : permittedSubtrees.GetGeneralSubtreesList(), excludedSubtrees == null ? null : excludedSubtrees.GetGeneralSubtreesList());
            this.PermittedSubtrees = permittedSubtrees;
            this.ExcludedSubtrees = excludedSubtrees;
            
        }

        public bool HasPermittedSubtrees
        {
            get
            {
                // True whenever the wrapper is set. After GetInstance, that depends on what
                // BravoGeneralSubtrees.GetInstance returned for an absent list.
                if (this.PermittedSubtrees != null){ return true; }

                return false;
            }
        }

        public bool HasExcludedSubtrees
        {
            get
            {
                if (this.ExcludedSubtrees != null) { return true; }

                return false;
            }
        }

        public NameConstraints EncodedExtension
        {
            get { return this._nameConstraints; }
        }
    }
}
