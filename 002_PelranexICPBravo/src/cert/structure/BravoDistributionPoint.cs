/*
 * Wraps an X.509 DistributionPoint in both directions. GetInstance takes a parsed structure and
 * wraps each of its three optional parts that is present. The public constructor takes wrappers
 * and assembles the underlying DistributionPoint from their structures. The Has properties report
 * which optional parts are set, and DistributionPointString pulls the first URI out of a full-name
 * point.
 */
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto DistributionPoint.
    /// DistributionPoint ::= SEQUENCE {
    /// distributionPoint       [0]     DistributionPointName OPTIONAL,
    /// reasons                 [1]     ReasonFlags OPTIONAL,
    /// crlIssuer               [2]     GeneralNames OPTIONAL }
    /// </summary>
    public class BravoDistributionPoint
    {
        /// <summary>
        /// This holds the library structure that GetStructure hands back unchanged, so it is what
        /// gets encoded.
        /// </summary>
        private DistributionPoint _distributionPoint;

        public BravoDistributionPointName DistributionPointName { get; private set; }

        public BravoReasonFlags Reasons { get; private set; }

        public BravoGeneralNames CrlIssuer { get; private set; }

        /// <summary>
        /// Devuelve una cadena si el Punto de distribución es de tipo FullName
        /// </summary>
        /// <returns></returns>
        public string DistributionPointString()
        {
            // The null-conditional gives a null PointType when no name is set. Null matches no
            // case, so the method falls through and returns null.
            switch (DistributionPointName?.PointType)
            {
                case Org.BouncyCastle.Asn1.X509.DistributionPointName.FullName:
                    // Only the first URI is taken. A full name holding only other GeneralName
                    // kinds, such as a directory name, leaves uri null, and the method returns
                    // null.
                    DerIA5String uri =
                        (from a in DistributionPointName.FullName.GetUniformResourceIdentifiers()
                            select a).FirstOrDefault();
                    if (uri != null)
                    {
                        return uri.GetString();
                    }
                    break;
                // A name relative to the CRL issuer has no URI form, so this case also ends in
                // null.
                case Org.BouncyCastle.Asn1.X509.DistributionPointName.NameRelativeToCrlIssuer:
                    break;
            }
            return null;
        }

        public static BravoDistributionPoint GetInstance(Asn1Object dstPoint)
        {
            return GetInstance(DistributionPoint.GetInstance(dstPoint));
        }

        public static BravoDistributionPoint GetInstance(DistributionPoint distribPoint)
        {
            BravoDistributionPoint bravoDistributionPoint = new BravoDistributionPoint();
            bravoDistributionPoint._distributionPoint = distribPoint;

            // Each optional field is wrapped only when present, so an absent field stays null and
            // the matching Has property reads false.
            if (distribPoint.DistributionPointName != null)
            {
                bravoDistributionPoint.DistributionPointName =
                    BravoDistributionPointName.GetInstance(distribPoint.DistributionPointName);
            }
            if (distribPoint.Reasons != null)
            {
                bravoDistributionPoint.Reasons = BravoReasonFlags.GetInstance(distribPoint.Reasons);
            }
            if (distribPoint.CrlIssuer != null)
            {
                bravoDistributionPoint.CrlIssuer =
                    BravoGeneralNames.GetInstance(distribPoint.CrlIssuer);
            }

            return bravoDistributionPoint;
        }

        private BravoDistributionPoint() { }

        /// <summary>
        /// Crear un nuevo objeto de tipo punto de distribución. Los parámetros no indicados se omiten de la estructura.
        /// </summary>
        /// <param name="distributionPointName"></param>
        /// <param name="reasons"></param>
        /// <param name="crlIssuer"></param>
        public BravoDistributionPoint(BravoDistributionPointName distributionPointName = null, BravoReasonFlags reasons = null, BravoGeneralNames crlIssuer = null)
        {
            DistributionPointName = distributionPointName;
            Reasons = reasons;
            CrlIssuer = crlIssuer;
            // The Has properties read the properties assigned just above, so those assignments
            // must come first. Each absent part is passed as null, and with no arguments at all
            // the point is built empty.
            _distributionPoint = new DistributionPoint(HasDistributionPointName ? 
                        distributionPointName.GetStructure : null, HasReasons ? 
                        reasons.GetStructure : null, HasCrlIssuer ? crlIssuer.GetStructure() : null);
        }

        public bool HasDistributionPointName
        {
            get { return DistributionPointName != null; }
        }

        public bool HasReasons
        {
            get { return Reasons != null; }
        }

        public bool HasCrlIssuer
        {
            get { return CrlIssuer != null; }
        }

        /// <summary>
        /// Devuelve la estructura del objeto DistributionPoint
        /// </summary>
        public DistributionPoint GetStructure
        {
            get { return _distributionPoint; }
        }
    }
}
