using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.pkcs.pkcs12.safeBags;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.security;
using Org.BouncyCastle.Asn1.Cms;
using Pelranex.ICPBravo.cert;
using ContentInfo = Org.BouncyCastle.Asn1.Pkcs.ContentInfo;
using EncryptedData = Org.BouncyCastle.Asn1.Cms.EncryptedData;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    /// <summary>
    /// The contents of the AuthenticatedSafe.
    /// </summary>
    public class BravoSafeContents
    {
        #region Attributes
        /// <summary>
        /// The PrivateKey List.
        /// </summary>
        public List<BravoPkcs8ShroudedKeyBag> BravoPkcs8ShroudedKeyBags { get; private set; }

        /// <summary>
        /// The CertBags List.
        /// </summary>
        public BravoCertBags BravoCertBags { get; private set; }

        /// <summary>
        /// The KeyBags List.
        /// </summary>
        public List<BravoKeyBag> BravoKeyBags { get; private set; }

        /// <summary>
        /// The CrlBags List.
        /// </summary>
        public List<BravoCrlBag> BravoCrlBags { get; private set; }

        /// <summary>
        /// The SecretBags List.
        /// </summary>
        public List<BravoSecretBag> BravoSecretBags { get; private set; }

        /// <summary>
        /// The SafeContents List.
        /// </summary>
        public List<BravoSafeContentsBag> BravoSafeContentsBags { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Most common constructor.
        /// </summary>
        public BravoSafeContents()
        {
            // All six collections start empty and never null, so GetInstance and MergeSafeContents
            // can add to them without checks.
            BravoPkcs8ShroudedKeyBags = new List<BravoPkcs8ShroudedKeyBag>();
            BravoCertBags = new BravoCertBags();
            BravoKeyBags = new List<BravoKeyBag>();
            BravoCrlBags = new List<BravoCrlBag>();
            BravoSecretBags = new List<BravoSecretBag>();
            BravoSafeContentsBags = new List<BravoSafeContentsBag>();
        }

        #endregion

        #region Encode/Decode Methods
        /// <summary>
        /// Gets a new ASN1 Set with Encrypted Pkcs8 Shrouded KeyBag.
        /// </summary>
        /// <param name="privacyMode"></param>
        /// <param name="toEncode"></param>
        /// <param name="algorithmIdentifier"></param>
        /// <param name="encryptionPassword"></param>
        /// <param name="encryptionPublickey"></param>
        /// <returns></returns>
        public ContentInfo GenPkcs8ShroudedKeyBag(PrivacyMode privacyMode, byte[] toEncode,
            BravoAlgorithmIdentifier algorithmIdentifier = null, string encryptionPassword = null,
            byte[] encryptionPublickey = null)
        {
            // The password and algorithm also protect the shrouded key itself, whatever
            // privacyMode is; privacyMode only decides how the outer ContentInfo is wrapped.
            BravoPkcs8ShroudedKeyBag bravoPkcs8ShroudedKeyBag = new BravoPkcs8ShroudedKeyBag(encryptionPassword, toEncode, algorithmIdentifier, false);
            SafeBag safeBag = bravoPkcs8ShroudedKeyBag.SafeBag;

            // The key bag is wrapped as a SafeContents of exactly one bag.
            return GeneratedContentInfoPrivacyMode(privacyMode, GenerateSafeContent(safeBag), 
                encryptionPassword, encryptionPublickey, algorithmIdentifier);
        }

        /// <summary>
        /// Gets a new ASN1 Set with a Encrypted CertBag.
        /// </summary>
        /// <param name="privacyMode"></param>
        /// <param name="certificate"></param>
        /// <param name="addChain"></param>
        /// <param name="algorithmIdentifier"></param>
        /// <param name="encryptionPassword"></param>
        /// <param name="encryptionPublickey"></param>
        /// <returns></returns>
        public ContentInfo GenCertBag(PrivacyMode privacyMode, BravoCertificate certificate, bool addChain,
            BravoAlgorithmIdentifier algorithmIdentifier = null, string encryptionPassword = null,
            byte[] encryptionPublickey = null)
        {
            // The given certificate comes first, followed by its chain when addChain is set; all
            // of them end up in one SafeContents.
            BravoCertBags bravoCertBags = new BravoCertBags(certificate, addChain);
            List<SafeBag> safeBags = bravoCertBags.SafeBags(); 
            return GeneratedContentInfoPrivacyMode(privacyMode, GenerateSafeContent(safeBags), 
                encryptionPassword, encryptionPublickey, algorithmIdentifier);
        }

        /// <summary>
        /// Gets a new ASN1 Set with the encryption specified by parameter.
        /// </summary>
        /// <param name="privacyMode"></param>
        /// <param name="safeContents"></param>
        /// <param name="encryptionPassword"></param>
        /// <param name="encryptionPublickey"></param>
        /// <param name="algorithmIdentifier"></param>
        /// <returns></returns>
        public ContentInfo GeneratedContentInfoPrivacyMode(PrivacyMode privacyMode, DerSequence safeContents,
            string encryptionPassword = null, byte[] encryptionPublickey = null, 
            BravoAlgorithmIdentifier algorithmIdentifier =  null)
                {
                    // Returns null for PublicKey mode and for any mode not listed, so callers must
                    // check the result before encoding it.
                    switch (privacyMode)
                            {
                                case PrivacyMode.None:
                                    return EncodeNotEncryptedPrivMode(safeContents);
                                case PrivacyMode.Password:
                                    return EncodePasswordPriMode(safeContents, encryptionPassword, algorithmIdentifier);
                                case PrivacyMode.PublicKey:
                                    return EncodePublicKeyPriMode(safeContents, encryptionPublickey);
                                default:
                                    return null;
                             }
                }

        /// <summary>
        /// Generates a SafeContents sequence from a list of safe bags.
        /// </summary>
        /// <param name="safeBags"></param>
        /// <returns></returns>
        private DerSequence GenerateSafeContent(List<SafeBag> safeBags)
        {
            // Bags keep their list order inside the DER SEQUENCE; an empty list gives an empty
            // SEQUENCE rather than an error.
            Asn1EncodableVector asn1WriteableVector = new Asn1EncodableVector();
            foreach (SafeBag sb in safeBags) 
            {
                asn1WriteableVector.Add(sb);
            }
            return new DerSequence(asn1WriteableVector);
        }

        /// <summary>
        /// Generates a SafeContents sequence from a single safe bag.
        /// </summary>
        /// <param name="safeBag"></param>
        /// <returns></returns>
        private DerSequence GenerateSafeContent(SafeBag safeBag)
        {
            Asn1EncodableVector asn1WriteableVector = new Asn1EncodableVector();
            asn1WriteableVector.Add(safeBag);
            return new DerSequence(asn1WriteableVector);
        }

        /// <summary>
        /// Encode a not encripted content info.
        /// </summary>
        /// <param name="safeContents"></param>
        /// <returns></returns>
        private ContentInfo EncodeNotEncryptedPrivMode(DerSequence safeContents)
        {
            // No encryption at this level: the DER of the SafeContents sits in an OCTET STRING
            // under the data content type.
            return new ContentInfo(BravoOidBase.CmsData.Oid, new DerOctetString(safeContents));
        }

        /// <summary>
        /// Encode an encripted content info.
        /// </summary>
        /// <param name="safeContents"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private ContentInfo EncodePasswordPriMode(DerSequence safeContents, string password,
            BravoAlgorithmIdentifier algorithmIdentifier)
        {
            // algorithmIdentifier must not be null in Password mode; it is read right after
            // encryption.
            byte[] encriptedContents = 
                BravoMacOperations.EncodeContent(password, safeContents.GetEncoded(), algorithmIdentifier, false);
            var algId = algorithmIdentifier.AlgorithmIdentifier;

            // The inner content type stays data because the plaintext is a SafeContents; algId
            // tells a reader how to decrypt it with the password.
            EncryptedData encryptedData = new EncryptedData(
                new EncryptedContentInfo(BravoOidBase.CmsData.Oid, algId, 
                new DerOctetString(encriptedContents)));
            return new ContentInfo(BravoOidBase.CmsEncryptedData.Oid, encryptedData);
        }

        /// <summary>
        /// Public Key privacy mode is not supported; no content info is produced.
        /// </summary>
        /// <param name="safeContents"></param>
        /// <param name="publicKey">The key's public key.</param>
        /// <returns>Always null.</returns>
        private ContentInfo EncodePublicKeyPriMode(DerSequence safeContents, byte[] publicKey)
        {
            return null;
        }

        #endregion

        #region Static Instance
        /// <summary>
        /// Gets a Bravo SafeContent instance from an ASN1 Sequence.
        /// </summary>
        /// <param name="seq"></param>
        /// <returns>An Bravo SafeContents instance with all the parsed safebags.</returns>
        public static BravoSafeContents GetInstance(Asn1Sequence seq)
        {
            // Start from empty lists and fill them bag by bag.
            BravoSafeContents safeContents = new BravoSafeContents();

            // Every element must be a SafeBag SEQUENCE whose first item is the bag-type OID; an
            // element that is not a sequence makes the cast throw.
            IEnumerator seqEnum = seq.GetEnumerator();
            while (seqEnum.MoveNext())
            {
                Asn1Sequence asn1Current = (Asn1Sequence)seqEnum.Current;
                var seqId = DerObjectIdentifier.GetInstance(asn1Current[0].ToAsn1Object()).Id;
                switch (seqId)
                {
                    case "1.2.840.113549.1.12.10.1.1":
                        safeContents.BravoKeyBags.Add(BravoKeyBag.GetInstance(asn1Current));
                        break;
                    case "1.2.840.113549.1.12.10.1.2":
                        safeContents.BravoPkcs8ShroudedKeyBags.Add
                            (BravoPkcs8ShroudedKeyBag.GetInstance(asn1Current));
                        break;
                    case "1.2.840.113549.1.12.10.1.3":
                        // Cert bags are parsed by BravoCertBags.Add rather than here.
                        safeContents.BravoCertBags.Add(asn1Current);
                        break;
                    case "1.2.840.113549.1.12.10.1.4":
                        safeContents.BravoCrlBags.Add(BravoCrlBag.GetInstance(asn1Current));
                        break;
                    case "1.2.840.113549.1.12.10.1.5":
                        safeContents.BravoSecretBags.Add(BravoSecretBag.GetInstance(asn1Current));
                        break;
                    case "1.2.840.113549.1.12.10.1.6":
                        safeContents.BravoSafeContentsBags.Add(BravoSafeContentsBag.GetInstance(asn1Current));
                        break;
                    // Bags with an OID not listed above are dropped without any error.
                    default: break;
                }
            }
            return safeContents;
        }

        /// <summary>
        /// Merge a Safecontents instance with this instance.
        /// </summary>
        /// <param name="bravoSafeContents"></param>
        public void MergeSafeContents(BravoSafeContents bravoSafeContents)
        {
            // Appends without removing duplicates, so merging the same contents twice lists every
            // bag twice. The bag objects are added by reference. Passing this instance itself
            // throws, because each list would grow while it is being enumerated.
            foreach (var kBag in bravoSafeContents.BravoPkcs8ShroudedKeyBags)
            {
                BravoPkcs8ShroudedKeyBags.Add(kBag);
            }
            foreach (var certBag in bravoSafeContents.BravoCertBags.CertBags)
            {
                BravoCertBags.Add(certBag);
            }
            foreach (var kBag in bravoSafeContents.BravoKeyBags)
            {
                BravoKeyBags.Add(kBag);
            }
            foreach (var crlBag in bravoSafeContents.BravoCrlBags)
            {
                BravoCrlBags.Add(crlBag);
            }
            foreach (var secBag in bravoSafeContents.BravoSecretBags)
            {
                BravoSecretBags.Add(secBag);
            }
            foreach (var sc in bravoSafeContents.BravoSafeContentsBags)
            {
                BravoSafeContentsBags.Add(sc);
            }
        }
        #endregion
    }
}
