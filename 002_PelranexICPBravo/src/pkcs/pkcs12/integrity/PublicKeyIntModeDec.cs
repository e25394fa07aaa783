using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.repository;

namespace Pelranex.ICPBravo.pkcs.pkcs12.integrity
{
    /// <summary>
    /// Parse an BravoPkcs12 Public Key Integrity (cms signature) Mode
    /// </summary>
    public class PublicKeyIntModeDec:BravoPkcs12
    {
      /// <summary>
      /// Always returns null, whatever the arguments.
      /// </summary>
      public static PasswordIntModeDec DecodeInstance(Pfx Pfx,string encryptionPassword = null, byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
          return null;
        }
    }
}
