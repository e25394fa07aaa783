/*
 * Holds a Subject or Issuer Alternative Name as BravoGeneralNames. The names are either parsed
 * from an existing X509Extension through GetInstance or supplied directly for encoding.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.cert.extensions
{
    /// <summary>
    /// Extensões Subject Alternative Name e Issuer Alternative Name.
    /// </summary>
    public class BravoAlternativeName : BravoX509Extension
    {
        public BravoGeneralNames GeneralNames { get; private set; }

        public static BravoAlternativeName GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoAlternativeName bravoX509Extension = new BravoAlternativeName(extension, extnId);

            // The base constructor runs first so that GetExtensionValue can read the raw extension
            // before its names are parsed.
            bravoX509Extension.GeneralNames = BravoGeneralNames.GetInstance(bravoX509Extension.GetExtensionValue());

            return bravoX509Extension;
        }

        private BravoAlternativeName(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        /// <summary>
        /// Built this way, no X509Extension is passed to the base, and only GeneralNames is set.
        /// </summary>
        public BravoAlternativeName(BravoGeneralNames generalNames)
        {
            GeneralNames = generalNames;
        }

        public GeneralNames EncodedExtension
        {
            get { return GeneralNames.GetStructure(); }
        }
    }
}
