using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.security
{
    /// <summary>
    /// Cifra, decifra e MAC com senha (PBE do PKCS#12): o algoritmo, o sal e o número de iterações
    /// vêm do BravoAlgorithmIdentifier.
    /// </summary>
    public static class BravoMacOperations
    {
        /// <summary>
        /// Cifra o conteúdo com a senha.
        /// </summary>
        public static byte[] EncodeContent(string password, byte[] content, BravoAlgorithmIdentifier algorithmIdentifier, bool wrongPkcs12Zero = false)
        {
            return Cipher(true, password, content, algorithmIdentifier, wrongPkcs12Zero);
        }

        /// <summary>
        /// Decifra o conteúdo com a senha; senha errada lança exceção (preenchimento ou estrutura inválidos).
        /// </summary>
        public static byte[] DecodeContent(string password, byte[] content, BravoAlgorithmIdentifier algorithmIdentifier, bool wrongPkcs12Zero = false)
        {
            return Cipher(false, password, content, algorithmIdentifier, wrongPkcs12Zero);
        }

        /// <summary>
        /// Calcula o MAC do PKCS#12 (HMAC com a chave derivada da senha) do conteúdo; o algoritmo é o resumo (SHA-1, SHA-256...).
        /// </summary>
        public static byte[] DigestContent(string password, byte[] content, BravoAlgorithmIdentifier algorithmIdentifier, bool wrongPkcs12Zero = false)
        {
            DerObjectIdentifier oid = algorithmIdentifier.Algorithm.Oid;
            Asn1Encodable parameters = PbeUtilities.GenerateAlgorithmParameters(oid, algorithmIdentifier.Salt, algorithmIdentifier.IterationCount);
            ICipherParameters cipherParameters = PbeUtilities.GenerateCipherParameters(oid, password?.ToCharArray(), wrongPkcs12Zero, parameters);

            IMac mac = (IMac)PbeUtilities.CreateEngine(oid);
            mac.Init(cipherParameters);
            mac.BlockUpdate(content, 0, content.Length);
            byte[] result = new byte[mac.GetMacSize()];
            mac.DoFinal(result, 0);
            return result;
        }

        private static byte[] Cipher(bool forEncryption, string password, byte[] content, BravoAlgorithmIdentifier algorithmIdentifier, bool wrongPkcs12Zero)
        {
            DerObjectIdentifier oid = algorithmIdentifier.Algorithm.Oid;
            Asn1Encodable parameters = PbeUtilities.GenerateAlgorithmParameters(oid, algorithmIdentifier.Salt, algorithmIdentifier.IterationCount);
            ICipherParameters cipherParameters = PbeUtilities.GenerateCipherParameters(oid, password?.ToCharArray(), wrongPkcs12Zero, parameters);

            IBufferedCipher cipher = (IBufferedCipher)PbeUtilities.CreateEngine(oid);
            cipher.Init(forEncryption, cipherParameters);
            return cipher.DoFinal(content);
        }
    }
}
