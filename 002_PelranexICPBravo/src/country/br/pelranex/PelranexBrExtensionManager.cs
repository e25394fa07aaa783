/*
 * Scans the other-names in a certificate's subject alternative name. The entry with the first
 * listed OID is decoded into an Elector, the second listed OID is recognised but its value is
 * skipped, and every other type is ignored.
 */
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure.asn1;
using System.Collections.Generic;

namespace Pelranex.ICPBravo.country.br.pelranex
{
    public class PelranexBrExtensionManager : IExtensionsManager
    {
        public Elector Elector { get; private set; }

        public void DecodeOtherNamesExtensions(IEnumerable<OtherName> otherNames)
        {
            foreach (var otherName in otherNames)
            {
                switch (otherName.TypeId.Id)
                {
                    case "1.3.6.1.4.1.16590.76.1":
                        // If several entries carry this OID, the last one wins. A value that is
                        // not a sequence sets Elector to null.
                        Elector = Elector.GetInstance(otherName.Value);
                        break;

                    case "1.3.6.1.4.1.16590.76.2":
                        break;
                }
            }
        }

        public PelranexBrExtensionManager(BravoExtensionManager extensionManager)
            : base()
        {
            DecodeOtherNamesExtensions(extensionManager.GetSubjectAltName().GeneralNames.GetOtherNames());
        }
    }
}
