using System;
using System.Net;
using Pelranex.ICPBravo.util.structure;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// Downloads HTTP.
    /// </summary>
    public class BravoWebUtil
    {
        /// <summary>
        /// Retorna os bytes de um GET da url. Com gateway, o GET vai para o gateway seguido da url codificada;
        /// com proxy, passa pelo proxy informado.
        /// </summary>
        public byte[] LoadDataFromUrl(string url, string gateway = null, BravoProxyConfig proxy = null)
        {
            if (!string.IsNullOrEmpty(gateway))
            {
                url = gateway + Uri.EscapeDataString(url);
            }

            using (var client = new WebClient())
            {
                if (proxy != null)
                {
                    var webProxy = new WebProxy(proxy.Host, proxy.Port);
                    if (!string.IsNullOrEmpty(proxy.User))
                    {
                        webProxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                    }
                    client.Proxy = webProxy;
                }
                return client.DownloadData(url);
            }
        }
    }
}
