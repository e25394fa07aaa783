/*
 * Reads the CRL Number extension of a revocation list as an integer. Instances come only from
 * GetInstance, since the only constructor is private.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using System;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoCrlNumber : BravoX509Extension
    {
        private DerInteger _crlNumber = null;

        public Org.BouncyCastle.Math.BigInteger Number
        {
            get { return _crlNumber.Value; }
        }


        public static BravoCrlNumber GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoCrlNumber bravoX509Extension = new BravoCrlNumber(extension, extnId);

            bravoX509Extension._crlNumber = DerInteger.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoCrlNumber(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) {
            // Parsing here sets the number as soon as the wrapper exists, and GetInstance then
            // assigns it again from the same bytes. A value that is not an INTEGER makes
            // DerInteger.GetInstance throw.
            _crlNumber = DerInteger.GetInstance(GetExtensionValue());
        }
    }
}
