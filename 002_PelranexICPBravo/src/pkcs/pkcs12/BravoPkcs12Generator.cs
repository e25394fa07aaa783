/*
 * Base class for building a PKCS#12 file. Callers add private-key bags and certificate bags one at
 * a time, and the shared BravoSafeContents turns each bag into a ContentInfo that is appended to
 * contentInfos in call order. A concrete subclass, picked by GetInstance, produces the output
 * through GenAuthSafe and GeneratePfx, and EncodeAuthenticatedSafe wraps the collected
 * ContentInfos into one AuthenticatedSafe. Every public add method first runs validateParams and
 * returns its report, so the credential the integrity mode needs must be set before any bag is
 * added.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.pkcs.pkcs12.dataTypes;
using Pelranex.ICPBravo.pkcs.pkcs12.integrity;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    public abstract class BravoPkcs12Generator
    {
        /// <summary>
        /// Iteration count written into the default PBE algorithm identifiers. It is read as each
        /// bag is added, so a new value only affects bags added afterwards.
        /// </summary>
        private int defaultIC = 1024;

        /// <summary>
        /// ContentInfos in the order the bags were added; EncodeAuthenticatedSafe keeps this order
        /// unchanged.
        /// </summary>
        private Asn1EncodableVector contentInfos;

        private BravoSafeContents safeContents;

        private readonly IntegrityMode _integrityMode;

        public string EncryptionPassword { get; set; }
        public byte[] EncryptionPublicKey { get; set; }

        public int DefaultIC
        {
            get { return defaultIC; }
            set { defaultIC = value; }
        }


        public abstract BravoValidationReport GeneratePfx();

        public BravoPkcs12 GeneratedPkcs12 { get; set; }

        /// <summary>
        /// Leaves _integrityMode at the enum's default value, so validateParams checks whichever
        /// mode that value is.
        /// </summary>
        public BravoPkcs12Generator()
        {
            contentInfos = new Asn1EncodableVector();
            safeContents = new BravoSafeContents();
        }

        /// <summary>
        /// Only IntegrityMode.Password yields a generator. PublicKey and any other value return
        /// null, so callers must check the result. The password and public key are handed to the
        /// subclass constructor.
        /// </summary>
        public static BravoPkcs12Generator GetInstance(IntegrityMode integrityMode, string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            switch (integrityMode)
            {
                case IntegrityMode.Password:
                    return new PasswordIntegrityModeGen(encryptionPassword, encryptionPublicKey);

                case IntegrityMode.PublicKey:
                    return null;

            }
            return null;
        }

        public BravoPkcs12Generator(IntegrityMode integrityMode) : this()
        {
            _integrityMode = integrityMode;
        }

        protected AuthenticatedSafe EncodeAuthenticatedSafe()
        {
            return new AuthenticatedSafe(new DerSequence(contentInfos));
        }


        /// <summary>
        /// Routes by runtime type to the BouncyCastle overload or the .NET overload. A null key or
        /// any other type falls through: a validation report is built and a PrivateKeyNotFound
        /// error is added to it, even when validation has already failed.
        /// </summary>
        public BravoValidationReport AddPkcs8ShroudedKeyBag(object privateKey, PrivacyMode privacyMode, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {

            if (privateKey is AsymmetricKeyParameter)
            {
                return AddPkcs8ShroudedKeyBag((AsymmetricKeyParameter)privateKey, privacyMode, algorithmIdentifier);
            }
            if (privateKey is System.Security.Cryptography.AsymmetricAlgorithm)
            {
                return AddPkcs8ShroudedKeyBag((System.Security.Cryptography.AsymmetricAlgorithm)privateKey, privacyMode, algorithmIdentifier);
            }
            var report = validateParams();
            report.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.PrivateKeyNotFound, "Private Key Not Found!"));
            return report;
        }
        public BravoValidationReport AddPkcs8ShroudedKeyBag(AsymmetricKeyParameter privateKey, PrivacyMode privacyMode, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {
            var report = validateParams();
            if (!report.IsValid)
                return report;

            if (privateKey == null)
            {
                report.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.PrivateKeyNotFound, "Private Key Not Found!"));
                return report;
            }

            // Serialises the key as a DER-encoded PKCS#8 PrivateKeyInfo before it is wrapped in
            // the bag.
            byte[] encodedPrivateKey = PrivateKeyInfoFactory.CreatePrivateKeyInfo(privateKey).ToAsn1Object().GetDerEncoded();
            AddPkcs8ShroudedKeyBag(encodedPrivateKey, privacyMode, algorithmIdentifier);

            return report;
        }

        public BravoValidationReport AddPkcs8ShroudedKeyBag(System.Security.Cryptography.AsymmetricAlgorithm privateKey, PrivacyMode privacyMode, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {
            var report = validateParams();
            if (!report.IsValid)
                return report;

            // Only RSA keys are accepted from the .NET side. Any other algorithm, or null, is
            // reported as PrivateKeyNotFound.
            if (!(privateKey is System.Security.Cryptography.RSA))
            {
                report.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.PrivateKeyNotFound, "Private Key Not Found!"));
                return report;
            }

            byte[] encodedPrivateKey = new BravoPrivateKeyFactory().SerializePrivateKey((System.Security.Cryptography.RSA)privateKey);
            AddPkcs8ShroudedKeyBag(encodedPrivateKey, privacyMode, algorithmIdentifier);

            return report;
        }

        /// <summary>
        /// This overload returns no report; each public caller returns the report it validated
        /// before calling here.
        /// </summary>
        private void AddPkcs8ShroudedKeyBag(byte[] encodedPrivateKey, PrivacyMode privacyMode, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {
            // Without an explicit algorithm, the key bag uses BravoOidBase.PbeShaAnd3Key3DesCbc
            // with a fresh 20-byte random salt and DefaultIC iterations, which is 1024 unless
            // changed.
            if (algorithmIdentifier == null)
            {
                algorithmIdentifier = new BravoAlgorithmIdentifier(
                                                                BravoOidBase.PbeShaAnd3Key3DesCbc,
                                                                BravoUtil.GenerateRandomBytes(20),
                                                                DefaultIC);
            }

            ContentInfo contentInfo = safeContents.GenPkcs8ShroudedKeyBag(
                                                        privacyMode,
                                                        encodedPrivateKey,
                                                        algorithmIdentifier,
                                                        EncryptionPassword, EncryptionPublicKey);

            contentInfos.Add(contentInfo);
        }

        public BravoValidationReport AddCertBag(BravoCertificate certificate, PrivacyMode privacyMode, bool addChain, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {
            var report = validateParams();
            if (!report.IsValid)
                return report;

            // Certificate bags default to BravoOidBase.PbeShaAnd40BitRc2Cbc instead of the key-bag
            // algorithm, again with a fresh 20-byte random salt and DefaultIC iterations.
            if (algorithmIdentifier == null)
            {
                algorithmIdentifier = new BravoAlgorithmIdentifier(
                                                                                BravoOidBase.PbeShaAnd40BitRc2Cbc,
                                                                                BravoUtil.GenerateRandomBytes(20),
                                                                                DefaultIC);
            }

            ContentInfo contentInfo = safeContents.GenCertBag(
                                                        privacyMode,
                                                        certificate,
                                                        addChain,
                                                        algorithmIdentifier,
                                                        EncryptionPassword, EncryptionPublicKey);

            // Each call adds exactly one ContentInfo, whether or not addChain is set.
            contentInfos.Add(contentInfo);
            return report;
        }

        public abstract ContentInfo GenAuthSafe();

        /// <summary>
        /// Collects errors instead of throwing. Password mode needs a non-empty EncryptionPassword,
        /// and PublicKey mode needs a non-empty EncryptionPublicKey. Any other mode passes with an
        /// empty report. Both checks read the properties at the moment of the call.
        /// </summary>
        protected BravoValidationReport validateParams()
        {
            BravoValidationReport report = new BravoValidationReport();

            if (_integrityMode == IntegrityMode.Password && string.IsNullOrEmpty(EncryptionPassword))
                report.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.ObjectNotFound, "Password Integrity Mode require a password (String). Try GeneratePkcs12(String yourPassword)"));

            if (_integrityMode == IntegrityMode.PublicKey && (EncryptionPublicKey == null || EncryptionPublicKey.Length == 0))
                report.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.ObjectNotFound, "Publikey Integrity Mode require a Publickey (byte[]). Try GeneratePkcs12(Byte[] publicKey)"));

            return report;
        }
    }
}
