using System.Collections.Generic;
using Pelranex.ICPBravo.cert.structure.asn1;

namespace Pelranex.ICPBravo.cert
{
    /// <summary>
    /// Decodifica os other names da extensão Subject Alternative Name.
    /// </summary>
    public interface IExtensionsManager
    {
        void DecodeOtherNamesExtensions(IEnumerable<OtherName> otherNames);
    }
}
