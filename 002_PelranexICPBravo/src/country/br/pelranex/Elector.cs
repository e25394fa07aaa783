/*
 * ASN.1 type for a one-element sequence that holds an octet string, UniqueId. It is read from and
 * written to a certificate other-name value.
 */
using Org.BouncyCastle.Asn1;
using System;

namespace Pelranex.ICPBravo.country.br.pelranex
{
    public class Elector : Asn1Encodable
    {
        // ElectorDataSequenceAsn ::= SEQUENCE {
        //   uniqueId DER Octet String}
        public DerOctetString UniqueId;

        /// <summary>
        /// Any object that is neither an Elector nor an Asn1Sequence returns null, not an
        /// exception.
        /// </summary>
        public static Elector GetInstance(object obj)
        {
            if (obj is Elector)
                return ((Elector)obj);

            if (obj is Asn1Sequence)
                return new Elector((Asn1Sequence)obj);

            return null;
        }

        public Elector(Asn1Sequence seq)
        {
            // Accepts zero or one element. If that element is not an octet string it is ignored
            // and UniqueId stays null.
            if (seq.Count > 1)
                throw new ArgumentException("Bad sequence size: " + seq.Count, "seq");

            // Definição da sequencia
            var enumerator = seq.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if (item is DerOctetString)
                    this.UniqueId = (DerOctetString)item;
            }
        }

        public Elector(byte[] UniqueId)
        {
            this.UniqueId = new DerOctetString(UniqueId);
        }

        public override Asn1Object ToAsn1Object()
        {
            // Always encodes a sequence with exactly one element, the UniqueId.
            return new DerSequence(UniqueId);
        }
    }
}
