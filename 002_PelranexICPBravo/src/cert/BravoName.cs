/*
 * Wraps a name held as the first element of a DER sequence, built from a
 * RelativeDistinguishedName, an X509Name or an ASN.1 sequence. It converts back to an X509Name
 * through the DN string, optionally reversed.
 */
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using System;

namespace Pelranex.ICPBravo.cert
{
    public class BravoName : DerSequence
    {
        /// <summary>
        /// Reads only element 0. The parameterless constructor leaves the sequence empty until
        /// AddRelativeDistinguishedName is called.
        /// </summary>
        public RelativeDistinguishedName RelativeDistinguishedName { get { return (RelativeDistinguishedName)this[0]; } }

        public void AddRelativeDistinguishedName(RelativeDistinguishedName relativeDistinguishedName)
        {
            AddObject(relativeDistinguishedName);
        }

        public static new BravoName GetInstance(Asn1Encodable name)
        {
            // BravoName is itself an Asn1Sequence, so this check must come first to return the
            // instance unchanged instead of rewrapping it. Unmatched types yield null.
            if (name is BravoName)
            {
                return (BravoName)name;
            }

            if (name is X509Name)
            {
                return new BravoName((X509Name)name);
            }

            if (name is Asn1Sequence)
            {
                return new BravoName((Asn1Sequence)name);
            }
            return null;
        }

        public BravoName(RelativeDistinguishedName relativeDistinguishedName)
        {
            AddObject(relativeDistinguishedName);
        }

        public BravoName() { }

        /// <summary>
        /// Rebuilds the name by parsing the DN string, so the reverse flag decides component order.
        /// </summary>
        public X509Name Name(bool reverse)
        {
            return new X509Name(RelativeDistinguishedName.ToDnString(reverse));
        }

        /// <summary>
        /// An X509Name encodes as a sequence, so this reuses the sequence constructor.
        /// </summary>
        public BravoName(X509Name name)
            : this((Asn1Sequence)name.ToAsn1Object())
        {
        }

        public BravoName(Asn1Sequence seq)
        {
            AddObject(RelativeDistinguishedName.GetInstance(seq));
        }

        public void Sort(bool reverse)
        {
            RelativeDistinguishedName.Sort(reverse);
        }
    }
}
