/*
 * Tests how BrCertificate and PelranexBrCertificate read ICP-Brasil data from certificates built
 * by the Chain and TestSupport helpers, and what ValidateICPBrasilRules and IsIcpBrasil report for
 * them. Each test builds or alters one certificate, usually by giving Chain.EndEntity a subject,
 * policy OID, key usage, other-name list or skipped extension. It then checks either the parsed
 * fields or the exact list of error messages. Two tests add CA certificates to
 * BrCertificateRepository.Instance, one with AddCertificate and one by writing a file into
 * RepositoryFolder and calling LoadRootCertificates. Until that is done, the constructor rejects a
 * CA certificate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.country.br.icpbrasil;
using Pelranex.ICPBravo.country.br.icpbrasil.otherNames;
using Pelranex.ICPBravo.country.br.pelranex;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Xunit;

namespace Security.Tests
{
    public class BrCertificateTests
    {
        /// <summary>
        /// Key usage for the S family rows. It is also the wrong usage given to an A-family
        /// certificate below; the A family uses Chain.AUsage and the T family DigitalSignature
        /// alone.
        /// </summary>
        private const int SUsage = KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment;

        /// <summary>
        /// Re-parses the helper certificate from its DER bytes, so these tests go through the
        /// byte-array constructor.
        /// </summary>
        private static BrCertificate Br(BravoCertificate certificate)
        {
            return new BrCertificate(certificate.Encoded);
        }

        /// <summary>
        /// Keeps only the messages, in report order, so Assert.Equal checks both the full list and
        /// its order.
        /// </summary>
        private static string[] Errors(BravoValidationReport report)
        {
            return report.Errors.Select(e => e.Message).ToArray();
        }

        [Fact]
        public void ReadsPessoaFisica()
        {
            // Goes through the X509Certificate2 constructor. The default end entity carries a
            // natural person under 2.16.76.1.3.1, so CNPJ stays null.
            var certificate = new BrCertificate(new X509Certificate2(Chain.EndEntity().Encoded));
            Assert.True(certificate.IsCPF);
            Assert.False(certificate.IsCNPJ);
            Assert.Equal("12345678909", certificate.CPF);
            Assert.Null(certificate.CNPJ);
            Assert.Equal("Fulano de Tal", certificate.SubjectName);
            Assert.Equal("Fulano de Tal", certificate.GetResponsavelName());
            Assert.Equal("fulano@exemplo.com.br", certificate.Email);
            Assert.Equal(BrCertificateTypeEnum.A1, certificate.CertificateType);
            var report = certificate.ValidateICPBrasilRules();
            Assert.True(report.IsValid, report.ErroSimpleReports());
            // The default end entity is expected to raise exactly three ExtensionAditional
            // warnings while the report stays valid, so these warnings do not make IsValid false.
            Assert.Equal(3, report.Warnings.Count(w => w.Operation == Operation.ExtensionAditional));
            Assert.True(certificate.IsIcpBrasil());

            // com a chave privada pedida ao X509Certificate2; e-mail com domínio de topo longo
            var endEntity = Chain.EndEntity(names: Chain.Names("fulano@exemplo.online", ("2.16.76.1.3.1", Chain.PessoaFisica())));
            // The PFX bundles the certificate with its private key under the password, so the
            // X509Certificate2 holds the key. These lines pair the third constructor argument true
            // with HasPrivateKey.
            var withKey = new X509Certificate2(TestSupport.Pfx(endEntity, Chain.EndKeys.Private, "senha"), "senha");
            Assert.True(new BrCertificate(withKey, null, true).Crypto.HasPrivateKey());
            Assert.True(new PelranexBrCertificate(withKey, null, true).Crypto.HasPrivateKey());
            // Built without the extra arguments, the same certificate still yields the e-mail.
            Assert.Equal("fulano@exemplo.online", new BrCertificate(withKey).Email);
        }

        [Fact]
        public void ReadsPessoaJuridica()
        {
            var pj = new PessoaJuridica();
            // Legal-entity names: the responsible person's name, a CNPJ with punctuation, the
            // responsible's CPF under 2.16.76.1.3.4 and a CEI under 2.16.76.1.3.7.
            var names = Chain.Names("contato@empresa.com.br", ("2.16.76.1.3.2", pj.EncodePjReponsavelNome("Beltrano da Silva")),
                ("2.16.76.1.3.3", pj.EncodePjCnpj("12.345.678/0001-95")), ("2.16.76.1.3.4", Chain.PessoaFisica("98765432100")), ("2.16.76.1.3.7", new PessoaFisica().EncodePfCei("123456789012")));
            // Policy 2.16.76.1.2.3.1 maps to A3. The CN joins the company name and the CNPJ with a
            // colon.
            var certificate = Br(Chain.EndEntity("CN=EMPRESA TESTE LTDA:12345678000195, OU=Pessoa Juridica A3, O=ICP-Brasil, C=BR", "2.16.76.1.2.3.1", names: names));
            Assert.True(certificate.IsCNPJ);
            // Punctuation is removed on reading: "12.345.678/0001-95" comes back as
            // "12345678000195".
            Assert.Equal("12345678000195", certificate.CNPJ);
            Assert.Equal("98765432100", certificate.CPF);
            Assert.Equal("Beltrano da Silva", certificate.GetResponsavelName());
            // The CEI is filed under the legal entity, so the person section has none.
            Assert.Equal("123456789012", certificate.BrExtensionManager.PessoaJuridica.Cei);
            Assert.Null(certificate.BrExtensionManager.PessoaFisica.Cei);
            // SubjectName keeps only the part of the CN before the colon.
            Assert.Equal("EMPRESA TESTE LTDA", certificate.SubjectName);
            Assert.Equal("contato@empresa.com.br", certificate.Email);
            Assert.Equal(BrCertificateTypeEnum.A3, certificate.CertificateType);
            Assert.True(certificate.IsIcpBrasil());
        }

        /// <summary>
        /// Each row pairs a policy OID with the key usage its family must carry. The type follows
        /// the arc after 2.16.76.1.2 (1 to 4 for A, 101 to 104 for S, 303 and 304 for T), while the
        /// last arc varies.
        /// </summary>
        [Theory]
        [InlineData("2.16.76.1.2.1.5", Chain.AUsage, BrCertificateTypeEnum.A1)]
        [InlineData("2.16.76.1.2.2.1", Chain.AUsage, BrCertificateTypeEnum.A2)]
        [InlineData("2.16.76.1.2.3.9", Chain.AUsage, BrCertificateTypeEnum.A3)]
        [InlineData("2.16.76.1.2.4.1", Chain.AUsage, BrCertificateTypeEnum.A4)]
        [InlineData("2.16.76.1.2.101.3", SUsage, BrCertificateTypeEnum.S1)]
        [InlineData("2.16.76.1.2.102.1", SUsage, BrCertificateTypeEnum.S2)]
        [InlineData("2.16.76.1.2.103.1", SUsage, BrCertificateTypeEnum.S3)]
        [InlineData("2.16.76.1.2.104.1", SUsage, BrCertificateTypeEnum.S4)]
        [InlineData("2.16.76.1.2.303.2", KeyUsage.DigitalSignature, BrCertificateTypeEnum.T3)]
        [InlineData("2.16.76.1.2.304.1", KeyUsage.DigitalSignature, BrCertificateTypeEnum.T4)]
        public void RecognizesEachFamily(string policy, int keyUsage, BrCertificateTypeEnum type)
        {
            var certificate = Br(Chain.EndEntity(policy: policy, keyUsage: keyUsage));
            Assert.Equal(type, certificate.CertificateType);
            // The static lookup on the policy string must agree with the type read from the
            // certificate.
            Assert.Equal(type, BrCertificateType.GetCertificateType(policy));
            // The validation messages become the failure text, so a failing row shows which rule
            // broke.
            Assert.True(certificate.IsIcpBrasil(), certificate.ValidateICPBrasilRules().ErroSimpleReports());
        }

        [Fact]
        public void RejectsUnknownPolicy()
        {
            // A policy outside the recognized arcs reads as Un and fails validation.
            var certificate = Br(Chain.EndEntity(policy: "2.5.29.32.0"));
            Assert.Equal(BrCertificateTypeEnum.Un, certificate.CertificateType);
            // One unknown type produces the same message twice, and both copies are expected.
            Assert.Equal(new[] { "Tipo de certificado não reconhecido pela ICPBrasil.", "Tipo de certificado não reconhecido pela ICPBrasil." },
                Errors(certificate.ValidateICPBrasilRules()));
            // A certificate with no policies extension at all also reads as Un.
            Assert.Equal(BrCertificateTypeEnum.Un, Br(Chain.EndEntity(skip: BravoOidBase.CertificatePolicies.Id)).CertificateType);
        }

        [Fact]
        public void ChecksKeyUsageOfEachFamily()
        {
            // An A-family certificate (default policy) carrying SUsage gets three errors in this
            // fixed order. Two are flags it lacks and the third is DataEncipherment, which it has.
            var a = Br(Chain.EndEntity(keyUsage: SUsage)).ValidateICPBrasilRules();
            Assert.Equal(new[] { "DigitalSignature deve ser definido como False", "IsNonRepudiation deve ser definido como False", "IsDataEncipherment deve ser definido como False" },
                Errors(a));
            // An S-family certificate with A usage plus KeyAgreement and CrlSign gets one message
            // per wrong flag, five in all, in this order.
            var s = Br(Chain.EndEntity(policy: "2.16.76.1.2.101.1", keyUsage: Chain.AUsage | KeyUsage.KeyAgreement | KeyUsage.CrlSign)).ValidateICPBrasilRules();
            Assert.Equal(new[] { "DigitalSignature deve ser definido como False", "IsNonRepudiation deve ser definido como False",
                "IsDataEncipherment deve ser definido como False", "IsKeyAgreement deve ser definido como False", "IsCrlSign deve ser definido como False" }, Errors(s));
            // Key usage 0 leaves the extension out. That is reported both as a message and as
            // ExtensionNotFound naming 2.5.29.15.
            var missing = Br(Chain.EndEntity(keyUsage: 0)).ValidateICPBrasilRules();
            Assert.Contains("Atributo KeyUsage não encontrado.", Errors(missing));
            Assert.Contains(missing.Errors, e => e.Operation == Operation.ExtensionNotFound && e.Message.Contains("2.5.29.15"));
        }

        [Fact]
        public void ChecksMandatoryExtensionsAndCriticality()
        {
            // Without the authority information access extension, the only error is
            // ExtensionNotFound.
            var noAia = Br(Chain.EndEntity(skip: BravoOidBase.AuthorityInfoAccess.Id));
            Assert.Equal(Operation.ExtensionNotFound, noAia.ValidateICPBrasilRules().Errors.Single().Operation);
            // IsIcpBrasil(false) still returns true for this certificate despite that error.
            Assert.True(noAia.IsIcpBrasil(false));

            // The default key usage is left out and added again as non-critical, so the one error
            // is about criticality.
            var nonCritical = Br(Chain.EndEntity(keyUsage: 0, extra: g => g.AddExtension(BravoOidBase.KeyUsage.Oid, false, new KeyUsage(Chain.AUsage))));
            Assert.Equal(new[] { "Extensão 2.5.29.15 deve ter o atributo (critical) definido como True." }, Errors(nonCritical.ValidateICPBrasilRules()));
        }

        [Fact]
        public void ChecksDnVersionAndHolder()
        {
            // An organization other than ICP-Brasil in the DN breaks only the DN rule.
            var foreign = Br(Chain.EndEntity("CN=Fulano, O=Outra AC, C=BR"));
            Assert.Equal(new[] { "O Distinguished Name do certificado não está de acordo com as especificações da ICP-Brasil" }, Errors(foreign.ValidateICPBrasilRules()));

            // Rebuilds the certificate with a different version field. The old signature algorithm
            // and signature bytes are kept.
            var original = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(Chain.EndEntity().Encoded));
            var tbs = ((Asn1Sequence)original.TbsCertificate.ToAsn1Object()).Cast<Asn1Encodable>().ToArray();
            // The version is stored zero-based in an explicit [0] tag, so integer 1 reads back as
            // version 2.
            tbs[0] = new DerTaggedObject(true, 0, new DerInteger(1));
            var version2 = new BrCertificate(new DerSequence(new DerSequence(tbs), original.SignatureAlgorithm, original.Signature));
            Assert.Equal(2, version2.Version);
            Assert.Equal(new[] { "A versão do certificado é inválida." }, Errors(version2.ValidateICPBrasilRules()));

            // Only an e-mail in the alternative names: no CPF or CNPJ and no responsible name, and
            // the report names the missing mandatory attributes.
            var noHolder = Br(Chain.EndEntity(names: Chain.Names("fulano@exemplo.com.br")));
            Assert.False(noHolder.IsCPF || noHolder.IsCNPJ);
            Assert.Null(noHolder.GetResponsavelName());
            Assert.Contains("Os atributos obrigatórios (CPF, CNPJ)", noHolder.ValidateICPBrasilRules().ErroSimpleReports());

            // An equipment name under 2.16.76.1.3.8 with a null e-mail counts as a holder, so the
            // certificate passes while Email is null.
            var equipment = Br(Chain.EndEntity(names: Chain.Names(null, ("2.16.76.1.3.8", new Equipamento().EncodePessoaJuridicaNome("EMPRESA TESTE LTDA")))));
            Assert.True(equipment.isEquip);
            Assert.Null(equipment.Email);
            Assert.True(equipment.IsIcpBrasil());

            // Without the subject alternative name, the constructor throws instead of returning a
            // report.
            var exception = Assert.Throws<Exception>(() => Br(Chain.EndEntity(skip: BravoOidBase.SubjectAltName.Id)));
            Assert.Equal("Atributos obrigatórios para certificados ICP-Brasil não foram encontrados.", exception.Message);
        }

        [Fact]
        public void AcceptsCaOnlyFromRepository()
        {
            // A self-issued CA that is not yet in the repository.
            var keys = TestSupport.NewKeyPair();
            var root = TestSupport.Issue("CN=Raiz Repositorio, O=ICP-Brasil, C=BR", keys, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
            // The constructor refuses a CA certificate the repository does not hold.
            var exception = Assert.Throws<Exception>(() => Br(root));
            Assert.Equal("O certificado 'Raiz Repositorio' definido como autoridade certificadora não é confiavél.", exception.Message);

            // Once added, the root parses. The only rule it breaks is the root policy OID, which
            // the message names.
            BrCertificateRepository.Instance.AddCertificate(root);
            Assert.Equal(new[] { "A politica do certificado Raiz Raiz Repositorio deveria ser definida como 2.16.76.1.1.0." }, Errors(Br(root).ValidateICPBrasilRules()));

            // The intermediate must also be added before it can be wrapped. As a CA it carries no
            // CPF.
            BrCertificateRepository.Instance.AddCertificate(Chain.Inter);
            var inter = new BrCertificate(new X509Certificate2(Chain.Inter.Encoded));
            Assert.True(inter.IsIcpBrasil());
            Assert.False(inter.IsCPF);
        }

        [Fact]
        public void LoadsCaFromRepositoryFolder()
        {
            // This root carries the policy 2.16.76.1.1.0 that the previous test reported missing,
            // so once trusted it passes every rule.
            var folderRoot = TestSupport.Issue("CN=Raiz Pasta, O=ICP-Brasil, C=BR", TestSupport.NewKeyPair(), isCa: true, keyUsage: KeyUsage.KeyCertSign,
                extra: g => g.AddCertificatePolicies(new List<BravoPolicyInformation> { new BravoPolicyInformation(new BravoOid("2.16.76.1.1.0"), new List<BravoPolicyQualifierInfo>()) }));
            // Not trusted yet, so construction fails.
            Assert.Throws<Exception>(() => Br(folderRoot));
            // Recorded so cleanup deletes the whole repository folder only when this test created
            // it.
            bool existed = Directory.Exists(BrCertificateRepository.RepositoryFolder);
            string folder = Path.Combine(BrCertificateRepository.RepositoryFolder, "root");
            Directory.CreateDirectory(folder);
            // A unique file name avoids clashing with files already in the root folder.
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cer");
            File.WriteAllBytes(file, folderRoot.Encoded);
            try
            {
                // Loading runs inside try so the file is deleted even if loading throws. The root
                // stays trusted after the file is gone, which the final checks depend on.
                BrCertificateRepository.Instance.LoadRootCertificates();
            }
            finally
            {
                File.Delete(file);
                if (!existed)
                {
                    Directory.Delete(BrCertificateRepository.RepositoryFolder, true);
                }
            }
            var trustedRoot = Br(folderRoot);
            Assert.True(trustedRoot.IsIcpBrasil(), trustedRoot.ValidateICPBrasilRules().ErroSimpleReports());
        }

        [Fact]
        public void ReadsElector()
        {
            // ASCII bytes used as the elector unique id and compared byte for byte below.
            byte[] id = Encoding.ASCII.GetBytes("ELEITOR-0001");
            var names = Chain.Names(null, ("2.16.76.1.3.1", Chain.PessoaFisica()), ("1.3.6.1.4.1.16590.76.1", new Elector(id)));
            // PelranexBrCertificate reads the elector from its own other-name OID, alongside the
            // usual person data.
            var certificate = new PelranexBrCertificate(Chain.EndEntity(names: names).Encoded);
            Assert.Equal(id, certificate.Elector.UniqueId.GetOctets());
            // Neither the intermediate nor the default end entity carries that name, so Elector is
            // null for both.
            Assert.Null(new PelranexBrCertificate(Chain.Inter.Encoded).Elector);
            Assert.Null(new PelranexBrCertificate(Chain.EndEntity().Encoded).Elector);
        }
    }
}
