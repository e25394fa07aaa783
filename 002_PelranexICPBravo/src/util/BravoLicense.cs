using System;
using System.IO;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// Licença da biblioteca: o arquivo ICPBravo.lic ao lado de Pelranex.ICPBravo.dll.
    /// </summary>
    public class BravoLicense
    {
        public const string LicenseFileName = "ICPBravo.lic";

        public static BravoLicense Instance { get; } = new BravoLicense();

        private LicenseInfo _license;

        private BravoLicense()
        {
        }

        /// <summary>
        /// Lança exceção quando a licença não existe, não é do produto Bravo ou expirou.
        /// </summary>
        public void LicenseCheck()
        {
            if (_license == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(BravoLicense).Assembly.Location), LicenseFileName);
                if (!File.Exists(path))
                {
                    throw new Exception("Licença do ICPBravo não encontrada: " + path);
                }
                _license = new LicenseInfo(File.ReadAllText(path).Trim());
            }

            if (!_license.IsBravoLicensed)
            {
                throw new Exception("A licença não é válida para o produto ICPBravo.");
            }

            if (_license.Expiration != null && _license.Expiration < DateTime.Now)
            {
                throw new Exception("A licença do ICPBravo expirou em " + _license.Expiration.Value.ToString("dd/MM/yyyy") + ".");
            }
        }
    }
}
