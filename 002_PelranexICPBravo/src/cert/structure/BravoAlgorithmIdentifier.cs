using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto AlgorithmIdentifier.
    /// AlgorithmIdentifier ::= SEQUENCE {
    /// algorithm  OBJECT IDENTIFIER,
    /// parameters ANY DEFINED BY algorithm OPTIONAL }
    /// </summary>
    public class BravoAlgorithmIdentifier
    {
        /// <summary>
        ///Objeto AlgorithmIdentifier
        /// </summary>
        public AlgorithmIdentifier AlgorithmIdentifier;

        /// <summary>
        /// Algoritmo usado
        /// </summary>
        public BravoOid Algorithm { get; private set; }

        /// <summary>
        /// Sal usada
        /// </summary>
        public byte[] Salt { get; private set; }

        /// <summary>
        /// Número de iteraciones
        /// </summary>
        public int IterationCount { get; private set; }

        /// <summary>
        /// The sequence is parsed as a standard AlgorithmIdentifier first, so input that is not one
        /// throws there rather than yielding a half-filled object.
        /// </summary>
        public static BravoAlgorithmIdentifier GetInstance(Asn1Sequence seq)
        {
            return GetInstance(AlgorithmIdentifier.GetInstance(seq));
        }

        public static BravoAlgorithmIdentifier GetInstance(AlgorithmIdentifier alg)
        {
            BravoAlgorithmIdentifier bravoAlgorithmIdentifier = new BravoAlgorithmIdentifier();

            bravoAlgorithmIdentifier.AlgorithmIdentifier = alg;
            bravoAlgorithmIdentifier.Algorithm = BravoOidBase.GetBravoOid(alg.ObjectID.Id);

            // Salt and IterationCount are read only when the parameters are a two-element sequence
            // that starts with an octet string. Any other parameters, including NULL or absent
            // ones, leave Salt null and IterationCount 0.
            if (alg.Parameters is Asn1Sequence parameters && parameters.Count == 2 && parameters[0] is Asn1OctetString)
            {
                bravoAlgorithmIdentifier.Salt = ((Asn1OctetString)parameters[0]).GetOctets();
                bravoAlgorithmIdentifier.IterationCount = ((DerInteger)parameters[1]).Value.IntValue;
            }

            return bravoAlgorithmIdentifier;
        }

        /// <summary>
        /// Used only by GetInstance, which fills the members from an already parsed structure
        /// instead of re-encoding them.
        /// </summary>
        private BravoAlgorithmIdentifier() { }

        /// <summary>
        /// Crea un nuevo objeto BravoAlgorithmIdentifier con el algoritmo, sal y número de iteraciones pasados como parámetro
        /// </summary>
        /// <param name="algorithmOid"></param>
        /// <param name="salt"></param>
        /// <param name="iterationCount"></param>
        public BravoAlgorithmIdentifier(BravoOid algorithmOid, byte[] salt = null, int iterationCount = 0)
        {
            Algorithm = algorithmOid;
            Salt = salt;
            IterationCount = iterationCount;

            Asn1EncodableVector v = new Asn1EncodableVector();
            // A null salt is left out of the parameters.
            if (salt != null)
            {
                v.Add(new DerOctetString(salt));
            }
            // A count of 0 is left out, so zero cannot be encoded as an explicit iteration count.
            if (iterationCount != 0)
            {
                v.Add(new DerInteger(iterationCount));
            }

            DerSequence seq = new DerSequence(v);
            // With neither salt nor count the parameters are DER NULL, not an empty sequence. With
            // only one of them the sequence has one element, and GetInstance will not read it
            // back, because it needs both.
            AlgorithmIdentifier = new AlgorithmIdentifier(algorithmOid.Oid, v.Count == 0 ? DerNull.Instance : seq);
        }
    }
}
