using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Pelranex.ICPBravo.security
{
    /// <summary>
    /// Obtém e converte chaves privadas.
    /// </summary>
    public class BravoPrivateKeyFactory
    {
        /// <summary>
        /// A chave privada do certificado (RSACryptoServiceProvider), ou null.
        /// </summary>
        public object PrivateKey { get; private set; }

        public static BravoPrivateKeyFactory GetInstance(X509Certificate2 certificate)
        {
            // PrivateKey is null when the certificate has no private key.
            return new BravoPrivateKeyFactory { PrivateKey = certificate.HasPrivateKey ? certificate.PrivateKey : null };
        }

        public static RsaKeyParameters ToRsaKeyParameters(RSACryptoServiceProvider rsaCsp)
        {
            // Only the public modulus and exponent are taken from the provider.
            return DotNetUtilities.GetRsaPublicKey(rsaCsp);
        }

        public static RsaPrivateCrtKeyParameters ToRsaPrivateCrtKeyParameters(RSA rsa)
        {
            // The RSA key must allow export of its private parameters, since the full key pair is
            // read from it.
            return (RsaPrivateCrtKeyParameters)DotNetUtilities.GetRsaKeyPair(rsa).Private;
        }

        /// <summary>
        /// Serializa a chave privada RSA em PKCS#8 (PrivateKeyInfo, DER).
        /// </summary>
        public byte[] SerializePrivateKey(RSA rsa)
        {
            // Yields the DER of a PKCS#8 PrivateKeyInfo, without encryption.
            return PrivateKeyInfoFactory.CreatePrivateKeyInfo(ToRsaPrivateCrtKeyParameters(rsa)).ToAsn1Object().GetDerEncoded();
        }
    }
}
