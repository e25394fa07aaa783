/*
 * Wraps the Policy Constraints extension, exposing its two optional skip counts and whether each
 * one is present. It uses the project's own asn1 PolicyConstraints, which the alias selects over
 * the library type of the same name. GetInstance decodes an existing extension into it, and the
 * nullable-int constructor builds one for a new certificate.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;

using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.cert.structure;
using System.Security.Cryptography;
using Pelranex.ICPBravo.security;
using PolicyConstraints = Pelranex.ICPBravo.cert.structure.asn1.PolicyConstraints;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoPolicyConstraints : BravoX509Extension
    {
        private PolicyConstraints _policyConstraints = null;

        public int RequireExplicitPolicy
        {
            // The field is read as an implicitly tagged INTEGER, which the false argument selects.
            // Check HasRequireExplicitPolicy first, because an absent field is null here.
            get { return DerInteger.GetInstance(this._policyConstraints.RequireExplicitPolicy, false).Value.IntValue; }
        }
        public bool HasRequireExplicitPolicy
        {
            get
            {
                if (this._policyConstraints.RequireExplicitPolicy == null) { return false; }

                return true;
            }
        }

        public int InhibitPolicyMapping
        {
            // Read the same way as RequireExplicitPolicy, so check HasInhibitPolicyMapping before
            // calling it.
            get { return DerInteger.GetInstance(this._policyConstraints.InhibitPolicyMapping, false).Value.IntValue; }
        }
        public bool HasInhibitPolicyMapping
        {
            get
            {
                if (this._policyConstraints.InhibitPolicyMapping == null) { return false; }

                return true;
            }
        }

        public static BravoPolicyConstraints GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoPolicyConstraints bravoX509Extension = new BravoPolicyConstraints(extension, extnId);

            bravoX509Extension._policyConstraints = PolicyConstraints.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        /// <summary>
        /// This constructor is public but leaves the constraints unparsed; only GetInstance fills
        /// them.
        /// </summary>
        public BravoPolicyConstraints(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoPolicyConstraints(int? requireExplicitPolicy = null, int? inhibitPolicyMapping = null)
        {
            _policyConstraints = new PolicyConstraints(requireExplicitPolicy, inhibitPolicyMapping);
        }

        #region IX509Extensions Members
        public PolicyConstraints EncodedExtension
        {
            get { return this._policyConstraints; }
        }

        #endregion
    }
}
