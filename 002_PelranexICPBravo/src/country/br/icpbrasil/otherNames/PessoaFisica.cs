using System;
using System.Text;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.country.br.icpbrasil.otherNames
{
    public class PessoaFisica
    {
        public String DataNascimento { get; private set; }
        public String Cpf { get; private set; }
        public String Nis { get; private set; }
        public String Rg { get; private set; }
        public String OrgaoExpedidor { get; private set; }
        public String Cei { get; private set; }
        public String TituloDeEleitor { get; private set; }
        public String ZonaEleitoral { get; private set; }
        public String Secao { get; private set; }
        public String Municipio { get; private set; }
        public String Ric { get; private set; }

        /// <summary>
        /// Fixed layout: birth date at 0-7, CPF at 8-18, NIS at 19-29, RG at 30-44, issuing body
        /// from 45 on. Input shorter than 45 characters throws ArgumentOutOfRangeException.
        /// </summary>
        public void DecodePfResponsavel (String value)
        {
            DataNascimento = value.Substring (0,8);
            Cpf = value.Substring (8,11);
            Nis = value.Substring (19,11);
            Rg = value.Substring (30,15);
            OrgaoExpedidor = value.Substring (45);
        }

        /// <summary>
        /// Builds the 55-byte block, 8+11+11+15+10, at the same offsets DecodePfResponsavel reads.
        /// Shorter NIS, RG and issuing body leave their trailing bytes zero.
        /// </summary>
        public Asn1Encodable EncodePfResponsavel(DateTimeOffset DataNascimento, String Cpf, String Nis, String Rg, String OrgaoExpedidor)
        {
            // Total size of the array
            byte[] dataToEncode = new byte[55];

            // Parse the bith date to string
            String birthDate = DataNascimento.ToString("ddMMyyyy");

            // Copy the date to the big array
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(birthDate), 0, dataToEncode, 0, 8);
            
            // Process the CPF value
            Cpf = Cpf.Replace(".", "").Replace("-", "");

            // The CPF slot has no padding, so exactly 11 characters must remain after dots and
            // dash are removed.
            if (Cpf.Length != 11)
                throw new Exception("Wrong Cpf lenght");

            // Copy the CPF value to the big array
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(Cpf), 0, dataToEncode, 8, 11);

            // Limits here are counted in characters, so a field fits its slot only while UTF-8
            // gives one byte per character. NIS is checked without removing punctuation.
            if (Nis.Length > 11)
                throw new Exception ("Wrong NIS lenght");
            
            // Declare the NIS big array
            byte[] nisToByte = new byte[11];
 
            // Copy nis to byte array
            Encoding.UTF8.GetBytes(Nis, 0, Nis.Length, nisToByte, 0);

            // Copy the NIS value to the big array
            Buffer.BlockCopy(nisToByte, 0, dataToEncode, 19, nisToByte.Length);

            // Process the RG value
            Rg = Rg.Replace(".", "").Replace("-", "");

            if (Rg.Length > 15)
                throw new Exception ("Wrong Rg lenght");
            
            // Declare the Rg byte array
            byte[] rgToByte = new byte[15];

            // Copy RG to byte array
            Encoding.UTF8.GetBytes(Rg, 0, Rg.Length, rgToByte, 0);

            // Copy the RG value to the big array
            Buffer.BlockCopy(rgToByte, 0, dataToEncode, 30, rgToByte.Length);

            if (OrgaoExpedidor.Length > 10)
                throw new Exception("Wrong OrgaoExpedidor lenght");

            // Declare the Orgao Expedidor byte array
            var orgaoExpedidorByte = new byte[10];

            // Copy Orgao Expedidor to the byte array
            Encoding.UTF8.GetBytes(OrgaoExpedidor, 0, OrgaoExpedidor.Length, orgaoExpedidorByte, 0);

            // Copy the OrgaoExpedidor to the big array
            Buffer.BlockCopy(orgaoExpedidorByte, 0, dataToEncode, 45, orgaoExpedidorByte.Length);

            // return the final Byte[] as a DerOctetString 
            return new DerOctetString(dataToEncode);  
            
        }

        public void DecodePfCei (String value)
        {
            this.Cei = value;
        }
        
        public Asn1Encodable EncodePfCei (String Cei)
        {
            // Fixed 12-byte slot; a shorter CEI is zero-padded at the end.
            var dataToEncode = new byte[12];

            Cei = Cei.Replace(".", "").Replace("-", "");

            if (Cei.Length > 12)
                throw new Exception("Wrong Cei lenght");

            // Copy the CEI value to the big Array
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(Cei), 0, dataToEncode, 0, Cei.Length); 

            return new DerOctetString(dataToEncode);   
        }

        /// <summary>
        /// Layout: título at 0-11, zona at 12-14, seção at 15-18, município from 19 on. Input
        /// shorter than 19 characters throws.
        /// </summary>
        public void DecodePfEleitor (String value)
        {
            this.TituloDeEleitor = value.Substring(0, 12);
            this.ZonaEleitoral = value.Substring(12, 3);
            this.Secao = value.Substring(15, 4);
            this.Municipio = value.Substring(19);
        }

        public Asn1Encodable EncodePfEleitor (String TituloDeEleitor, String ZonaEleitoral, String Secao, String Municipio)
        {
            // 12+3+4+22 = 41 bytes, matching the offsets DecodePfEleitor reads.
            var dataToEncode = new byte[41];


            // Only the título must be exactly 12 characters; zona, seção and município may be
            // shorter and are zero-padded.
            if (TituloDeEleitor.Length != 12)
                throw new Exception ("Wrong Titulo de Eleitor lenght");

            Buffer.BlockCopy(Encoding.UTF8.GetBytes(TituloDeEleitor), 0, dataToEncode, 0, 12); 

            if (ZonaEleitoral.Length > 3)
                throw new Exception("Wrong Zona eleitoral lenght");

            Buffer.BlockCopy(Encoding.UTF8.GetBytes(ZonaEleitoral), 0, dataToEncode, 12, ZonaEleitoral.Length); 

            if (Secao.Length > 4)
                throw new Exception("Wrong Secao lenght");

            Buffer.BlockCopy(Encoding.UTF8.GetBytes(Secao),0,dataToEncode, 15, Secao.Length);
            
            if (Municipio.Length > 22)
                throw new Exception("Wrong Municipio lenght");

            var Municipio_byte = new byte[22];

            Encoding.UTF8.GetBytes(Municipio, 0, Municipio.Length, Municipio_byte,0);

            Buffer.BlockCopy(Municipio_byte, 0, dataToEncode, 19, Municipio_byte.Length);
            

            return new DerOctetString(dataToEncode);
        }

        public void DecodePfRic (String value)
        {
            this.Ric = value;
        }
    }
}
