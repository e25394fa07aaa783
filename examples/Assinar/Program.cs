using System;
using System.IO;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.country.br.icpbrasil.policies.cades;
using Pelranex.ICPBravo.pkcs.pkcs12;
using Pelranex.ICPBravo.src.ades.cades;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;

namespace Assinar
{
    /// <summary>
    /// Exemplo de uso da biblioteca: assina um documento com o certificado de um PFX (AD-RB, conteúdo
    /// e cadeia anexados), grava DOCUMENTO.p7s e lê a assinatura de volta.
    /// Uso: Assinar.exe ARQUIVO.pfx SENHA DOCUMENTO
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Uso: Assinar.exe ARQUIVO.pfx SENHA DOCUMENTO");
                return 2;
            }

            try
            {
                BravoLicense.Instance.LicenseCheck();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            // Certificado e chave privada do PFX.
            BravoValidationReport report;
            BravoPkcs12 pkcs12 = BravoPkcs12.GetInstance(out report, File.ReadAllBytes(args[0]), args[1]);
            if (!report.IsValid)
            {
                Console.Error.WriteLine("Não foi possível ler o PFX: " + report.ErroSimpleReports());
                return 1;
            }
            BravoCertificate certificate = pkcs12.GetCertificateWithPrivateKey(args[1]);

            // Assinatura AD-RB na versão adequada ao certificado, com o conteúdo e a cadeia anexados.
            AdRBPolicy policy;
            try
            {
                policy = AdRBPolicy.GetProperVersion(certificate);
            }
            catch (NotSupportedException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            BravoSignedData signedData = new BravoSignedData();
            signedData.SetContent(args[2]);
            signedData.Attached = true;
            signedData.AttachedCertChain = true;
            signedData.AddSigner(certificate, policy);
            byte[] package = signedData.GenSignaturePackage();
            if (!signedData.ValidationReport.IsValid)
            {
                Console.Error.WriteLine("Não foi possível assinar: " + signedData.ValidationReport.ErroSimpleReports());
                return 1;
            }
            string signatureFile = args[2] + ".p7s";
            File.WriteAllBytes(signatureFile, package);
            Console.WriteLine("Assinatura " + policy.GetType().Name + " gravada em " + signatureFile);

            // Leitura e validação da assinatura e dos atributos da política, sem verificar a cadeia.
            BravoValidationReport validation = BravoSignedData.GetInstance(File.ReadAllBytes(signatureFile)).Validate(null, null, false);
            foreach (BravoValidationItem item in validation.Errors)
            {
                Console.WriteLine("Erro: " + item.Message);
            }
            foreach (BravoValidationItem item in validation.Warnings)
            {
                Console.WriteLine("Aviso: " + item.Message);
            }
            if (!validation.IsValid)
            {
                return 1;
            }
            Console.WriteLine("Assinatura válida.");
            return 0;
        }
    }
}
