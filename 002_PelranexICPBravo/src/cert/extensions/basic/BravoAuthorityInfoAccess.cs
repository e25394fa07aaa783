/*
 * Parses an Authority Information Access extension into a list of access-description wrappers.
 * GetInstance is the only way to build one. It wraps the raw extension through the base class,
 * decodes its value as a sequence, and converts each inner sequence, in order, into a
 * BravoAccessDescription.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert.structure;
using System.Collections.Generic;

namespace Pelranex.ICPBravo.cert.extensions
{
    public class BravoAuthorityInfoAccess : BravoX509Extension
    {  
        private readonly IList<BravoAccessDescription> _accessDescriptions = new List<BravoAccessDescription>();

        public IList<BravoAccessDescription> AccessDescription { get { return _accessDescriptions; } }

        public static BravoAuthorityInfoAccess GetInstance(X509Extension extension, DerObjectIdentifier extnId)
        {
            BravoAuthorityInfoAccess bravoX509Extension = new BravoAuthorityInfoAccess(extension, extnId);

            // The cast throws InvalidCastException when the decoded value is not a sequence.
            var aia = (Asn1Sequence)bravoX509Extension.GetExtensionValue();

            foreach (var ad  in aia)
            {
                if (ad is Asn1Sequence)
                {
                    bravoX509Extension._accessDescriptions.Add(BravoAccessDescription.GetInstance((Asn1Object)ad));
                }
            }


            return bravoX509Extension;
        }

        private BravoAuthorityInfoAccess(X509Extension extension, DerObjectIdentifier extnId) : base(extension, extnId) { }
    }
}
