/*
 * Decodes a sequence of OtherName entries into three holder objects. Each entry's value is read as
 * a UTF-8 string from an octet string, or taken from a printable string. Its type OID then picks
 * one decode method on PessoaFisica, PessoaJuridica or Equipamento. The holders live as long as
 * the manager, so a later entry or a later call overwrites fields set earlier.
 */
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.country.br.icpbrasil.otherNames;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    public class BrExtensionManager : IExtensionsManager
    {
        /// <summary>
        /// The three holders are filled only by DecodeOtherNamesExtensions; read their properties
        /// after it has run.
        /// </summary>
        public PessoaFisica PessoaFisica = new PessoaFisica();

        public PessoaJuridica PessoaJuridica = new PessoaJuridica();

        public Equipamento Equipamento = new Equipamento();

        public void DecodeOtherNamesExtensions (IEnumerable<OtherName> otherNames)
        {
            foreach (OtherName item in otherNames)
            {
                // Stays null for any other ASN.1 value type. The fixed-layout decoders
                // DecodePfResponsavel and DecodePfEleitor call Substring on it and then throw a
                // NullReferenceException.
                string value = null;

                if (item.Value is Asn1OctetString)
                    value = Encoding.UTF8.GetString((item.Value as Asn1OctetString).GetOctets());

                else if (item.Value is DerPrintableString)
                    value = DerPrintableString.GetInstance(item.Value).GetString();

                // Matching is on the dotted OID text, and an OID with no case is skipped without
                // error.
                switch (item.TypeId.Id)
                {
                    #region OtherName

                    case "2.16.76.1.3.1":
                        // About PessoaFisica
                        PessoaFisica.DecodePfResponsavel(value);
                        break;

                    case "2.16.76.1.3.6":
                        PessoaFisica.DecodePfCei(value);
                        break;

                    case "2.16.76.1.3.5":
                        PessoaFisica.DecodePfEleitor(value);
                        break;

                    case "2.16.76.1.3.9":
                        PessoaFisica.DecodePfRic(value);
                        break;

                    case "2.16.76.1.3.4":
                        PessoaFisica.DecodePfResponsavel(value);
                        break;

                    case "2.16.76.1.3.2":
                        // About Pessoa Juridica
                        PessoaJuridica.DecodePjResponsavelNome(value);
                        break;

                    case "2.16.76.1.3.3":
                        PessoaJuridica.DecodePjCnpj(value);
                        break;

                    case "2.16.76.1.3.7":
                        PessoaJuridica.DecodePjCei(value);
                        break;

                    case "2.16.76.1.3.8":
                        // About Equipamento
                        Equipamento.DecodePessoaJuridicaNome(value);
                        break;

                    #endregion
                }
            }
        }
    }
}
