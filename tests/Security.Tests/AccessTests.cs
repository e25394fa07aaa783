/*
 * Installs real test certificates in CurrentUser\My, using openssl to build PFX files and certmgr
 * to import them, and then drives Controller.Handle and Api.Instance with JSON requests. Results
 * are checked against openssl, X509Store and the registry. StoreFixture runs once for the
 * AccessTests class, so every test shares its four certificates. The listing test compares against
 * the whole store, and the remove and check tests change the store and the registry. The sign,
 * encrypt and decrypt tests round-trip through openssl, so they prove the output works with a
 * standard tool and not only with this code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ICPBravoAccess.Windows.Common.core;
using ICPBravoAccess.Windows.Common.models;
using ICPBravoAccess.Windows.Common.models.response;
using Microsoft.Win32;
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
        /// <summary>
        /// The one password used both to export each PFX with openssl and to import it with
        /// certmgr.
        /// </summary>
        public const string Password = "senha";
        /// <summary>
        /// IcpBrasil carries ICP-Brasil other names and a policy. NoKey is installed without its
        /// private key, and NoSignature allows only key encipherment, so each one triggers a
        /// different refusal.
        /// </summary>
        public BravoCertificate IcpBrasil, Plain, NoKey, NoSignature;
        /// <summary>
        /// The PEM private key of Plain, kept so openssl can decrypt what the encrypt command
        /// produces.
        /// </summary>
        public string PlainKeyFile;

        public StoreFixture()
        {
            TestSupport.Init();
            var caKeys = TestSupport.NewKeyPair();
            // The CA is given only certificate-signing and CRL-signing usages. Every fixture
            // certificate below is issued with its private key.
            var ca = TestSupport.Issue("CN=AC Teste, O=ICP-Brasil, C=BR", caKeys, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);

            var icpKeys = TestSupport.NewKeyPair();
            // The listing test expects these other names to come back as cpf, cnpj and respName,
            // and the policy entry to yield certType 1 and mediaType A1.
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
            // Only the .cer is added, so the store holds this certificate with no private key.
            TestSupport.Run("certmgr", "-add -c My " + TestSupport.TempFile("nokey.cer", NoKey.Encoded));

            var noSignatureKeys = TestSupport.NewKeyPair();
            // Key encipherment is the only key usage, which makes sign refuse this certificate
            // even though its key is installed.
            NoSignature = TestSupport.Issue("CN=NoSignature Teste, O=Teste, C=BR", noSignatureKeys, ca, caKeys.Private, keyUsage: KeyUsage.KeyEncipherment);
            Install(NoSignature, noSignatureKeys.Private);
        }

        /// <summary>
        /// Instala o certificado e a chave (PFX do openssl); retorna o arquivo PEM da chave.
        /// </summary>
        internal static string Install(BravoCertificate certificate, AsymmetricKeyParameter key)
        {
            // The PEM key is written first because openssl needs it as a file to build the PFX.
            string keyFile = TestSupport.PemKey(key);
            string pfx = TestSupport.TempFile("cert.pfx", null);
            TestSupport.Run("openssl", "pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey " + keyFile
                + " -in " + TestSupport.PemCertificate(certificate) + " -out " + pfx + " -passout pass:" + Password);
            // The first certmgr call adds the certificate from the PFX, and -importKey then brings
            // in its private key. The returned PEM path lets tests use the key directly with
            // openssl.
            TestSupport.Run("certmgr", "-add -c -p " + Password + " My " + pfx);
            TestSupport.Run("certmgr", "-importKey -c -p " + Password + " My " + pfx);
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

        /// <summary>
        /// Content is serialized on its own, so the request carries it as a JSON string. The
        /// malformed-request tests show an object there is refused. A null license is serialized as
        /// null.
        /// </summary>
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
            // Puts statusMessage in the assertion failure, so a failing request shows why it
            // failed. Content is itself JSON text and is parsed again.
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

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // The count must equal the whole store, so every certificate in CurrentUser\My is
            // listed, not only the fixture's.
            Assert.Equal(store.Certificates.Count, certificates.Count);
            store.Close();
            var icp = (JObject)certificates.Cast<JObject>().First(c => (string)c["thumbprint"] == _store.IcpBrasil.Thumbprint);
            Assert.Equal(1, (int)icp["certType"]);
            Assert.Equal("12345678901", (string)icp["cpf"]);
            Assert.Equal("12345678000199", (string)icp["cnpj"]);
            Assert.Equal("FULANO DE TAL", (string)icp["respName"]);
            Assert.Equal("A1", (string)icp["mediaType"]);
            // A certificate with no ICP-Brasil data gets certType 0.
            Assert.Equal(0, (int)certificates.Cast<JObject>().First(c => (string)c["thumbprint"] == _store.Plain.Thumbprint)["certType"]);
        }

        [Fact]
        public void CertificateReturnsTheDerOfTheThumbprint()
        {
            // The certificate comes back as Base64 of its DER encoding. An unknown thumbprint
            // gives an error, not an empty result.
            Assert.Equal(Convert.ToBase64String(_store.Plain.Encoded), (string)Content(Handle(RequestCommands.certificate, new { thumbprint = _store.Plain.Thumbprint }))["certificate"]);

            var unknown = Handle(RequestCommands.certificate, new { thumbprint = "00" });
            Assert.Equal(ResponseCode.Error, unknown.statusCode);
            Assert.Equal("Certificado não disponível.", unknown.statusMessage);
        }

        /// <summary>
        /// The algorithm is given as a name, as the SHA-1 OID, or as empty. Empty is expected to
        /// default to SHA-256, since openssl checks it with -sha256.
        /// </summary>
        [Theory]
        [InlineData("SHA256", "sha256")]
        [InlineData("1.3.14.3.2.26", "sha1")]
        [InlineData("", "sha256")]
        public void SignProducesASignatureOpensslVerifies(string algorithm, string digest)
        {
            byte[] data = Encoding.UTF8.GetBytes("conteúdo a assinar");
            var signature = Convert.FromBase64String((string)Content(Handle(RequestCommands.sign,
                new { thumbprint = _store.IcpBrasil.Thumbprint, toSign = Convert.ToBase64String(data), signatureAlgorithm = algorithm }))["signature"]);

            Assert.Contains("Verified OK", OpensslVerify(_store.IcpBrasil, digest, data, signature));
        }

        private static string OpensslVerify(BravoCertificate certificate, string digest, byte[] data, byte[] signature)
        {
            // openssl extracts the public key from the PEM certificate, and dgst -verify checks
            // the signature over the original data. It prints "Verified OK" only when they match.
            string publicKey = TestSupport.TempFile("pub.pem", Encoding.ASCII.GetBytes(Openssl("x509 -pubkey -noout -in " + TestSupport.PemCertificate(certificate))));
            return Openssl("dgst -" + digest + " -verify " + publicKey + " -signature " + TestSupport.TempFile("sig.bin", signature) + " " + TestSupport.TempFile("data.bin", data));
        }

        [Fact]
        public void SignRefusesWithoutKeyUsageKeyOrKnownAlgorithm()
        {
            string toSign = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            // Each request breaks one check: no private key, no signing usage, a digest outside
            // SHA-256 and SHA-1, or toSign that is not Base64.
            Assert.Equal("Certificado sem chave privada.", Handle(RequestCommands.sign, new { thumbprint = _store.NoKey.Thumbprint, toSign }).statusMessage);
            Assert.Equal("Certificado sem suporte a assinatura.", Handle(RequestCommands.sign, new { thumbprint = _store.NoSignature.Thumbprint, toSign }).statusMessage);
            Assert.Equal("invalid digest algorithm: MD5", Handle(RequestCommands.sign, new { thumbprint = _store.Plain.Thumbprint, toSign, signatureAlgorithm = "MD5" }).statusMessage);
            Assert.StartsWith("Parâmetro não permitido. - ToSign", Handle(RequestCommands.sign, new { thumbprint = _store.Plain.Thumbprint, toSign = "não é base64" }).statusMessage);
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, " -pkeyopt rsa_padding_mode:oaep")]
        public void DecryptReadsWhatOpensslEncryptsWithTheCertificate(bool oaep, string padding)
        {
            byte[] data = Encoding.UTF8.GetBytes("segredo");
            string cipherFile = TestSupport.TempFile("enc.bin", null);
            // openssl encrypts with the public key taken from the certificate, so only the
            // installed private key can reverse it.
            Openssl("pkeyutl -encrypt -certin -inkey " + TestSupport.PemCertificate(_store.Plain) + padding + " -in " + TestSupport.TempFile("data.bin", data) + " -out " + cipherFile);

            var decrypted = Content(Handle(RequestCommands.decrypt, new { thumbprint = _store.Plain.Thumbprint, toDecrypt = Convert.ToBase64String(File.ReadAllBytes(cipherFile)), oaep }));

            Assert.Equal(data, Convert.FromBase64String((string)decrypted["decryptedData"]));
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, " -pkeyopt rsa_padding_mode:oaep")]
        public void EncryptGivesWhatOpensslDecryptsWithTheKey(bool oaep, string padding)
        {
            byte[] data = Encoding.UTF8.GetBytes("segredo");
            var encrypted = Content(Handle(RequestCommands.encrypt, new { thumbprint = _store.Plain.Thumbprint, toEncrypt = Convert.ToBase64String(data), oaep }));

            string plainFile = TestSupport.TempFile("plain.bin", null);
            Openssl("pkeyutl -decrypt -inkey " + _store.PlainKeyFile + padding + " -in " + TestSupport.TempFile("enc.bin", Convert.FromBase64String((string)encrypted["encryptedData"])) + " -out " + plainFile);
            Assert.Equal(data, File.ReadAllBytes(plainFile));
        }

        [Fact]
        public void DecryptRefusesACertificateWithoutKey()
        {
            Assert.Equal("Certificado sem chave privada.", Handle(RequestCommands.decrypt, new { thumbprint = _store.NoKey.Thumbprint, toDecrypt = "AAAA" }).statusMessage);
        }

        [Fact]
        public void TryExportGivesCertificateAndKeyOnlyWithAKey()
        {
            var exportable = (JObject)Content(Handle(RequestCommands.tryExport, new { thumbprint = _store.Plain.Thumbprint }))["exportable"];
            Assert.Equal(Convert.ToBase64String(_store.Plain.Encoded), (string)exportable["certificate"]);
            // The key is checked for a "<D>" element, which in the .NET RSA XML format appears
            // only when private parameters are included.
            Assert.Contains("<D>", (string)exportable["key"]);

            // A certificate without a private key cannot be exported.
            Assert.Equal("Certificado não exportável.", Handle(RequestCommands.tryExport, new { thumbprint = _store.NoKey.Thumbprint }).statusMessage);
        }

        [Fact]
        public void RemoveTakesTheCertificateOutOfTheStore()
        {
            // A separate certificate is installed here so that removing it leaves the shared
            // fixture certificates in place.
            var keys = TestSupport.NewKeyPair();
            var certificate = TestSupport.Issue("CN=Remover Teste, O=Teste, C=BR", keys);
            StoreFixture.Install(certificate, keys.Private);

            Assert.True((bool)Content(Handle(RequestCommands.remove, new { thumbprint = certificate.Thumbprint }))["removed"]);

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // validOnly is false, so the search finds the certificate whether or not its chain
            // validates.
            Assert.Empty(store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false));
            store.Close();
        }

        [Fact]
        public void CheckReadsTheInstalledVersionFromTheRegistry()
        {
            // Runs before any key is created, so the version lookup for "Default" finds nothing
            // and returns the error text.
            Assert.Equal("Error ao identificar versão.", Check("Default", new { }).statusMessage);
            try
            {
                // Chrome reads Version from this CurrentUser key.
                Registry.CurrentUser.CreateSubKey(@"Software\Pelranex\ICPBravoAccess.Chrome").SetValue("Version", "1.2.0");
                var chrome = Content(Check("Chrome", new { }));
                Assert.Equal("1.2.0", (string)chrome["appVersion"]);
                Assert.Equal((int)InstalationStatus.INSTALLED, (int)chrome["instalationStatus"]);

                // Firefox reads the ICPBravoAccess.Extension key.
                Registry.CurrentUser.CreateSubKey(@"Software\Pelranex\ICPBravoAccess.Extension").SetValue("Version", "2.0.1");
                Assert.Equal("2.0.1", (string)Content(Check("Firefox", new { }))["appVersion"]);

                // IE reads its version from LocalMachine, not CurrentUser.
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Pelranex\ICPBravoAccess.IE").SetValue("Version", "3.1");
                // The installed 3.1 is compared with ieMinSupportedVersion: 3.0 gives INSTALLED
                // and 3.2 gives NATIVE_OUTDATED. Without a minimum the status is INSTALLED.
                Assert.Equal((int)InstalationStatus.INSTALLED, (int)Content(Check("IE", new { ieMinSupportedVersion = "3.0" }))["instalationStatus"]);
                Assert.Equal((int)InstalationStatus.NATIVE_OUTDATED, (int)Content(Check("IE", new { ieMinSupportedVersion = "3.2" }))["instalationStatus"]);
                Assert.Equal((int)InstalationStatus.INSTALLED, (int)Content(Check("IE", new { }))["instalationStatus"]);
            }
            finally
            {
                // Runs even when an assertion fails. false stops the call from throwing when the
                // tree is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Pelranex", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Pelranex", false);
            }
        }

        /// <summary>
        /// Like Handle, but with no license and with a top-level browser field, which selects where
        /// check looks for the version.
        /// </summary>
        private static ResponseModel Check(string browser, object content)
        {
            return Controller.Handle(JsonConvert.SerializeObject(new
            {
                requestId = "1", internalId = "2", command = "check", domain = "localhost", browser, content = JsonConvert.SerializeObject(content)
            }));
        }

        [Fact]
        public void SignHashSignsASha256HashOpensslVerifies()
        {
            byte[] data = Encoding.UTF8.GetBytes("documento");
            byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(data);

            // Only the SHA-256 hash is passed, along with the SHA-256 OID. openssl still verifies
            // against the full data, so the result is the same signature sign would give over that
            // data.
            byte[] signature = Api.Instance.SignHash(hash, _store.Plain.Thumbprint, "2.16.840.1.101.3.4.2.1");

            Assert.Contains("Verified OK", OpensslVerify(_store.Plain, "sha256", data, signature));
            // sem certificado, sem chave ou sem suporte a assinatura: nada é assinado
            Assert.Null(Api.Instance.SignHash(hash, "0000", null));
            Assert.Null(Api.Instance.SignHash(hash, _store.NoKey.Thumbprint, null));
            Assert.Null(Api.Instance.SignHash(hash, _store.NoSignature.Thumbprint, null));
        }
    }
}
