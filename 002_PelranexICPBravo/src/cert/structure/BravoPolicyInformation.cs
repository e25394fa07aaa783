/*
 * Wraps an X.509 PolicyInformation, which is a policy OID with optional qualifiers. GetInstance
 * parses the library structure and wraps each qualifier. The public constructor goes the other
 * way, encoding the given qualifier wrappers into a new PolicyInformation. PolicyQualifier offers
 * the first qualifier as a shortcut.
 */
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.cert.structure
{
    public class BravoPolicyInformation
    {
        private PolicyInformation _policyInformation;

        
        public DerObjectIdentifier PolicyIdentifier
        {
            get { return _policyInformation.PolicyIdentifier; }
        }

        /// <summary>
        /// Gives the policy OID in its dotted string form.
        /// </summary>
        public string BravoPolicyIdentifier
        {
            get { return _policyInformation.PolicyIdentifier.Id; }
        }

        private readonly IList<BravoPolicyQualifierInfo> _policyQualifierInfos = new List<BravoPolicyQualifierInfo>();
        public ICollection<BravoPolicyQualifierInfo> PolicyQualifiers
        {
            get { return _policyQualifierInfos; }
        }

        /// <summary>
        /// Null when the policy has no qualifiers.
        /// </summary>
        public BravoPolicyQualifierInfo PolicyQualifier
        {
            get { return PolicyQualifiers.FirstOrDefault(); }
        }

        public static BravoPolicyInformation GetInstance(object policyInformation)
        {
            return GetInstance(PolicyInformation.GetInstance(policyInformation));
        }

        public static BravoPolicyInformation GetInstance(PolicyInformation policyInformationObj)
        {
            BravoPolicyInformation bravoPolicyInformation = new BravoPolicyInformation();
            bravoPolicyInformation._policyInformation = policyInformationObj;

           

            // Qualifiers are optional, so a policy without them keeps an empty list. Elements that
            // are not ASN.1 sequences are skipped without error.
            if (bravoPolicyInformation._policyInformation.PolicyQualifiers != null)
            {
                var qualifiers = policyInformationObj.PolicyQualifiers.GetEnumerator();
                while (qualifiers.MoveNext())
                {
                    var qualifier = qualifiers.Current;
                    if (qualifier is Asn1Sequence)
                    {
                        BravoPolicyQualifierInfo bravoPolicyQualifierInfo =
                        BravoPolicyQualifierInfo.GetInstance(qualifier);
                        bravoPolicyInformation.PolicyQualifiers.Add(bravoPolicyQualifierInfo);
                    }
                }
            }

            return bravoPolicyInformation;
        }

        private BravoPolicyInformation()
        { }


        public BravoPolicyInformation(BravoOid oid, List<BravoPolicyQualifierInfo> policyQualifierInfoList)
        {
            Asn1EncodableVector seq = new Asn1EncodableVector();
            // Qualifiers are encoded in list order, and an empty list still produces an empty
            // qualifier sequence.
            foreach (var policyQualifierInfo in policyQualifierInfoList)
            {
                seq.Add(policyQualifierInfo.GetStructure);
            }

            _policyInformation = new PolicyInformation(oid.Oid, new DerSequence(seq));
            // The caller's list is stored by reference. Later additions to it show up in
            // PolicyQualifiers but not in the sequence already encoded above.
            this._policyQualifierInfos = policyQualifierInfoList;
        }

        public PolicyInformation GetStructure
        {
            get { return _policyInformation; }
        }

    }
}
