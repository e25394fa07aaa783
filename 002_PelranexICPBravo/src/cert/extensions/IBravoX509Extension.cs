using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.cert.extensions
{
    /// <summary>
    /// Extensão X.509 de um certificado ou CRL.
    /// </summary>
    public interface IBravoX509Extension
    {
        bool IsCritical { get; }

        byte[] Value { get; }

        DerObjectIdentifier ExtnId { get; set; }

        Asn1Object GetExtensionValue();
    }
}
