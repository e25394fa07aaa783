using System;
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.pkcs.pkcs12.safeBags;
using Pelranex.ICPBravo.pkcs.pkcs12.integrity;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.src.pkcs.pkcs12.decoder;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util.validation;
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    /// <summary>
    /// The deserialized object for a PKCS#12 format.
    /// </summary>
    public class BravoPkcs12
    {
        /// <summary>
        /// The authenticated safe.
        /// </summary>
        public BravoAuthenticatedSafe AuthenticatedSafe { get; protected set; }

        /// <summary>
        /// The encoded PKCS#12
        /// </summary>
        public byte[] Encoded { get { return _pfx.GetDerEncoded(); } }

        /// <summary>
        /// The BouncyCastle Pfx structure.
        /// </summary>
        protected Pfx _pfx;

        /// <summary>
        /// Pkcs12 parsed certificate.
        /// </summary>
        protected BravoCertificate _certificate;

        /// <summary>
        /// The integrity mode.
        /// </summary>
        IntegrityMode _integrityMode;

        /// <summary>
        /// Creates a BravoPkcs12 instance from a Base64 encoded String.
        /// </summary>
        /// <param name="pkcs12B64">Base64 encoded String.</param>
        /// <param name="passwordEncryption">Password for employ in decryption</param>
        /// <param name="publicKeyEncryption">Public key for employ in decryption</param>
        /// <param name="repository">Repository</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(string pkcs12B64, string passwordEncryption = null,
            byte[] publicKeyEncryption = null, BravoCertificateRepository repository = null)
        {
            // An invalid Base64 string throws FormatException here, before any report exists.
            byte[] pkcs12Bytes = Convert.FromBase64String(pkcs12B64);
            return GetInstance(out _, pkcs12Bytes, passwordEncryption, publicKeyEncryption, repository);
        }

        /// <summary>
        /// Creates a BravoPkcs12 instance from a Base64 encoded String with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="pkcs12B64">Base64 encoded String.</param>
        /// <param name="passwordEncryption">Password for employ in decryption</param>
        /// <param name="publicKeyEncryption">Public key for employ in decryption</param>
        /// <param name="repository">Repository</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(out BravoValidationReport validationReport, string pkcs12B64, string passwordEncryption = null,
            byte[] publicKeyEncryption = null, BravoCertificateRepository repository = null)
        {
            byte[] pkcs12Bytes = Convert.FromBase64String(pkcs12B64);
            return GetInstance(out validationReport, pkcs12Bytes, passwordEncryption, publicKeyEncryption, repository);
        }

        /// <summary>
        /// Creates a BravoPkcs12 instance from a Pfx.
        /// </summary>
        /// <param name="pfx">A Pfx instance.</param>
        /// <param name="passwordEncryption">Password for employ in decryption</param>
        /// <param name="publicKeyEncryption">Public key for employ in decryption</param>
        /// <param name="repository">Repository</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(Pfx pfx, string passwordEncryption = null, byte[] publicKeyEncryption = null, BravoCertificateRepository repository = null)
        {
            // The Pfx is re-encoded and parsed again through the byte overload.
            return GetInstance(out _, pfx.GetEncoded(), passwordEncryption, publicKeyEncryption, repository);
        }

        /// <summary>
        /// Creates a BravoPkcs12 instance from a Pfx with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="pfx">A Pfx instance.</param>
        /// <param name="passwordEncryption">Password for employ in decryption</param>
        /// <param name="publicKeyEncryption">Public key for employ in decryption</param>
        /// <param name="repository">Repository</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(out BravoValidationReport validationReport, Pfx pfx, 
            string passwordEncryption = null, byte[] publicKeyEncryption = null, BravoCertificateRepository repository = null)
        {
            return GetInstance(out validationReport, pfx.GetEncoded(), passwordEncryption, publicKeyEncryption, repository);
        }

        /// <summary>
        /// Creates a BravoPkcs12 instance from bytes.
        /// </summary>
        /// <param name="pkcs12Bytes">The encoded PCKS12.</param>
        /// <param name="encryptionPassword">The password used in encryption.</param>
        /// <param name="encryptionPublicKey">The public key used in encryption.</param>
        /// <param name="repository">The certificate repository.</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(byte[] pkcs12Bytes, string encryptionPassword = null,
            byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
            return GetInstance(out _, pkcs12Bytes, encryptionPassword, encryptionPublicKey, repository);
        }

        /// <summary>
        /// Creates a BravoPkcs12 instance from bytes with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="pkcs12Bytes">The encoded PCKS12.</param>
        /// <param name="encryptionPassword">The password used in encryption.</param>
        /// <param name="encryptionPublicKey">The public key used in encryption.</param>
        /// <param name="repository">The certificate repository.</param>
        /// <returns>An instance of BravoPkcs12.</returns>
        public static BravoPkcs12 GetInstance(out BravoValidationReport validationReport, byte[] pkcs12Bytes, string encryptionPassword = null,
            byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
            validationReport = new BravoValidationReport();

            BravoPkcs12 pkcs12Item = null;

            // Parsing happens outside the try block. Malformed bytes, or a top-level object that
            // is not a sequence, throw instead of being reported.
            Asn1InputStream asn1Is = new Asn1InputStream(pkcs12Bytes);
            Pfx pfx = new Pfx((Asn1Sequence)asn1Is.ReadObject());
            try
            {
                // The integrity mode comes from the auth-safe content type. PKCS#7 data means
                // password (MAC) integrity, and signedData means public-key integrity.
                string integrityMode = pfx.AuthSafe.ContentType.Id;
                switch (integrityMode)
                {
                    case "1.2.840.113549.1.7.1":
                        pkcs12Item = PasswordIntModeDec.DecodeInstance(pfx, encryptionPassword, encryptionPublicKey, repository);
                        // If the decoder returns null, the NullReferenceException here is caught
                        // below and reported as a wrong password.
                        pkcs12Item._integrityMode = IntegrityMode.Password;
                        break;

                    case "1.2.840.113549.1.7.2":
                        // The public-key decoder receives no credentials or repository.
                        pkcs12Item = PublicKeyIntModeDec.DecodeInstance(pfx, null, null, null);
                        pkcs12Item._integrityMode = IntegrityMode.PublicKey;
                        break;

                    default:
                        // Any other content type returns null with an Invalid error.
                        validationReport.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.Invalid, "Invalid PKCS12 format."));
                        return null;
                }

                // Check encryption or get certificate. This method get certificate chain repository if it exist.
                pkcs12Item.GetCertificateWithPrivateKey(out BravoValidationReport getCertificateValidationReport, encryptionPassword, encryptionPublicKey, repository);
                // The certificate and key are loaded eagerly and cached, so later getters return
                // them regardless of the arguments they receive.
                validationReport.MergeWith(getCertificateValidationReport);
            }
            catch (Exception)
            {
                // Every exception is reported as a wrong password. The returned item may be null
                // (the decoder threw) or partly loaded (the certificate step threw).
                validationReport.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.InvalidPassword, "Wrong password or key!"));
            }

            return pkcs12Item;
        }

        /// <summary>
        /// Generate a new PKCS#12 from this instance with a new password.
        /// </summary>
        /// <param name="newEncryptionPassword">The new password.</param>
        /// <param name="encryptionPassword">The current password</param>
        /// <returns></returns>
        public BravoPkcs12 ChangePassword(string newEncryptionPassword, string encryptionPassword = null)
        {
            // Requires both a certificate and its private key, otherwise returns null. Only the
            // password is used here, never a public key.
            if (GetCertificateWithPrivateKey(encryptionPassword) == null || !_certificate.HasPrivateKey)
            {
                return null;
            }
            // GetInstance builds a generator only for Password integrity mode.
            BravoPkcs12Generator bravoPkcs12Generator = BravoPkcs12Generator.GetInstance(_integrityMode, null, null);

            // Set Password
            bravoPkcs12Generator.EncryptionPassword = newEncryptionPassword;

            // Settings values for Generator.
            bravoPkcs12Generator.AddPkcs8ShroudedKeyBag(_certificate.PrivateKey(), PrivacyMode.None);

            List<BravoCertificate> chain = _certificate.CertificateChain();
            // The chain is included only when it has at least one certificate.
            bravoPkcs12Generator.AddCertBag(_certificate, PrivacyMode.Password, (chain != null && chain.Count > 0));

            // Generating Pkcs12 from Generator.
            bravoPkcs12Generator.GeneratePfx();

            return bravoPkcs12Generator.GeneratedPkcs12;
        }

        /// <summary>
        /// Gets the certificate stored.
        /// </summary>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <param name="repository">The certificate repository</param>
        /// <returns>A BravoCertificate object.</returns>
        public BravoCertificate GetCertificate(string encryptionPassword = null, byte[] encryptionPublicKey = null
            , BravoCertificateRepository repository = null) 
        {
            return GetCertificate(out _, encryptionPassword, encryptionPublicKey, repository);
        }

        /// <summary>
        /// Gets the certificate stored with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <param name="repository">The certificate repository</param>
        /// <returns>A BravoCertificate object.</returns>
        public BravoCertificate GetCertificate(out BravoValidationReport validationReport, string encryptionPassword = null, 
            byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
            validationReport = new BravoValidationReport();
            // A cached certificate is returned with an empty report, whatever credentials are
            // passed.
            if (_certificate != null)
            {
                return _certificate;
            }

            // Both credentials missing yields an Info item, not an Error as in GetPrivateKey, and
            // null.
            if (String.IsNullOrEmpty(encryptionPassword))
            {
                if (encryptionPublicKey == null || encryptionPublicKey.Length == 0)
                {
                    validationReport.AddInfo(new BravoValidationItem(ReportType.Misc, Operation.MissingAuthElement, "Password or Key not found!"));
                    return null;
                }
            }

            try
            {
                BravoCertBags bravoCertBags = this.AuthenticatedSafe.GetSafeContents(encryptionPassword, encryptionPublicKey).BravoCertBags;
                _certificate = bravoCertBags.GetCertificateLeaf(false);

                // Without a caller repository, the certificates bundled in the PKCS#12 serve as
                // the chain source.
                if (repository == null)
                {
                    // Get Repo from Authentication Safe.
                    repository = bravoCertBags.GetPkcs12CertificateChain();
                }
                if (repository != null)
                {
                    _certificate.CompleteCertificateChain(repository);
                }
            }
            catch (Exception) 
            {
                // Any failure is reported as a wrong password. If the failure happens after the
                // leaf was assigned, that certificate stays cached and is still returned.
                validationReport.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.InvalidPassword, "Wrong password or key!"));
            }
            return _certificate;
        }

        /// <summary>
        /// Gets the private key of the certificate stored.
        /// </summary>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <returns>An AsymmetricKeyParameter object.</returns>
        public AsymmetricKeyParameter GetPrivateKey(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            return GetPrivateKey(out _, encryptionPassword, encryptionPublicKey);
        }

        /// <summary>
        /// Gets the private key of the certificate stored with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <returns>An AsymmetricKeyParameter object.</returns>
        public AsymmetricKeyParameter GetPrivateKey(out BravoValidationReport validationReport, string encryptionPassword = null, 
            byte[] encryptionPublicKey = null)
        {
            validationReport = new BravoValidationReport();
            // The key comes from the cached certificate when it already holds one.
            if (_certificate != null && _certificate.HasPrivateKey)
            {
                return (AsymmetricKeyParameter)_certificate.PrivateKey();
            }

            if (String.IsNullOrEmpty(encryptionPassword))
            {
                if (encryptionPublicKey == null || encryptionPublicKey.Length == 0)
                {
                    validationReport.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.MissingAuthElement, "Password or Key not found!"));
                    return null;
                }
            }
            // Outside a try block, so decryption failures throw here instead of being reported.
            List<BravoPkcs8ShroudedKeyBag> pkcs8Keys = this.AuthenticatedSafe.GetSafeContents(encryptionPassword, encryptionPublicKey).BravoPkcs8ShroudedKeyBags;
            if (pkcs8Keys.Count == 0)
            {
                validationReport.AddError(new BravoValidationItem(ReportType.Pkcs12, Operation.ObjectNotFound, "There is no ShroudedKeyBag"));
                return null;
            }
            // Only the first shrouded key bag is used. It is decoded as RSA with the password
            // alone; the public key is not passed.
            return pkcs8Keys[0].DecodeRsaPrivateKey(encryptionPassword, false);
        }
      
        /// <summary>
        /// Gets the certificate and private key.
        /// </summary>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <param name="repository">The certificate repository</param>
        /// <returns>A BravoCertificate instance with Private Key.</returns>
        public BravoCertificate GetCertificateWithPrivateKey(string encryptionPassword = null, byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
            return GetCertificateWithPrivateKey(out _, encryptionPassword, encryptionPublicKey, repository);
        }

        /// <summary>
        /// Gets the certificate and private key with a validation report.
        /// </summary>
        /// <param name="validationReport">Output Validation Report.</param>
        /// <param name="encryptionPassword">The password for decryption</param>
        /// <param name="encryptionPublicKey">The public key for decryption</param>
        /// <param name="repository">The certificate repository</param>
        /// <returns>A BravoCertificate instance with Private Key.</returns>
        public BravoCertificate GetCertificateWithPrivateKey(out BravoValidationReport validationReport, string encryptionPassword = null, byte[] encryptionPublicKey = null, BravoCertificateRepository repository = null)
        {
            validationReport = new BravoValidationReport();
            // Returns early only when both the certificate and the key are already cached.
            if (_certificate != null && _certificate.HasPrivateKey)
            {
                return _certificate;
            }
            if (_certificate == null)
            {
                _certificate = GetCertificate(out BravoValidationReport validationCertificateReport, encryptionPassword, encryptionPublicKey, repository);
                validationReport.MergeWith(validationCertificateReport);
            }
            // If GetCertificate returned null, no key is read and null is returned with the merged
            // report.
            if (_certificate != null && !_certificate.HasPrivateKey)
            {
                AsymmetricKeyParameter privateKey = GetPrivateKey(out BravoValidationReport validationKeyReport, encryptionPassword, encryptionPublicKey);
                validationReport.MergeWith(validationKeyReport);
                // The merged report includes the certificate step, so an error from either step
                // leaves the certificate without a private key.
                if (validationReport.IsValid){
                    _certificate.ImportPrivateKey(privateKey);
                }
            }

            // May be a certificate without its private key; callers must check HasPrivateKey or
            // the report.
            return _certificate;
        }
    }
}
