namespace Pelranex.ICPBravo.util.structure
{
    /// <summary>
    /// Configuração do proxy HTTP usado nos downloads.
    /// </summary>
    public class BravoProxyConfig
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string User { get; set; }

        public string Password { get; set; }
    }
}
