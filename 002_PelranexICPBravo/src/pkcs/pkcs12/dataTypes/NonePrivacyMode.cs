/*
 * Wraps a PKCS#12 content that has no encryption. The ContentInfo's octet string is parsed as a
 * sequence, and the safe contents are built from it in the constructor and cached.
 */
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;



namespace Pelranex.ICPBravo.pkcs.pkcs12.dataTypes
{
    public class NonePrivacyMode : PrivacyModes
    {
        Asn1Sequence sequence;
        /// <summary>
        /// The password is accepted so all privacy modes share one call shape, but nothing here
        /// decrypts with it.
        /// </summary>
        public NonePrivacyMode(Asn1Sequence seq,string encryptionPassword = null)
        {
            sequence = seq;

            GetSafeContents(encryptionPassword);

            privacyMode = PrivacyMode.None;
        }




        /// <summary>
        /// The content must be an octet string that holds a DER sequence, otherwise the GetInstance
        /// calls fail.
        /// </summary>
        public static NonePrivacyMode GetInstance(ContentInfo contentInfo, string encryptionPassword = null)
        {
            return new NonePrivacyMode(Asn1Sequence
                                      .GetInstance(Asn1OctetString
                                      .GetInstance(contentInfo.Content).GetOctets()), encryptionPassword);
        }






        /// <summary>
        /// Builds the safe contents on the first call only, and every later call returns the cached
        /// object.
        /// </summary>
        public override BravoSafeContents GetSafeContents(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            if (SafeContents == null)
            {
                 SafeContents = BravoSafeContents.GetInstance(sequence);
            }

            return SafeContents;
        }

    }
}
