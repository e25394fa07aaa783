using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.crl;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util.structure;
using Pelranex.ICPBravo.util.validation;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Servidor HTTP mínimo no loopback: anota a linha de cada pedido e responde com o corpo que
    /// <see cref="Answer"/> dá ao alvo do pedido (404 quando não há corpo). Também serve de proxy,
    /// pois um proxy HTTP recebe a url absoluta na linha do pedido.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Requests = new List<string>();
        public Func<string, byte[]> Answer = target => null;

        public LoopbackServer()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Url(string path) => "http://127.0.0.1:" + Port + "/" + path;

        /// <summary>
        /// Url de uma porta do loopback onde nada escuta.
        /// </summary>
        public static string ClosedUrl(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/" + path;
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                using (client)
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                        {
                            break;
                        }
                        head.Append((char)b);
                    }
                    string line = head.ToString().Split('\r')[0];
                    lock (Requests)
                    {
                        Requests.Add(line);
                    }
                    var parts = line.Split(' ');
                    byte[] body = parts.Length > 1 ? Answer(parts[1]) : null;
                    byte[] header = Encoding.ASCII.GetBytes((body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                        + "\r\nContent-Type: application/pkix-crl\r\nContent-Length: " + (body?.Length ?? 0) + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    if (body != null)
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    /// <summary>
    /// CRLs: leitura, revogação, download dos pontos de distribuição e o uso pelo certificado.
    /// As CRLs são feitas pelo X509V2CrlGenerator do BouncyCastle, assinadas por uma AC que o
    /// BravoCertificateGenV3 emitiu.
    /// </summary>
    public class CrlTests
    {
        private static readonly DateTime Now = DateTime.UtcNow;
        private static readonly DateTimeOffset Revoked = new DateTimeOffset(Now.AddDays(-10)).AddTicks(-(Now.Ticks % TimeSpan.TicksPerSecond));

        private static readonly AsymmetricCipherKeyPair CaKeys = TestSupport.NewKeyPair();
        private static readonly BravoCertificate Ca = TestSupport.Issue("CN=AC Teste CRL, O=ICP-Brasil, C=BR", CaKeys, isCa: true,
            keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
        private static readonly AsymmetricCipherKeyPair OtherKeys = TestSupport.NewKeyPair(), EndEntityKeys = TestSupport.NewKeyPair();

        private static BravoCertificate EndEntity(string subject, params string[] distributionPoints)
        {
            return TestSupport.Issue("CN=" + subject + ", O=ICP-Brasil, C=BR", EndEntityKeys, Ca, CaKeys.Private, extra: generator =>
            {
                if (distributionPoints.Length > 0)
                {
                    generator.AddCRLDistributionPoints(DistributionPoints(distributionPoints));
                }
            });
        }

        private static List<BravoDistributionPoint> DistributionPoints(params string[] urls)
        {
            return urls.Select(url =>
            {
                var names = new BravoGeneralNames();
                names.GenerateUniformResourceIdentifier(url);
                return new BravoDistributionPoint(new BravoDistributionPointName(names));
            }).ToList();
        }

        /// <summary>
        /// CRL da AC (ou da chave dada) válida de thisUpdate a nextUpdate, que revoga os números de série dados em <see cref="Revoked"/>.
        /// </summary>
        private static byte[] Crl(DateTime thisUpdate, DateTime nextUpdate, long number = 7, AsymmetricCipherKeyPair keys = null, string algorithm = "SHA256WITHRSA", params BigInteger[] revoked)
        {
            keys = keys ?? CaKeys;
            var generator = new X509V2CrlGenerator();
            generator.SetIssuerDN(new X509CertificateParser().ReadCertificate(Ca.Encoded).SubjectDN);
            generator.SetThisUpdate(thisUpdate);
            generator.SetNextUpdate(nextUpdate);
            foreach (var serial in revoked)
            {
                generator.AddCrlEntry(serial, Revoked.UtcDateTime, CrlReason.KeyCompromise);
            }
            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                new AuthorityKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keys.Public)));
            generator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(number)));
            return generator.Generate(new Asn1SignatureFactory(algorithm, keys.Private)).GetEncoded();
        }

        private static byte[] ValidCrl(params BigInteger[] revoked)
        {
            return Crl(Now.AddDays(-1), Now.AddDays(6), 7, null, "SHA256WITHRSA", revoked);
        }

        private static byte[] ExpiredCrl()
        {
            return Crl(Now.AddDays(-20), Now.AddDays(-2), 3);
        }

        [Fact]
        public void GetCrlFromDownloadReturnsFirstValidCrl()
        {
            using (var server = new LoopbackServer())
            {
                byte[] valid = ValidCrl(), second = Crl(Now.AddDays(-1), Now.AddDays(6), 8);
                server.Answer = target => target == "/expirada.crl" ? ExpiredCrl() : target == "/ac.crl" ? valid : target == "/outra.crl" ? second : null;
                var urls = new[] { LoopbackServer.ClosedUrl("ac.crl"), server.Url("nada.crl"), server.Url("expirada.crl"), server.Url("ac.crl"), server.Url("outra.crl") };

                var crl = BravoCrl.GetCrlFromDownload(urls, Now);
                Assert.Equal(valid, crl.Encoded);
                Assert.Equal(new[] { "GET /nada.crl HTTP/1.1", "GET /expirada.crl HTTP/1.1", "GET /ac.crl HTTP/1.1" }, server.Requests);

                // numa data em que nenhuma está válida
                Assert.Null(BravoCrl.GetCrlFromDownload(urls, Now.AddDays(-30)));
            }
        }

        [Fact]
        public void GetCrlFromDownloadGoesThroughProxy()
        {
            using (var proxy = new LoopbackServer())
            {
                // nome reservado que não resolve (o .NET não usa proxy para o loopback): só pelo proxy a CRL chega
                string url = "http://crl.ac-teste.invalid/ac.crl";
                byte[] valid = ValidCrl();
                proxy.Answer = target => target == url ? valid : null;
                var crl = BravoCrl.GetCrlFromDownload(new[] { url }, Now, new BravoProxyConfig { Host = "127.0.0.1", Port = proxy.Port });
                Assert.Equal(valid, crl.Encoded);
                Assert.Equal("GET " + url + " HTTP/1.1", proxy.Requests.Single());
            }
        }

        [Fact]
        public void GetCrlFromDownloadGoesThroughGateway()
        {
            using (var gateway = new LoopbackServer())
            {
                byte[] valid = ValidCrl();
                gateway.Answer = target => target.StartsWith("/baixar?url=") ? valid : null;
                var crl = BravoCrl.GetCrlFromDownload(new[] { "http://crl.ac-teste.invalid/ac.crl?v=1&x=2" }, Now, null, gateway.Url("baixar?url="));
                Assert.Equal(valid, crl.Encoded);
                Assert.Equal("GET /baixar?url=http%3A%2F%2Fcrl.ac-teste.invalid%2Fac.crl%3Fv%3D1%26x%3D2 HTTP/1.1", gateway.Requests.Single());
            }
        }

        [Fact]
        public void CertificateGetsAndChecksItsCrl()
        {
            using (var server = new LoopbackServer())
            {
                var revoked = EndEntity("Revogado Baixado", server.Url("ac.crl"));
                var good = EndEntity("Bom Baixado", server.Url("ac.crl"));
                byte[] encoded = ValidCrl(revoked.SeriaNumber);
                server.Answer = target => target == "/ac.crl" ? encoded : null;

                Assert.Equal(new[] { server.Url("ac.crl") }, revoked.DistributionPoints());
                Assert.Equal(encoded, revoked.GetCrl().Encoded);
                Assert.Equal(encoded, revoked.GetCrl(Now).Encoded);
                Assert.Null(revoked.GetCrl(Now.AddDays(8)));

                // por download, também quando a lista dada só tem a CRL de outra AC
                var other = BravoCrl.GetInstance(Crl(Now.AddDays(-1), Now.AddDays(6), 1, OtherKeys));
                Assert.Equal(Operation.Revoked, revoked.IsRevoked(Now, null).Errors.Single().Operation);
                Assert.Equal(Operation.Revoked, revoked.IsRevoked().Errors.Single().Operation);
                Assert.Equal(Operation.Revoked, revoked.IsRevoked(Now, new List<BravoCrl> { other }).Errors.Single().Operation);
                var report = good.IsRevoked(Now, null);
                Assert.True(report.IsValid && report.Warnings.Count == 0);

                // com a CRL da AC na lista dada nada é baixado
                server.Requests.Clear();
                var given = new List<BravoCrl> { other, BravoCrl.GetInstance(ValidCrl(good.SeriaNumber)) };
                Assert.Equal(Operation.Revoked, good.IsRevoked(Now, given).Errors.Single().Operation);
                Assert.True(revoked.IsRevoked(Now, given).IsValid);
                Assert.Empty(server.Requests);
            }
        }

        [Fact]
        public void CrlChainDownloadsTheCrlOfEachIssuer()
        {
            using (var server = new LoopbackServer())
            {
                byte[] encoded = ValidCrl();
                server.Answer = target => target == "/ac.crl" ? encoded : null;
                var certificate = EndEntity("Cadeia", server.Url("ac.crl"));
                certificate.IssuerCertificate = Ca;

                var chain = certificate.CrlChain();
                Assert.Equal(encoded, chain.Single().Encoded);
                Assert.Empty(Ca.CrlChain());
                // emissor não resolvido: só a CRL do próprio certificado
                Assert.Equal(encoded, EndEntity("Sem Emissor", server.Url("ac.crl")).CrlChain().Single().Encoded);
                // sem pontos de distribuição, ou com a CRL fora do ar: lista vazia
                Assert.Empty(EndEntity("Sem Pontos").CrlChain());
                Assert.Empty(EndEntity("Fora do Ar", LoopbackServer.ClosedUrl("ac.crl")).CrlChain());
                // ponto só com nome de diretório, ou só com o emissor da CRL: sem URL
                var directory = new GeneralNames(new GeneralName(new X509Name("CN=AC Teste CRL, O=ICP-Brasil, C=BR")));
                Assert.Null(BravoDistributionPoint.GetInstance(new DistributionPoint(new DistributionPointName(directory), null, null)).DistributionPointString());
                Assert.Null(BravoDistributionPoint.GetInstance(new DistributionPoint(null, null, directory)).DistributionPointString());
            }
        }

        [Fact]
        public void ValidateReportsRevokedEndEntityAndMissingCrl()
        {
            var trusted = new BravoCertificateRepository();
            trusted.AddCertificate(Ca);
            using (var server = new LoopbackServer())
            {
                var revoked = EndEntity("Revogado Validado", server.Url("ac.crl"));
                var good = EndEntity("Bom Validado", server.Url("ac.crl"));
                byte[] encoded = ValidCrl(revoked.SeriaNumber);
                server.Answer = target => target == "/ac.crl" ? encoded : null;

                var report = revoked.Validate(Now, new List<BravoCrl> { BravoCrl.GetInstance(encoded) }, true, trusted);
                Assert.Equal(Operation.Revoked, report.Errors.Single().Operation);
                Assert.Empty(report.Warnings);
                Assert.Equal(Operation.Revoked, revoked.Validate(Now, null, true, trusted).Errors.Single().Operation);
                Assert.True(good.Validate(Now, null, true, trusted).IsValid);
                // sem verificar a CRL, nem a do emissor
                Assert.True(revoked.Validate(Now, null, false, trusted).IsValid);
                var inter = TestSupport.Issue("CN=AC Intermediaria CRL, O=ICP-Brasil, C=BR", OtherKeys, Ca, CaKeys.Private, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign,
                    extra: generator => generator.AddCRLDistributionPoints(DistributionPoints(server.Url("raiz.crl"))));
                trusted.AddCertificate(inter);
                var offline = TestSupport.Issue("CN=Sem CRL, O=ICP-Brasil, C=BR", EndEntityKeys, inter, OtherKeys.Private).Validate(Now, null, false, trusted);
                Assert.True(offline.IsValid, offline.ErroSimpleReports());
                Assert.Empty(offline.Warnings);
            }

            foreach (var unreachable in new[] { EndEntity("Sem Resposta", LoopbackServer.ClosedUrl("ac.crl")), EndEntity("Sem Pontos") })
            {
                var report = unreachable.Validate(Now, null, true, trusted);
                Assert.True(report.IsValid);
                Assert.Equal(Operation.CrlNotAvaliable, report.Warnings.Single().Operation);
            }
        }

        [Fact]
        public void ReadsCrlFromBytesBase64AndStream()
        {
            byte[] encoded = ValidCrl(BigInteger.ValueOf(42));
            var crls = new[] { BravoCrl.GetInstance(encoded), BravoCrl.GetInstance(Convert.ToBase64String(encoded)), BravoCrl.GetInstance(new MemoryStream(encoded)) };
            foreach (var crl in crls)
            {
                Assert.Equal(encoded, crl.Encoded);
                Assert.Equal(Now.AddDays(-1).ToString("yyyyMMddHHmmss"), crl.ThisUpdate.UtcDateTime.ToString("yyyyMMddHHmmss"));
                Assert.Equal(Now.AddDays(6).ToString("yyyyMMddHHmmss"), crl.NextUpdate.UtcDateTime.ToString("yyyyMMddHHmmss"));
                Assert.Equal(BigInteger.ValueOf(7), crl.CrlNumber);
                Assert.Equal(Ca.SubjectKeyIdentifier, crl.AuthorityKeyIdentifier);
                Assert.True(crl.IssuerDn.Equals(Ca.SubjectDn));
                Assert.Equal(2, crl.Version);
                Assert.Equal("1.2.840.113549.1.1.11", crl.SigAlgOid);
                Assert.Equal("SHA256WITHRSA", crl.GetSigAlgInfo());
            }
        }

        [Fact]
        public void IsValidReportsExpiredAndNotYetValid()
        {
            var crl = BravoCrl.GetInstance(ValidCrl());
            Assert.True(crl.IsValid(Now).IsValid);
            Assert.Equal(Operation.Expired, crl.IsValid(Now.AddDays(7)).Errors.Single().Operation);
            Assert.Equal(Operation.NotYetValid, crl.IsValid(Now.AddDays(-2)).Errors.Single().Operation);
            Assert.Equal(Operation.Expired, BravoCrl.GetInstance(ExpiredCrl()).IsValid().Errors.Single().Operation);
        }

        [Fact]
        public void CheckSignatureAcceptsOnlyTheIssuer()
        {
            var crl = BravoCrl.GetInstance(ValidCrl());
            Assert.True(crl.CheckSignature(Ca).IsValid);
            // a mesma AC, lida só dos bytes (chave pública)
            Assert.True(crl.CheckSignature(BravoCertificate.GetInstance(Ca.Encoded)).IsValid);
            // CRL assinada com outro resumo que o do certificado da AC
            Assert.True(BravoCrl.GetInstance(Crl(Now.AddDays(-1), Now.AddDays(6), 7, null, "SHA1WITHRSA")).CheckSignature(Ca).IsValid);

            var other = TestSupport.Issue("CN=AC Outra, O=ICP-Brasil, C=BR", OtherKeys, isCa: true, keyUsage: KeyUsage.KeyCertSign | KeyUsage.CrlSign);
            Assert.Equal(Operation.InvalidSignature, crl.CheckSignature(other).Errors.Single().Operation);
            // a CRL assinada por outra chave não é aceita pela AC
            var forged = BravoCrl.GetInstance(Crl(Now.AddDays(-1), Now.AddDays(6), 7, OtherKeys));
            Assert.False(forged.CheckSignature(Ca).IsValid);
        }

        [Fact]
        public void IsRevokedReportsRevokedSerialFromRevocationDate()
        {
            var revoked = EndEntity("Revogado");
            var crl = BravoCrl.GetInstance(ValidCrl(BigInteger.ValueOf(5), revoked.SeriaNumber, Ca.SeriaNumber));

            var report = crl.IsRevoked(revoked, Now);
            Assert.Equal(Operation.Revoked, report.Errors.Single().Operation);
            Assert.Equal(ReportType.Crl, report.Errors.Single().ReportType);
            Assert.False(crl.IsRevoked(revoked).IsValid);
            Assert.True(crl.IsRevoked(revoked, Revoked.AddMinutes(1)).Errors.Count == 1);

            Assert.True(crl.IsRevoked(revoked, Revoked.AddDays(-1)).IsValid);
            Assert.True(crl.IsRevoked(EndEntity("Outro"), Now).IsValid);
            // a AC autoassinada não é verificada, mesmo com o seu número na lista
            Assert.True(crl.IsRevoked(Ca, Now).IsValid);
        }
    }
}
