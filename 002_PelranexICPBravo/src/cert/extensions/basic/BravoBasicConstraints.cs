/*
 * Wraps the Basic Constraints extension, exposing whether the subject is a CA and its path length
 * limit. GetInstance decodes an existing extension's value into the library's BasicConstraints.
 * The bool constructor builds one for a new certificate and leaves the base extension unset.
 */
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Sec;
using Pelranex.ICPBravo.security;
using System.Security.Cryptography;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Cms;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Tsp;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoBasicConstraints : BravoX509Extension
    {
        private BasicConstraints _basicConstraints = null;
        /// <summary>
        /// Null when the extension carries no path length, which includes every instance made by
        /// the bool constructor.
        /// </summary>
        public BigInteger PathLenConstraint { get { return this._basicConstraints.PathLenConstraint; } }
        public bool IsCa { get { return this._basicConstraints.IsCA(); } }
        public static BravoBasicConstraints GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoBasicConstraints bravoX509Extension = new BravoBasicConstraints(extension, extnId);
            
            bravoX509Extension._basicConstraints = BasicConstraints.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoBasicConstraints(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoBasicConstraints(bool isCa)
        {
            // No path length is set here, so a CA built this way places no limit on the depth of
            // the chain below it.
            _basicConstraints = new BasicConstraints(isCa);
        }

        #region IX509Extensions Members

        public BasicConstraints EncodedExtension
        {
            get { return this._basicConstraints; }
        }

        #endregion
    }
}
