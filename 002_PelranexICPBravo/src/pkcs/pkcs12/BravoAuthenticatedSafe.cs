/*
 * Parses a PKCS#12 AuthenticatedSafe sequence into a list of privacy-mode wrappers, one for each
 * recognised ContentInfo, and later merges the safe contents each wrapper yields into one
 * BravoSafeContents. The constructor does the parsing right away. Decryption is left to
 * GetSafeContents, which passes the password or public key down to each wrapper and caches the
 * merged result.
 */
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Pelranex.ICPBravo.pkcs.pkcs12.dataTypes;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    public class BravoAuthenticatedSafe
    {
        private AuthenticatedSafe _authenticatedSafe;
        protected BravoSafeContents _safeContents;
        public IList<PrivacyModes> _privacyModes { get; private set; }

        public static BravoAuthenticatedSafe GetInstance(Asn1Sequence seq, string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            return new BravoAuthenticatedSafe(seq, encryptionPassword, encryptionPublicKey);
        }

        public BravoAuthenticatedSafe(Asn1Sequence seq, string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            _privacyModes = new List<PrivacyModes>();

            _authenticatedSafe = new AuthenticatedSafe(seq);

            foreach (ContentInfo contentInfo in _authenticatedSafe.GetContentInfo())
            {

                // Dispatches on the PKCS#7 content type: data (7.1) is unencrypted, encryptedData
                // (7.6) is password-protected and envelopedData (7.3) is public-key-protected. Any
                // other content type is skipped without error and adds no entry to _privacyModes.
                switch (contentInfo.ContentType.Id)
                {

                    case "1.2.840.113549.1.7.1":
                        _privacyModes.Add(NonePrivacyMode.GetInstance(contentInfo, encryptionPassword));
                        break;
                    case "1.2.840.113549.1.7.6":
                        _privacyModes.Add(PasswordPrivacyMode.GetInstance(contentInfo.Content, encryptionPassword));
                        break;
                    case "1.2.840.113549.1.7.3":
                        _privacyModes.Add(PublicKeyPrivacyMode.GetInstance(contentInfo.Content, encryptionPublicKey));
                        break;
                }

            }
        }

        public BravoSafeContents GetSafeContents(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            // After the first call the cached merged contents are returned as they are, so later
            // calls ignore the password and public key they pass.
            if (_safeContents != null)
            {
                return _safeContents;
            }

            _safeContents = new BravoSafeContents();

            foreach (PrivacyModes privacyContext in _privacyModes)
            {
                BravoSafeContents safeContents = privacyContext.GetSafeContents(encryptionPassword, encryptionPublicKey);
                // A wrapper that yields null adds nothing to the merge.
                if (safeContents != null)
                    _safeContents.MergeSafeContents(safeContents);
            }

            return _safeContents;
        }
    }
}
