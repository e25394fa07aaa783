/*
 * Wraps one X.509 certificate, parsed into a BouncyCastle structure, and exposes its fields,
 * key-usage flags, issuer chain, revocation and validity checks, and signing and verification. The
 * string, byte, ASN.1 and X509Certificate2 constructors all chain into the
 * X509CertificateStructure constructor. That constructor sets up the extension manager, can link
 * issuers from a repository, and builds a public-key CryptoManager for RSA keys. IssuerCertificate
 * links form a chain that CertificateChain, CrlChain, CompleteAndValidateCertificateChain and
 * Validate walk recursively upward, stopping at a self-issued CA. Each check returns a
 * BravoValidationReport, and callers merge these reports into one result.
 */
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using System.Security.Cryptography.X509Certificates;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1.X9;
using Pelranex.ICPBravo.util.validation;
using Pelranex.ICPBravo.cert.crl;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.country.br.icpbrasil;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto;

namespace Pelranex.ICPBravo.cert
{
    public class BravoCertificate
    {
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. An
        /// exception from the license check surfaces as a TypeInitializationException, and the type
        /// then stays unusable for the rest of the process.
        /// </summary>
        static BravoCertificate()
        {
            BravoLicense.Instance.LicenseCheck();
        }

        public BravoExtensionManager ExtensionManager { get; private set; }

        /// <summary>
        /// Lazily builds a private-key manager, but only when no manager exists yet and the wrapped
        /// X509Certificate2 reports a private key. RSA certificates already get a public-key
        /// manager from the structure constructor, so for them this path is skipped. Any exception
        /// during key loading is swallowed, so the getter returns whatever manager exists, possibly
        /// null. Sign, PublicKeyInfo, KeyLenght and SignatureHashAlgorithm dereference the result
        /// directly.
        /// </summary>
        public CryptoManager Crypto
        {
            get
            {
                if (_cryptoManager == null && _x509Certificate2 != null && _x509Certificate2.HasPrivateKey)
                {
                    try
                    {
                        var privateKey = BravoPrivateKeyFactory.GetInstance(_x509Certificate2).PrivateKey;
                        if (privateKey != null)
                        {
                            // The manager is chosen from two OIDs: the public key algorithm of the
                            // subject key and the algorithm the certificate itself was signed
                            // with.
                            _cryptoManager = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, privateKey);

                            if (_cryptoManager != null)
                            {
                                _privateKeyInitialized = true;
                            }
                        }
                    }
                    catch { }

                }
                return _cryptoManager;
            }
            private set
            {
                _cryptoManager = value;
            }
        }

        /// <summary>
        /// This is the parsed source behind every property. It stays null only after the
        /// parameterless constructor, and then nearly every member throws.
        /// </summary>
        internal X509CertificateStructure _x509CertStructure;
        /// <summary>
        /// Set only by the X509Certificate2 constructor or the copy constructor. It is the only
        /// place a platform-held private key can be loaded from.
        /// </summary>
        internal X509Certificate2 _x509Certificate2;

        /// <summary>
        /// Parent link in the chain. It is filled by CompleteCertificateChain or by a caller, and
        /// null means the issuer has not been resolved.
        /// </summary>
        public BravoCertificate IssuerCertificate { get; set; }

        /// <summary>
        /// Marks that the current manager was built from a private key rather than a public one.
        /// PrivateKey() uses this flag to return the cached key without reloading it.
        /// </summary>
        private bool _privateKeyInitialized;
        private CryptoManager _cryptoManager;

