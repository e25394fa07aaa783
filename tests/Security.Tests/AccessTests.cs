using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ICPBravoAccess.Windows.Common.core;
using ICPBravoAccess.Windows.Common.models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.country.br.icpbrasil.otherNames;
using Pelranex.ICPBravo.util;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Certificados de teste instalados no repositório CurrentUser\My com certmgr, como um usuário faria.
    /// </summary>
    public class StoreFixture
    {
        public const string Password = "senha";
        public BravoCertificate IcpBrasil, Plain, NoKey, NoSignature;
        public string PlainKeyFile;

        public StoreFixture()
        {
            TestSupport.Init();
            var caKeys = TestSupport.NewKeyPair();
            var ca = TestSupport.Issue("CN=AC Teste, O=ICP-Brasil, C=BR", caKeys, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);

            var icpKeys = TestSupport.NewKeyPair();
            IcpBrasil = TestSupport.Issue("CN=EMPRESA TESTE LTDA:12345678000199, OU=RFB e-CNPJ A1, O=ICP-Brasil, C=BR", icpKeys, ca, caKeys.Private,
                keyUsage: KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment, extra: generator =>
                {
                    var names = new BravoGeneralNames();
                    names.GenerateRfc822Name("empresa@teste.com.br");
                    names.GenerateOtherName(new DerObjectIdentifier("2.16.76.1.3.4"), new PessoaFisica().EncodePfResponsavel(new DateTimeOffset(1980, 1, 2, 0, 0, 0, TimeSpan.Zero), "123.456.789-01", "12345678901", "1234567", "SSPSP"));
                    names.GenerateOtherName(new DerObjectIdentifier("2.16.76.1.3.2"), new PessoaJuridica().EncodePjReponsavelNome("FULANO DE TAL"));
                    names.GenerateOtherName(new DerObjectIdentifier("2.16.76.1.3.3"), new PessoaJuridica().EncodePjCnpj("12.345.678/0001-99"));
                    generator.AddSubjectAlternativeName(names);
                    generator.AddCertificatePolicies(new List<BravoPolicyInformation> { new BravoPolicyInformation(new BravoOid("2.16.76.1.2.1.1"), new List<BravoPolicyQualifierInfo>()) });
                });
            Install(IcpBrasil, icpKeys.Private);

            var plainKeys = TestSupport.NewKeyPair();
            Plain = TestSupport.Issue("CN=Plain Teste, O=Teste, C=BR", plainKeys, ca, caKeys.Private);
            PlainKeyFile = Install(Plain, plainKeys.Private);

            NoKey = TestSupport.Issue("CN=NoKey Teste, O=Teste, C=BR", TestSupport.NewKeyPair(), ca, caKeys.Private);
            TestSupport.Run("certmgr", "-add -c My " + TestSupport.TempFile("nokey.cer", NoKey.Encoded));

            var noSignatureKeys = TestSupport.NewKeyPair();
            NoSignature = TestSupport.Issue("CN=NoSignature Teste, O=Teste, C=BR", noSignatureKeys, ca, caKeys.Private, keyUsage: KeyUsage.KeyEncipherment);
            Install(NoSignature, noSignatureKeys.Private);
        }

        /// <summary>
        /// Instala o certificado e a chave (PFX do openssl); retorna o arquivo PEM da chave.
        /// </summary>
        private static string Install(BravoCertificate certificate, AsymmetricKeyParameter key)
        {
            string keyFile = TestSupport.PemKey(key);
            string pfx = TestSupport.TempFile("cert.pfx", null);
            TestSupport.Run("openssl", "pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey " + keyFile
                + " -in " + TestSupport.PemCertificate(certificate) + " -out " + pfx + " -passout pass:" + Password);
            TestSupport.Run("certmgr", "-add -c -p " + Password + " My " + pfx);
            TestSupport.Run("certmgr", "-importKey -p " + Password + " My " + pfx);
            return keyFile;
        }
    }

    public class AccessTests : IClassFixture<StoreFixture>
    {
        private readonly StoreFixture _store;

        public AccessTests(StoreFixture store)
        {
            _store = store;
        }

        private static ResponseModel Handle(RequestCommands command, object content, string domain = "localhost", string license = null)
        {
            return Controller.Handle(JsonConvert.SerializeObject(new
            {
                requestId = "1", internalId = "2", command = command.ToString(), domain, license,
                content = JsonConvert.SerializeObject(content)
            }));
        }

        private static JObject Content(ResponseModel response)
        {
            Assert.True(response.statusCode == ResponseCode.Success, response.statusMessage);
            return JObject.Parse(response.content);
        }

        private static string Openssl(string arguments, byte[] input = null)
        {
            return TestSupport.Run("openssl", arguments, input);
        }

        [Fact]
        public void CertificatesListsTheStoreWithIcpBrasilFields()
        {
            var certificates = (JArray)Content(Handle(RequestCommands.certificates, new { }))["certificates"];

            Assert.Equal(4, certificates.Count);
            var icp = (JObject)certificates.Cast<JObject>().First(c => (string)c["thumbprint"] == _store.IcpBrasil.Thumbprint);
            Assert.Equal(1, (int)icp["certType"]);
            Assert.Equal("12345678901", (string)icp["cpf"]);
            Assert.Equal("12345678000199", (string)icp["cnpj"]);
            Assert.Equal("FULANO DE TAL", (string)icp["respName"]);
            Assert.Equal("A1", (string)icp["mediaType"]);
            Assert.Equal(0, (int)certificates.Cast<JObject>().First(c => (string)c["thumbprint"] == _store.Plain.Thumbprint)["certType"]);
        }
    }
}
