/*
 * Encodes as an empty DER sequence with no fields.
 */
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.country.br.pelranex.otherNames
{
    public class BackOffice : Asn1Encodable
    {
        public override Asn1Object ToAsn1Object()
        {
            return new DerSequence();
        }
    }   
}
