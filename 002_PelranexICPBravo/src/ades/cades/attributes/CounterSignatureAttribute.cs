/*
 * Collects counter-signature SignerInfo entries, either flattened out of an existing attribute's
 * values or added one at a time through AddSignateure after the parameterless constructor. The
 * entries live in an Asn1EncodableVector that Sigs returns directly, so callers of Sigs share that
 * same list. Get re-parses an entry by index.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.util;
using System;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace Pelranex.ICPBravo.ades.cades.attributes
{
    public class CounterSignatureAttribute : SignaturePolicyAttribute
    {
        public static BravoOid Oid = BravoOidBase.CounterSignature;

        private Asn1EncodableVector _sigs = new Asn1EncodableVector();

        public CounterSignatureAttribute(Attribute att)
            : base(att, Oid)
        {
            DerSet sigValues = (DerSet)att.AttrValues;
            if (sigValues.Count != 0)
            {
                for (int i = 0; i < sigValues.Count; i++)
                {
                    // A value that is itself a DER set is unpacked one level, so each member
                    // becomes a separate SignerInfo. Any other value is parsed directly.
                    if (sigValues[i] is DerSet)
                    {
                        DerSet derSet = (DerSet)sigValues[i];
                        for (int j = 0; j < derSet.Count; j++)
                        {
                            SignerInfo sigInfo = SignerInfo.GetInstance(derSet[j]);
                            _sigs.Add(sigInfo);
                        }
                    }
                    else
                    {
                        SignerInfo sigInfo = SignerInfo.GetInstance(sigValues[i]);
                        _sigs.Add(sigInfo);
                    }
                }
            }

        }

        /// <summary>
        /// Starts with an empty _sigs vector, for entries added later through AddSignateure.
        /// </summary>
        public CounterSignatureAttribute()
            :base(Oid)
        {
        }

        public void AddSignateure(SignerInfo sign)
        {
            _sigs.Add(sign);
        }

        public int Size
        {
            get { return _sigs.Count; }
        }

        public SignerInfo Get(int index)
        {
            // Index runs from 0 to Size minus 1.
            return SignerInfo.GetInstance(_sigs[index]);
        }

        public Asn1EncodableVector Sigs
        {
            get { return _sigs; }
        }

    }
}
