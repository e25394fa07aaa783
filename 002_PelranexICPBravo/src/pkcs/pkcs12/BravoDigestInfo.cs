/*
 * Wraps a BouncyCastle DigestInfo, as found inside PKCS#12 MAC data. It converts the algorithm
 * identifier into a BravoAlgorithmIdentifier once, at construction, and reads the digest bytes
 * from the wrapped object on each access.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    public class BravoDigestInfo
    {
        private DigestInfo _digestInfo;

        public BravoAlgorithmIdentifier AlgorithmIdentifier { get; private set; }

        public static BravoDigestInfo GetInstance(Asn1Sequence sequence)
        {
            // Parses the sequence with DigestInfo.GetInstance and delegates to the overload below,
            // so both entry points set AlgorithmIdentifier the same way.
            return GetInstance(DigestInfo.GetInstance(sequence));
        }

        public static BravoDigestInfo GetInstance(DigestInfo digestInfo)
        {
            BravoDigestInfo bravoDigestInfo = new BravoDigestInfo { _digestInfo = digestInfo };
            bravoDigestInfo.AlgorithmIdentifier = BravoAlgorithmIdentifier.GetInstance(bravoDigestInfo._digestInfo.AlgorithmID);
            return bravoDigestInfo;
        }

        public byte[] Digest
        {
            get { return _digestInfo.GetDigest(); }
        }
    }
}
