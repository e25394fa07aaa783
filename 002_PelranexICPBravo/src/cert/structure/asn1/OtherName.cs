using System;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.cert.structure.asn1
{
    /// <summary>
    /// Holds SEQUENCE { type-id, value }, with the value kept without its [0] tag.
    /// </summary>
    public class OtherName : Asn1Encodable
    {
        private DerObjectIdentifier _typeId { get; set; }
        private Asn1Object _value { get; set; }

        public Asn1Object Value
        {
            get { return _value; }
        }

        public DerObjectIdentifier TypeId
        {
            get { return _typeId; }
        }

        /**
        * return an OtherName from the passed in object.
        *
        * @param obj an OtherName or an object that can be converted into one.
        * @return an OtherName instance, or null.
        * @exception ArgumentException if the object cannot be converted.
        */
        public static OtherName GetInstance(object obj)
        {
            // Null input returns null, not an exception.
            if (obj == null || obj is OtherName)
            {
                return (OtherName)obj;
            }

            Asn1Sequence seq = obj as Asn1Sequence;

            if (seq != null)
            {
                return new OtherName(seq);
            }

            throw new ArgumentException(
                "unknown object in factory: " + obj.GetType().Name, "obj");
        }


        /**
         * Constructor from ASN1Sequence.
         * <p>
         * The sequence is of type OtherName:
         * <p>
         * OtherName ::= SEQUENCE {
         * type-id    OBJECT IDENTIFIER,
         * value      [0] EXPLICIT ANY DEFINED BY type-id }
         *
         * @param seq The ASN1Sequence.
         */
        public OtherName(Asn1Sequence seq)
        {
            // Any count other than 2 is rejected. ArgumentNullException derives from
            // ArgumentException, so callers catching ArgumentException still catch it.
            if (seq.Count != 2)
            {
                throw new ArgumentNullException("seq");
            }

            DerObjectIdentifier derObj = seq[0] as DerObjectIdentifier;

            if (derObj == null)
            {
                throw new ArgumentNullException("type-id");
            }

            _typeId = derObj;

            // A tagged value is unwrapped without checking the tag number. A bare OCTET STRING is
            // also accepted. Any other type leaves Value null.
            if (seq[1] is Asn1TaggedObject)
            {
                Asn1TaggedObject asn1TaggedObject = seq[1] as Asn1TaggedObject;

                if (asn1TaggedObject != null)
                {
                    _value = asn1TaggedObject.GetObject();
                }
            }
            else if (seq[1] is Asn1OctetString)
            {
                Asn1OctetString asn1OctetString = seq[1] as Asn1OctetString;

                if (asn1OctetString != null)
                {
                    _value = asn1OctetString;
                }
            }
        }

        /**
        * Constructs an Other Name.
        *
        * @param oid the Object Identifier.
        * @param value  the value.
        */
        public OtherName(DerObjectIdentifier oid, Asn1Encodable value)
        {
            if (oid == null)
            {
                throw new ArgumentNullException("type-id");
            }
            _typeId = oid;

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Stored untagged, the same as a value parsed from a sequence.
            _value = value.ToAsn1Object();
        }

        public override Asn1Object ToAsn1Object()
        {
            // Adds an explicit [0] tag unless the value already carries one. This means a bare
            // OCTET STRING that was parsed is written back tagged.
            Asn1Object taggedValue = _value is Asn1TaggedObject ? _value : new DerTaggedObject(0, _value);
            return new DerSequence(_typeId, taggedValue);
        }

        protected bool Asn1Equals(Asn1Encodable asn1Object)
        {
            OtherName other = asn1Object as OtherName;

            if (other == null)
            {
                return false;
            }

            // Two instances are equal only when both type-id and value compare equal.
            return Equals(_typeId, other._typeId) && Equals(_value, other._value);
        }

        protected int Asn1GetHashCode()
        {
            // XORs the field hashes, with a null field contributing nothing.
            int hash = _typeId == null ? 0 : _typeId.GetHashCode();

            if (_value != null)
            {
                hash ^= _value.GetHashCode();
            }

            return hash;
        }
    }
}
