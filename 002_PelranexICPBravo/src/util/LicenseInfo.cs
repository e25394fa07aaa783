/*
 * Decodes a base64 license: the bytes are read as UTF-8 text, split into name=value lines gathered
 * in a dictionary, and mapped once in the constructor to privately set properties that the two
 * product checks query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// Licença: base64 de um texto UTF-8 com uma linha nome=valor por campo
    /// (products, licensee, multiple, expiration).
    /// </summary>
    public class LicenseInfo
    {
        public string[] Products { get; private set; }

        /// <summary>
        /// Hosts licenciados, separados por '|'.
        /// </summary>
        public string Licensee { get; private set; }

        public bool Multiple { get; private set; }

        public DateTime? Expiration { get; private set; }

        public bool IsAccessLicensed
        {
            get { return Products.Contains("Access"); }
        }

        public bool IsBravoLicensed
        {
            get { return Products.Contains("Bravo"); }
        }

        public LicenseInfo(string license)
        {
            if (license == null)
            {
                throw new ArgumentNullException(nameof(license), "Licença não informada.");
            }

            var fields = new Dictionary<string, string>();
            // Invalid base64 throws here, and splitting only on '\n' leaves a '\r' on CRLF lines,
            // which the Trim calls below remove.
            foreach (var line in Encoding.UTF8.GetString(Convert.FromBase64String(license)).Split('\n'))
            {
                int index = line.IndexOf('=');
                // Lines without '=' or starting with it are skipped; "a=b=c" stores "b=c", and a
                // repeated key keeps its last value.
                if (index > 0)
                {
                    fields[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }

            fields.TryGetValue("products", out string products);
            // Without a products field the array holds one empty name, so both product checks
            // return false.
            Products = (products ?? "").Split(',').Select(p => p.Trim()).ToArray();
            fields.TryGetValue("licensee", out string licensee);
            Licensee = licensee ?? "";
            // A missing field means false, and a value other than "true" or "false" (in any case)
            // makes bool.Parse throw.
            Multiple = fields.TryGetValue("multiple", out string multiple) && bool.Parse(multiple);
            if (fields.TryGetValue("expiration", out string expiration) && expiration.Length > 0)
            {
                // An empty value leaves Expiration null, and any other text must match yyyy-MM-dd
                // exactly or parsing throws.
                Expiration = DateTime.ParseExact(expiration, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
        }
    }
}
