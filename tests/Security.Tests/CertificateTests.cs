/*
 * Tests for issuing, reading and validating X.509 certificates through the BravoCertificate API.
 * Static keys and certificates in Chain form a root, an intermediate and a configurable ICP-Brasil
 * end-entity certificate, and every test builds on them. Issued certificates are checked three
 * ways: the openssl command line parses and verifies them, X509Certificate2 reads them, and the
 * library's own accessors and validation report expected values. Validation tests pass a
 * BravoCertificateRepository of trusted certificates and assert the single Operation each broken
 * chain reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Uma cadeia de teste (raiz, intermediária) e certificados finais com as extensões ICP-Brasil.
    /// </summary>
    internal static class Chain
    {
        /// <summary>
        /// Default key usage for end-entity certificates; the first test expects openssl to list
        /// exactly these three flags.
        /// </summary>
        public const int AUsage = KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment;

        /// <summary>
        /// Static field initializers run in textual order, so each key pair must stay above the
        /// certificate that uses it; moving RootKeys below Root would pass a null key.
        /// </summary>
        public static readonly AsymmetricCipherKeyPair RootKeys = TestSupport.NewKeyPair();
        /// <summary>
        /// Issued without an issuer certificate, and asserted later to be self-signed; its
        /// authority key identifier is built from its own public key.
        /// </summary>
        public static readonly BravoCertificate Root = TestSupport.Issue("CN=Raiz Teste, O=ICP-Brasil, C=BR", RootKeys, isCa: true,
            keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign,
            extra: g => g.AddAuthorityKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(RootKeys.Public)));
        public static readonly AsymmetricCipherKeyPair InterKeys = TestSupport.NewKeyPair();
        /// <summary>
        /// Signed with the root's private key and named with the root as issuer, so openssl can
        /// verify the chain root, intermediate, end entity.
        /// </summary>
        public static readonly BravoCertificate Inter = TestSupport.Issue("CN=AC Teste, OU=Autoridade Certificadora, O=ICP-Brasil, C=BR", InterKeys, Root, RootKeys.Private,
            isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
        /// <summary>
        /// One key pair shared by every end-entity certificate, so
        /// ImportPrivateKey(EndKeys.Private) matches any certificate EndEntity returns.
        /// </summary>
        public static readonly AsymmetricCipherKeyPair EndKeys = TestSupport.NewKeyPair();

        /// <summary>
        /// The repository holds exactly the certificates given; tests vary this set to remove the
        /// root or the intermediate from trust.
        /// </summary>
        public static BravoCertificateRepository Trusted(params BravoCertificate[] certificates)
        {
            var repository = new BravoCertificateRepository();
            repository.AddCertificates(certificates.ToList());
            return repository;
        }

        /// <summary>
        /// Other name PF (2.16.76.1.3.1): nascimento, CPF, NIS, RG, órgão expedidor.
        /// </summary>
        public static Asn1Encodable PessoaFisica(string cpf = "12345678909")
        {
            // Fixed birth date and document numbers, so the other name is identical in every call;
            // only the CPF can be changed.
            return new Pelranex.ICPBravo.country.br.icpbrasil.otherNames.PessoaFisica()
                .EncodePfResponsavel(new DateTimeOffset(1980, 5, 17, 0, 0, 0, TimeSpan.Zero), cpf, "12345678901", "1234567", "SSPSP");
        }

        /// <summary>
        /// A null email adds no RFC 822 entry; each (oid, value) pair becomes one other name, in
        /// argument order.
        /// </summary>
        public static BravoGeneralNames Names(string email, params (string oid, Asn1Encodable value)[] otherNames)
        {
            var names = new BravoGeneralNames();
            if (email != null)
            {
                names.GenerateRfc822Name(email);
            }
            foreach (var otherName in otherNames)
            {
                names.GenerateOtherName(new DerObjectIdentifier(otherName.oid), otherName.value);
            }
            return names;
        }

        /// <summary>
        /// As extensões de um certificado final ICP-Brasil; <paramref name="skip"/> omite uma delas (pelo OID).
        /// </summary>
        public static Action<BravoCertificateGenV3> IcpExtensions(string policy, BravoGeneralNames names, string skip = null)
        {
            // The returned action runs later, inside certificate generation, so skip and names are
            // captured rather than read at call time.
            return g =>
            {
                // skip is compared with each OID's Id string; a null skip matches none of them and
                // every extension is added.
                if (skip != BravoOidBase.CertificatePolicies.Id)
                {
                    g.AddCertificatePolicies(new List<BravoPolicyInformation> { new BravoPolicyInformation(new BravoOid(policy), new List<BravoPolicyQualifierInfo>
                        { new BravoPolicyQualifierInfo(new BravoOid("1.3.6.1.5.5.7.2.1"), new DerIA5String("http://127.0.0.1/dpc.pdf")) }) });
                }
                // Extended key usage has no skip check and is always present.
                g.AddExtendedKeyUsage(new List<BravoOid> { BravoOidBase.ClientAuth, BravoOidBase.EmailProtection });
                // The order of these additions matches the order that
                // ReadsEachExtensionThroughTheManager expects after the key identifiers, basic
                // constraints and key usage.
                if (skip != BravoOidBase.CrlDistributionPoints.Id)
                {
                    var uri = new BravoGeneralNames();
                    uri.GenerateUniformResourceIdentifier("http://127.0.0.1/ac-teste.crl");
                    g.AddCRLDistributionPoints(new List<BravoDistributionPoint> { new BravoDistributionPoint(new BravoDistributionPointName(uri)) });
                }
                if (skip != BravoOidBase.AuthorityInfoAccess.Id)
                {
                    // Authority information access is built with BouncyCastle types and added as a
                    // raw non-critical extension.
                    g.AddExtension(BravoOidBase.AuthorityInfoAccess.Oid, false, new AuthorityInformationAccess(AccessDescription.IdADCAIssuers,
                        new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1/ac-teste.p7b")));
                }
                if (skip != BravoOidBase.SubjectAltName.Id)
                {
                    g.AddSubjectAlternativeName(names);
                }
            };
        }

        /// <summary>
        /// Certificado final emitido pela intermediária.
        /// </summary>
        public static BravoCertificate EndEntity(string subject = "CN=Fulano de Tal:12345678909, OU=Pessoa Fisica A1, O=ICP-Brasil, C=BR",
            string policy = "2.16.76.1.2.1.5", int keyUsage = AUsage, BravoGeneralNames names = null, string skip = null,
            Action<BravoCertificateGenV3> extra = null, DateTimeOffset? notBefore = null, DateTimeOffset? notAfter = null)
        {
            // Default names are created on each call, so a test that changes its own
            // BravoGeneralNames does not affect other certificates.
            names = names ?? Names("fulano@exemplo.com.br", ("2.16.76.1.3.1", PessoaFisica()));
            // The caller's extra runs after the ICP extensions, so a test can skip one ICP
            // extension and add its own version of it, as the policy-constraints test does with
            // certificate policies.
            return TestSupport.Issue(subject, EndKeys, Inter, InterKeys.Private, keyUsage: keyUsage,
                extra: g => { IcpExtensions(policy, names, skip)(g); extra?.Invoke(g); }, notBefore: notBefore, notAfter: notAfter);
        }
    }

    public class CertificateTests
    {
        /// <summary>
        /// Needs the openssl executable reachable by TestSupport.Run; PemCertificate's result is
        /// used as an openssl file argument.
        /// </summary>
        [Fact]
        public void IssuesChainThatOpenSslAndX509Certificate2Read()
        {
            var endEntity = Chain.EndEntity();
            string text = TestSupport.Run("openssl", "x509 -noout -text -in " + TestSupport.PemCertificate(endEntity));
            // Each string is a fragment of openssl's text dump; together they cover every
            // extension that EndEntity adds by default.
            foreach (string expected in new[] { "Version: 3", "Signature Algorithm: sha256WithRSAEncryption", "CA:FALSE",
                "Digital Signature, Non Repudiation, Key Encipherment", "TLS Web Client Authentication, E-mail Protection",
                "Policy: 2.16.76.1.2.1.5", "CPS: http://127.0.0.1/dpc.pdf", "URI:http://127.0.0.1/ac-teste.crl",
                "CA Issuers - URI:http://127.0.0.1/ac-teste.p7b", "email:fulano@exemplo.com.br", "othername:",
                "X509v3 Subject Key Identifier", "X509v3 Authority Key Identifier" })
            {
                Assert.Contains(expected, text);
            }
            string root = TestSupport.PemCertificate(Chain.Root);
            string rootText = TestSupport.Run("openssl", "x509 -noout -text -in " + root);
            Assert.Contains("Certificate Sign, CRL Sign", rootText);
            Assert.Contains("X509v3 Basic Constraints: critical", rootText);
            // openssl verify with the root as CA file and the intermediate as untrusted proves the
            // signatures and extensions form a valid path; the output must contain OK.
            Assert.Contains("OK", TestSupport.Run("openssl", "verify -CAfile " + root + " -untrusted " + TestSupport.PemCertificate(Chain.Inter)
                + " " + TestSupport.PemCertificate(endEntity)));

            // X509Certificate2 parses the same DER, and its SHA-1 thumbprint must equal the
            // library's Thumbprint.
            var x509 = new X509Certificate2(endEntity.Encoded);
            Assert.Equal(endEntity.Thumbprint, x509.Thumbprint);
            Assert.Equal(3, x509.Version);
        }

        [Fact]
        public void IssuesIpAddressUserNoticeAndPolicyConstraintsInTheirStandardForm()
        {
            // Notice reference with organization text and notice number 1, plus explicit text;
            // openssl must print the explicit text.
            var notice = new Org.BouncyCastle.Asn1.X509.UserNotice(new NoticeReference("ICP-Brasil", new[] { 1 }), "Aviso ao titular");
            var names = Chain.Names("fulano@exemplo.com.br");
            names.GenerateIpAddress("127.0.0.1");
            // Default certificate policies are skipped and replaced in extra, so the certificate
            // carries one policy entry whose qualifier is the user notice.
            var certificate = Chain.EndEntity(names: names, skip: BravoOidBase.CertificatePolicies.Id, extra: g =>
            {
                // The two arguments map to requireExplicitPolicy 0 and inhibitPolicyMapping 1, as
                // both the openssl output and the decoded extension assert below.
                g.AddPolicyConstraints(0, 1);
                g.AddCertificatePolicies(new List<BravoPolicyInformation> { new BravoPolicyInformation(new BravoOid("2.16.76.1.2.1.5"),
                    new List<BravoPolicyQualifierInfo> { new BravoPolicyQualifierInfo(new BravoOid("1.3.6.1.5.5.7.2.2"), notice.ToAsn1Object()) }) });
            });
            string text = TestSupport.Run("openssl", "x509 -noout -text -in " + TestSupport.PemCertificate(certificate));
            foreach (string expected in new[] { "IP Address:127.0.0.1", "Require Explicit Policy:0, Inhibit Policy Mapping:1", "Explicit Text: Aviso ao titular" })
            {
                Assert.Contains(expected, text);
            }

            // The qualifier read back must be byte-identical to the BouncyCastle UserNotice, so
            // the notice survives encoding and decoding unchanged.
            var qualifier = certificate.ExtensionManager.GetCertificatePolicies().PolicyInformation.PolicyQualifier.Qualifier;
            Assert.Equal(notice.GetDerEncoded(), qualifier.GetDerEncoded());
            // Constraints are read from the raw TBS extensions rather than through the extension
            // manager, to check the standard encoding directly.
            var constraints = Pelranex.ICPBravo.cert.extensions.BravoPolicyConstraints.GetInstance(
                X509CertificateStructure.GetInstance(certificate.Encoded).TbsCertificate.Extensions.GetExtension(X509Extensions.PolicyConstraints), X509Extensions.PolicyConstraints);
            Assert.Equal(0, constraints.RequireExplicitPolicy);
            Assert.Equal(1, constraints.InhibitPolicyMapping);

            // escrever o nome não o altera, nem perde o atributo que não tem símbolo
            var subject = new BravoName(new X509Name("C=BR, O=ICP-Brasil, 2.5.4.97=Identificador, CN=Fulano"));
            byte[] encoded = subject.GetDerEncoded();
            // Name(false) leaves out the attribute that has no symbol in its string form, while
            // the second DER comparison shows the encoded name still keeps it.
            Assert.Equal("C=BR,O=ICP-Brasil,CN=Fulano", subject.Name(false).ToString());
            Assert.Equal(encoded, subject.GetDerEncoded());
        }

        [Fact]
        public void IssuesWithRsaCryptoServiceProvider()
        {
            // A 1024-bit key from the .NET CSP signs its own certificate, so subject key,
            // authority key and signer are all the same key.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var generator = new BravoCertificateGenV3();
                generator.SetSerialNumber(new byte[] { 1, 2, 3 });
                generator.SetSubject("CN=Chave CSP, O=ICP-Brasil, C=BR");
                generator.NotBefore = DateTimeOffset.UtcNow.AddDays(-1);
                generator.NotAfter = DateTimeOffset.UtcNow.AddDays(1);
                generator.SignatureAlgorithm = BravoOidBase.RsaWithSha256Encryption;
                generator.SetSubjectPublicKeyInfo(rsa);
                generator.AddSubjectKeyIdentifier(rsa);
                generator.AddAuthorityKeyIdentifier(rsa);
                generator.AddBasicConstraints(true);
                generator.AddKeyUsage(KeyUsage.KeyCertSign);
                // Casting to object selects the object overload of GenerateCertificate, so the CSP
                // itself is passed as the signing key.
                var certificate = generator.GenerateCertificate((object)rsa);

                Assert.True(certificate.IsAutoSign());
                Assert.Equal(1024, certificate.KeyLenght);
                Assert.True(certificate.CheckCertificateSignature().IsValid);
                Assert.Equal("CN=Chave CSP, O=ICP-Brasil, C=BR", new X509Certificate2(certificate.Encoded).Subject);
                // openssl verifies the self-signed certificate using itself as the CA file.
                TestSupport.Run("openssl", "verify -CAfile " + TestSupport.PemCertificate(certificate) + " " + TestSupport.PemCertificate(certificate));
            }
        }

        [Fact]
        public void ReadsCertificateFromEveryForm()
        {
            var issued = Chain.EndEntity();
            var x509 = new X509Certificate2(issued.Encoded);
            // The same DER is loaded through GetInstance, a Base64 string, an X509Certificate2 and
            // a parsed Asn1Object; every form must expose the same values.
            var forms = new[] { BravoCertificate.GetInstance(issued.Encoded), new BravoCertificate(Convert.ToBase64String(issued.Encoded)),
                new BravoCertificate(x509), new BravoCertificate(Asn1Object.FromByteArray(issued.Encoded)) };
            foreach (var certificate in forms)
            {
                Assert.Equal("Fulano de Tal:12345678909", certificate.SubjectName);
                Assert.Equal("AC Teste", certificate.IssuerName);
                // SubjectDn.Name(false) yields country first, the reverse of the subject string
                // given to EndEntity, while IssuerDn.ToDnString keeps the issuer in its written
                // order.
                Assert.Equal("C=BR,O=ICP-Brasil,OU=Pessoa Fisica A1,CN=Fulano de Tal:12345678909", certificate.SubjectDn.Name(false).ToString());
                Assert.Equal("C=BR, O=ICP-Brasil, OU=Autoridade Certificadora, CN=AC Teste", certificate.IssuerDn.RelativeDistinguishedName.ToDnString());
                // Both sides are converted to UTC, so the local time zone of X509Certificate2 does
                // not affect the comparison.
                Assert.Equal(x509.NotAfter.ToUniversalTime(), certificate.NotAfter.UtcDateTime);
                Assert.Equal(x509.NotBefore.ToUniversalTime(), certificate.NotBefore.UtcDateTime);
                // ToString(16) drops leading zeros and may be lower case, so the value is
                // upper-cased and left-padded with '0' to the length of X509Certificate2's hex
                // serial; for example "A1" padded to length 4 becomes "00A1".
                Assert.Equal(x509.SerialNumber, certificate.SeriaNumber.ToString(16).ToUpperInvariant().PadLeft(x509.SerialNumber.Length, '0'));
                Assert.Equal(x509.Thumbprint, certificate.Thumbprint);
                Assert.Equal(3, certificate.Version);
                // 2048 bits here against 1024 in the CSP tests shows that KeyLenght reads the
                // actual modulus size.
                Assert.Equal(2048, certificate.KeyLenght);
                Assert.Same(BravoOidBase.RsaWithSha256Encryption, certificate.SignatureAlgorithm);
                Assert.True(certificate.HasDigitalSignatureSupport && certificate.HasNonRepudiationSupport && certificate.HasKeyEnciphermentSupport);
                Assert.False(certificate.HasKeyCertSignSupport || certificate.HasCrlSignSupport || certificate.HasDataEnciphermentSupport
                    || certificate.HasKeyAgreementSupport || certificate.HasEncipherOnlySupport || certificate.HasDecipherOnlySupport);
                Assert.False(certificate.IsCa());
                Assert.False(certificate.IsAutoSign());
                // The end entity's authority key identifier must equal the intermediate's subject
                // key identifier, which is how the issuer is linked.
                Assert.Equal(Chain.Inter.SubjectKeyIdentifier, certificate.AuthorityKeyIdentifier);
                Assert.Equal(new[] { "http://127.0.0.1/ac-teste.crl" }, certificate.DistributionPoints());
            }
            Assert.True(Chain.Root.IsCa() && Chain.Root.IsAutoSign() && Chain.Root.HasKeyCertSignSupport && Chain.Root.HasCrlSignSupport);
            Assert.True(Chain.Inter.IsCa());
            Assert.False(Chain.Inter.IsAutoSign());
            // BitConverter gives upper-case hex pairs split by dashes, such as "0A-1B"; with
            // dashes removed it must equal SubjectKeyIdentifierString.
            Assert.Equal(BitConverter.ToString(Chain.Inter.SubjectKeyIdentifier).Replace("-", ""), Chain.Inter.SubjectKeyIdentifierString);
        }

        [Fact]
        public void ReadsEachExtensionThroughTheManager()
        {
            var extensions = Chain.EndEntity().ExtensionManager;

            // Extension OIDs in certificate order: subject and authority key identifiers, basic
            // constraints, key usage, then policies, extended key usage, CRL points, authority
            // information access and alternative names as IcpExtensions adds them.
            Assert.Equal(new[] { "2.5.29.14", "2.5.29.35", "2.5.29.19", "2.5.29.15", "2.5.29.32", "2.5.29.37", "2.5.29.31", "1.3.6.1.5.5.7.1.1", "2.5.29.17" },
                extensions.GetExtensionsOids().Select(o => o.Id));
            Assert.False(extensions.GetBasicConstraints().IsCa);
            // Key usage is marked critical even though EndEntity only passes flags.
            Assert.True(extensions.GetKeyUsage().IsCritical);
            Assert.True(extensions.GetKeyUsage().IsNonRepudiation);
            Assert.Equal(Chain.Inter.SubjectKeyIdentifier, extensions.GetAuthorityKeyIdentifier().KeyIdentifier);
            // Only the length of 20 bytes is checked, not the identifier's value.
            Assert.Equal(20, extensions.GetSubjectKeyIdentifier().KeyIdentifier.Length);
            var policy = extensions.GetCertificatePolicies().PolicyInformation;
            Assert.Equal("2.16.76.1.2.1.5", policy.BravoPolicyIdentifier);
            Assert.Equal("http://127.0.0.1/dpc.pdf", ((DerIA5String)policy.PolicyQualifier.Qualifier).GetString());
            // A policy with no qualifiers converts to a BravoPolicyInformation whose
            // PolicyQualifier is null, not an empty value.
            Assert.Null(BravoPolicyInformation.GetInstance(new PolicyInformation(new DerObjectIdentifier("2.16.76.1.2.1.5"))).PolicyQualifier);
            var eku = extensions.GetExtKeyUsage();
            Assert.True(eku.HasClientAuthUsage && eku.HasEmailProtectionUsage);
            Assert.False(eku.HasServerAuthUsage || eku.HasCodeSigningUsage || eku.HasTimeStampingUsage || eku.HasOcspSigningUsage);
            Assert.Equal(new[] { "http://127.0.0.1/ac-teste.crl" }, extensions.GetCrlDistributionPoints().DistributionPoints());
            Assert.Equal(AccessDescription.IdADCAIssuers, extensions.GetAuthorityInfoAccess().AccessDescription.Single().AccessMethod);
            var names = extensions.GetSubjectAltName().GeneralNames;
            Assert.Equal("fulano@exemplo.com.br", names.GetRfc822Name().Single().GetString());
            Assert.Equal("2.16.76.1.3.1", names.GetOtherNames().Single().TypeId.Id);
        }
    
        [Fact]
        public void ChecksValidityPeriod()
        {
            // Ticks are truncated to whole seconds because certificate times are encoded with
            // second precision; without this the round-trip equality below would fail.
            var now = new DateTimeOffset(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, TimeSpan.Zero);
            // NotAfter is given at a UTC-3 offset; DateTimeOffset equality compares instants, so
            // it still equals now plus ten days.
            var certificate = Chain.EndEntity(notBefore: now.AddDays(-10), notAfter: now.AddDays(10).ToOffset(TimeSpan.FromHours(-3)));
            Assert.Equal(now.AddDays(-10), certificate.NotBefore);
            Assert.Equal(now.AddDays(10), certificate.NotAfter);
            Assert.True(certificate.IsValid(now).IsValid);
            // One day outside either bound gives exactly one error: Expired after NotAfter,
            // NotYetValid before NotBefore.
            Assert.Equal(Operation.Expired, certificate.IsValid(now.AddDays(11)).Errors.Single().Operation);
            Assert.Equal(Operation.NotYetValid, certificate.IsValid(now.AddDays(-11)).Errors.Single().Operation);
        }

        [Fact]
        public void CompletesChainAndValidatesAgainstTrustedRoot()
        {
            var trusted = Chain.Trusted(Chain.Root, Chain.Inter);
            // Loaded from bytes alone, the certificate has no chain, so checking its signature
            // only warns that the issuer was not found.
            var certificate = new BravoCertificate(Chain.EndEntity().Encoded);
            Assert.Contains("não foi encontrado", certificate.CheckCertificateSignature().Warnings.Single().Message);

            certificate.CompleteCertificateChain(trusted);
            // After completion the chain is ordered from the root to the certificate itself, three
            // entries in all.
            Assert.Equal(new[] { Chain.Root.Thumbprint, Chain.Inter.Thumbprint, certificate.Thumbprint }, certificate.CertificateChain().Select(c => c.Thumbprint));
            Assert.Equal(3, certificate.CertificateChainRepository().Certificates.Count);
            Assert.True(certificate.CheckCertificateSignature().IsValid);
            Assert.True(Chain.Root.CheckCertificateSignature().IsValid);

            var report = new BravoCertificate(certificate.Encoded).Validate(DateTimeOffset.Now, null, false, trusted);
            Assert.True(report.IsValid, report.ErroSimpleReports());
            // The intermediate comes from the repository passed to the constructor, while
            // validation trusts only the root, which is enough to validate.
            Assert.True(new BravoCertificate(certificate.Encoded, trusted).Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root)).IsValid);
        }

        [Fact]
        public void ValidateReportsEachChainError()
        {
            var otherKeys = TestSupport.NewKeyPair();
            // The intermediate is trusted but the root is not, and the only error is
            // RootNotTrusted.
            var untrusted = Chain.EndEntity().Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Inter));
            Assert.Equal(Operation.RootNotTrusted, untrusted.Errors.Single().Operation);

            var orphan = Chain.EndEntity().Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root));
            // Without the intermediate in the repository two IssuerNotFound errors appear, and the
            // first message names the intermediate's common name.
            Assert.Equal(new[] { Operation.IssuerNotFound, Operation.IssuerNotFound }, orphan.Errors.Select(e => e.Operation).ToArray());
            Assert.Contains("CN=AC Teste", orphan.Errors[0].Message);
            Assert.Contains("não foi encontrado", Chain.EndEntity().CompleteAndValidateCertificateChain(Chain.Trusted(Chain.Root)).Warnings.Single().Message);

            // raiz autoassinada com outra chave e o identificador de chave da raiz confiável
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=Raiz Teste, O=ICP-Brasil, C=BR"));
            generator.SetSubjectDN(new X509Name("CN=Raiz Teste, O=ICP-Brasil, C=BR"));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(otherKeys.Public);
            // Same subject DN and subject key identifier as the trusted root but a different key,
            // so validation cannot accept a root by name or identifier alone.
            generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifier(Chain.Root.SubjectKeyIdentifier));
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            var fakeRoot = new BravoCertificate(generator.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", otherKeys.Private)).GetEncoded());
            Assert.Equal(Operation.RootNotTrusted, fakeRoot.Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root)).Errors.Single().Operation);

            // certificado v1, sem extensões
            var v1 = new X509V1CertificateGenerator();
            v1.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.Two);
            v1.SetIssuerDN(new X509Name("CN=Raiz Teste, O=ICP-Brasil, C=BR"));
            v1.SetSubjectDN(new X509Name("CN=Versao Um, O=ICP-Brasil, C=BR"));
            v1.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            v1.SetNotAfter(DateTime.UtcNow.AddDays(1));
            v1.SetPublicKey(otherKeys.Public);
            // Signed by the real root's key and built with a repository holding the root, yet with
            // no extensions the certificate has no authority key identifier to link its issuer by.
            var version1 = new BravoCertificate(v1.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", Chain.RootKeys.Private)).GetEncoded(), Chain.Trusted(Chain.Root));
            Assert.Null(version1.AuthorityKeyIdentifierString);
            // Validation reports IssuerNotFound among its errors even though the root's key made
            // the signature.
            Assert.Contains(version1.Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root)).Errors, e => e.Operation == Operation.IssuerNotFound);

            // Claims the intermediate as issuer but is signed with an unrelated key, so only the
            // signature check fails.
            var forged = TestSupport.Issue("CN=Falso, O=ICP-Brasil, C=BR", Chain.EndKeys, Chain.Inter, otherKeys.Private);
            var forgedReport = forged.Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root, Chain.Inter));
            Assert.Equal(Operation.InvalidSignature, forgedReport.Errors.Single().Operation);
            Assert.False(Chain.Inter.VerifyIssuedCertificate(forged).IsValid);

            // Key usage without the digital signature bit leaves DigitalSignatureSupport as the
            // only error on an otherwise valid chain.
            var noSignature = Chain.EndEntity(keyUsage: KeyUsage.KeyEncipherment).Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root, Chain.Inter));
            Assert.Equal(Operation.DigitalSignatureSupport, noSignature.Errors.Single().Operation);

            var expired = Chain.EndEntity(notBefore: DateTimeOffset.Now.AddDays(-30), notAfter: DateTimeOffset.Now.AddDays(-1))
                .Validate(DateTimeOffset.Now, null, false, Chain.Trusted(Chain.Root, Chain.Inter));
            Assert.Equal(Operation.Expired, expired.Errors.Single().Operation);
        }

        [Fact]
        public void UsesImportedPrivateKey()
        {
            var certificate = new BravoCertificate(Chain.EndEntity().Encoded, Chain.Trusted(Chain.Root, Chain.Inter));
            // EndKeys.Private matches the public key of every EndEntity certificate, so
            // HasPrivateKey becomes true.
            certificate.ImportPrivateKey(Chain.EndKeys.Private);
            Assert.True(certificate.HasPrivateKey);

            byte[] data = Encoding.UTF8.GetBytes("documento");
            byte[] signature = certificate.Sign(data);
            // A copy loaded from bytes has no private key and can only verify; Sign and
            // VerifySignature must agree on the default digest and on SHA-1 when it is given to
            // both.
            var reader = new BravoCertificate(certificate.Encoded);
            Assert.True(reader.VerifySignature(data, signature).IsValid);
            Assert.True(reader.VerifySignature(data, certificate.Sign(data, BravoOidBase.Sha1), BravoOidBase.Sha1).IsValid);
            Assert.Equal(Operation.InvalidSignature, reader.VerifySignature(Encoding.UTF8.GetBytes("outro"), signature).Errors.Single().Operation);
            Assert.True(reader.VerifySignature(data, signature, reader.PublicKey).IsValid);

            // Encryption uses only the public key of the reader copy; decrypting with the imported
            // private key must restore the data.
            byte[] encrypted = reader.Crypto.Encrypt(data);
            Assert.Equal(data, certificate.Crypto.Decrypt(encrypted));
            // Decrypting the same ciphertext with .NET's RSA and OAEP set to true shows that
            // Crypto.Encrypt uses OAEP padding here.
            Assert.Equal(data, ((RSACryptoServiceProvider)Org.BouncyCastle.Security.DotNetUtilities.ToRSA((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)Chain.EndKeys.Private)).Decrypt(encrypted, true));

            var essCertId = certificate.EssCertID();
            // EssCertID holds the SHA-1 hash of the DER certificate and its serial number;
            // EssCertIDv2 below uses SHA-256 and names that algorithm.
            Assert.Equal(new SHA1Managed().ComputeHash(certificate.Encoded), essCertId.GetCertHash());
            Assert.Equal(certificate.SeriaNumber, essCertId.IssuerSerial.Serial.Value);
            var essCertIdV2 = certificate.EssCertIDv2();
            Assert.Equal(new SHA256Managed().ComputeHash(certificate.Encoded), essCertIdV2.GetCertHash());
            Assert.Equal(BravoOidBase.Sha256.Id, essCertIdV2.HashAlgorithm.Algorithm.Id);
            // The issuer in the IssuerSerial is the intermediate's subject DN, read from the first
            // general name.
            Assert.Equal(Chain.Inter.SubjectDn.Name(false), X509Name.GetInstance(essCertIdV2.IssuerSerial.Issuer.GetNames()[0].Name));

            Assert.True(Chain.Inter.VerifyIssuedCertificate(certificate).IsValid);
            // The root did not sign the end entity directly, so it must reject the certificate
            // even though it anchors the chain.
            Assert.False(Chain.Root.VerifyIssuedCertificate(certificate).IsValid);
        }

        [Fact]
        public void UsesImportedRsaCryptoServiceProvider()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                // The CSP key pair, converted to BouncyCastle form, is passed as the subject key
                // with no issuer, so the certificate is self-signed by the same key.
                var certificate = TestSupport.Issue("CN=CSP, O=ICP-Brasil, C=BR", Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(rsa));
                certificate.ImportPrivateKey(rsa);
                byte[] data = Encoding.UTF8.GetBytes("documento");
                // Signing with the imported CSP key must verify against a copy loaded only from
                // the encoded bytes.
                Assert.True(new BravoCertificate(certificate.Encoded).VerifySignature(data, certificate.Sign(data)).IsValid);
                // Encrypt and Decrypt are given the same boolean, so both sides agree on the
                // padding flag.
                Assert.Equal(data, certificate.Crypto.Decrypt(new BravoCertificate(certificate.Encoded).Crypto.Encrypt(data, false), false));
            }
        }
}
}
