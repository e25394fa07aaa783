/*
 * Wraps a parsed X.509 certificate with the checks and field lookups used for ICP-Brasil. Each
 * constructor passes its input to the base class and then runs validateCertificateType. For
 * end-entity certificates, that method decodes the otherName entries of the subject alternative
 * name into BrExtensionManager. For CA and self-signed certificates, it requires
 * BrCertificateRepository.Instance to trust the certificate, and either failure throws, so no
 * instance is created. The CPF, CNPJ and responsible-name accessors read from BrExtensionManager.
 * ValidateICPBrasilRules runs the private verify methods and merges their reports into one without
 * throwing, and CertificateType, derived from the certificate policies, selects both the expected
 * policy prefix and the key usage rules.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.cert.extensions;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using Attribute = System.Attribute;
using X509Name = Org.BouncyCastle.Asn1.X509.X509Name;

namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    public class BrCertificate : BravoCertificate
    {

        /// <summary>
        /// Filled by validateCertificateType for certificates that are neither CA nor self-signed;
        /// for the others it stays null, so IsCPF, IsCNPJ and isEquip report false and CPF and CNPJ
        /// return null. The setter is public, so callers can replace it after construction.
        /// </summary>
        public BrExtensionManager BrExtensionManager { get; set; }

        /// <summary>
        /// Like every constructor here, this one ends with validateCertificateType, so an untrusted
        /// CA or an end-entity certificate without otherName data surfaces as an exception from
        /// construction.
        /// </summary>
        public BrCertificate(BravoCertificate certificate) : base(certificate)
        {
            validateCertificateType();
        }

        /// <summary>
        /// The repository and loadPrivateKey arguments go to the base constructor unchanged; the
        /// Brazilian checks run afterwards on the loaded certificate.
        /// </summary>
        public BrCertificate(X509Certificate2 certificate, BravoCertificateRepository repository = null, bool loadPrivateKey = false)
        : base(certificate, repository, loadPrivateKey)
        {
            validateCertificateType();
        }

        /// <summary>
        /// Base64 text, raw bytes, ASN.1 objects and BouncyCastle structures are all parsed by the
        /// base class; this class adds only its own validation step afterwards.
        /// </summary>
        public BrCertificate(string base64, BravoCertificateRepository repository = null) : base(base64, repository)
        {
            validateCertificateType();
        }

        public BrCertificate(byte[] certificateBytes, BravoCertificateRepository repository = null) : base(certificateBytes, repository)
        {
            validateCertificateType();
        }

        public BrCertificate(Asn1Object obj, BravoCertificateRepository repository = null) : base(obj, repository)
        {
            validateCertificateType();
        }

        public BrCertificate(Org.BouncyCastle.Asn1.X509.X509CertificateStructure certStructure, BravoCertificateRepository repository = null) : base(certStructure, repository)
        {
            validateCertificateType();
        }

        /// <summary>
        /// End-entity certificates must carry otherName entries, which hold the CPF and CNPJ data;
        /// CA and self-signed certificates are instead checked against the ICP-Brasil repository.
        /// Both paths signal failure with a plain Exception rather than a report.
        /// </summary>
        protected override void validateCertificateType()
        {

            if (!IsAutoSign() && !IsCa())
            {
                // Every link is null-conditional, so a missing extension manager, missing subject
                // alternative name or missing GeneralNames all collapse to null and take the throw
                // below. An empty list is not null and goes on to decoding.
                List<OtherName> oNames = ExtensionManager?.GetSubjectAltName()?.GeneralNames?.GetOtherNames();

                if(oNames == null) { throw new Exception("Atributos obrigatórios para certificados ICP-Brasil não foram encontrados."); }

                BrExtensionManager = new BrExtensionManager();

                BrExtensionManager.DecodeOtherNamesExtensions(oNames);
            }
            else
            {
                // Reached for any CA and for any self-signed certificate, including a self-signed
                // one that is not a CA. The message uses the overridden SubjectName, so any text
                // after a colon is already removed.
                if (BrCertificateRepository.Instance.IsTrusted(this) == false)
                {
                    throw new Exception("O certificado '" + SubjectName + "' definido como autoridade certificadora não é confiavél.");
                }
            }
        }

        /// <summary>
        /// SubjectName sem o número de CPF adicional
        /// </summary>
        public override string SubjectName
        {
            get
            {
                // Ordinal search for the first colon. Example: a base name "ABC:123" gives index 3
                // and returns "ABC". The test is > 0, so a name with no colon, or one starting
                // with a colon, is returned whole.
                int indexOfColon = base.SubjectName.IndexOf(":", StringComparison.Ordinal);

                if(indexOfColon > 0)
                {
                    return base.SubjectName.Substring(0, indexOfColon);
                }
                return base.SubjectName;
            }
        }

        /// <summary>
        /// When BrExtensionManager is null the null-conditional yields null, so the comparison
        /// gives false instead of throwing; IsCNPJ and isEquip behave the same way.
        /// </summary>
        public bool IsCPF => BrExtensionManager?.PessoaFisica.Cpf != null;

        public bool IsCNPJ => BrExtensionManager?.PessoaJuridica.Cnpj != null;

        public bool isEquip => BrExtensionManager?.Equipamento.PjCompleteName != null;

        /// <summary>
        /// Retorna o CPF do subjectAlt name caso aceitavel
        /// </summary>
        public string CPF => BrExtensionManager?.PessoaFisica.Cpf;

        /// <summary>
        /// Retorna o CNPJ do subjectAlt name caso aceitavel
        /// </summary>
        public string CNPJ => BrExtensionManager?.PessoaJuridica.Cnpj;

        /// <summary>
        /// Retorna o nome completo para equipamento ou nome da pessoa fisica
        /// </summary>
        /// <returns></returns>
        public string GetResponsavelName()
        {
            // CNPJ takes precedence, so a certificate carrying both returns the responsible name
            // stored with the legal entity. Otherwise a CPF certificate uses the trimmed
            // SubjectName, and a certificate with neither gets null.
            if(IsCNPJ)  return BrExtensionManager?.PessoaJuridica.ResponsavelNome;
            return IsCPF ? SubjectName : null;
        }

        public string Email
        {
            get
            {
                // Scans the rfc822Name entries of the subject alternative name and returns the
                // first one matching the pattern. A missing extension returns null, as does a list
                // with no matching entry.
                List<DerIA5String> rfc822Name = ExtensionManager?.GetSubjectAltName()?.GeneralNames.GetRfc822Name();

                if(rfc822Name == null) { return null; }

                foreach (DerIA5String item in rfc822Name)
                {
                    string value = item.GetString();

                    System.Text.RegularExpressions.Regex emailregex = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");

                    if (emailregex.Match(value).Success)
                    {
                        return value;
                    }
                }

                return null;
            }
        }

        public BrCertificateTypeEnum CertificateType
        {
            get
            {
                var certificatePolicies = ExtensionManager?.GetCertificatePolicies();

                // Without a certificatePolicies extension the type is Un. Otherwise
                // BrCertificateType.GetCertificateType maps the policy identifier. The value is
                // recomputed on every read, and both verifyCertificatePolicies and verifyKeyUsage
                // read it.
                return certificatePolicies == null ? BrCertificateTypeEnum.Un : BrCertificateType.GetCertificateType(certificatePolicies.PolicyInformation.PolicyIdentifier.Id);
            }
        }

        public bool IsIcpBrasil(bool checkExtensions = true)
        {
            // Keeps only the IsValid flag of the full report, so the messages saying which rule
            // failed are lost; call ValidateICPBrasilRules when they are needed.
            return ValidateICPBrasilRules(checkExtensions).IsValid;
        }

        /// <summary>
        /// There are three paths. End-entity certificates get every check, and a self-signed CA
        /// gets only the root policy check. A CA that is not self-signed, or a self-signed non-CA,
        /// gets no checks and the report comes back with nothing added. A certificate without
        /// extensions yields a single error.
        /// </summary>
        public BravoValidationReport ValidateICPBrasilRules(bool checkExtensions = true)
        {
            BravoValidationReport vr = new BravoValidationReport();
            if (ExtensionManager != null)
            {
                if (!IsCa() && !IsAutoSign())
                {
                    //Verificar Campos CPF ou CNPJ.
                    if (IsCPF == false && IsCNPJ == false && isEquip == false)
                    {
                        vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "Os atributos obrigatórios (CPF, CNPJ) para o certificados ICPBrasil não foram encontrados."));
                    }

                    // Reports are merged in call order, so messages appear as version, extensions,
                    // DN, key usage, then policy. With checkExtensions false, only the
                    // mandatory-extension and criticality checks are skipped.
                    vr.MergeWith(verifyVersion());

                    if (checkExtensions)
                    {
                        vr.MergeWith(verifyExtensions());
                    }
                    vr.MergeWith(verifyDN());

                    vr.MergeWith(verifyKeyUsage());

                    vr.MergeWith(verifyCertificatePolicies());
                }
                else if(IsCa())
                {
                    string certificatePolicieId =  ExtensionManager?.GetCertificatePolicies()?.PolicyInformation?.BravoPolicyIdentifier;

                    //Verificar Campos do CA Raiz
                    if(IsAutoSign() && (string.IsNullOrEmpty(certificatePolicieId) || !certificatePolicieId.Equals("2.16.76.1.1.0")))
                    {
                        vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "A politica do certificado Raiz {0} deveria ser definida como 2.16.76.1.1.0.", SubjectName));
                    }
                }
            }
            else
            {
                // Reached when ExtensionManager is null; SubjectName fills the {0} placeholder of
                // the message.
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid,  "O certificado {0} não pode ser validado, não foram encontradas extensões.", SubjectName));
            }



            return vr;
        }

        /// <summary>
        /// Verifica o atributo certificatePoliticies
        /// </summary>
        /// <returns></returns>
        private BravoValidationReport verifyCertificatePolicies()
        {
            // Picks the expected policy prefix from CertificateType and then checks the policy
            // identifier against it.
            BravoValidationReport vr = new BravoValidationReport();

            string certificatePolicieId = ExtensionManager?.GetCertificatePolicies()?.PolicyInformation?.BravoPolicyIdentifier;
            string expectedPolicyPrefix = null;

            switch (CertificateType)
            {
                case BrCertificateTypeEnum.A1:
                    expectedPolicyPrefix = "2.16.76.1.2.1";
                    break;
                case BrCertificateTypeEnum.A2:
                    expectedPolicyPrefix = "2.16.76.1.2.2";
                    break;
                case BrCertificateTypeEnum.A3:
                    expectedPolicyPrefix = "2.16.76.1.2.3";
                    break;
                case BrCertificateTypeEnum.A4:
                    expectedPolicyPrefix = "2.16.76.1.2.4";
                    break;
                case BrCertificateTypeEnum.S1:
                    expectedPolicyPrefix = "2.16.76.1.2.101";
                    break;
                case BrCertificateTypeEnum.S2:
                    expectedPolicyPrefix = "2.16.76.1.2.102";
                    break;
                case BrCertificateTypeEnum.S3:
                    expectedPolicyPrefix = "2.16.76.1.2.103";
                    break;
                case BrCertificateTypeEnum.S4:
                    expectedPolicyPrefix = "2.16.76.1.2.104";
                    break;
                case BrCertificateTypeEnum.Un: 
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "Tipo de certificado não reconhecido pela ICPBrasil."));
                    break;
            }

            // The prefix must be followed by a dot. For an A3 certificate, "2.16.76.1.2.3.7"
            // passes while "2.16.76.1.2.30" fails. Types outside the switch, such as T3 and T4,
            // leave the prefix null and skip this check, and Un skips it after adding its own
            // error.
            if (expectedPolicyPrefix != null && (string.IsNullOrEmpty(certificatePolicieId) || !certificatePolicieId.StartsWith(expectedPolicyPrefix + ".")))
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "A politica do certificado {0} deveria ser definida com o id {1}", SubjectName, expectedPolicyPrefix + ".n"));
            }
            return vr;
        }
        
        /// <summary>
        /// Verifica o atributo AuthorityKeyIdentifier
        /// </summary>
        /// <returns></returns>
        private BravoValidationReport verifyAutorityKeyIdentifier()
        {
            BravoValidationReport vr = new BravoValidationReport();

            if (IssuerCertificate != null)
            {
                byte[] publicKeyBytes = IssuerCertificate.PublicKeyInfo().PublicKeyData.GetBytes();

                if (!BitConverter.ToString(DigestManager.GetInstance(BravoOidBase.Sha1).ComputeHash(publicKeyBytes)).Replace("-", string.Empty).Equals(AuthorityKeyIdentifierString))
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "O campo Authorith Key Identifier não corresponde ao hash da chave publica do emissor."));
                }
            }
            else
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "Não foi possivel validar o atributo Authorith Key Identifier, o emissor não foi encontrado."));
            }

            return vr;
        }

        /// <summary>
        /// Verifica o atributo KeyUsage
        /// </summary>
        /// <returns></returns>
        private BravoValidationReport verifyKeyUsage()
        {
            BravoValidationReport  vr = new BravoValidationReport();

            // A-type certificates go to verifyKeyUsageACerts and S-type to verifyKeyUsageSCerts.
            // T3 and T4 have no key usage rule here, and Un gets an error without the extension
            // being read.
            switch (CertificateType)
            {
                case BrCertificateTypeEnum.A1:
                case BrCertificateTypeEnum.A2:
                case BrCertificateTypeEnum.A3:
                case BrCertificateTypeEnum.A4:
                    vr.MergeWith(verifyKeyUsageACerts());
                    break;
                case BrCertificateTypeEnum.S1:
                case BrCertificateTypeEnum.S2:
                case BrCertificateTypeEnum.S3:
                case BrCertificateTypeEnum.S4:
                    // Returning the S report directly gives the same result as merging it into the
                    // still-empty vr.
                    return verifyKeyUsageSCerts();
                case BrCertificateTypeEnum.Un:
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "Tipo de certificado não reconhecido pela ICPBrasil."));
                    break;
                case BrCertificateTypeEnum.T3:
                case BrCertificateTypeEnum.T4:
                    break;
            }

            return vr;
        }

        private BravoValidationReport verifyKeyUsageACerts()
        {
            BravoValidationReport vr = new BravoValidationReport();
            // A missing KeyUsage extension adds one error and skips the bit checks. Otherwise each
            // bit is tested on its own, so one certificate can collect several errors:
            // digitalSignature, nonRepudiation and keyEncipherment must be set, and the other six
            // bits must be clear.
            BravoKeyUsage keyUsage = ExtensionManager?.GetKeyUsage();
            if (keyUsage == null)
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "Atributo KeyUsage não encontrado."));
            }
            else
            {
                if (keyUsage.IsDigitalSignature == false)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "DigitalSignature deve ser definido como {0}", keyUsage.IsDigitalSignature));
                }

                if (keyUsage.IsNonRepudiation == false)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsNonRepudiation deve ser definido como {0}", keyUsage.IsNonRepudiation));
                }

                if (keyUsage.IsKeyEncipherment == false)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyEncipherment deve ser definido como {0}", keyUsage.IsKeyEncipherment));
                }

                if (keyUsage.IsDataEncipherment)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsDataEncipherment deve ser definido como {0}", !keyUsage.IsDataEncipherment));
                }

                if (keyUsage.IsKeyAgreement)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyAgreement deve ser definido como {0}", !keyUsage.IsKeyAgreement));
                }

                if (keyUsage.IsKeyCertSign)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyCertSign deve ser definido como {0}", !keyUsage.IsKeyCertSign));
                }

                if (keyUsage.IsCrlSign)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsCrlSign deve ser definido como {0}", !keyUsage.IsCrlSign));
                }

                if (keyUsage.IsEncipherOnly)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsEncipherOnly deve ser definido como {0}", !keyUsage.IsEncipherOnly));
                }

                if (keyUsage.IsDecipherOnly)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsDecipherOnly deve ser definido como {0}", !keyUsage.IsDecipherOnly));
                }
            }

            return vr;
        }

        private BravoValidationReport verifyKeyUsageSCerts()
        {
            BravoValidationReport vr = new BravoValidationReport();
            // Reverses the signing bits compared with A-type certificates: digitalSignature and
            // nonRepudiation must be clear, while keyEncipherment and dataEncipherment must be
            // set. keyAgreement, keyCertSign, cRLSign, encipherOnly and decipherOnly must be
            // clear, and a missing extension adds one error.
            BravoKeyUsage keyUsage = ExtensionManager?.GetKeyUsage();
            if (keyUsage == null)
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "Atributo KeyUsage não encontrado."));
            }
            else
            {
                if (keyUsage.IsDigitalSignature)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "DigitalSignature deve ser definido como {0}", !keyUsage.IsDigitalSignature));
                }

                if (keyUsage.IsNonRepudiation)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsNonRepudiation deve ser definido como {0}", !keyUsage.IsNonRepudiation));
                }

                if (keyUsage.IsKeyEncipherment == false)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyEncipherment deve ser definido como {0}", keyUsage.IsKeyEncipherment));
                }

                if (keyUsage.IsDataEncipherment == false)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsDataEncipherment deve ser definido como {0}", keyUsage.IsDataEncipherment));
                }

                if (keyUsage.IsKeyAgreement)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyAgreement deve ser definido como {0}", !keyUsage.IsKeyAgreement));
                }

                if (keyUsage.IsKeyCertSign)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsKeyCertSign deve ser definido como {0}", !keyUsage.IsKeyCertSign));
                }

                if (keyUsage.IsCrlSign)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsCrlSign deve ser definido como {0}", !keyUsage.IsCrlSign));
                }

                if (keyUsage.IsEncipherOnly)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsEncipherOnly deve ser definido como {0}", !keyUsage.IsEncipherOnly));
                }

                if (keyUsage.IsDecipherOnly)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.KeyUsage, "IsDecipherOnly deve ser definido como {0}", !keyUsage.IsDecipherOnly));
                }
            }

            return vr;
        }

        /// <summary>
        /// Verifica a versão do certificado
        /// </summary>
        /// <returns></returns>
        private BravoValidationReport verifyVersion()
        {
            BravoValidationReport vr = new BravoValidationReport();
            // Any other value adds one error. The caller still runs the remaining checks, because
            // reports are merged rather than returned early.
            if (Version != 3)
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "A versão do certificado é inválida."));
            }

            return vr;
        }

        /// <summary>
        /// Verifica se todas as extensões obrigatórias numa correspondente no certificado, incluindo o atributo "IsCritico"
        /// </summary>
        /// <returns></returns>
        private BravoValidationReport verifyExtensions()
        {
            BravoValidationReport vr = new BravoValidationReport();
            // Maps each mandatory extension to the criticality it must have: only KeyUsage must be
            // marked critical, and the other five must be non-critical.
            Dictionary<BravoOid, bool> MandatoryExtensions = new Dictionary<BravoOid, bool>
            {
                { BravoOidBase.AuthorityKeyIdentifier, false },
                { BravoOidBase.KeyUsage, true },
                { BravoOidBase.CertificatePolicies, false },
                { BravoOidBase.CrlDistributionPoints, false },
                { BravoOidBase.AuthorityInfoAccess, false },
                { BravoOidBase.SubjectAltName, false }
            };

            // Extensions outside the mandatory set are reported as warnings rather than errors,
            // with their OID and description in the text.
            ExtensionManager
                .GetExtensionsOids()
                .FindAll(c =>!MandatoryExtensions.ContainsKey(c))
                .ForEach(c =>vr.AddWarning(new BravoValidationItem(ReportType.Certificate, Operation.ExtensionAditional, $"Extensão ({c.Id} : {c.Info}) não obrigatória foi encontrada." )));


            foreach ( BravoOid mdOidObj in MandatoryExtensions.Keys )
            {
                BravoX509Extension extension = ExtensionManager.GetExtension(mdOidObj.Id);
                // A missing mandatory extension adds an error and skips the criticality comparison
                // for that OID.
                if ( extension == null )
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.ExtensionNotFound,  $"Extensão não encontrada: ({mdOidObj.Id} : {mdOidObj.Info})"));
                    continue;
                }

                // The lookup always finds the key, since mdOidObj comes from the dictionary's own
                // keys; it only fetches the required flag. Example: a KeyUsage extension marked
                // non-critical compares false with true and adds an error.
                MandatoryExtensions.TryGetValue(mdOidObj, out bool isCritical);
                if (extension.IsCritical != isCritical)
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, $"Extensão {mdOidObj.Oid} deve ter o atributo (critical) definido como {isCritical}."));
                }
            }

            return vr;
        }

        private BravoValidationReport verifyOtherNames()
        {
            BravoValidationReport vr = new BravoValidationReport();
            foreach (OtherName item in ExtensionManager.GetSubjectAltName()?.GeneralNames.GetOtherNames())
            {
                if (!(item.Value is Asn1OctetString || item.Value is DerPrintableString))
                {
                    vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, $"Tipo de dado invalido para OtherName - {item.TypeId.Id}"));
                }
            }

            return vr;
        }

        private BravoValidationReport verifyDN()
        {
            BravoValidationReport vr = new BravoValidationReport();

            // Both tests are case-sensitive ordinal substring searches over the whole DN text, not
            // checks of particular attributes. "BR" may come from any attribute, while the "Br"
            // inside "ICP-Brasil" does not count. A DN such as "CN=X, O=ICP-Brasil, C=BR" passes,
            // and one lacking either string fails.
            string subjectDn = SubjectDn.Name(false).ToString();

            if (!subjectDn.Contains("ICP-Brasil") || !subjectDn.Contains("BR"))
            {
                vr.AddError(new BravoValidationItem(ReportType.Certificate, Operation.Invalid, "O Distinguished Name do certificado não está de acordo com as especificações da ICP-Brasil"));
            }

            return vr;
        }
    }    
}
