/*
 * Performs certificate operations against the Windows personal certificate store for request
 * handlers: listing, lookup by thumbprint, encryption, decryption, signing, hash signing, removal
 * and export. It also checks the registry for installed native browser apps. Each per-certificate
 * operation starts with GetCertificate, which reloads the whole store through GetCertificates, so
 * nothing is cached between calls apart from the singleton and its logger. Encrypt, Decrypt and
 * Sign return a CryptOperationModelReport that holds either the result bytes or a failure message.
 * That message comes from the localized resources or from a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ICPBravoAccess.Windows.Common.models;
using ICPBravoAccess.Windows.Common.models.request;
using ICPBravoAccess.Windows.Common.models.response;
using ICPBravoAccess.Windows.Common.util;
using Microsoft.Win32;
using NLog;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.country.br.icpbrasil;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.core
{
  /// <summary>
  /// Reached through the Instance singleton; the private constructor stops code outside the class
  /// from creating its own copies.
  /// </summary>
  public class Api
  {
    
    #region parameters

    private static Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Created lazily by the Instance getter on first access and reused afterwards.
    /// </summary>
    private static Api instance = null;

    /// <summary>
    /// Result of Encrypt, Decrypt and Sign. On success, Data holds the output and Message is empty.
    /// On failure, Data is null and Message gives the reason.
    /// </summary>
    public class CryptOperationModelReport
    {

      public  byte[] Data { get; set; }
      
      public bool IsSuccess { get; set; }
      
      public string Message { get; set; }

      public CryptOperationModelReport(byte[] data = null, bool isSuccess = false, string message = "")
      {
        Data = data;
        IsSuccess = isSuccess;
        Message = message;
      }
    }

    #endregion


    #region Constructors


    private Api()
    {
    }
    
    #endregion
     
    #region properties

    public static Api Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new Api();
        }

        return instance;
      }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Gets the dictionary with the system certificates.
    /// </summary>
    /// <param name="checkCertType">Defines if it is to be checked the certificate type; the function becomes faster if its <paramref name="false"/>.</param>
    public Dictionary<string, BravoCertificate> GetCertificates(bool checkCertType = true)
    {
      // Keys are certificate Thumbprint strings compared with the default ordinal, case-sensitive
      // comparer, so a lookup must use the same casing the repository produces.
      Dictionary<string, BravoCertificate> certificates = new Dictionary<string, BravoCertificate>();
      logger.Trace("Carregando repositório de certificados do sistema...");
      // A new repository is loaded on every call, so the result reflects the store as it is at
      // that moment, and the store is read again each time.
      SystemMyRepository sysRepo = new SystemMyRepository();
      sysRepo.Load();
      List<BravoCertificate> localList = sysRepo.Certificates;
      // Sorts in place by SubjectName using culture-sensitive CompareTo before any entry is added.
      localList.Sort((x, y) => x.SubjectName.CompareTo(y.SubjectName));
      logger.Trace("Certificados carregados do repositório");
      foreach (BravoCertificate cert in localList)
      {
        // With checkCertType, a certificate that parses as BrCertificate and passes
        // IsIcpBrasil(false) is stored as that BrCertificate. A failed parse, a false check or any
        // exception falls through to storing the plain certificate, so no certificate is dropped.
        if (checkCertType)
        {
          try
          {
            BrCertificate brCertificate = cert.TryParse<BrCertificate>();
            if (brCertificate != null && brCertificate.IsIcpBrasil(false))
            {
              certificates.Add(brCertificate.Thumbprint, brCertificate);
              continue;
            }
          }
          catch (Exception)
          { }            
        }
        
        // Dictionary.Add throws ArgumentException if two certificates in the store share a
        // thumbprint.
        certificates.Add(cert.Thumbprint, cert);
      }
      return certificates;
    }

    /// <summary>
    /// Returns certificate from system using thumbprint as delimiter.
    /// </summary>
    public BravoCertificate GetCertificate(string thumbprint)
    {
      // Coleta os certificados no sistema
      Dictionary<string, BravoCertificate> certificates = GetCertificates(false);
      
      // GetCertificates(false) skips the ICP-Brasil parsing because only the thumbprint key is
      // needed. A null thumbprint makes TryGetValue throw ArgumentNullException, and an unknown
      // one returns null.
      if (certificates == null)
      {
        logger.Info("Nenhum certificado no sistema.");
        certificates = new Dictionary<string, BravoCertificate>();
      }
      
      //Retorna se o certificado do thumbprint dado existe
      if (certificates.TryGetValue(thumbprint, out BravoCertificate certificate))
      {
        logger.Trace("Certificado coletado do sistema");
        return certificate;
      }
      return null;
      // Caso não exista, retorna null
    }
  
    /// <summary>
    /// Encryption needs only the public key, so unlike Decrypt and Sign there is no private-key
    /// check. Base64 decoding runs inside the try, so a malformed toEncrypt ends as a failed report
    /// carrying the exception message rather than a thrown exception.
    /// </summary>
    public CryptOperationModelReport Encrypt(EncryptRequestContent request)
    {
      
      var certificate = GetCertificate(request.thumbprint);

      if (certificate == null)
      {
        logger.Info("Certificado: {0} não encontrado.", request.thumbprint);
        return new CryptOperationModelReport(null, false, Message.GetString("CertificateUnavaliable"));
      }
      
      byte[] encryptedData = null;
      try
      {
        encryptedData = certificate.Crypto.Encrypt(Convert.FromBase64String(request.toEncrypt), request.oaep);
      }
      catch (Exception e)
      {
        logger.Error("Erro no processo de assinatura: {0}", e.StackTrace);
        return new CryptOperationModelReport(null, false, e.Message);
      }
      return new CryptOperationModelReport(encryptedData, true, "");
    }
    
    public CryptOperationModelReport Decrypt(DecryptRequestContent request)
    {
      var certificate = GetCertificate(request.thumbprint);

      if (certificate == null)
      {
        logger.Info("Certificado: {0} não encontrado.", request.thumbprint);
        return new CryptOperationModelReport(null, false, Message.GetString("CertificateUnavaliable"));
      }

      //Certificado foi encontrado, porém não possui chave privada para descriptografar
      if (!certificate.HasPrivateKey)
      {
        logger.Info("Certificado: {0} não contém chave privada.", certificate.SubjectName);
        return new CryptOperationModelReport(null, false, Message.GetString("MissingPrivateKey"));
      }

      // The private-key check comes first, so a public-only certificate yields the localized
      // MissingPrivateKey message instead of a provider exception. Bad base64 or a failed
      // decryption is caught and reported with the exception message.
      byte[] decryptedData = null;
      try
      {
        decryptedData = certificate.Crypto.Decrypt(Convert.FromBase64String(request.toDecrypt), request.oaep);
      }
      catch (Exception e)
      {
        logger.Error("Erro no processo de assinatura: {0}", e.StackTrace);
        return new CryptOperationModelReport(null, false, e.Message);
      }
      
      return new CryptOperationModelReport(decryptedData, true, "");
    }

    /// <summary>
    /// Signs a content with a certificate given a thumbprint.
    /// </summary>
    /// <returns>Base64 string of the ASN.1 signature.</returns>
    public CryptOperationModelReport Sign(string thumbprint, byte[] toSign, string signatureAlgorithm)
    {
      // Checks run in a fixed order (certificate found, digital signature support, private key),
      // and the first one that fails decides the message.
      var certificate = GetCertificate(thumbprint);

      if (certificate == null)
      {
        logger.Info("Nenhum certificado no sistema.");
        return new CryptOperationModelReport(null, false, Message.GetString("CertificateUnavaliable"));
      }
      
      //O certificado não tem suporte a assinatura
      if (!certificate.HasDigitalSignatureSupport)
      {
        logger.Info("Certificado de {0} não possui suporte para assinatura.", certificate.SubjectName);
        return new CryptOperationModelReport(null, false, Message.GetString("MissingSignSupport"));
      }
      
      //Certificado foi encontrado, porém não possui chave privada para assinar.
      if (!certificate.HasPrivateKey)
      {
        logger.Info("Certificado: {0} não contém chave privada.", certificate.SubjectName);
        return new CryptOperationModelReport(null, false, Message.GetString("MissingPrivateKey"));
      }

      byte[] signature = null;
      BravoValidationReport validationReport = null;
      
      try
      {
        logger.Trace("Certificado: {0}; Realizando assinatura...", certificate.SubjectName);
        BravoOid digestAlg = null;
        // A null or empty algorithm uses the certificate's own default digest. Otherwise
        // Util.ParseSignatureAlgorithm maps the name, e.g. "SHA256WithRSA" to Sha256, while an
        // unlisted name such as "MD5" returns a failure whose message is not localized.
        if (string.IsNullOrEmpty(signatureAlgorithm))
        {
          digestAlg = certificate.Crypto.DigestManager.DigestAlgorithmOid;
        }
        else
        //Verifica se o algoritmo de assinatura é aceito
        {
          digestAlg = Util.ParseSignatureAlgorithm(signatureAlgorithm);
          if (digestAlg == null)
          {
            logger.Error("Invalid digest algorithm: {0}", signatureAlgorithm);
            return new CryptOperationModelReport(null, false, string.Format("invalid digest algorithm: {0}", signatureAlgorithm));
          }
        }

        signature = certificate.Crypto.Sign(toSign, digestAlg);

        // The signature is verified against the public key of a certificate rebuilt from the
        // encoded bytes, and it is returned only if that verification passes.
        BravoCertificate cert = new BravoCertificate(certificate.Encoded);
        logger.Trace("Verificando assinatura...");
        validationReport = certificate.Crypto.Verify(toSign, signature, cert.Crypto.RsaPublicKeyParameters(),
          digestAlg);
      }
      catch (Exception e)
      {
        logger.Error("Erro no processo de assinatura: {0}", e.Message);
        return new CryptOperationModelReport(null, false, e.Message);
      }

      // validationReport is always set when this point is reached, because every exception path
      // above returns early.
      if (!validationReport.IsValid)
      {
        logger.Warn("Assinatura inválida.");
        return new CryptOperationModelReport(null, false, Message.GetString("InvalidSignature"));
      }
      else
      {
        logger.Trace("Assinatura válida.");
      }

      return new CryptOperationModelReport(signature, true, "");
    }

    /// <summary>
    /// Signs a hash using a certificate given a thumbprint.
    /// </summary>
    public byte[] SignHash(byte[] toSign, string thumbprint, string algorithm)
    {
      // Unlike Sign, any failed precondition returns null with no message or log, and the result
      // is not verified afterwards.
      var certificate = GetCertificate(thumbprint);
      if (certificate == null || !certificate.HasDigitalSignatureSupport || !certificate.HasPrivateKey) { return null; };
      BravoOid alg = null;
      // The algorithm is resolved through BravoOidBase.GetBravoOid rather than
      // Util.ParseSignatureAlgorithm; when it is empty, a null OID is passed to SignHash.
      if (!string.IsNullOrEmpty(algorithm))
      {
        alg = BravoOidBase.GetBravoOid(algorithm);
      }

      return certificate.Crypto.SignHash(toSign, alg);
    }
    
    /// <summary>
    /// Remove certificate from store.
    /// </summary>
    /// <returns>Value indicating whether or not certificate was removed.</returns>
    public bool RemoveCertificate(string thumbprint)
    {
      var certificate = GetCertificate(thumbprint);

      // An unknown thumbprint reports true, so callers see an absent certificate as removed.
      if (certificate == null)
      {
        logger.Warn("Certificado não encontrado. Thumbprint: {0}.", thumbprint);
        return true;
      }
      
      SystemMyRepository repository = new SystemMyRepository();
      
      logger.Trace("Removendo certificado de thumbprint: {0} ...", thumbprint);

      // Removal goes through a fresh repository instance and passes the X509Certificate2 of the
      // certificate found by the lookup.
      return repository.RemoveCertificate(certificate.GetX509Certificate2);
    }

    #region helpers

    /// <summary>
    /// Checks IE native app status.
    /// </summary>
    /// <returns>InstallationStatus</returns>
    public InstalationStatus CheckIE(string minimalVersion)
    {
      // Looks for the key in the 32-bit registry view of HKLM first, then in the 64-bit view, and
      // returns NONE if neither view has it.
      string registryKey = @"SOFTWARE\Pelranex\ICPBravoAccess.IE";
      RegistryKey key;
      if ((key = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32)
        .OpenSubKey(registryKey)) == null)
      {
        if ((key = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
          .OpenSubKey(registryKey)) == null)
        {
          return InstalationStatus.NONE;
        }
      }

      string version = null;
      var versionKey = key.GetValue("Version");
      // The key is disposed right after its value is read; only that value is used below.
      key.Dispose();
      if (versionKey == null)
      {
        logger.Error("Erro ao recuperar versão.");
        return InstalationStatus.NONE;
      }
      else
      {
        version = versionKey as string;
      }

      // Version compares components numerically: an installed "1.2.0" against a minimum "1.10"
      // compares 2 with 10, giving NATIVE_OUTDATED. With no minimum, any version found counts as
      // INSTALLED.
      if (minimalVersion != null)
      {
        Version installVersion = new Version(version);
        Version minVersion = new Version(minimalVersion);
        //A instalação tem versão inferior a necessária.
        if (installVersion.CompareTo(minVersion) < 0)
        {
          return InstalationStatus.NATIVE_OUTDATED;
        }

        return InstalationStatus.INSTALLED;
      }

      return InstalationStatus.INSTALLED;
    }

    /// <summary>
    /// Checks Browser default (chrome, firefox, screenless) native app.
    /// </summary>
    public InstalationStatus CheckDefault(ref string version)
    {
      // Checks the current user's Extension key before the Chrome key, and the first one with a
      // Version value wins and writes it into version. If neither has one, version keeps the
      // caller's value and NONE is returned. A non-string value still reports INSTALLED, with
      // version set to null.
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Pelranex\ICPBravoAccess.Extension"))
      {
        if (key != null)
        {
          var versionValue = key.GetValue("Version");
          if (versionValue != null)
          {
            version = versionValue as string;
            return InstalationStatus.INSTALLED;
          }
        }
      }
      
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Pelranex\ICPBravoAccess.Chrome"))
      {
        if (key != null)
        {
          var versionValue = key.GetValue("Version");
          if (versionValue != null)
          {
            version = versionValue as string;
            return InstalationStatus.INSTALLED;
          }
        }
      }
      
      
      return InstalationStatus.NONE;
    }
    
    public ExportableCertificateData TryExport(TryExportRequestContent requestContent)
    {
      //Coleta o certificado 
      var certificate = GetCertificate(requestContent.thumbprint);
      
      //Caso tenha sido encontrado e seja possível de ser exportado
      if (certificate?.HasPrivateKey == true && certificate.Crypto.IsExportable())
      {
        // Reached only for an exportable private key. An unknown thumbprint makes certificate
        // null, which the ?. comparison with true treats as not exportable. ToXmlString(true)
        // includes the private RSA parameters, so the returned key string carries the private key.
        RSACryptoServiceProvider rsaKey = certificate.Crypto.Key as RSACryptoServiceProvider;
        return new ExportableCertificateData()
        {
          certificate = Convert.ToBase64String(certificate.Encoded),
          key = rsaKey.ToXmlString(true)
        };
      }
      else
      {
        return null;
      }
    }
    #endregion
    #endregion
  }
}
