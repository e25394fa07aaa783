/*
 * Maps a signature algorithm, given by name or OID, to a digest OID: the listed SHA-256 names and
 * OIDs give BravoOidBase.Sha256, and the SHA-1 ones give Sha1. Matching is exact and
 * case-sensitive, so "sha256" or any unlisted value returns null.
 */
using Pelranex.ICPBravo.util;

namespace ICPBravoAccess.Windows.Common.util
{
  public class Util
  {
    public static BravoOid ParseSignatureAlgorithm(string signatureAlgorithm)
    {
      switch (signatureAlgorithm)
      {
        case "SHA256":
        case "SHA256WithRSA":
        case "2.16.840.1.101.3.4.2.1":
        case "1.2.840.113549.1.1.11":
          {
            return BravoOidBase.Sha256;
          }

        case "SHA1":
        case "SHA1WithRSA":
        case "1.3.14.3.2.26":
        case "1.3.14.3.2.29":
          {
            return BravoOidBase.Sha1;
          }
      }
      return null;
    }
  }
}
