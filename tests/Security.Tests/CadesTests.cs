/*
 * Tests generating CAdES signatures with Cades, BravoSignedData and the ICP-Brasil AD-RB, AD-RT,
 * AD-RV, AD-RC and AD-RA policies, then reading them back and validating them. A test CA, a
 * SHA-256 signer and a 1024-bit SHA-1 signer are created once as static fields. Trusted and Crls
 * give each validation a fresh repository holding that CA and a current CRL from it. The usual
 * path is Sign, which generates a package and asserts a clean generation report, then
 * ReadAndValidate, which parses the bytes again and validates them. openssl and BouncyCastle
 * CmsSignedData check the packages from outside, and openssl also produces signatures the library
 * must read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.ades.cades.policy;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.crl;
using Pelranex.ICPBravo.country.br.icpbrasil.policies.cades;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.src.ades.cades;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Xunit;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;

namespace Security.Tests
{
    /// <summary>
    /// Assinaturas CAdES (issue #6): gerar com CadesBES e as políticas ICP-Brasil, ler, validar.
    /// </summary>
    public class CadesTests
    {
        /// <summary>
        /// Signed by every test. The trailing newline is part of the signed bytes, and the -binary
        /// option in the openssl calls keeps it unchanged.
        /// </summary>
        private static readonly byte[] Content = Encoding.UTF8.GetBytes("Documento assinado em teste CAdES.\n");
        /// <summary>
        /// Written once to a temporary file for openssl -in and -content.
        /// </summary>
        private static readonly string ContentFile = TestSupport.TempFile("content.txt", Content);

        /// <summary>
        /// This key pair signs the signer certificates and every test CRL.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair CaKeys = TestSupport.NewKeyPair();
        private static readonly BravoCertificate Ca = TestSupport.Issue("CN=AC Teste CAdES,O=ICP-Brasil,C=BR", CaKeys, isCa: true,
            keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
        /// <summary>
        /// File path of the CA in PEM, given to openssl as -CAfile.
        /// </summary>
        private static readonly string CaPem = TestSupport.PemCertificate(Ca);

        private static readonly AsymmetricCipherKeyPair Keys = TestSupport.NewKeyPair();
        private static readonly BravoCertificate Signer = NewSigner("CN=Signatario SHA256,C=BR", Keys, BravoOidBase.RsaWithSha256Encryption);

        /// <summary>
        /// A 1024-bit key with a SHA-1 certificate, the pairing for which GetProperVersion picks
        /// the version-1 policies.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair Sha1Keys = TestSupport.NewKeyPair(1024);
        private static readonly BravoCertificate Sha1Signer = NewSigner("CN=Signatario SHA1,C=BR", Sha1Keys, BravoOidBase.RsaWithSha1Encryption);

        private static BravoCertificate NewSigner(string subject, AsymmetricCipherKeyPair keys, BravoOid algorithm, Action<BravoCertificateGenV3> extra = null)
        {
            // Issued by Ca with the chosen signature algorithm. extra can add extensions such as a
            // CRL distribution point.
            var certificate = TestSupport.Issue(subject, keys, Ca, CaKeys.Private, signatureAlgorithm: algorithm, extra: extra);
            // Setting the issuer lets AttachedCertChain include Ca, which gives two certificates
            // in the package.
            certificate.IssuerCertificate = Ca;
            // Without the imported private key, generation fails with PrivateKeyNotFound, as the
            // last test shows.
            certificate.ImportPrivateKey(keys.Private);
            return certificate;
        }

        /// <summary>
        /// A new repository per call, holding only the given root or Ca, so one test can swap the
        /// trusted root without touching others.
        /// </summary>
        private static BravoCertificateRepository Trusted(BravoCertificate root = null)
        {
            var repository = new BravoCertificateRepository();
            repository.AddCertificate(root ?? Ca);
            return repository;
        }

        /// <summary>
        /// LCR da AC de teste (com AKI e número), revogando os números de série dados.
        /// </summary>
        private static byte[] CrlBytes(params BigInteger[] revoked)
        {
            // The CRL runs from one hour ago to one day ahead, so it is current during the test.
            // Each listed serial is revoked thirty minutes ago for key compromise.
            var generator = new X509V2CrlGenerator();
            generator.SetIssuerDN(Ca.SubjectDn.Name(false));
            generator.SetThisUpdate(DateTime.UtcNow.AddHours(-1));
            generator.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            foreach (var serial in revoked)
            {
                generator.AddCrlEntry(serial, DateTime.UtcNow.AddMinutes(-30), CrlReason.KeyCompromise);
            }
            // Carries the CA's key identifier and a CRL number and is signed with CaKeys, so it
            // checks against Ca.
            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifier(Ca.SubjectKeyIdentifier));
            generator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.One));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", CaKeys.Private)).GetEncoded();
        }

        /// <summary>
        /// With no arguments, the list holds one current CRL that revokes nothing.
        /// </summary>
        private static List<BravoCrl> Crls(params BigInteger[] revoked)
        {
            return new List<BravoCrl> { BravoCrl.GetInstance(CrlBytes(revoked)) };
        }

        /// <summary>
        /// Sets the content, attachment, chain and one signer, then generates. Any generation error
        /// fails the test here, so callers only receive packages whose generation report is valid;
        /// failing-generation tests call GenSignaturePackage directly.
        /// </summary>
        private static byte[] Sign(BravoSignedData data, BravoCertificate certificate, Policy policy, bool attached = true, bool chain = true)
        {
            data.SetContent(Content);
            data.Attached = attached;
            data.AttachedCertChain = chain;
            data.AddSigner(certificate, policy);
            byte[] package = data.GenSignaturePackage();
            Assert.True(data.ValidationReport.IsValid, data.ValidationReport.ErroSimpleReports());
            return package;
        }

        private static void OpensslAccepts(byte[] package, bool attached = true, string extra = "")
        {
            // Verifies with openssl cms against the CA. A detached package needs the content file
            // as -content, and extra adds options such as -crl_check.
            TestSupport.Run("openssl", "cms -verify -binary -inform DER -in " + TestSupport.TempFile("sig.p7s", package) + " -CAfile " + CaPem
                + (attached ? "" : " -content " + ContentFile) + " -out /dev/null " + extra);
        }

        /// <summary>
        /// Assinatura anexada do conteúdo de teste feita pelo openssl com a chave do assinante SHA-256.
        /// </summary>
        private static byte[] OpensslSignature(string options)
        {
            // Temporary path for openssl's output, read back after the run.
            string output = TestSupport.TempFile("openssl.p7s", null);
            // Makes an attached (-nodetach) SHA-256 signature with Signer's certificate and key.
            // options adds flags such as -cades, -keyid or -nocerts.
            TestSupport.Run("openssl", "cms -sign -binary -nodetach " + options + " -md sha256 -outform DER -in " + ContentFile
                + " -signer " + TestSupport.PemCertificate(Signer) + " -inkey " + TestSupport.PemKey(Keys.Private) + " -out " + output);
            return File.ReadAllBytes(output);
        }

        private static SignerInformation SignerOf(byte[] package)
        {
            // Single fails the test unless the package has exactly one signer.
            return new CmsSignedData(package).GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
        }

        private static List<string> Oids(AttributeTable table)
        {
            // A null attribute table gives an empty list, so an absent unsigned-attribute set
            // compares as empty.
            return table == null ? new List<string>() : table.ToAsn1EncodableVector().Cast<Attribute>().Select(a => a.AttrType.Id).ToList();
        }

        private static BravoValidationReport ReadAndValidate(byte[] package, BravoCertificateRepository trusted = null, List<BravoCrl> crls = null)
        {
            // Parses the bytes anew instead of reusing the generating object. Validation uses Ca
            // as the trust anchor and a CRL that revokes nothing, unless the caller passes others.
            return BravoSignedData.GetInstance(package).Validate(trusted ?? Trusted(), crls ?? Crls(), true);
        }

        private static void AssertValid(BravoValidationReport report)
        {
            Assert.True(report.IsValid, report.ErroSimpleReports());
        }

        private static string Errors(BravoValidationReport report, Operation operation)
        {
            // Joins the messages for one operation with " | ". Assert.Contains can then match an
            // OID in any of them, and Assert.Empty means none were reported.
            return string.Join(" | ", report.Errors.Where(e => e.Operation == operation).Select(e => e.Message));
        }

        // Job 1 e 2: CAdES-BES (sem política), anexada com a cadeia e destacada só com o certificado do assinante.
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void CadesBes_OpensslAcceptsAndItReadsBackValid(bool attached, bool chain)
        {
            // Cades with a null policy produces a plain CAdES-BES signature.
            byte[] package = Sign(new Cades(), Signer, null, attached, chain);

            OpensslAccepts(package, attached);
            var data = new CmsSignedData(package);
            // Only the attached package carries the content.
            Assert.Equal(attached, data.SignedContent != null);
            // With the chain, the certificates field holds the signer and Ca; without it, the
            // signer alone.
            Assert.Equal(chain ? 2 : 1, data.GetCertificates("Collection").GetMatches(null).Count);
            // Exactly these three signed attributes are expected. Sorting ordinally makes their
            // order in the package irrelevant.
            Assert.Equal(new[] { "1.2.840.113549.1.9.16.2.47", "1.2.840.113549.1.9.3", "1.2.840.113549.1.9.4" },
                Oids(SignerOf(package).SignedAttributes).OrderBy(o => o, StringComparer.Ordinal));
            AssertValid(ReadAndValidate(package));
        }

        // Atributos de referências (cada um, uma SEQUENCE de referências) e content-hints sem descrição.
        [Fact]
        public void ReferenceAndContentHintAttributes_ReadTheirStandardForm()
        {
            // Two certificate IDs with different 20-byte hashes, so Size should count two entries.
            var certIds = new DerSequence(new OtherCertID(new OtherHash(new byte[20])), new OtherCertID(new OtherHash(new byte[] { 1 }.Concat(new byte[19]).ToArray())));
            var crlId = new CrlOcspRef(new CrlListID(new CrlValidatedID(new OtherHash(new byte[20]))), null, null);
            // Three identical CRL references; Size counts every entry, duplicates included.
            var revocationRefs = new DerSequence(crlId, crlId, crlId);
            // Each attribute holds one SEQUENCE of references inside its SET, and Size is the
            // number of references in that sequence.
            Assert.Equal(2, new CompleteCertificateRefsAttribute(new Attribute(PkcsObjectIdentifiers.IdAAEtsCertificateRefs, new DerSet(certIds))).Size);
            Assert.Equal(2, new AttributeCertificateRefsAttribute(new Attribute(BravoOidBase.AttributeCertificateRefs.Oid, new DerSet(certIds))).Size);
            Assert.Equal(3, new CompleteRevocationRefsAttribute(new Attribute(PkcsObjectIdentifiers.IdAAEtsRevocationRefs, new DerSet(revocationRefs))).Size);
            Assert.Equal(3, new AttributeRevocationRefsAttribute(new Attribute(BravoOidBase.AttributeRevocationRefs.Oid, new DerSet(revocationRefs))).Size);

            // Content hints carry only a content type, so the description reads back as null.
            var hints = new ContentHintAttribute(new Attribute(PkcsObjectIdentifiers.IdAAContentHint, new DerSet(new Org.BouncyCastle.Asn1.Ess.ContentHints(CmsObjectIdentifiers.Data))));
            Assert.Equal("1.2.840.113549.1.7.1", hints.ContentType.Id);
            Assert.Null(hints.ContentDescription);
        }

        private static AdRBPolicy AdRb(string version)
        {
            // Version strings build the policy directly. "proper-sha1" and any other value, here
            // "proper-sha256", let GetProperVersion choose from the signer certificate.
            switch (version)
            {
                case "1.0": return new AdRBv10Policy();
                case "1.1": return new AdRBv11Policy();
                case "2.0": return new AdRBv20Policy();
                case "2.1": return new AdRBv21Policy();
                case "2.2": return new AdRBv22Policy();
                case "proper-sha1": return AdRBPolicy.GetProperVersion(Sha1Signer);
                default: return AdRBPolicy.GetProperVersion(Signer);
            }
        }

        // Job 1 e 2: cada versão AD-RB, com o certificado a que se destina; atributos da política, hora e local.
        [Theory]
        [InlineData("1.0", "2.16.76.1.7.1.1.1", "1.2.840.113549.1.9.16.2.12")]
        [InlineData("1.1", "2.16.76.1.7.1.1.1.1", "1.2.840.113549.1.9.16.2.12")]
        [InlineData("2.0", "2.16.76.1.7.1.1.2", "1.2.840.113549.1.9.16.2.12")]
        [InlineData("2.1", "2.16.76.1.7.1.1.2.1", "1.2.840.113549.1.9.16.2.47")]
        [InlineData("2.2", "2.16.76.1.7.1.1.2.2", "1.2.840.113549.1.9.16.2.47")]
        [InlineData("proper-sha1", "2.16.76.1.7.1.1.1", "1.2.840.113549.1.9.16.2.12")]
        [InlineData("proper-sha256", "2.16.76.1.7.1.1.2.2", "1.2.840.113549.1.9.16.2.47")]
        public void AdRb_EachVersionSignsWithItsAttributesAndValidates(string version, string policyOid, string signingCertificateOid)
        {
            var policy = AdRb(version);
            // The signer must match the policy hash, so SHA-1 policies use the 1024-bit SHA-1
            // signer.
            bool sha1 = policy.HashAlg == BravoOidBase.Sha1;
            var now = DateTimeOffset.UtcNow;
            // Drops fractions of a second so the time read back from the encoded signing-time
            // attribute can equal this value exactly.
            var time = new DateTimeOffset(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, TimeSpan.Zero);
            policy.SetSigningTime(time);
            policy.SetSignerLocation("BR", "Brasilia", new List<string> { "Esplanada dos Ministerios" });

            var data = new BravoSignedData();
            // Detached, so the openssl check below needs the content file.
            byte[] package = Sign(data, sha1 ? Sha1Signer : Signer, policy, attached: false);
            // Validates on the generating object first; the parse-back check comes at the end.
            AssertValid(data.Validate(Trusted(), Crls(), true));

            OpensslAccepts(package, attached: false);
            var signer = SignerOf(package);
            // The digest algorithm in the signer info follows the policy hash, one OID for the
            // SHA-1 rows and another for the rest.
            Assert.Equal(sha1 ? "1.3.14.3.2.26" : "2.16.840.1.101.3.4.2.1", signer.DigestAlgOid);
            var attributes = signer.SignedAttributes;
            // The policy id attribute must carry the policy OID, its hash and hash algorithm, and
            // the policy URL as its first qualifier.
            var spi = SignaturePolicyId.GetInstance(attributes[PkcsObjectIdentifiers.IdAAEtsSigPolicyID].AttrValues[0]);
            Assert.Equal(policyOid, spi.SigPolicyIdentifier.Id);
            Assert.Equal(policy.HashB64, Convert.ToBase64String(spi.SigPolicyHash.GetHashValue()));
            Assert.Equal(policy.HashAlg.Id, spi.SigPolicyHash.HashAlgorithm.Algorithm.Id);
            Assert.Equal(policy.Url, DerIA5String.GetInstance(spi.GetSigPolicyQualifiers()[0].SigQualifier).GetString());
            // The version decides which signing-certificate attribute is used, as each row states.
            Assert.Equal(signingCertificateOid, policy.GetProperSigningCertificate().Id);
            var oids = Oids(attributes);
            Assert.Contains(signingCertificateOid, oids);
            // Exactly one of the two signing-certificate attributes may appear, never both.
            Assert.Single(oids, o => o == "1.2.840.113549.1.9.16.2.12" || o == "1.2.840.113549.1.9.16.2.47");
            Assert.Equal(time, new Org.BouncyCastle.Asn1.Cms.Time((Asn1Object)attributes[PkcsObjectIdentifiers.Pkcs9AtSigningTime].AttrValues[0]).Date);
            var location = SignerLocation.GetInstance(attributes[PkcsObjectIdentifiers.IdAAEtsSignerLocation].AttrValues[0]);
            Assert.Equal("Brasilia", location.Locality.GetString());

            AssertValid(ReadAndValidate(package));
        }

        // Job 2: assinatura CMS feita pelo openssl (CAdES: com signing-certificate-v2).
        [Fact]
        public void OpensslCadesSignature_ReadsAndValidates()
        {
            // An openssl signature made with -cades and no S/MIME capabilities must validate with
            // no errors.
            AssertValid(ReadAndValidate(OpensslSignature("-cades -nosmimecap")));
        }

        // Issue #10: assinante identificado pelo identificador de chave (openssl -keyid) e assinatura anexada sem conteúdo.
        [Fact]
        public void SignerByKeyIdentifier_Validates_AndAttachedWithoutContent_ReportsIt()
        {
            byte[] package = OpensslSignature("-cades -nosmimecap -keyid");
            // -keyid makes openssl identify the signer by subject key identifier instead of issuer
            // and serial number.
            Assert.True(SignerOf(package).SignerID.SubjectKeyIdentifier != null);

            AssertValid(ReadAndValidate(package));
            // sem o campo certificates: o assinante não é encontrado
            Assert.Contains(ReadAndValidate(OpensslSignature("-cades -nosmimecap -nocerts")).Errors, e => e.Message == "Signer not found" && e.Operation == Operation.ObjectNotFound);

            // Attached, but SetContent is never called, so generation reports the missing content.
            var data = new BravoSignedData();
            data.Attached = true;
            data.AddSigner(Signer, AdRBPolicy.GetProperVersion(Signer));
            data.GenSignaturePackage();
            Assert.Contains(data.ValidationReport.Errors, e => e.Message == "Content not found" && e.Operation == Operation.ObjectNotFound);
        }

        // Regra CAdES-BES: sem signing-certificate-v2 falta atributo; um atributo desconhecido (smimeCapabilities)
        // é mantido, não é permitido, e a assinatura continua verificável.
        [Fact]
        public void OpensslPlainSignature_ReportsMissingAndUnknownAttributesButKeepsSignature()
        {
            // A signature without -cades. Exactly two errors are expected, the missing attribute
            // and the unexpected one, and no signature failure.
            var report = ReadAndValidate(OpensslSignature(""));

            Assert.Contains("1.2.840.113549.1.9.16.2.47", Errors(report, Operation.AttributeNotFound));
            Assert.Contains("1.2.840.113549.1.9.15", Errors(report, Operation.AttributeNowAllowed));
            Assert.Empty(Errors(report, Operation.InvalidSignature));
            Assert.Equal(2, report.Errors.Count);
        }

        // Job 2: atributos assinados alterados, AC não confiável, certificado revogado.
        [Theory]
        [InlineData("altered", Operation.InvalidSignature)]
        [InlineData("untrusted", Operation.RootNotTrusted)]
        [InlineData("revoked", Operation.Revoked)]
        public void Validate_ReportsTamperedUntrustedOrRevokedSigner(string fault, Operation expected)
        {
            // The location puts "Brasilia" into the signed attributes, which the altered case then
            // changes.
            var policy = new AdRBv22Policy();
            policy.SetSignerLocation("BR", "Brasilia");
            byte[] package = Sign(new BravoSignedData(), Signer, policy);
            var trusted = Trusted();
            var crls = Crls();
            switch (fault)
            {
                case "altered":
                    // First occurrence of "Brasilia". Index 7 is its last letter, so the bytes
                    // become "Brasilib" and no longer match the signature.
                    int at = IndexOf(package, Encoding.UTF8.GetBytes("Brasilia"));
                    package[at + 7] = (byte)'b';
                    break;
                case "untrusted":
                    // A CA that did not issue Signer replaces Ca as the only trusted root.
                    var otherKeys = TestSupport.NewKeyPair(1024);
                    trusted = Trusted(TestSupport.Issue("CN=Outra AC", otherKeys, isCa: true, keyUsage: KeyUsage.KeyCertSign));
                    break;
                case "revoked":
                    // A CRL from Ca that lists Signer's serial number.
                    crls = Crls(Signer.SeriaNumber);
                    break;
            }

            var report = ReadAndValidate(package, trusted, crls);

            // Checks only that the expected operation is reported; other errors may come with it.
            Assert.NotEmpty(Errors(report, expected));
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            // Linear search that returns the first match. It throws when the bytes are absent, so
            // the altered case cannot pass without a change.
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            throw new InvalidOperationException("não encontrado");
        }

        // Job 2: a política vem do atributo signature-policy-identifier; atributo não permitido e atributo que falta.
        [Theory]
        [InlineData("2.16.76.1.7.1.1.1", "1.2.840.113549.1.9.16.2.47", "1.2.840.113549.1.9.16.2.12")]
        [InlineData("1.2.3.4.5", "1.2.840.113549.1.9.16.2.15", null)]
        public void Validate_ReportsAttributesThePolicyDoesNotAllowOrLacks(string policyOid, string notAllowed, string missing)
        {
            var policy = new CadesBES();
            // Adds a policy id attribute by hand to a CAdES-BES; validation looks the policy up by
            // this OID. The hash bytes and URL are passed as given.
            policy.AddSignedAttribute(new SignaturePolicyIdentifierAttribute(BravoOidBase.GetBravoOid(policyOid), BravoOidBase.Sha1,
                Convert.FromBase64String("INZ4kyVRO7yMKWJOH0C2GBPsXOc="), "http://politicas.icpbrasil.gov.br/PA_AD_RB.der"));
            byte[] package = Sign(new BravoSignedData(), Signer, policy);

            var report = ReadAndValidate(package);

            Assert.Contains(notAllowed, Errors(report, Operation.AttributeNowAllowed));
            // Messages read "Attr <oid> ...", so the second word is the OID. The list must hold
            // exactly the expected missing OID, or nothing.
            var lacking = report.Errors.Where(e => e.Operation == Operation.AttributeNotFound).Select(e => e.Message.Split(' ')[1]);
            Assert.Equal(missing == null ? new string[0] : new[] { missing }, lacking);
            Assert.Empty(Errors(report, Operation.InvalidSignature));
        }

        // Job 3: AD-RT, AD-RV, AD-RC e AD-RA geram os atributos assinados da versão escolhida; ao validar, a família é
        // achada pelo OID e são informados os atributos não assinados exigidos que faltam.
        [Theory]
        [InlineData("AD-RT v2.1", "2.14")]
        [InlineData("AD-RV v2.1", "2.14 2.21 2.22 2.25")]
        [InlineData("AD-RC v2.1", "2.14 2.21 2.22 2.25 2.23 2.24")]
        [InlineData("AD-RA v2.2", "2.21 2.22 2.23 2.24 2.48")]
        public void OtherFamilies_SignAndReportTheUnsignedAttributesTheyLack(string name, string mustUnsigned)
        {
            Policy policy;
            // The first five characters pick the family, e.g. "AD-RT v2.1" gives "AD-RT". Each
            // family's policy signs at the current time.
            switch (name.Substring(0, 5))
            {
                case "AD-RT": var rt = AdRTPolicy.GetProperVersion(Signer); rt.SetSigningTimeNow(); policy = rt; break;
                case "AD-RV": var rv = AdRVPolicy.GetProperVersion(Signer); rv.SetSigningTimeNow(); policy = rv; break;
                case "AD-RC": var rc = AdRCPolicy.GetProperVersion(Signer); rc.SetSigningTimeNow(); policy = rc; break;
                default: var ra = AdRAPolicy.GetProperVersion(Signer); ra.SetSigningTimeNow(); policy = ra; break;
            }
            // GetProperVersion for Signer must pick the version named in the row; the policy OID's
            // Info holds that name.
            Assert.Equal(name, policy.policyOid.Info);

            byte[] package = Sign(new BravoSignedData(), Signer, policy);

            OpensslAccepts(package);
            // Every family is expected to add these two signed attributes and a policy id with its
            // own OID.
            var signed = Oids(SignerOf(package).SignedAttributes);
            Assert.Contains("1.2.840.113549.1.9.16.2.47", signed);
            Assert.Contains("1.2.840.113549.1.9.5", signed);
            Assert.Equal(policy.policyOid.Id, SignaturePolicyId.GetInstance(
                SignerOf(package).SignedAttributes[PkcsObjectIdentifiers.IdAAEtsSigPolicyID].AttrValues[0]).SigPolicyIdentifier.Id);
            var report = ReadAndValidate(package);
            // Each suffix becomes a full message, e.g. "2.14" gives "Attr
            // 1.2.840.113549.1.9.16.2.14 obrigatório para a politica AD-RT v2.1". Sorting ignores
            // order, but the count must match.
            var expected = mustUnsigned.Split(' ').Select(s => "Attr 1.2.840.113549.1.9.16." + s + " obrigatório para a politica " + name);
            Assert.Equal(expected.OrderBy(m => m), report.Errors.Select(e => e.Message).OrderBy(m => m));
            // No other kind of error may appear.
            Assert.True(report.Errors.All(e => e.Operation == Operation.AttributeNotFound));
        }

        // Regra das famílias: a versão depende do algoritmo e do tamanho da chave do certificado.
        [Fact]
        public void GetProperVersion_ChoosesByAlgorithmAndKeySize()
        {
            // A SHA-256 certificate with a 1024-bit key.
            var weakKeys = TestSupport.NewKeyPair(1024);
            var weak = NewSigner("CN=SHA256 1024", weakKeys, BravoOidBase.RsaWithSha256Encryption);

            // The SHA-1 signer gets version 1.0 of RT, RV and RC and version 1.2 of RA.
            Assert.IsType<AdRTv10Policy>(AdRTPolicy.GetProperVersion(Sha1Signer));
            Assert.IsType<AdRVv10Policy>(AdRVPolicy.GetProperVersion(Sha1Signer));
            Assert.IsType<AdRCv10Policy>(AdRCPolicy.GetProperVersion(Sha1Signer));
            Assert.IsType<AdRAv12Policy>(AdRAPolicy.GetProperVersion(Sha1Signer));
            // For the SHA-256 1024-bit signer, only AD-RA has a version; every other family throws
            // NotSupportedException.
            Assert.IsType<AdRAv12Policy>(AdRAPolicy.GetProperVersion(weak));
            Assert.Throws<NotSupportedException>(() => AdRBPolicy.GetProperVersion(weak));
            Assert.Throws<NotSupportedException>(() => AdRTPolicy.GetProperVersion(weak));
            Assert.Throws<NotSupportedException>(() => AdRVPolicy.GetProperVersion(weak));
            Assert.Throws<NotSupportedException>(() => AdRCPolicy.GetProperVersion(weak));
        }

        // Atributos não assinados: os que a política gera (certificate-values) vão ao pacote, e um exigido presente
        // (carimbo de tempo, sem classe própria) é lido e satisfaz a política.
        [Fact]
        public void UnsignedAttributes_AreCarriedAndSatisfyThePolicy()
        {
            var adrb = new AdRBv22Policy();
            // Both certificates go into the certificate-values unsigned attribute, the only
            // unsigned attribute expected.
            adrb.SetCertificateValues(new List<BravoCertificate> { Signer, Ca });
            var data = new BravoSignedData();
            byte[] package = Sign(data, Signer, adrb);
            // The package must be valid both on the generating object and after parsing.
            AssertValid(data.Validate(Trusted(), Crls(), true));
            Assert.Equal(new[] { "1.2.840.113549.1.9.16.2.23" }, Oids(SignerOf(package).UnsignedAttributes));
            AssertValid(ReadAndValidate(package));

            // AD-RT v2.1 requires an unsigned attribute it does not generate (the 2.14 row above).
            // Adding it as UnknowAttr under the signature timestamp token OID removes that error.
            var adrt = new AdRTv21Policy();
            adrt.AddUnignedAttribute(new UnknowAttr(new Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken,
                new DerSet(new Org.BouncyCastle.Asn1.Cms.ContentInfo(PkcsObjectIdentifiers.SignedData, new DerOctetString(new byte[] { 1 }))))));
            // The token holds only a one-byte octet string and the package still validates, so the
            // policy check here does not parse the token.
            AssertValid(ReadAndValidate(Sign(new BravoSignedData(), Signer, adrt)));
        }

        // Job 1: LCRs anexadas (baixadas do ponto de distribuição do certificado, servido em 127.0.0.1).
        [Fact]
        public void AttachedCrls_CarryTheIssuerCrl()
        {
            // The CRL bytes the loopback server returns for any requested path.
            byte[] crl = CrlBytes();
            using (var server = new LoopbackServer { Answer = target => crl })
            {
                var keys = TestSupport.NewKeyPair(1024);
                string url = server.Url("ac.crl");
                // The signer's CRL distribution point is the server URL, which AttachedCrls makes
                // generation fetch.
                var signer = NewSigner("CN=Signatario LCR", keys, BravoOidBase.RsaWithSha256Encryption, g => g.AddExtension(X509Extensions.CrlDistributionPoints, false,
                    new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, url))), null, null) })));
                var data = new Cades { AttachedCrls = true };

                byte[] package = Sign(data, signer, null);

                var crls = new CmsSignedData(package).GetCrls("Collection").GetMatches(null).Cast<X509Crl>().ToList();
                // Exactly one CRL is embedded, byte-identical to the one served.
                Assert.Equal(crl, Assert.Single(crls).GetEncoded());
                // -crl_check makes openssl check the signer against the embedded CRL.
                OpensslAccepts(package, extra: "-crl_check");
            }
        }

        // Job 4 e caminhos de erro da geração.
        [Fact]
        public void GenSignaturePackage_WithoutSigner_ReportsSignerNotFound()
        {
            var data = new BravoSignedData();
            data.SetContent(Content);

            // With no signer, generation returns null and reports ObjectNotFound.
            Assert.Null(data.GenSignaturePackage());
            Assert.Contains(data.ValidationReport.Errors, e => e.Message == "Signer not found" && e.Operation == Operation.ObjectNotFound);

            // a falha anterior não fica no relatório da geração seguinte
            data.AddSigner(Signer, AdRBPolicy.GetProperVersion(Signer));
            Assert.NotNull(data.GenSignaturePackage());
            Assert.True(data.ValidationReport.IsValid, data.ValidationReport.ErroSimpleReports());

            // Checked directly on BravoSignerInfo: a null policy gives one error and a null
            // result.
            Assert.Null(new BravoSignerInfo(Signer, null).GenSignerInfo(Content, out BravoValidationReport report));
            Assert.Equal("Policy not found", report.Errors.Single().Message);
            // A null certificate with a policy gives "Signer not found".
            Assert.Null(new BravoSignerInfo(null, new CadesBES()).GenSignerInfo(Content, out report));
            Assert.Equal("Signer not found", report.Errors.Single().Message);
        }

        [Fact]
        public void GenSignaturePackage_SignerWithoutPrivateKey_ReportsItAndSignsNothing()
        {
            var keys = TestSupport.NewKeyPair(1024);
            var data = new Cades();
            data.SetContent(Content);
            data.Attached = true;
            // Issued by Ca, but its private key is never imported; AddSigner is called without a
            // policy.
            data.AddSigner(TestSupport.Issue("CN=Sem chave", keys, Ca, CaKeys.Private));

            // Called directly, since Sign would fail the test on the report.
            byte[] package = data.GenSignaturePackage();

            // The missing key is reported and nothing is signed, so there is no InvalidSignature
            // and the package is null.
            Assert.Contains(data.ValidationReport.Errors, e => e.Operation == Operation.PrivateKeyNotFound);
            Assert.DoesNotContain(data.ValidationReport.Errors, e => e.Operation == Operation.InvalidSignature);
            Assert.Null(package);
        }
    }
}
