/*
 * Wraps the Inhibit anyPolicy extension, whose value is a single integer count of certificates.
 * GetInstance decodes it from an existing extension. The two public constructors build it from an
 * int or a BigInteger, and both give the same DER integer for equal values.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoInhibitAnyPolicy : BravoX509Extension
    {        
        public DerInteger SkipCerts { get; private set; }

        /// <summary>
        /// Converts the stored integer with BigInteger.IntValue; read SkipCerts directly when a
        /// count may exceed the int range.
        /// </summary>
        public int GetValue { get { return SkipCerts.Value.IntValue; } }

        public static BravoInhibitAnyPolicy GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoInhibitAnyPolicy bravoX509Extension = new BravoInhibitAnyPolicy(extension, extnId);
            bravoX509Extension.SkipCerts = DerInteger.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoInhibitAnyPolicy(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }
          
        public BravoInhibitAnyPolicy(BigInteger value)
        {
            this.SkipCerts = new DerInteger(value);
        }

        public BravoInhibitAnyPolicy(int value)
        {
            this.SkipCerts = new DerInteger(value);
        }

        #region IX509Extensions Members

        public DerInteger EncodedExtension
        {
            get { return this.SkipCerts; }
        }

        #endregion
    }
}
