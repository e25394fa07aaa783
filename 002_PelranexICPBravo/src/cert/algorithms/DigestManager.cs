using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.cert.algorithms
{
    /// <summary>
    /// Cálculo de resumos (hash).
    /// </summary>
    public class DigestManager
    {
        /// <summary>
        /// O algoritmo de resumo, também quando criado a partir de um algoritmo de assinatura.
        /// </summary>
        public BravoOid DigestAlgorithmOid { get; private set; }

        public DigestManager(BravoOid algorithm)
        {
            string name = DigestUtilities.GetAlgorithmName(algorithm.Oid);
            if (name == null)
            {
                // Algoritmo de assinatura (ex.: SHA256WITHRSA): o resumo é a parte antes de "WITH"
                string signatureName = (algorithm.Info ?? SignerUtilities.GetEncodingName(algorithm.Oid)).ToUpperInvariant();
                name = signatureName.Substring(0, signatureName.IndexOf("WITH"));
            }
            DigestAlgorithmOid = BravoOidBase.GetBravoOid(DigestUtilities.GetObjectIdentifier(name));
        }

        public static DigestManager GetInstance(BravoOid algorithm)
        {
            return new DigestManager(algorithm);
        }

        public byte[] ComputeHash(byte[] data)
        {
            IDigest digest = DigestUtilities.GetDigest(DigestAlgorithmOid.Oid);
            digest.BlockUpdate(data, 0, data.Length);
            return DigestUtilities.DoFinal(digest);
        }
    }
}
