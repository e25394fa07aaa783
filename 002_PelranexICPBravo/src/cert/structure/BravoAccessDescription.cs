/*
 * Wraps a parsed X.509 AccessDescription. The GetInstance overloads take either a raw ASN.1 object
 * or an already typed AccessDescription, keep it, and decode its access location into a
 * BravoGeneralName when the wrapper is built.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto AccessDescription.
    /// AccessDescription  ::=  SEQUENCE {
    /// accessMethod          OBJECT IDENTIFIER,
    /// accessLocation        GeneralName }
    /// </summary>
    public class BravoAccessDescription
    {
        private AccessDescription _accessDescription;
        private BravoGeneralName _generalName;

        /// <summary>
        /// Devuelve el identificador del método de acceso
        /// </summary>
        public DerObjectIdentifier AccessMethod
        {
            get
            {
                return _accessDescription.AccessMethod;
            }
        }

        /// <summary>
        /// The library converts the raw object to an AccessDescription first, and the typed
        /// overload then builds the wrapper.
        /// </summary>
        public static BravoAccessDescription GetInstance(Asn1Object obj)
        {
            return GetInstance(AccessDescription.GetInstance(obj));
        }

        public static BravoAccessDescription GetInstance(AccessDescription accessDescription)
        {
            return new BravoAccessDescription
            {
                _accessDescription = accessDescription,
                _generalName = BravoGeneralName.GetInstance(accessDescription.AccessLocation)
            };
        }

        public BravoAccessDescription() { }
    }
}
