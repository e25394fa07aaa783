namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    /// <summary>
    /// Modo de privacidade de um conteúdo do AuthenticatedSafe (PKCS#12): sem cifra (Data),
    /// cifrado com senha (EncryptedData) ou com chave pública (EnvelopedData).
    /// </summary>
    public enum PrivacyMode
    {
        None,
        Password,
        PublicKey
    }
}
