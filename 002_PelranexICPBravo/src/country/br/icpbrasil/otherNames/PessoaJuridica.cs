/*
 * Stores company identifiers decoded from OtherName values unchanged. It encodes values back as
 * DER octet strings of their UTF-8 bytes.
 */
using System;
using System.Text;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.country.br.icpbrasil.otherNames
{
    public class PessoaJuridica
    {

        public String Cnpj { get; private set; }
        public String ResponsavelNome { get; private set; }
        public String Cei { get; private set; }

        public void DecodePjCnpj (String value)
        {
            this.Cnpj = value;
        }

        public Asn1Encodable EncodePjCnpj (string cnpj)
        {
            // Strips '-', '.' and '/' before the length check, so 12.345.678/0001-90 becomes the
            // 14 characters 12345678000190 and passes. Unlike the PessoaFisica encoders, it adds
            // no zero padding to a fixed width.
            cnpj = cnpj.Replace("-", "").Replace(".", "").Replace("/", "");
            if (cnpj.Length > 14)
                throw new Exception("Wrong Cnpj lenght");

            return new DerOctetString(Encoding.UTF8.GetBytes(cnpj));
        }

        public void DecodePjCei(String value)
        {
            this.Cei = value;
        }

        public void DecodePjResponsavelNome(String responsavelName)
        {
            this.ResponsavelNome = responsavelName;
        }

        public Asn1Encodable EncodePjReponsavelNome(String value)
        {
            return new DerOctetString(Encoding.UTF8.GetBytes(value));
        }   
    }
}