        /// <summary>
        /// The byte[] constructor runs first on the raw DER bytes. That sets up the structure, the
        /// extensions, the optional issuer lookup and the RSA public-key manager before this body
        /// starts. When loadPrivateKey is true and a key is found, the manager is replaced by a
        /// private-key one. When no key is found, the public-key manager built earlier stays in
        /// place.
        /// </summary>
        public BravoCertificate(X509Certificate2 x509Certificate2, BravoCertificateRepository repository = null, bool loadPrivateKey = false) : this(x509Certificate2.GetRawCertData(), repository)
        {
            _x509Certificate2 = x509Certificate2;
            if (loadPrivateKey)
            {
                var privateKey = BravoPrivateKeyFactory.GetInstance(x509Certificate2).PrivateKey;
                if (privateKey != null)
                {
                    _cryptoManager = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, privateKey);
                    _privateKeyInitialized = true;
                }
            }
            else if (x509Certificate2.PublicKey.Key is RSACryptoServiceProvider)
            {
                _cryptoManager = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, _x509Certificate2.PublicKey.Key);
            }
        }

        /// <summary>
        /// Creates new Certificate wrapper from X509Certificate2 object.
        /// </summary>
        /// <param name="x509Certificate2">X509Certificate2 wrapped by the BravoCertificate. Will attempt to fecth the private key locally</param>
        /// <param name="repository"></param>
        /// <param name="loadPrivateKey"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(X509Certificate2 x509Certificate2, BravoCertificateRepository repository = null, bool loadPrivateKey = false)
        {
            return new BravoCertificate(x509Certificate2, repository, loadPrivateKey);
        }

        /// <summary>
        /// Shares references rather than cloning them: the structure, the X509Certificate2, the
        /// extension manager and the crypto manager are the same objects as in the source. Reading
        /// certificate.Crypto may trigger the source's lazy private-key load. IssuerCertificate and
        /// PublicKey are not carried over. TryParse and GetCertificateWithType use this constructor
        /// to rewrap an instance as a subclass.
        /// </summary>
        public BravoCertificate(BravoCertificate certificate)
        {
            _x509CertStructure = certificate._x509CertStructure;
            _x509Certificate2 = certificate._x509Certificate2;
            if (certificate.ExtensionManager != null)
            {
                ExtensionManager = certificate.ExtensionManager;
            }
            _privateKeyInitialized = certificate._privateKeyInitialized;
            Crypto = certificate.Crypto;
        }

        /// <summary>
        /// Create a copy instance of current certificate object
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(BravoCertificate certificate)
        {
            return new BravoCertificate(certificate);
        }

        public BravoCertificate(String base64, BravoCertificateRepository repository = null) : this(Convert.FromBase64String(base64), repository)
        {

        }

        /// <summary>
        /// Creates a new BravoCertificate from a base64 string. Instead of going thorough the Bravo&lt;CertificateClassName&gt; detection logic just goes directly to bravoCertificate class
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(String base64, BravoCertificateRepository repository = null)
        {
            return new BravoCertificate(base64, repository);
        }

        /// <summary>
        /// Asn1InputStream reads only the first ASN.1 object from the bytes, so the input must
        /// start with a certificate encoding.
        /// </summary>
        public BravoCertificate(Byte[] certificateBytes, BravoCertificateRepository repository = null) : this(new Asn1InputStream(certificateBytes).ReadObject(), repository)
        {

        }

        /// <summary>
        /// Creates new instance of BravoCertificate from die bytes of an certificate
        /// </summary>
        /// <param name="certificateBytes"></param>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(Byte[] certificateBytes, BravoCertificateRepository repository = null)
        {
            return new BravoCertificate(certificateBytes, repository);
        }

        public BravoCertificate(Asn1Object obj, BravoCertificateRepository repository = null) : this(X509CertificateStructure.GetInstance(obj), repository)
        {
        }

        /// <summary>
        /// Creates new instance of BravoCertificate from a Asn1Object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(Asn1Object obj, BravoCertificateRepository repository = null)
        {
            return new BravoCertificate(obj, repository);
        }

        /// <summary>
        /// ExtensionManager is assigned before CompleteCertificateChain runs, because IsAutoSign
        /// and AuthorityKeyIdentifier both read it. With a repository, the whole issuer chain is
        /// linked during construction. Keys that are not RSA leave _cryptoManager null and
        /// PublicKey at its default, with null fields.
        /// </summary>
        public BravoCertificate(X509CertificateStructure certStructure, BravoCertificateRepository repository = null) : this()
        {
            _x509CertStructure = certStructure;
            // A certificate without an extensions block leaves ExtensionManager null. IsCa,
            // IsAutoSign and every key-usage property then return false, and both key identifiers
            // return null.
            if (certStructure.TbsCertificate.Extensions != null)
            {
                ExtensionManager = BravoExtensionManager.GetInstance(certStructure.TbsCertificate.Extensions);
            }
            if (repository != null)
            {
                CompleteCertificateChain(repository);
            }

            var publicParams = PublicKeyFactory.CreateKey(_x509CertStructure.SubjectPublicKeyInfo);
            if (publicParams is RsaKeyParameters)
            {
                _cryptoManager = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, publicParams);

                if (_cryptoManager != null)
                {
                    // PublicKey is filled only here, so it carries values only for RSA keys whose
                    // manager was created.
                    PublicKey = _cryptoManager.RsaPublicKeyParameters();
                }
            }
        }

        /// <summary>
        /// Create a new BravoCertificate instance from X509CertificateStructure
        /// </summary>
        /// <param name="certStructure"></param>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static BravoCertificate GetInstance(X509CertificateStructure certStructure, BravoCertificateRepository repository = null)
        {
            return new BravoCertificate(certStructure, repository);
        }

        /// <summary>
        /// Used as the base of the structure constructor. On its own it leaves the structure null.
        /// </summary>
        public BravoCertificate()
        {
        }

        /// <summary>
        /// Valida as regras do tipo de certificado; as especializações lançam exceção quando não se aplicam.
        /// </summary>
        protected virtual void validateCertificateType()
        {
        }

        /// <summary>
        /// Reflection looks up T's public constructor that takes a BravoCertificate, so T must
        /// declare one. If T does not, GetConstructor returns null and Invoke throws. Exceptions
        /// thrown inside T's constructor arrive wrapped in a TargetInvocationException.
        /// </summary>
        public T TryParse<T>() where T : BravoCertificate
        {
            return (T)typeof(T).GetConstructor(new Type[] { typeof(BravoCertificate) }).Invoke(new object[] { this });
        }

        public RSAParameters PublicKey { get; private set; }

        /// <summary>
        /// Activator matches a constructor of T by the runtime type of this instance. A missing
        /// match throws MissingMethodException, and constructor failures come wrapped in
        /// TargetInvocationException.
        /// </summary>
        public T GetCertificateWithType<T>() where T : BravoCertificate
        {
            return (T)Activator.CreateInstance(typeof(T), this);
        }

        public Byte[] Encoded
        {
            get
            {
                // The structure is re-encoded on every call. Thumbprint, EssCertID and
                // GetX509Certificate2 all hash or copy these bytes.
                return _x509CertStructure.GetEncoded();
            }
        }

        public Byte[] AuthorityKeyIdentifier
        {
            get
            {
                // Returns null when there are no extensions, no authority key identifier
                // extension, or no key identifier field inside it.
                return ExtensionManager?.GetAuthorityKeyIdentifier()?.KeyIdentifier;
            }
        }

        public String AuthorityKeyIdentifierString
        {
            get
            {
                if (AuthorityKeyIdentifier == null)
                {
                    return null;
                }
                // BitConverter produces uppercase hex separated by dashes, which are then removed.
                // For example, bytes 0x0A 0xFF give "0A-FF" and then "0AFF".
                return BitConverter.ToString(AuthorityKeyIdentifier).Replace("-", string.Empty);
            }
        }

        protected X509Extensions Extensions
        {
            get
            {
                return _x509CertStructure.TbsCertificate.Extensions;
            }
        }

        public IssuerAndSerialNumber IssuerAndSerialNumber
        {
            get
            {
                // Pairs the issuer name with this certificate's serial number. This is the form
                // CMS uses to identify a signer's certificate.
                return new IssuerAndSerialNumber(_x509CertStructure.Issuer, SeriaNumber);
            }
        }

        public BravoName IssuerDn
        {
            get
            {
                return new BravoName(_x509CertStructure.Issuer);
            }
        }

        public String IssuerName
        {
            get
            {
                return IssuerDn.RelativeDistinguishedName.GetCommonName();
            }
        }

        public DateTimeOffset NotAfter
        {
            get
            {
                // The certificate time is converted to a DateTime, which then converts implicitly
                // to a DateTimeOffset.
                return _x509CertStructure.EndDate.ToDateTime();
            }
        }

        public DateTimeOffset NotBefore
        {
            get
            {
                return _x509CertStructure.StartDate.ToDateTime();
            }
        }

        public Org.BouncyCastle.Math.BigInteger SeriaNumber
        {
            get
            {
                return _x509CertStructure.SerialNumber.Value;
            }
        }

        public BravoOid SignatureAlgorithm
        {
            get
            {
                // Looks up the library's OID object by the dotted identifier of the algorithm the
                // issuer signed this certificate with.
                return BravoOidBase.GetBravoOid((_x509CertStructure.SignatureAlgorithm.ObjectID.Id));
            }
        }

        /// <summary>
        /// returns the Hash algorithm used by the digital signature. This property returns only valid for BravoCertificates loaded
        /// </summary>
        /// <returns></returns>
        public BravoOid SignatureHashAlgorithm
        {
            get
            {
                // Reads through Crypto, so this throws when no manager could be built.
                return Crypto.DigestManager.DigestAlgorithmOid;
            }
        }

        public Byte[] Signature
        {
            get
            {
                // Returns the raw bits of the issuer's signature over the TBS portion.
                return _x509CertStructure.Signature.GetBytes();
            }
        }


        public String SignatureAlgorithmOid
        {
            get
            {
                return SignatureAlgorithm.Id;
            }
        }

        public BravoName SubjectDn
        {
            get
            {
                return new BravoName(_x509CertStructure.Subject);
            }
        }

        public Byte[] SubjectKeyIdentifier
        {
            get
            {
                return ExtensionManager?.GetSubjectKeyIdentifier()?.KeyIdentifier;
            }
        }

        public String SubjectKeyIdentifierString
        {
            get
            {
                if (IsCa() == false)
                {
                    return null;
                }
                return BitConverter.ToString(SubjectKeyIdentifier).Replace("-", string.Empty);
            }
        }

        public virtual String SubjectName
        {
            get
            {
                return SubjectDn.RelativeDistinguishedName.GetCommonName();
            }
        }

        private TbsCertificateStructure TbsCertificate
        {
            get
            {
                return _x509CertStructure.TbsCertificate;
            }
        }


        public int Version
        {
            get
            {
                return _x509CertStructure.Version;
            }
        }

        public virtual String Thumbprint
        {
            get
            {
                // Uses SHA-1 over the full DER encoding, formatted as uppercase hex without
                // separators. A 20-byte digest gives 40 characters.
                return BitConverter.ToString(DigestManager.GetInstance(BravoOidBase.Sha1).ComputeHash(this.Encoded)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Decides where every recursive chain walk stops. Only a CA can count as self-issued. A CA
        /// with no authority key identifier counts as self-issued. Otherwise the authority and
        /// subject key identifiers must match byte for byte. For example, both equal to 12 34 gives
        /// true; a missing subject key identifier gives false.
        /// </summary>
        public Boolean IsAutoSign()
        {
            if (IsCa() == false)
            {
                return false;
            }

            if (AuthorityKeyIdentifier == null)
            {
                return true;
            }
            return Org.BouncyCastle.Utilities.Arrays.AreEqual(AuthorityKeyIdentifier, SubjectKeyIdentifier);
        }

        public Boolean IsCa()
        {
            // Returns false when basic constraints are absent; the cA flag decides the result only
            // when the extension exists.
            return ExtensionManager != null && ExtensionManager.GetBasicConstraints() != null && ExtensionManager.GetBasicConstraints().IsCa;
        }

        public virtual SubjectPublicKeyInfo PublicKeyInfo()
        {
            return Crypto.PublicKeyInfo;
        }

        /// <summary>
        /// Returns the private key of certificate. Has to be set via ImportPrivateKey method or be available in the wrapped X509Certificate2.
        /// </summary>
        /// <returns></returns>
        public Object PrivateKey()
        {
            // The first branch returns the cached key when a private-key manager already exists.
            // Otherwise the key is loaded from the X509Certificate2 on every call until a load
            // succeeds. Unlike the Crypto getter, this method does not catch exceptions from key
            // loading.
            if (_privateKeyInitialized && Crypto != null && Crypto.HasPrivateKey())
            {
                return Crypto.Key;
            }
            if (_x509Certificate2 != null && _x509Certificate2.HasPrivateKey)
            {
                var privateKey = BravoPrivateKeyFactory.GetInstance(_x509Certificate2).PrivateKey;
                if (privateKey != null)
                {
                    _cryptoManager = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, privateKey);

                    if (_cryptoManager != null)
                    {
                        _privateKeyInitialized = true;
                    }
                    return Crypto.Key;
                }
            }
            return null;
        }

        public Boolean HasPrivateKey
        {
            get
            {

                // Calling PrivateKey() can load and cache the key as a side effect of reading this
                // property.
                if (PrivateKey() == null)
                {
                    return false;
                }
                return Crypto.HasPrivateKey();
            }
        }

        public int KeyLenght
        {
            get
            {
                // Reads Crypto.PublicKeyInfo directly, so this throws when no manager exists. It
                // returns 0 only when a manager exists but has no public key info.
                if (Crypto.PublicKeyInfo != null)
                {
                    return Crypto.KeyLenght();
                }
                return 0;
            }
        }

        public String[] DistributionPoints()
        {
            // Returns the distribution point strings, or null when there are no extensions or no
            // CRL distribution points extension.
            return ExtensionManager?.GetCrlDistributionPoints()?.DistributionPoints();
        }

        /// <summary>
        /// Check if certificate has been revoked and returns a report with the information about revocation state of the certificate
        /// </summary>
        /// <returns>
        /// BravoValidationReport object with the result of verification.
        /// </returns>
        public BravoValidationReport IsRevoked()
        {
            return IsRevoked(DateTimeOffset.Now, null);
        }

        /// <summary>
        /// Check if certificate has been revoked and returns a report with the information about revocation state of the certificate
        /// </summary>
        /// <param name="dateReference">Specified the date for which the verification containing the list of revocated certificates</param>
        /// <param name="crls"></param>
        /// <returns>
        /// BravoValidationReport object with the result of verification.
        /// </returns>
        public BravoValidationReport IsRevoked(DateTimeOffset dateReference, List<BravoCrl> crls)
        {
            // A supplied CRL is used only when its authority key identifier equals this
            // certificate's, meaning it was issued by the same key. When none matches, the code
            // falls back to GetCrl, which downloads one. When no CRL is found at all, the report
            // gets a warning rather than an error, so it can still end up with no errors.
            var validationReport = new BravoValidationReport();

            BravoCrl crl = null;
            if (crls != null)
            {
                crl = crls.Find((c) => c.AuthorityKeyIdentifier.SequenceEqual(AuthorityKeyIdentifier));
            }

            if (crl == null)
            {
                crl = GetCrl(dateReference);
            }

            if (crl != null)
            {
                validationReport.MergeWith(crl.IsRevoked(this, dateReference));
            }
            else
            {

                validationReport.AddWarning(new BravoValidationItem(ReportType.Certificate, Operation.CrlNotAvaliable, "Não foi possivel obter uma crl válida para o certificado : {0}", this.SubjectDn));

            }

            return validationReport;
        }

        /// <summary>
        /// Virtual, so subclasses can supply CRLs another way. The download uses the first two
        /// arguments and passes null for the last two.
        /// </summary>
        public virtual BravoCrl GetCrl(DateTimeOffset dateReference)
        {
            if (this.DistributionPoints() == null)
            {
                return null;
            }
            return BravoCrl.GetCrlFromDownload(this.DistributionPoints(), dateReference, null, null);
        }

        public virtual BravoCrl GetCrl()
        {
            if (this.DistributionPoints() == null)
            {
                return null;
            }
            return BravoCrl.GetCrlFromDownload(this.DistributionPoints(), DateTimeOffset.Now, null, null);
        }

        /// <summary>
        /// Recursive, with the issuer's CRLs first and this certificate's downloaded CRL appended
        /// last, so the list runs from the root side down. A self-issued certificate contributes
        /// nothing. A certificate without distribution points returns an empty list and does not
        /// ask its issuer. A download that returns null is skipped, but the issuer's list is still
        /// kept.
        /// </summary>
        public virtual List<BravoCrl> CrlChain()
        {
            List<BravoCrl> crls = new List<BravoCrl>();
            if (IsAutoSign())
            {
                crls = new List<BravoCrl>();
            }
            else
            {
                var distributionPoints = DistributionPoints();
                if (distributionPoints != null)
                {
                    var downloadCrl = BravoCrl.GetCrlFromDownload(distributionPoints, DateTimeOffset.Now, null, null);
                    crls = IssuerCertificate?.CrlChain() ?? new List<BravoCrl>();
                    if (downloadCrl != null)
                    {
                        crls.Add(downloadCrl);
                    }
                }
            }
            return crls;
        }

        /// <summary>
        /// Create BravoCertificateRepository and add all certificates of chain to repository. 
        /// </summary>
        /// <returns></returns>
        public virtual BravoCertificateRepository CertificateChainRepository()
        {
            // Builds a new repository holding exactly the certificates linked above this one, plus
            // this certificate.
            var trustedChains = new BravoCertificateRepository();
            trustedChains.AddCertificates(CertificateChain());
            return trustedChains;
        }

        /// <summary>
        /// Builds a fresh list on each call, ordered from the top of the resolved chain down to
        /// this certificate, which is always added last. For example, leaf, intermediate and root
        /// give [root, intermediate, leaf]. If an issuer is unresolved, the list starts at the
        /// highest certificate that was linked.
        /// </summary>
        public virtual List<BravoCertificate> CertificateChain()
        {
            List<BravoCertificate> chainCertificate = null;

            if (chainCertificate == null)
            {
                if (IsAutoSign())
                {
                    chainCertificate = new List<BravoCertificate>();
                }
                else
                {
                    if (IssuerCertificate != null)
                    {
                        chainCertificate = IssuerCertificate.CertificateChain();
                    }
                    else
                    {
                        chainCertificate = new List<BravoCertificate>();
                    }
                }
                chainCertificate.Add(this);
            }


            return chainCertificate;
        }

        /// <summary>
        /// Links issuers upward through the repository by authority key identifier. An existing
        /// IssuerCertificate is kept but still recursed into, so gaps higher up are filled. The
        /// walk stops at a self-issued certificate, at a missing identifier, or when FindIssuer
        /// returns null.
        /// </summary>
        public void CompleteCertificateChain(BravoCertificateRepository certificateRepository)
        {
            if (!IsAutoSign())
            {
                if (IssuerCertificate == null && AuthorityKeyIdentifier != null)
                {
                    IssuerCertificate = certificateRepository.FindIssuer(AuthorityKeyIdentifier);
                }
                if (IssuerCertificate != null)
                {
                    IssuerCertificate.CompleteCertificateChain(certificateRepository);
                }
            }
        }

        /// <summary>
        /// One report object is passed down the recursion, so signature results from every level
        /// collect in the same report. The chain is completed from the given repository only when
        /// the issuer is missing.
        /// </summary>
        public BravoValidationReport CompleteAndValidateCertificateChain(BravoCertificateRepository certificateRepository, BravoValidationReport report = null)
        {

            if (report == null)
            {
                report = new BravoValidationReport();
            }

            if (IssuerCertificate == null)
            {
                CompleteCertificateChain(certificateRepository);
            }

            report.MergeWith(CheckCertificateSignature());



            if (!IsAutoSign() && IssuerCertificate != null)
            {
                // The issuer is checked against a repository built from this certificate's already
                // linked chain, not the caller's repository. Issuers above it therefore resolve
                // only from links already made.
                IssuerCertificate.CompleteAndValidateCertificateChain(CertificateChainRepository(), report);
            }


            return report;
        }

        public virtual X509Certificate2 GetX509Certificate2
        {
            get
            {
                // Creates a new platform object from the encoded bytes on every call. It never
                // carries a private key.
                return new X509Certificate2(Encoded);
            }
        }

        public BravoOid CryptoSystemAlgorithm
        {
            get
            {
                // This is the algorithm of the subject's public key, as opposed to
                // SignatureAlgorithm, which is the algorithm the issuer signed with.
                return BravoOidBase.GetBravoOid(_x509CertStructure.SubjectPublicKeyInfo.AlgorithmID.ObjectID.Id);
            }
        }

        public BravoValidationReport IsValid()
        {
            return IsValid(DateTimeOffset.Now);
        }

        /// <summary>
        /// The two checks are independent, and each can add its own error. DateTimeOffset
        /// comparison uses the UTC instant, so ToLocalTime changes only the displayed offset, not
        /// the outcome. A reference date exactly equal to NotAfter or NotBefore still counts as
        /// valid.
        /// </summary>
        public BravoValidationReport IsValid(DateTimeOffset dateReference)
        {
            var validationReport = new BravoValidationReport();

            if (dateReference.CompareTo(this.NotAfter.ToLocalTime()) > 0)
            {
                validationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Expired, "O certificado {0} expirou em {1}", SubjectName, NotAfter.ToString()));
            }
            if (dateReference.CompareTo(this.NotBefore.ToLocalTime()) < 0)
            {
                validationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.NotYetValid, "O certificado {0} não estava valido na data {1}", SubjectName, NotBefore.ToString()));
            }

            return validationReport;
        }

        /// <summary>
        /// A self-issued certificate is verified with its own key. An issued certificate is
        /// verified with the issuer's Crypto. An unresolved issuer yields only a warning, not an
        /// error. The signed data is always the encoding of the TBS portion of this certificate.
        /// </summary>
        public BravoValidationReport CheckCertificateSignature()
        {
            var validationReport = new BravoValidationReport();

            if (IsAutoSign())
            {
                // SignatureAlgorithm is passed as the hash-algorithm argument, so the manager
                // receives the full signature algorithm OID.
                validationReport.MergeWith(VerifySignature(this.TbsCertificate.GetEncoded(), Signature, SignatureAlgorithm));
            }
            else if (IssuerCertificate != null)
            {
                var verifyResult = IssuerCertificate.Crypto.Verify(this.TbsCertificate.GetEncoded(), Signature, SignatureAlgorithm);
                if (verifyResult.IsValid == false)
                {
                    validationReport.AddError(new BravoValidationItem(ReportType.Signature, Operation.InvalidSignature, "A assinatura do certificado {0} não pode ser verificado pelo emissor {1}", SubjectName, IssuerName));
                }
            }
            else
            {
                validationReport.AddWarning(new BravoValidationItem(ReportType.Certificate, Operation.Validation, "Não foi possível verificar a assinatura, o emissor '{1}' para certificado '{0}' não foi encontrado.", SubjectName, IssuerName));
            }

            return validationReport;
        }

        /// <summary>
        /// Like every key-usage property below, this returns false when there are no extensions or
        /// no KeyUsage extension, and otherwise reads the matching bit.
        /// </summary>
        public Boolean HasDigitalSignatureSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsDigitalSignature;
            }
        }

        public Boolean HasCrlSignSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsCrlSign;
            }
        }

        public Boolean HasDataEnciphermentSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsDataEncipherment;
            }
        }

        public Boolean HasDecipherOnlySupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsDecipherOnly;
            }
        }

        public Boolean HasEncipherOnlySupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsEncipherOnly;
            }
        }

        public Boolean HasKeyAgreementSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsKeyAgreement;
            }
        }
        public Boolean HasKeyCertSignSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsKeyCertSign;
            }
        }
        public Boolean HasKeyEnciphermentSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsKeyEncipherment;
            }
        }
        public Boolean HasNonRepudiationSupport
        {
            get
            {
                return ExtensionManager != null && ExtensionManager.GetKeyUsage() != null && ExtensionManager.GetKeyUsage().IsNonRepudiation;
            }
        }

        /// <summary>
        /// Import private key for de certificate. This can be used to create digital singatures with the certificate. This can only be used if certificate public key is RSA.
        /// </summary>
        /// <param name="privateKey">AsymmetricKeyParameter setted with private key parameter of certificate</param>
        public void ImportPrivateKey(AsymmetricKeyParameter privateKey)
        {
            // A null key is ignored without any error. The manager is replaced through the private
            // setter. The flag is set even when GetInstance returns null, but PrivateKey() also
            // checks that Crypto is not null.
            if (privateKey != null)
            {
                Crypto = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, privateKey);
                _privateKeyInitialized = true;
            }
        }

        /// <summary>
        /// Import private key for de certificate. This can be used to create digital singatures with the certificate. This can only be used if certificate public key is RSA.
        /// </summary>
        /// <param name="privateKey"></param>
        public void ImportPrivateKey(AsymmetricAlgorithm privateKey)
        {
            // Same as the other overload, but builds the manager from a platform key object
            // instead of BouncyCastle parameters.
            if (privateKey != null)
            {
                Crypto = CryptoManager.GetInstance(CryptoSystemAlgorithm, SignatureAlgorithm, privateKey);
                _privateKeyInitialized = true;
            }
        }

        /// <summary>
        /// Checks run in this order: the trust anchor or issuer (recursively, so the issuer's
        /// findings enter the report before this certificate's own), then the validity period, the
        /// signature, revocation and finally key usage. SystemRootRepository.Instance is the
        /// default trust store. An unresolved issuer produces two IssuerNotFound errors, one from
        /// the issuer step and one from the signature step.
        /// </summary>
        public virtual BravoValidationReport Validate(DateTimeOffset? dateReference, List<BravoCrl> crlChain = null, Boolean verifyCRL = true, BravoCertificateRepository trustedChains = null)
        {
            var validateReport = new BravoValidationReport();
            DateTimeOffset dateToValidate = dateReference ?? DateTimeOffset.Now;

            if (trustedChains == null)
            {
                trustedChains = SystemRootRepository.Instance;
            }

            if (IssuerCertificate == null)
            {
                CompleteCertificateChain(trustedChains);
            }

            // 2. Se não for autoassinado, envia para verificação do emissor
            if (IsAutoSign())
            {
                if (!trustedChains.IsTrusted(this))
                {
                    validateReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.RootNotTrusted, "O certificado {0} root não é confiavél.", SubjectName));
                }
            }
            else if (IssuerCertificate != null)
            {
                // The same date, CRL list, flag and repository are passed up the chain. Every
                // level is therefore checked at one instant, and each level picks its own CRL from
                // the shared list by authority key identifier.
                var result = IssuerCertificate.Validate(dateToValidate, crlChain, verifyCRL, trustedChains);
                validateReport.MergeWith(result);
            }
            else
            {
                validateReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.IssuerNotFound, "Não foi possivel encontrar o emissor {0} para o certificado {1}", IssuerDn, SubjectDn));
            }


            validateReport.MergeWith(IsValid(dateToValidate)); // 3. Verificar periodo de validade do certificado

            if (IsAutoSign() || IssuerCertificate != null)
            {
                validateReport.MergeWith(CheckCertificateSignature());
            }
            else
            {
                validateReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.IssuerNotFound, "Não foi possivel validar a assinatura do certificado {0}", SubjectDn));
            }

            // Revocation is never checked for self-issued certificates, even when verifyCRL is
            // true.
            if (!IsAutoSign() & verifyCRL)
            {
                // 5. se o atributo crlChain estiver preenchido usa-o senão baixa a crl -- IsRevoked
                validateReport.MergeWith(IsRevoked(dateToValidate, crlChain));
            }

            // Only end-entity certificates must have the digitalSignature key usage. CA
            // certificates are exempt.
            if (!IsCa() && !HasDigitalSignatureSupport)
            {
                validateReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.DigitalSignatureSupport, "O certificado {0} não possui suporte a assinatura digital.", SubjectDn));
            }

            return validateReport;
        }

        /// <summary>
        /// When the issuer is unresolved, this links it from BrCertificateRepository.Instance,
        /// which changes IssuerCertificate as a side effect. It returns null when no issuer is
        /// found.
        /// </summary>
        private IssuerSerial IssuerSerial()
        {
            if (IssuerCertificate == null)
            {
                CompleteCertificateChain(BrCertificateRepository.Instance);
            }
            if (IssuerCertificate == null)
            {
                return null;
            }
            // The issuer is named by its subject DN as a single directory-name GeneralName, paired
            // with this certificate's serial number.
            return new IssuerSerial(GeneralNames.GetInstance(new DerSequence(new GeneralName(IssuerCertificate.SubjectDn.Name(false)))), new DerInteger(SeriaNumber));
        }

        /// <summary>
        /// Requires a manager built from a private key. A null algorithm is passed straight through
        /// to the manager.
        /// </summary>
        public Byte[] Sign(Byte[] toSign, BravoOid algorithm = null)
        {
            return Crypto.Sign(toSign, algorithm);
        }

        public BravoValidationReport VerifySignature(Byte[] toSignData, Byte[] signature, BravoOid hashAlgorithm = null)
        {
            return Crypto.Verify(toSignData, signature, hashAlgorithm);
        }

        public BravoValidationReport VerifySignature(Byte[] toSignData, Byte[] signature, RSAParameters publicParams, BravoOid hashAlgorithm = null)
        {
            return Crypto.Verify(toSignData, signature, publicParams, hashAlgorithm);
        }

        /// <summary>
        /// Hashes the full encoded certificate with SHA-1. The issuer-serial part may be null when
        /// no issuer could be resolved.
        /// </summary>
        public EssCertID EssCertID()
        {
            var digest = new DigestManager(BravoOidBase.Sha1);
            return new EssCertID(digest.ComputeHash(Encoded), IssuerSerial());
        }

        /// <summary>
        /// Uses SHA-256 and records the digest algorithm identifier explicitly in the structure.
        /// </summary>
        public EssCertIDv2 EssCertIDv2()
        {
            var digest = new DigestManager(BravoOidBase.Sha256);
            var hash = digest.ComputeHash(Encoded);
            return new EssCertIDv2(new AlgorithmIdentifier(digest.DigestAlgorithmOid.Oid), hash, IssuerSerial());
        }

        /// <summary>
        /// Checks that the given certificate was signed with this certificate's key. It uses the
        /// DER encoding of the other certificate's TBS portion and passes no hash algorithm.
        /// </summary>
        public BravoValidationReport VerifyIssuedCertificate(BravoCertificate certificate)
        {
            return this.VerifySignature(certificate.TbsCertificate.GetDerEncoded(), certificate.Signature);
        }
    }
}
