/*
 * Turns a JSON request string into a ResponseModel for local certificate operations. Handle
 * deserializes the request and validates its shape. It then checks the license against the
 * caller's domain, and interpretCommand dispatches to one handler per command. Each handler parses
 * request.content into its own request type, validates it, calls Api.Instance, and wraps the data
 * or error in a ResponseModel that echoes requestId and internalId. validateLicense writes the
 * shared static isExtension flag, and Handle copies it into the response afterwards, so the
 * license check must run before that copy.
 */
using ICPBravoAccess.Windows.Common.models;
using ICPBravoAccess.Windows.Common.models.request;
using ICPBravoAccess.Windows.Common.models.response;
using ICPBravoAccess.Windows.Common.util;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ICPBravoAccess.Windows.Common.core
{
    public class Controller
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This value, chrome_homol, firefox_prod and extension are all in validateLicense's exempt
        /// list, so a request whose domain equals one of them exactly skips every license check.
        /// </summary>
        private static readonly string chrome_prod = "plmndhfiofdlcgahoinehedbincopilm";

        private static readonly string chrome_homol = "lnkagjeelmmlcppeofheiclajbaklmij";

        private static readonly string firefox_prod = "c70b9733-41ff-4d6d-b7ed-5675a1f89c0b";

        /// <summary>
        /// Besides being exempt, a domain equal to this value also sets isExtension.
        /// </summary>
        private static readonly string extension = "icpbravoaccess_extension";

        /// <summary>
        /// Process-wide flag written only by validateLicense, which sets it to true when the domain
        /// equals extension. No code here sets it back to false, so after one such request it stays
        /// true for every later response in the same process.
        /// </summary>
        public static bool isExtension = false;

        /// <summary>
        /// Interpreta e executa comandos
        /// </summary>
        private static ResponseModel interpretCommand(RequestModel request)
        {
            // Commands without a case here, such as authorize, fall to default and get an
            // InvalidCommand error with no content.
            switch (request.command)
            {
                case RequestCommands.certificate: return getCertificate(request);
                case RequestCommands.certificates: return getCertificates(request);
                case RequestCommands.sign: return sign(request);
                case RequestCommands.tryExport: return tryExport(request);
                case RequestCommands.remove: return remove(request);
                case RequestCommands.check: return check(request);
                case RequestCommands.decrypt: return decrypt(request);
                case RequestCommands.encrypt: return encrypt(request);
                default: return new ResponseModel(
                        request.requestId,
                        request.internalId,
                        null,
                        ResponseCode.Error,
                        Message.GetString("InvalidCommand"));
            }
        }

        /// <summary>
        /// Ponto de entrada
        /// </summary>
        public static ResponseModel Handle(string input)
        {
            // Declared outside the try so the validation and dispatch steps below can use the
            // deserialized request.
            RequestModel request = null;
            ResponseModel response = null;
            try
            {
                // The JSON literal null deserializes to null; the throw sends that case to the
                // same catch as malformed JSON or a type mismatch.
                request = JsonConvert.DeserializeObject<RequestModel>(input) ?? throw new JsonSerializationException("Requisição vazia.");
            }
            catch (Exception)
            {
                // Tries to recover requestId and internalId from the raw text so the caller can
                // still match the error to its request.
                JObject token;
                try
                {
                    token = JObject.Parse(input);
                }
                catch (JsonReaderException)
                {
                    // Input that is not parseable JSON gets an empty object, so both ids come back
                    // null instead of throwing again.
                    token = new JObject();
                }
                response = new ResponseModel(
                    token["requestId"]?.ToString(),
                    token["internalId"]?.ToString(),
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidRequest")
                );
                return response;
            }

            //Valida request
            BravoValidationReport requestValidation = request.ValidateRequestModel();
            // Shape validation runs before the license check, so a malformed request is rejected
            // without looking at the license, and isExtension is not touched.
            if (!requestValidation.IsValid)
            {
                response = new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidRequest") + " - " + requestValidation.ErroSimpleReports()
                );
                return response;
            }

            //Valida licença
            BravoValidationReport licenseValidation = validateLicense(request.license, request.domain);
            // Only a valid license reaches a command handler; otherwise the reply carries every
            // license error joined by ErroSimpleReports.
            if (licenseValidation.IsValid)
            {
                //Interpreta comando
                response = interpretCommand(request);
            }
            else
            {
                response = new ResponseModel(
                request.requestId,
                request.internalId,
                null,
                ResponseCode.Error,
                Message.GetString("InvalidLicense") + " - " + licenseValidation.ErroSimpleReports()
            );
            }

            // Read after validateLicense has run for this request, because that call may have just
            // set the flag.
            response.IsExtension = isExtension;

            // Default is the enum's zero value, so the browser field is filled in only when the
            // caller named a specific browser.
            if (request.browser != Browser.Default)
            {
                response.browser = request.browser;
            }

            return response;
        }

        /// <summary>
        /// Valida licença
        /// </summary>
        public static BravoValidationReport validateLicense(string license, string url)
        {
            // Problems are collected as errors in this report rather than thrown, and the caller
            // decides by IsValid.
            var validation = new BravoValidationReport();
            string licensee = getDomain(url);

            if (string.IsNullOrEmpty(licensee))
            {
                validation.AddError(new BravoValidationItem(ReportType.Technical, Operation.Other, Message.GetString("LicenseDomainNotFound")));
                return validation;
            }

            string[] exemptDomains = { "file", "localhost", "127.0.0.1", extension, chrome_prod, chrome_homol, firefox_prod };

            if (licensee.Equals(extension))
            {
                isExtension = true;
            }

            foreach (string host in exemptDomains)
            {
                if (licensee.Equals(host))
                {
                    return validation;
                }
            }

            // Any exception from building or reading LicenseInfo becomes a single InvalidLicense
            // error carrying the exception message.
            try
            {
                LicenseInfo info = new LicenseInfo(license);

                // The product and expiry checks add errors but do not return, so both can be
                // reported alongside the domain result.
                if (!info.IsAccessLicensed)
                {
                    validation.AddError(new BravoValidationItem(ReportType.Technical, Operation.Other, Message.GetString("LicenseInvalidProduct")));
                }

                // A null Expiration skips the expiry comparison; the comparison uses local time.
                if (info.Expiration != null && info.Expiration < DateTime.Now)
                {
                    validation.AddError(new BravoValidationItem(ReportType.Technical, Operation.Other, Message.GetString("LicenseExpired")));
                }

                // Licensee holds one or more domains separated by '|', for example 'a.com|b.org'
                // gives two entries.
                string[] licensees = info.Licensee.Split('|');


                // A Multiple license returns here without any domain match, but keeps any product
                // or expiry errors already added.
                if (info.Multiple)
                {
                    return validation;
                }

                foreach (string host in licensees)
                {
                    // An entry matches exactly or as a suffix: a domain of app.a.com passes for
                    // the entry a.com.
                    if (host.Equals(licensee) || licensee.EndsWith(host))
                    {
                        return validation;
                    }
                }

                // Reached only when no licensee entry matched the request's domain.
                validation.AddError(new BravoValidationItem(ReportType.Technical, Operation.Other, Message.GetString("LicenseInvalidDomain")));
            }
            catch (Exception e)
            {
                validation.AddError(new BravoValidationItem(ReportType.Technical, Operation.Other, Message.GetString("InvalidLicense") + " - " + e.Message));
            }

            return validation;
        }

        /// <summary>
        /// Recupera dominio da requisição
        /// </summary>
        private static string getDomain(string url)
        {
            Match match = Regex.Match(url, @"^(?:https?:\/\/)?(?:www\.)?([^:\/]+)");
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Encryption
        /// </summary>
        private static ResponseModel encrypt(RequestModel request)
        {
            // Pattern shared by the handlers: content is parsed as the command's own type, and all
            // validation messages are joined with ' | ' into one InvalidParameter error. A failed
            // Api result passes its own message through unchanged.
            var req = JsonConvert.DeserializeObject<EncryptRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            var res = Api.Instance.Encrypt(req);
            if (!res.IsSuccess)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    res.Message
                );
            }

            // On success res.Data is wrapped as content and the message is left empty.
            var resContent = new EncryptResponseContent(res.Data);

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Decryption
        /// </summary>
        private static ResponseModel decrypt(RequestModel request)
        {
            // Same flow as encrypt, using the decryption request and response types.
            var req = JsonConvert.DeserializeObject<DecryptRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            var res = Api.Instance.Decrypt(req);
            if (!res.IsSuccess)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    res.Message
                );
            }

            var resContent = new DecryptResponseContent(res.Data);

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Verifica instalação
        /// </summary>
        private static ResponseModel check(RequestModel request)
        {
            // The request content is validated even though only ieMinSupportedVersion is used
            // below, and only in the IE branch.
            var req = JsonConvert.DeserializeObject<CheckRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            var resContent = new CheckResposeContent();
            // IE is checked against a minimum version from the request; the other named browsers
            // and Default share CheckDefault, which also reports the app version through the ref
            // argument.
            switch (request.browser)
            {
                case Browser.IE:
                    resContent.instalationStatus = Api.Instance.CheckIE(req.ieMinSupportedVersion);
                    break;
                case Browser.Default:
                case Browser.Chrome:
                case Browser.Firefox:
                    // Starts empty so appVersion is a defined string even if CheckDefault leaves
                    // it unchanged.
                    string appVersion = "";
                    resContent.instalationStatus = Api.Instance.CheckDefault(ref appVersion);
                    resContent.appVersion = appVersion;
                    break;
                default: break;
            }

            // Only NONE counts as failure; outdated statuses still return Success with the status,
            // leaving the caller to decide whether to prompt an update.
            if (resContent.instalationStatus != InstalationStatus.NONE)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    resContent,
                    ResponseCode.Success,
                    ""
                );
            }
            else
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    "Error ao identificar versão."
                );
            }
        }

        /// <summary>
        /// Pegar certificado selecionado
        /// </summary>
        private static ResponseModel getCertificate(RequestModel request)
        {
            // The thumbprint identifies which installed certificate to return.
            var req = JsonConvert.DeserializeObject<CertificateRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            var cert = Api.Instance.GetCertificate(req.thumbprint);

            // A null certificate becomes a CertificateUnavaliable error; otherwise only its
            // Encoded form is returned.
            if (cert == null)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("CertificateUnavaliable")
                );
            }

            var resContent = new CertificateResponseContent(cert.Encoded);

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Lista certificados instalados
        /// </summary>
        private static ResponseModel getCertificates(RequestModel request)
        {
            // Reads no content and runs no validation, so the list goes straight into a Success
            // response.
            var resContent = new CertificatesResponseContent(Api.Instance.GetCertificates(true));

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Tenta exportar certificado
        /// </summary>
        private static ResponseModel tryExport(RequestModel request)
        {
            var req = JsonConvert.DeserializeObject<TryExportRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            // Api.Instance.TryExport receives the whole validated request, and a null result is
            // reported as CertificateUnexportable.
            var cert = Api.Instance.TryExport(req);
            if (cert == null)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("CertificateUnexportable")
                );
            }
            var resContent = new TryExportResponseContent(cert);

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Fazer Assinatura
        /// </summary>
        private static ResponseModel sign(RequestModel request)
        {
            var req = JsonConvert.DeserializeObject<SignatureRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            // toSign arrives as base64 text and is decoded to bytes here, then signed with the
            // certificate chosen by thumbprint and the requested algorithm.
            var res = Api.Instance.Sign(req.thumbprint, Convert.FromBase64String(req.toSign), req.signatureAlgorithm);
            if (!res.IsSuccess)
            {
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    res.Message
                );
            }
            var resContent = new SignatureResponseContent(res.Data);

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }

        /// <summary>
        /// Remover certificado
        /// </summary>
        private static ResponseModel remove(RequestModel request)
        {
            var req = JsonConvert.DeserializeObject<RemoveRequestContent>(request.content);
            var val = req.ValidateRequestContent();
            if (!val.IsValid)
            {
                var errors = string.Join(" | ", val.Errors.Select(c => c.Message).ToArray());
                return new ResponseModel(
                    request.requestId,
                    request.internalId,
                    null,
                    ResponseCode.Error,
                    Message.GetString("InvalidParameter") + " - " + errors
                );
            }
            // Whatever RemoveCertificate returns is wrapped as content and the response is always
            // Success, so the caller reads the removal outcome from the content.
            var resContent = new RemoveResponseContent(Api.Instance.RemoveCertificate(req.thumbprint));

            return new ResponseModel(
                request.requestId,
                request.internalId,
                resContent,
                ResponseCode.Success,
                ""
            );
        }
    }
}
