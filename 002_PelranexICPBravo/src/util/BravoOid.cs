using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// Identificador de objeto (OID) com o nome que o descreve.
    /// </summary>
    public class BravoOid
    {
        /// <summary>
        /// OID em notação de pontos.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Nome do algoritmo no BouncyCastle (assinatura e resumo) ou nome legível do OID.
        /// </summary>
        public string Info { get; private set; }

        public DerObjectIdentifier Oid
        {
            get { return new DerObjectIdentifier(Id); }
        }

        public BravoOid(string id, string info = null)
        {
            Id = id;
            Info = info;
        }

        public override bool Equals(object obj)
        {
            return obj is BravoOid other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
