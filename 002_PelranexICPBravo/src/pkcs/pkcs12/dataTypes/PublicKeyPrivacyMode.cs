/*
 * Marks a content as public-key privacy mode by setting the mode flag only. The content and key
 * arguments are not kept, and GetSafeContents returns null for any input.
 */
using Org.BouncyCastle.Asn1;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.security;


namespace Pelranex.ICPBravo.pkcs.pkcs12.dataTypes
{
    public class PublicKeyPrivacyMode:PrivacyModes
    {

        public static PublicKeyPrivacyMode GetInstance(Asn1Encodable contentInfo,byte[] encryptionPublicKey)
        {
            return new PublicKeyPrivacyMode(contentInfo);
        }

        public PublicKeyPrivacyMode(Asn1Encodable contentInfo)
        {
            privacyMode = PrivacyMode.PublicKey;
        }

        public override BravoSafeContents GetSafeContents(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            return null;
        }

     
    }
}
