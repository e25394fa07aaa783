/*
 * Drives Controller.Handle and Controller.validateLicense with requests and licenses that must
 * fail, and checks the error text that comes back. It also pins down the rules those checks rely
 * on: request ids are echoed in error replies, some domains need no license, LicenseInfo refuses
 * bad input, the library license check fails without its file, and Util.ParseSignatureAlgorithm
 * maps only the SHA-256 and SHA-1 names and OIDs.
 */
using System;
using System.Text;
using ICPBravoAccess.Windows.Common.core;
using ICPBravoAccess.Windows.Common.models;
using ICPBravoAccess.Windows.Common.util;
using Pelranex.ICPBravo.util;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// As verificações do pedido e da licença do Access (só licenças que falham) e as regras em que se apoiam.
    /// </summary>
    public class AccessRequestTests
    {
        /// <summary>
        /// Builds a license the way validateLicense receives it: the key=value lines encoded as
        /// UTF-8 and then as Base64.
        /// </summary>
        private static string License(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Fails the test unless the reply has an error status, so every request sent through here
        /// is a failure case.
        /// </summary>
        private static ResponseModel Request(string json)
        {
            var response = Controller.Handle(json);
            Assert.Equal(ResponseCode.Error, response.statusCode);
            return response;
        }

        /// <summary>
        /// Cases expecting "Requisição" send content as a JSON object instead of a string, leave
        /// out required fields, or send text that is not JSON or is empty. The other cases each
        /// lack or misuse one field and expect that field's own message.
        /// </summary>
        [Theory]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""certificate"",""domain"":""localhost"",""content"":{""thumbprint"":""AA""}}", "Requisição")]
        [InlineData(@"{""internalId"":""8"",""command"":""certificates"",""domain"":""localhost"",""content"":""{}""}", "Sem ID da requisição.")]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""certificates"",""content"":""{}""}", "Domínio ausente.")]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""certificates"",""domain"":""localhost"",""license"":""***"",""content"":""{}""}", "Falha na licença enviada! A licença não está em formato base 64.")]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""authorize"",""domain"":""localhost"",""content"":""{}""}", "Comando não existente.")]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""certificate"",""domain"":""localhost"",""content"":""{}""}", "Parâmetro não permitido. - Thumbprint")]
        [InlineData(@"{""requestId"":""7"",""internalId"":""8"",""command"":""encrypt"",""domain"":""localhost"",""content"":""{\""thumbprint\"":\""AA\""}""}", "Parâmetro não permitido. - ToEncrypt")]
        [InlineData(@"{""command"":""certificate"",""content"":{}}", "Requisição")]
        [InlineData("não é JSON", "Requisição")]
        [InlineData("", "Requisição")]
        public void MalformedRequestsGetTheErrorReply(string json, string message)
        {
            Assert.Contains(message, Request(json).statusMessage);
        }

        [Fact]
        public void TheRequestIdsComeBackInTheErrorReply()
        {
            // "nenhum" is not a known command, yet the reply still carries the caller's requestId
            // and internalId so the caller can match the error to its request.
            var response = Request(@"{""requestId"":""7"",""internalId"":""8"",""command"":""nenhum"",""domain"":""localhost"",""content"":""{}""}");
            Assert.Equal("7", response.requestId);
            Assert.Equal("8", response.internalId);
        }

        /// <summary>
        /// Each case breaks one rule: no license at all, an expiry already past, a products line
        /// without Access, or a licensee list separated by '|' that does not cover the page's host.
        /// </summary>
        [Theory]
        [InlineData(null, "Falha ao tentar ler")]
        [InlineData("products=Access\nlicensee=exemplo.com.br\nexpiration=2000-01-01", "Licença expirada.")]
        [InlineData("products=Bravo\nlicensee=exemplo.com.br", "Licença sem o produto corrente.")]
        [InlineData("products=Access\nlicensee=outro.com.br|mais.com.br\nmultiple=false", "Licença não permitida para o domínio informado.")]
        public void ADomainOutsideTheExemptOnesNeedsAValidLicense(string license, string message)
        {
            // A null case passes null straight through and skips Base64 encoding, so the "could
            // not read" message is what the test expects.
            var report = Controller.validateLicense(license == null ? null : License(license), "https://www.exemplo.com.br/pagina");
            Assert.False(report.IsValid);
            Assert.Contains(message, report.ErroSimpleReports());

            // The same license sent through a full request must fail with the same message. The
            // license field is left out of the JSON when the case has none.
            Assert.Contains(message, Request(@"{""requestId"":""7"",""internalId"":""8"",""command"":""certificates"",""domain"":""https://www.exemplo.com.br/pagina"","
                + (license == null ? "" : @"""license"":""" + License(license) + @""",") + @"""content"":""{}""}").statusMessage);
        }

        [Fact]
        public void ExemptDomainsNeedNoLicenseAndAnUnreadableDomainIsRefused()
        {
            // Exempt domains pass even with a null license. A path with no host is refused,
            // because there is no domain to check a license against.
            Assert.True(Controller.validateLicense(null, "file:///C:/pagina.html").IsValid);
            Assert.True(Controller.validateLicense(null, "plmndhfiofdlcgahoinehedbincopilm").IsValid);
            Assert.Contains("Licença sem domínio.", Controller.validateLicense(null, "/sem/host").ErroSimpleReports());
        }

        [Fact]
        public void TheExtensionIsMarkedInTheReply()
        {
            // This domain value is what marks the reply as coming from the extension.
            var response = Controller.Handle(@"{""requestId"":""7"",""internalId"":""8"",""command"":""check"",""domain"":""icpbravoaccess_extension"",""content"":""{}""}");
            Assert.True(response.IsExtension);
        }

        [Fact]
        public void LicenseInfoRefusesNullAndBadBase64()
        {
            Assert.Throws<ArgumentNullException>(() => new LicenseInfo(null));
            Assert.Throws<FormatException>(() => new LicenseInfo("não é base64"));
        }

        [Fact]
        public void TheLibraryRefusesToWorkWithoutItsLicenseFile()
        {
            // Passing true lets Activator call the private constructor, which gives a fresh
            // instance with no cached license, so LicenseCheck has to look for the file.
            var license = (BravoLicense)Activator.CreateInstance(typeof(BravoLicense), true);
            var error = Assert.Throws<Exception>(() => license.LicenseCheck());
            // Only the missing-file message contains the file name. The other two messages in
            // LicenseCheck do not, so this assertion holds only on that branch.
            Assert.Contains("ICPBravo.lic", error.Message);
        }

        [Fact]
        public void ParseSignatureAlgorithmTakesTheSha256AndSha1NamesAndOids()
        {
            // Assert.Same requires the shared BravoOidBase instances themselves, not equal copies.
            // SHA512 is not mapped and gives null.
            Assert.Same(BravoOidBase.Sha256, Util.ParseSignatureAlgorithm("SHA256WithRSA"));
            Assert.Same(BravoOidBase.Sha256, Util.ParseSignatureAlgorithm("1.2.840.113549.1.1.11"));
            Assert.Same(BravoOidBase.Sha1, Util.ParseSignatureAlgorithm("SHA1"));
            Assert.Null(Util.ParseSignatureAlgorithm("SHA512"));
        }
    }
}
