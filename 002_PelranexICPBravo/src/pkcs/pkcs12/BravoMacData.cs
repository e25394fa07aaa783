/*
 * Wraps the MacData of a PKCS#12 file, which carries the integrity check: the MAC as a DigestInfo,
 * the salt and the iteration count. GetInstance builds the BravoDigestInfo view of the MAC once,
 * while the other properties read straight from the wrapped object.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    public class BravoMacData
    {
        private MacData _macData;

        public BravoDigestInfo BravoDigestInfo { get; private set; }

        public static BravoMacData GetInstance(Asn1Sequence sequence)
        {
            return GetInstance(MacData.GetInstance(sequence));
        }

        public static BravoMacData GetInstance(MacData macData)
        {
            BravoMacData bravoMacData = new BravoMacData {_macData = macData};
            bravoMacData.BravoDigestInfo = BravoDigestInfo.GetInstance(bravoMacData._macData.Mac);
            return bravoMacData;
        }

        public DigestInfo Mac
        {
            get { return _macData.Mac; }
        }

        public byte[] MacSalt
        {
            get { return _macData.GetSalt(); }
        }

        /// <summary>
        /// Returned as a BigInteger, so callers converting it to int must handle values outside
        /// that range.
        /// </summary>
        public BigInteger Iterations
        {
            get { return _macData.IterationCount; }
        }
    }
}
