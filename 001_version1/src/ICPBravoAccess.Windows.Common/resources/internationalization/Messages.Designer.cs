namespace ICPBravoAccess.Windows.Common.resources.internationalization {
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para acrescentar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente,
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ICPBravoAccess.Windows.Common.resources.internationalization.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso de tipo de alta segurança.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Certificado não disponível.
        /// </summary>
        internal static string CertificateUnavaliable {
            get {
                return ResourceManager.GetString("CertificateUnavaliable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Comando não existente.
        /// </summary>
        internal static string InvalidCommand {
            get {
                return ResourceManager.GetString("InvalidCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Falha ao tentar ler: A licença enviada não é válida! Certifique-se de que a licença foi passada em formato b64.
        /// </summary>
        internal static string InvalidLicense {
            get {
                return ResourceManager.GetString("InvalidLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Falha na licença enviada! A licença não está em formato base 64.
        /// </summary>
        internal static string InvalidLicenseb64 {
            get {
                return ResourceManager.GetString("InvalidLicenseb64", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Parâmetro não permitido.
        /// </summary>
        internal static string InvalidParameter {
            get {
                return ResourceManager.GetString("InvalidParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Requisição: {0} foi recebida contendo um tipo de valor diferente do permitido para o parâmetro: {1}. Tipo permitido: {2}.Tipo recebido: {3}.
        /// </summary>
        internal static string InvalidRequest {
            get {
                return ResourceManager.GetString("InvalidRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Assinatura inválida.
        /// </summary>
        internal static string InvalidSignature {
            get {
                return ResourceManager.GetString("InvalidSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Licença sem domínio.
        /// </summary>
        internal static string LicenseDomainNotFound {
            get {
                return ResourceManager.GetString("LicenseDomainNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Licença expirada.
        /// </summary>
        internal static string LicenseExpired {
            get {
                return ResourceManager.GetString("LicenseExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Licença não permitida para o domínio informado.
        /// </summary>
        internal static string LicenseInvalidDomain {
            get {
                return ResourceManager.GetString("LicenseInvalidDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Licença sem o produto corrente.
        /// </summary>
        internal static string LicenseInvalidProduct {
            get {
                return ResourceManager.GetString("LicenseInvalidProduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sem conteúdo.
        /// </summary>
        internal static string MissingContent {
            get {
                return ResourceManager.GetString("MissingContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Domínio ausente.
        /// </summary>
        internal static string MissingDomain {
            get {
                return ResourceManager.GetString("MissingDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Certificado sem chave privada.
        /// </summary>
        internal static string MissingPrivateKey {
            get {
                return ResourceManager.GetString("MissingPrivateKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sem ID da requisição.
        /// </summary>
        internal static string MissingRequestId {
            get {
                return ResourceManager.GetString("MissingRequestId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Algoritmo de assinatura não suportado.
        /// </summary>
        internal static string MissingSignAlgorithm {
            get {
                return ResourceManager.GetString("MissingSignAlgorithm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Certificado sem suporte a assinatura.
        /// </summary>
        internal static string MissingSignSupport {
            get {
                return ResourceManager.GetString("MissingSignSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Thumbprint faltando.
        /// </summary>
        internal static string MissingThumbprint {
            get {
                return ResourceManager.GetString("MissingThumbprint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum dado a ser assinado informado.
        /// </summary>
        internal static string MissingToSign {
            get {
                return ResourceManager.GetString("MissingToSign", resourceCulture);
            }
        }
    }
}
