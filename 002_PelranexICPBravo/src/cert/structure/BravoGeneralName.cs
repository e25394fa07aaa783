using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure.asn1;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto GeneralName
    /// GeneralName ::= CHOICE {
    /// otherName                       [0]     OtherName,
    /// rfc822Name                      [1]     IA5String,
    /// dNSName                         [2]     IA5String,
    /// x400Address                     [3]     ORAddress,
    /// directoryName                   [4]     Name,
    /// ediPartyName                    [5]     EDIPartyName,
    /// uniformResourceIdentifier       [6]     IA5String,
    /// iPAddress                       [7]     OCTET STRING,
    /// registeredID                    [8]     OBJECT IDENTIFIER }
    /// </summary>
    public class BravoGeneralName
    {
        /// <summary>
        /// Set either by a constructor or by GetInstance. Tag and DecodeName read it, so it must be
        /// set before either is used.
        /// </summary>
        private GeneralName _generalName;

        /// <summary>
        /// Contiene una construcción del objeto actual en el que en lugar de ser solo tag y obj, se especifica todo el contenido del tipo al que el tag hace referencia.
        /// Por ejemplo, en el caso del tag 2 contendrá un objeto de tipo IA5String
        /// </summary>
        public Asn1Object DecodedName { get; private set; }

        /// <summary>
        /// Obtiene el número identificativo del GeneralName
        /// </summary>
        public int Tag
        {
            get
            {
                return _generalName.TagNo;
            }
        }

        public static BravoGeneralName GetInstance(Asn1Object obj)
        {
            return GetInstance(GeneralName.GetInstance(obj));
        }

        /// <summary>
        /// Realiza la decodificación del contenido del GeneralName
        /// </summary>
        /// <returns></returns>
        public Asn1Object DecodeName()
        {
            // Stores and returns the typed content for the current tag. For X400Address,
            // DirectoryName and EdiPartyName it leaves DecodedName unchanged, which is null on a
            // fresh instance. Unknown tags return null without touching DecodedName.
            switch (this.Tag)
            {
                case GeneralName.OtherName:
                    // The name is validated as an OtherName and then turned back into its ASN.1
                    // form. DecodedName therefore holds the sequence, not an OtherName object.
                    DecodedName = OtherName.GetInstance(_generalName.Name.ToAsn1Object()).ToAsn1Object();
                    break;
                case GeneralName.Rfc822Name:
                    DecodedName = DerIA5String.GetInstance(_generalName.Name.ToAsn1Object());
                    break;
                case GeneralName.DnsName:
                    DecodedName = DerIA5String.GetInstance(_generalName.Name.ToAsn1Object());
                    break;
                case GeneralName.X400Address:
                case GeneralName.DirectoryName:
                case GeneralName.EdiPartyName:
                    break;
                case GeneralName.UniformResourceIdentifier:
                    DecodedName = DerIA5String.GetInstance(_generalName.Name.ToAsn1Object());
                    break;
                case GeneralName.IPAddress:
                    DecodedName = Asn1OctetString.GetInstance(_generalName.Name.ToAsn1Object());
                    break;
                case GeneralName.RegisteredID:
                    DecodedName = DerObjectIdentifier.GetInstance(_generalName.Name.ToAsn1Object());
                    break;
                default:
                    return null;
            }
            return DecodedName;
        }
        /// <summary>
        /// GeneralName takes the object before the tag here but the tag first in the string
        /// overload below.
        /// </summary>
        public BravoGeneralName(int tag, Asn1Object obj)
        {
            _generalName = new GeneralName(obj, tag);
            DecodedName = DecodeName();
        }
        /// <summary>
        /// GeneralName converts the string according to the tag.
        /// </summary>
        public BravoGeneralName(int tag, string obj)
        {
            _generalName = new GeneralName(tag, obj);
            DecodedName = DecodeName();
        }

        /// <summary>
        /// Leaves _generalName null. Tag and DecodeName must not be called until it is set.
        /// </summary>
        public BravoGeneralName() { }
        /// <summary>
        /// Encapsula el parámetro GeneralName en un nuevo objeto de la clase actual
        /// </summary>
        /// <param name="generalNameObj"></param>
        /// <returns></returns>
        public static BravoGeneralName GetInstance(GeneralName generalNameObj)
        {
            BravoGeneralName bravoGeneralName = new BravoGeneralName();
            bravoGeneralName._generalName = generalNameObj;
            // Decoding happens when the name is wrapped, so content that does not match its tag
            // fails here.
            bravoGeneralName.DecodedName = bravoGeneralName.DecodeName();
            return bravoGeneralName;
        }

        /// <summary>
        /// Encapsula la estructura GeneralName
        /// </summary>
        public GeneralName GetStructure
        {
            get { return _generalName; }
        }
    }
}
