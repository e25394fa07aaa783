/*
 * Keeps the CRL distribution points of a certificate both as the library's CrlDistPoint and as a
 * list of BravoDistributionPoint wrappers. GetInstance decodes an existing extension and wraps
 * each point. The list constructor works the other way: it adds each wrapper and its ASN.1
 * structure to one vector, so both views hold the same points in the same order.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert.structure;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.X509;
using System.Linq;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoCrlDistributionPoints : BravoX509Extension
    {
        private CrlDistPoint _crlDistPoint = null;

        private readonly List<BravoDistributionPoint> _distributionPoints = new List<BravoDistributionPoint>();

        public string[] DistributionPoints()
        {
            // Yields one string per point, in extension order, from each wrapper's
            // DistributionPointString.
            return _distributionPoints.Select(c => c.DistributionPointString()).ToArray();
        }
        public static BravoCrlDistributionPoints GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoCrlDistributionPoints bravoX509Extension = new BravoCrlDistributionPoints(extension, extnId);
            // Parsing must happen before the loop, because the loop reads the points from this
            // field.
            bravoX509Extension._crlDistPoint = CrlDistPoint.GetInstance(bravoX509Extension.GetExtensionValue());
            foreach (Org.BouncyCastle.Asn1.X509.DistributionPoint distributionPoint in bravoX509Extension._crlDistPoint.GetDistributionPoints())
            {
                bravoX509Extension._distributionPoints.Add(BravoDistributionPoint.GetInstance(distributionPoint));

            }

            return bravoX509Extension;
        }

        private BravoCrlDistributionPoints(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoCrlDistributionPoints( List<BravoDistributionPoint> bravoDistributionPoints)
        {
            Asn1EncodableVector vector = new Asn1EncodableVector();
            foreach (BravoDistributionPoint distributionPoint in bravoDistributionPoints)
            {
                _distributionPoints.Add(distributionPoint);

                vector.Add(distributionPoint.GetStructure);

            }

            // An empty input list gives an empty sequence and an empty wrapper list.
            _crlDistPoint = CrlDistPoint.GetInstance(new DerSequence(vector));
        }

        public CrlDistPoint EncodedExtension
        {
            get { return this._crlDistPoint; }
        }
    }
}
