/*
 * Decodes a PFX in password integrity mode. DecodeInstance parses the authenticated safe from the
 * PFX octet content, passing the password and key down to the content decoders, and keeps the MAC
 * data. VerifyPin later recomputes an HMAC over those same octets, using a key derived from the
 * password, salt and iteration count, and compares it with the stored digest. VerifyPin reads _pfx
 * and MacData, so it is meaningful only on an instance built by DecodeInstance.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Pelranex.ICPBravo.repository;


namespace Pelranex.ICPBravo.pkcs.pkcs12.integrity
{
    /// <summary>
    /// Parse an BravoPkcs12 Password Integrity Mode
    /// </summary>
    public class PasswordIntModeDec : BravoPkcs12
    {
        public BravoMacData MacData { get; private set; }

        public PasswordIntModeDec()
            :base()
        {
        }



        /// <summary>
        /// The cast requires the AuthSafe content to be a DerOctetString, otherwise it throws
        /// before anything is parsed.
        /// </summary>
        public static PasswordIntModeDec DecodeInstance(Pfx Pfx, string encryptionPassword = null, byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {

            PasswordIntModeDec retorno = new PasswordIntModeDec();

            retorno._pfx = Pfx;

            Asn1Sequence sequence = Asn1Sequence.GetInstance(((DerOctetString)Pfx.AuthSafe.Content).GetOctets());

            retorno.AuthenticatedSafe =  BravoAuthenticatedSafe.GetInstance(sequence, encryptionPassword, encryptionPublicKey);

            retorno.MacData = BravoMacData.GetInstance(Pfx.MacData);
            return retorno;
        }

        /// <summary>
        /// Returns false instead of throwing when the MAC digest algorithm is not one of the two
        /// handled below.
        /// </summary>
        public bool VerifyPin(string password, bool wrongPkcs12Zero = false)
        {
            Asn1Encodable algorithmParams =
                PbeUtilities.GenerateAlgorithmParameters(MacData.BravoDigestInfo.AlgorithmIdentifier.Algorithm.Id,
                                                         MacData.MacSalt, MacData.Iterations.IntValue);

            // The flag is forwarded to BouncyCastle's PKCS#12 password conversion and must match
            // the setting used when the MAC was made.
            ICipherParameters cipherParams =
                PbeUtilities.GenerateCipherParameters(MacData.BravoDigestInfo.AlgorithmIdentifier.Algorithm.Id,
                                                      password.ToCharArray(),
                                                      wrongPkcs12Zero, algorithmParams);

            IMac mac =null;
            
            // Only the two digest OIDs marked below map to an HMAC engine. Any other leaves mac
            // null.
            switch (MacData.BravoDigestInfo.AlgorithmIdentifier.Algorithm.Id)
            {
                case ("1.3.14.3.2.26"): //sha1
                    mac = (IMac)PbeUtilities.CreateEngine("PBEwithHmacSha1");
                    break;
                case ("2.16.840.1.101.3.4.2.1"): //sha256
                    mac = (IMac)PbeUtilities.CreateEngine("PBEwithHmacSha256");
                    break;
                default:
                    break;
            }

            if(mac==null)
                return false;

            mac.Init(cipherParams);

            // If the content is not a DerOctetString, no bytes are fed to the MAC, and the
            // comparison below decides the result.
            DerOctetString content = _pfx.AuthSafe.Content as DerOctetString;
            if (content != null)
            {
                byte[] octets = content.GetOctets();
                mac.BlockUpdate(octets, 0, octets.Length);
            }

            byte[] result = new byte[mac.GetMacSize()];
            mac.DoFinal(result, 0);

            // Compares byte by byte, so a length difference also yields false.
            return Arrays.AreEqual(result, MacData.BravoDigestInfo.Digest);


        }

    }
}
