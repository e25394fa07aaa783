/*
 * Stores the company name taken from an equipment OtherName as given. It encodes a name back as a
 * DER octet string of its UTF-8 bytes, with no length limit.
 */
using System;
using System.Text;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.country.br.icpbrasil.otherNames
{
    public class Equipamento
    {
        public String PjCompleteName;

        public void DecodePessoaJuridicaNome (String value)
        {
            this.PjCompleteName = value;
        }

        public Asn1Encodable EncodePessoaJuridicaNome(String cnpjName)
        {
             return new DerOctetString(Encoding.UTF8.GetBytes(cnpjName));
        }
    }
}
