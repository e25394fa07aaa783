/*
 * Wraps a password-encrypted PKCS#12 content held as CMS EncryptedData. Decryption uses
 * BravoMacOperations.DecodeContent with the password and the stored algorithm identifier. The
 * result is parsed into safe contents and cached. If no password is given at construction, a
 * caller must later call GetSafeContents with one.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.security;



namespace Pelranex.ICPBravo.pkcs.pkcs12.dataTypes
{
    public class PasswordPrivacyMode : PrivacyModes
    {

        private EncryptedData _encryptedData;
        private BravoEncryptedContentInfo _bravoEncryptedContentInfo;

        public static PasswordPrivacyMode GetInstance(Asn1Encodable contentInfo, string encryptionPassword = null)
        {
            return new PasswordPrivacyMode(contentInfo, encryptionPassword);
        }





        public PasswordPrivacyMode(Asn1Encodable contentInfo,string encryptionPassword = null)
        {
            _encryptedData = EncryptedData.GetInstance(contentInfo);
            this._bravoEncryptedContentInfo = BravoEncryptedContentInfo.GetInstance(this._encryptedData.EncryptedContentInfo);
            privacyMode = PrivacyMode.Password;

            // A null or empty password skips decryption, so construction only parses the
            // structure.
            if(!String.IsNullOrEmpty(encryptionPassword))
            {
                this.GetSafeContents(encryptionPassword);
            }

        }



        /// <summary>
        /// Once safe contents are cached, the password argument is ignored. With no cache and a
        /// null password the result is null.
        /// </summary>
        public override BravoSafeContents GetSafeContents(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            if (SafeContents == null)
            {
                if (encryptionPassword == null)
                {
                    return null;
                }

                // The decrypted bytes must form a DER sequence for the safe contents to be built
                // from them.
                Asn1Sequence sequence = Asn1Sequence.GetInstance(BravoMacOperations.DecodeContent(encryptionPassword, _bravoEncryptedContentInfo.EncryptedContent, _bravoEncryptedContentInfo.AlgorithmIdentifier,false));
                SafeContents = BravoSafeContents.GetInstance(sequence);
            }




            return SafeContents;
        }

        /// <summary>
        /// The CMS version number of the EncryptedData, converted to an int.
        /// </summary>
        public int GetCmsVersion
        {
            get
            {
                return this._encryptedData.Version.PositiveValue.IntValue;
            }
        }


        public EncryptedContentInfo GetEncryptedContentInfo { get { return this._encryptedData.EncryptedContentInfo; } }



        public Asn1Set GetUnprotectedAttrs { get { return this._encryptedData.UnprotectedAttrs; } }


    }
}
