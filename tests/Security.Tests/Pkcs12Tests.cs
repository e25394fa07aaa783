using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.pkcs.pkcs12;
using Pelranex.ICPBravo.pkcs.pkcs12.integrity;
using Pelranex.ICPBravo.pkcs.pkcs12.safeBags;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Uma AC e um titular (com a AC como emissor), o PFX do titular feito pela biblioteca (com a cadeia)
    /// e o feito pelo openssl (chave 3DES, certificados RC2-40, MAC SHA-1).
    /// </summary>
    public class Pkcs12Fixture
    {
        public const string Password = "senha";
        public readonly AsymmetricCipherKeyPair CaKeys, Keys;
        public readonly BravoCertificate Ca, Leaf;
        public readonly byte[] LibraryPfx, OpensslPfx;

        public Pkcs12Fixture()
        {
            CaKeys = TestSupport.NewKeyPair();
            Ca = TestSupport.Issue("CN=AC PFX Teste, O=ICP-Brasil, C=BR", CaKeys, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
            Keys = TestSupport.NewKeyPair();
            Leaf = NewLeaf(Keys);
            LibraryPfx = Make(Leaf, Keys.Private, PrivacyMode.Password, true);

            string file = TestSupport.TempFile("openssl.pfx", null);
            TestSupport.Run("openssl", "pkcs12 -export -legacy -in " + TestSupport.PemCertificate(Leaf) + " -inkey " + TestSupport.PemKey(Keys.Private)
                + " -passout pass:" + Password + " -out " + file);
            OpensslPfx = File.ReadAllBytes(file);
        }

        public BravoCertificate NewLeaf(AsymmetricCipherKeyPair keys)
        {
            var leaf = TestSupport.Issue("CN=Titular PFX, C=BR", keys, Ca, CaKeys.Private);
            leaf.IssuerCertificate = Ca;
            return leaf;
        }

        /// <summary>
        /// PFX com senha: a chave (BouncyCastle ou RSACryptoServiceProvider) num conteúdo sem cifra (ou no modo pedido), os certificados no modo pedido.
        /// </summary>
        public static byte[] Make(BravoCertificate certificate, object key, PrivacyMode certificatePrivacy, bool chain, PrivacyMode keyPrivacy = PrivacyMode.None)
        {
            var generator = BravoPkcs12Generator.GetInstance(IntegrityMode.Password, Password);
            var keyReport = key is RSACryptoServiceProvider rsa
                ? generator.AddPkcs8ShroudedKeyBag(rsa, keyPrivacy)
                : generator.AddPkcs8ShroudedKeyBag((AsymmetricKeyParameter)key, keyPrivacy);
            Assert.True(keyReport.IsValid, keyReport.ToString());
            var certReport = generator.AddCertBag(certificate, certificatePrivacy, chain);
            Assert.True(certReport.IsValid, certReport.ToString());
            Assert.True(generator.GeneratePfx().IsValid);
            return generator.GeneratedPkcs12.Encoded;
        }
    }

    public class Pkcs12Tests : IClassFixture<Pkcs12Fixture>
    {
        private const string Password = Pkcs12Fixture.Password;
        private readonly Pkcs12Fixture _f;

        public Pkcs12Tests(Pkcs12Fixture fixture)
        {
            _f = fixture;
        }

        private static BigInteger Modulus(AsymmetricKeyParameter key)
        {
            return ((RsaKeyParameters)key).Modulus;
        }

        private static void AssertInvalidPassword(BravoValidationReport report)
        {
            Assert.Contains(report.Errors, e => e.ReportType == ReportType.Pkcs12 && e.Operation == Operation.InvalidPassword);
        }

        // Job 1: certificados cifrados sem a cadeia com chave BouncyCastle; sem cifra, com a cadeia, com RSACryptoServiceProvider; a chave também cifrada.
        [Theory]
        [InlineData(PrivacyMode.Password, false, false, PrivacyMode.None)]
        [InlineData(PrivacyMode.None, true, true, PrivacyMode.None)]
        [InlineData(PrivacyMode.Password, false, false, PrivacyMode.Password)]
        public void MakePfx_OpensslX509Certificate2AndCertmgrReadIt(PrivacyMode certificatePrivacy, bool chain, bool rsaCsp, PrivacyMode keyPrivacy)
        {
            var keys = TestSupport.NewKeyPair();
            var leaf = _f.NewLeaf(keys);
            object key = keys.Private;
            if (rsaCsp)
            {
                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)keys.Private));
                key = rsa;
            }
            byte[] pfx = Pkcs12Fixture.Make(leaf, key, certificatePrivacy, chain, keyPrivacy);
            string file = TestSupport.TempFile("made.pfx", pfx);
            Assert.Equal(keys.Private, BravoPkcs12.GetInstance(pfx, Password).GetPrivateKey(Password));

            // openssl confere o MAC com a senha, decifra a chave e os certificados.
            string pem = TestSupport.Run("openssl", "pkcs12 -legacy -nodes -passin pass:" + Password + " -in " + file);
            string keyPem = Regex.Match(pem, "-----BEGIN PRIVATE KEY-----.*?-----END PRIVATE KEY-----", RegexOptions.Singleline).Value;
            Assert.Equal(keys.Private, (AsymmetricKeyParameter)new PemReader(new StringReader(keyPem)).ReadObject());
            Assert.Single(Regex.Matches(pem, "subject=C = BR, CN = Titular PFX").Cast<Match>());
            Assert.Equal(chain ? 1 : 0, Regex.Matches(pem, "subject=C = BR, O = ICP-Brasil, CN = AC PFX Teste").Count);

            var x509 = new X509Certificate2(pfx, Password);
            Assert.Equal(leaf.Thumbprint, x509.Thumbprint, StringComparer.OrdinalIgnoreCase);
            Assert.True(x509.HasPrivateKey);
            Assert.Equal(Modulus(keys.Public), new BigInteger(1, ((RSA)x509.PrivateKey).ExportParameters(false).Modulus));

            // certmgr num HOME próprio (o repositório dos testes de Access não muda); sem -c o -importKey só mostra o uso.
            string home = TestSupport.TempFile("home", null);
            string imported = TestSupport.Run("env", "HOME=" + home + " XDG_CONFIG_HOME=" + home + "/.config certmgr -importKey -c -p " + Password + " My " + file);
            Assert.Contains("1 keys(s) imported", imported);
            string keyPair = File.ReadAllText(Directory.GetFiles(Path.Combine(home, ".config/.mono/keypairs")).Single());
            string modulus = Regex.Match(keyPair, "<Modulus>(.*?)</Modulus>").Groups[1].Value;
            Assert.Equal(Modulus(keys.Public), new BigInteger(1, Convert.FromBase64String(modulus)));
        }

        [Fact]
        public void MakePfx_WithoutPasswordOrKey_ReportSaysSo()
        {
            var generator = BravoPkcs12Generator.GetInstance(IntegrityMode.Password);
            var report = generator.AddCertBag(_f.Leaf, PrivacyMode.Password, false);
            Assert.Contains(report.Errors, e => e.Operation == Operation.ObjectNotFound && e.Message.Contains("require a password"));
            Assert.False(generator.AddPkcs8ShroudedKeyBag(_f.Keys.Private, PrivacyMode.None).IsValid);

            generator = BravoPkcs12Generator.GetInstance(IntegrityMode.Password, Password);
            report = generator.AddPkcs8ShroudedKeyBag((AsymmetricKeyParameter)null, PrivacyMode.None);
            Assert.Contains(report.Errors, e => e.Operation == Operation.PrivateKeyNotFound);
            // chave que não é RSA, ou objeto que não é chave
            Assert.Contains(generator.AddPkcs8ShroudedKeyBag(new DSACryptoServiceProvider(), PrivacyMode.None).Errors, e => e.Operation == Operation.PrivateKeyNotFound);
            Assert.Contains(generator.AddPkcs8ShroudedKeyBag((object)"chave", PrivacyMode.None).Errors, e => e.Operation == Operation.PrivateKeyNotFound);
            Assert.False(BravoPkcs12Generator.GetInstance(IntegrityMode.Password).AddPkcs8ShroudedKeyBag((object)_f.Keys.Private, PrivacyMode.None).IsValid);
        }

        // Sacos que o openssl não grava: chave sem cifra (KeyBag), CRL (CrlBag) e chave cifrada com o algoritmo padrão.
        [Fact]
        public void ReadSafeContents_KeyBagCrlBagAndDefaultShroudedKeyBag()
        {
            var crlGenerator = new X509V2CrlGenerator();
            crlGenerator.SetIssuerDN(new X509CertificateParser().ReadCertificate(_f.Ca.Encoded).SubjectDN);
            crlGenerator.SetThisUpdate(DateTime.UtcNow);
            crlGenerator.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            crlGenerator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.One));
            byte[] crl = crlGenerator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", _f.CaKeys.Private)).GetEncoded();
            byte[] keyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(_f.Keys.Private).GetDerEncoded();
            var shrouded = new BravoPkcs8ShroudedKeyBag(Password, keyInfo);

            var contents = BravoSafeContents.GetInstance((Asn1Sequence)Asn1Object.FromByteArray(new DerSequence(
                new SafeBag(PkcsObjectIdentifiers.KeyBag, Asn1Object.FromByteArray(keyInfo)),
                new SafeBag(PkcsObjectIdentifiers.CrlBag, new DerSequence(PkcsObjectIdentifiers.X509Crl, new DerTaggedObject(0, new DerOctetString(crl)))),
                shrouded.SafeBag).GetEncoded()));
            var rsa = (RSA)contents.BravoKeyBags.Single().PrivateKey;
            Assert.Equal(Modulus(_f.Keys.Public), new BigInteger(1, rsa.ExportParameters(false).Modulus));
            Assert.Equal(crl, contents.BravoCrlBags.Single().Crl.Encoded);
            Assert.Equal(_f.Keys.Private, contents.BravoPkcs8ShroudedKeyBags.Single().DecodeRsaPrivateKey(Password));

            // identificador só com o algoritmo: parâmetros NULL, lido de volta com a estrutura
            var sha1 = new BravoAlgorithmIdentifier(BravoOidBase.Sha1);
            Assert.Equal(DerNull.Instance, sha1.AlgorithmIdentifier.Parameters);
            Assert.Equal(sha1.AlgorithmIdentifier, BravoAlgorithmIdentifier.GetInstance((Asn1Sequence)Asn1Object.FromByteArray(sha1.AlgorithmIdentifier.GetEncoded())).AlgorithmIdentifier);
            // parâmetros que não são sal e iterações (a curva de uma chave EC)
            Assert.Null(BravoAlgorithmIdentifier.GetInstance(new AlgorithmIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.IdECPublicKey, Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP256r1)).Salt);
        }

        // Job 2: o PFX da biblioteca (bytes, com a cadeia) e o do openssl (base64).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadPfx_CertificateKeyAndMac(bool openssl)
        {
            var pkcs12 = openssl
                ? BravoPkcs12.GetInstance(out BravoValidationReport report, Convert.ToBase64String(_f.OpensslPfx), Password)
                : BravoPkcs12.GetInstance(out report, _f.LibraryPfx, Password);
            Assert.True(report.IsValid, report.ToString());

            Assert.Equal(_f.Leaf.Thumbprint, pkcs12.GetCertificate(Password).Thumbprint);
            Assert.Equal(_f.Keys.Private, pkcs12.GetPrivateKey(Password));
            var certificate = pkcs12.GetCertificateWithPrivateKey(Password);
            Assert.True(certificate.HasPrivateKey);
            // Só o PFX da biblioteca leva a AC: o emissor vem dele.
            Assert.Equal(openssl ? null : _f.Ca.Thumbprint, certificate.IssuerCertificate?.Thumbprint);

            byte[] data = Encoding.UTF8.GetBytes("conteúdo assinado");
            byte[] signature = certificate.Sign(data);
            Assert.True(certificate.VerifySignature(data, signature).IsValid);
            Assert.True(_f.Leaf.VerifySignature(data, signature).IsValid);

            var decoder = Assert.IsType<PasswordIntModeDec>(pkcs12);
            Assert.True(decoder.VerifyPin(Password));
            Assert.False(decoder.VerifyPin("outra"));
        }

        [Fact]
        public void ReadPfx_WithoutPassword_DecodesWhenThePasswordComes()
        {
            var pkcs12 = BravoPkcs12.GetInstance(out BravoValidationReport report, _f.LibraryPfx);
            Assert.True(report.IsValid);
            // o conteúdo sem cifra (a chave) já se lê sem senha
            Assert.Single(BravoPkcs12.GetInstance(_f.LibraryPfx).AuthenticatedSafe.GetSafeContents().BravoPkcs8ShroudedKeyBags);
            Assert.Contains(report.Infos, i => i.Operation == Operation.MissingAuthElement);
            Assert.Null(pkcs12.GetCertificate());
            pkcs12.GetPrivateKey(out report);
            Assert.Contains(report.Errors, e => e.Operation == Operation.MissingAuthElement);

            var certificate = pkcs12.GetCertificateWithPrivateKey(out report, Password);
            Assert.True(report.IsValid, report.ToString());
            Assert.Equal(_f.Leaf.Thumbprint, certificate.Thumbprint);
            Assert.True(certificate.HasPrivateKey);
        }

        // Senha errada: nos certificados cifrados, na chave (certificados sem cifra) e dada depois de abrir sem senha.
        [Theory]
        [InlineData(PrivacyMode.Password, false)]
        [InlineData(PrivacyMode.None, false)]
        [InlineData(PrivacyMode.Password, true)]
        public void ReadPfx_WrongPassword_ReportsInvalidPassword(PrivacyMode certificatePrivacy, bool later)
        {
            byte[] pfx = certificatePrivacy == PrivacyMode.Password ? _f.LibraryPfx : Pkcs12Fixture.Make(_f.Leaf, _f.Keys.Private, certificatePrivacy, false);
            BravoValidationReport report;
            if (later)
            {
                var pkcs12 = BravoPkcs12.GetInstance(pfx);
                Assert.Null(pkcs12.GetCertificate(out report, "errada"));
            }
            else
            {
                BravoPkcs12.GetInstance(out report, pfx, "errada");
            }
            AssertInvalidPassword(report);
        }

        // Job 3.
        [Fact]
        public void ChangePassword_OpensWithTheNewPasswordOnly()
        {
            var changed = BravoPkcs12.GetInstance(_f.LibraryPfx, Password).ChangePassword("nova", Password);

            var reopened = BravoPkcs12.GetInstance(out BravoValidationReport report, changed.Encoded, "nova");
            Assert.True(report.IsValid, report.ToString());
            var certificate = reopened.GetCertificateWithPrivateKey("nova");
            Assert.Equal(_f.Leaf.Thumbprint, certificate.Thumbprint);
            Assert.Equal(_f.Keys.Private, reopened.GetPrivateKey("nova"));
            Assert.Equal(_f.Ca.Thumbprint, certificate.IssuerCertificate?.Thumbprint);
            Assert.True(((PasswordIntModeDec)reopened).VerifyPin("nova"));
            Assert.False(((PasswordIntModeDec)reopened).VerifyPin(Password));

            BravoPkcs12.GetInstance(out report, changed.Encoded, Password);
            AssertInvalidPassword(report);
            Assert.Null(BravoPkcs12.GetInstance(_f.LibraryPfx).ChangePassword("nova", "errada"));
        }
    }
}
