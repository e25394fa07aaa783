/*
 * Wraps the Key Usage extension, with flag constants for building one and one boolean per usage
 * for reading it. GetInstance decodes an existing extension into the library's KeyUsage, and the
 * int constructor builds one from an OR of the constants. Each getter masks the library's IntValue
 * with its own constant.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoKeyUsage : BravoX509Extension
    {
        /// <summary>
        /// The constants follow the bit string's byte layout. The first byte's high bit is
        /// digitalSignature, running down to encipherOnly at bit 0, and decipherOnly, the first bit
        /// of the second byte, lands at 1 &lt;&lt; 15.
        /// </summary>
        public const int DigitalSignature = (1 << 7);
        public const int NonRepudiation = (1 << 6);
        public const int KeyEncipherment = (1 << 5);
        public const int DataEncipherment = (1 << 4);
        public const int KeyAgreement = (1 << 3);
        public const int KeyCertSign = (1 << 2);
        public const int CrlSign = (1 << 1);
        public const int EncipherOnly = (1 << 0);
        public const int DecipherOnly = (1 << 15);

        private KeyUsage _keyUsage = null;

        /// <summary>
        /// Example: a usage of KeyCertSign | CrlSign is 4 + 2 = 6. Since 6 &amp; 4 equals 4,
        /// IsKeyCertSign is true; since 6 &amp; 128 is 0, IsDigitalSignature is false.
        /// </summary>
        public bool IsDigitalSignature { get { return (this._keyUsage.IntValue & DigitalSignature) == DigitalSignature; } }
        public bool IsNonRepudiation { get { return (this._keyUsage.IntValue & NonRepudiation) == NonRepudiation; } }
        public bool IsKeyEncipherment { get { return (this._keyUsage.IntValue & KeyEncipherment) == KeyEncipherment; } }
        public bool IsDataEncipherment { get { return (this._keyUsage.IntValue & DataEncipherment) == DataEncipherment; } }
        public bool IsKeyAgreement { get { return (this._keyUsage.IntValue & KeyAgreement) == KeyAgreement; } }
        public bool IsKeyCertSign { get { return (this._keyUsage.IntValue & KeyCertSign) == KeyCertSign; } }
        public bool IsCrlSign { get { return (this._keyUsage.IntValue & CrlSign) == CrlSign; } }
        public bool IsEncipherOnly { get { return (this._keyUsage.IntValue & EncipherOnly) == EncipherOnly; } }
        public bool IsDecipherOnly { get { return (this._keyUsage.IntValue & DecipherOnly) == DecipherOnly; } }

        public static BravoKeyUsage GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoKeyUsage bravoX509Extension = new BravoKeyUsage(extension, extnId);

            bravoX509Extension._keyUsage = KeyUsage.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoKeyUsage(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoKeyUsage(int usage)
        {
            _keyUsage = new KeyUsage(usage);
        }

        #region IX509Extensions Members
        public KeyUsage EncodedExtension
        {
            get { return this._keyUsage; }
        }
        #endregion
    }
}
