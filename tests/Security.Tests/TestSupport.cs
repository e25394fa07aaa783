using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Apoio aos testes: a licença da biblioteca carregada por reflexão antes da primeira chamada,
    /// chaves e certificados de teste emitidos pela própria biblioteca.
    /// </summary>
    public static class TestSupport
    {
        private static readonly SecureRandom Random = new SecureRandom();

        static TestSupport()
        {
            var license = (LicenseInfo)FormatterServices.GetUninitializedObject(typeof(LicenseInfo));
            typeof(LicenseInfo).GetProperty("Products").SetValue(license, new[] { "Bravo" });
            typeof(BravoLicense).GetField("_license", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BravoLicense.Instance, license);
        }

        /// <summary>
        /// Garante que a licença foi carregada (chamar antes de usar a biblioteca).
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Par RSA novo, com D e as partes CRT do comprimento cheio: o Mono grava a chave do repositório com zeros
        /// à esquerda até o tamanho do módulo (ou da metade dele), e o BTLS recusa esse inteiro; o certificado fica sem chave.
        /// </summary>
        public static AsymmetricCipherKeyPair NewKeyPair(int bits = 2048)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, bits));
            while (true)
            {
                var pair = generator.GenerateKeyPair();
                var key = (RsaPrivateCrtKeyParameters)pair.Private;
                if (key.Exponent.BitLength > bits - 8 && Array.TrueForAll(new[] { key.P, key.Q, key.DP, key.DQ, key.QInv }, part => part.BitLength > bits / 2 - 8))
                {
                    return pair;
                }
            }
        }

        /// <summary>
        /// Emite um certificado; sem emissor, autoassinado.
        /// </summary>
        public static BravoCertificate Issue(string subject, AsymmetricCipherKeyPair keys, BravoCertificate issuer = null, AsymmetricKeyParameter issuerKey = null,
            bool isCa = false, int keyUsage = KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment, Action<BravoCertificateGenV3> extra = null,
            BravoOid signatureAlgorithm = null, DateTimeOffset? notBefore = null, DateTimeOffset? notAfter = null)
        {
            Init();
            var generator = new BravoCertificateGenV3();
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, Random));
            generator.Issuer = issuer;
            generator.SetSubject(subject);
            generator.NotBefore = notBefore ?? DateTimeOffset.UtcNow.AddDays(-1);
            generator.NotAfter = notAfter ?? DateTimeOffset.UtcNow.AddYears(1);
            generator.SignatureAlgorithm = signatureAlgorithm ?? BravoOidBase.RsaWithSha256Encryption;
            generator.SetSubjectPublicKeyInfo(keys.Public);
            generator.AddSubjectKeyIdentifier(keys.Public);
            if (issuer != null)
            {
                generator.AddAuthorityKeyIdentifier(issuer);
            }
            generator.AddBasicConstraints(isCa);
            if (keyUsage != 0)
            {
                generator.AddKeyUsage(keyUsage);
            }
            extra?.Invoke(generator);
            return generator.GenerateCertificate(issuerKey ?? keys.Private);
        }

        /// <summary>
        /// PFX (PKCS#12) do certificado com a chave, feito pelo BouncyCastle.
        /// </summary>
        public static byte[] Pfx(BravoCertificate certificate, AsymmetricKeyParameter privateKey, string password)
        {
            var store = new Pkcs12StoreBuilder().Build();
            var entry = new X509CertificateEntry(new X509CertificateParser().ReadCertificate(certificate.Encoded));
            store.SetKeyEntry("key", new AsymmetricKeyEntry(privateKey), new[] { entry });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), Random);
                return Pkcs12Utilities.ConvertToDefiniteLength(stream.ToArray(), password.ToCharArray());
            }
        }

        /// <summary>
        /// Caminho de um arquivo temporário novo, com o conteúdo dado (se houver).
        /// </summary>
        public static string TempFile(string name, byte[] content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
            if (content != null)
            {
                File.WriteAllBytes(path, content);
            }
            return path;
        }

        public static string PemKey(AsymmetricKeyParameter key)
        {
            var text = new StringWriter();
            new PemWriter(text).WriteObject(key);
            return TempFile("key.pem", Encoding.ASCII.GetBytes(text.ToString()));
        }

        public static string PemCertificate(BravoCertificate certificate)
        {
            return TempFile("cert.pem", Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\n"
                + Convert.ToBase64String(certificate.Encoded, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n"));
        }

        /// <summary>
        /// Executa um programa e retorna a saída padrão; falha quando o código de saída não é zero.
        /// </summary>
        public static string Run(string program, string arguments, byte[] input = null)
        {
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                if (input != null)
                {
                    process.StandardInput.BaseStream.Write(input, 0, input.Length);
                }
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + " " + arguments + ": " + error.Result);
                return output;
            }
        }
    }
}
