/*
 * Holds the certificate policies of an X.509 extension as a list of BravoPolicyInformation
 * wrappers and can turn that list back into a DER sequence. GetInstance decodes the raw value and
 * converts each element in order. The list constructor takes ready-made policies for a new
 * certificate, and EncodedExtension encodes them in the same order.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert.structure;
using System.Collections.Generic;
using System.Linq;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoCertificatePolicies : BravoX509Extension
    {
        private readonly IList<BravoPolicyInformation> _policyInformations = new List<BravoPolicyInformation>();

        public IList<BravoPolicyInformation> PolicyInformationsList { get { return _policyInformations; } }
        /// <summary>
        /// Returns the first policy only; First throws InvalidOperationException when the list is
        /// empty.
        /// </summary>
        public BravoPolicyInformation PolicyInformation { get { return this._policyInformations.First(); } }
        public static BravoCertificatePolicies GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoCertificatePolicies bravoX509Extension = new BravoCertificatePolicies(extension, extnId);

            // A value that does not decode to a sequence leaves the list empty instead of failing.
            var policies = bravoX509Extension.GetExtensionValue() as Asn1Sequence;


            if (policies != null)
            {
                foreach (var item in policies)
                {
                    var policyInformation = BravoPolicyInformation.GetInstance(item);

                    bravoX509Extension._policyInformations.Add(policyInformation);
                }
            }

            return bravoX509Extension;
        }

        private BravoCertificatePolicies(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }

        public BravoCertificatePolicies(List<BravoPolicyInformation> policyInformationList)
        {
            // Stores the caller's list itself, so later changes to it show up both here and in
            // EncodedExtension.
            this._policyInformations = policyInformationList;
        }

        #region IX509Extensions Members
        public Asn1Sequence EncodedExtension()
        {

            Asn1EncodableVector vector = new Asn1EncodableVector();

            foreach (BravoPolicyInformation policyInformation in _policyInformations)
            {
                vector.Add(policyInformation.GetStructure);
            }

            return new DerSequence(vector);
        }
        #endregion
    }
}
