using Org.BouncyCastle.Security;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// Utilitários gerais da biblioteca.
    /// </summary>
    public static class BravoUtil
    {
        private static readonly SecureRandom Random = new SecureRandom();

        /// <summary>
        /// Gera bytes aleatórios (sal, por exemplo) com um gerador criptográfico.
        /// </summary>
        /// <param name="length">Quantidade de bytes.</param>
        public static byte[] GenerateRandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            Random.NextBytes(bytes);
            return bytes;
        }
    }
}
