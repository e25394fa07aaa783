namespace Pelranex.ICPBravo.pkcs.pkcs12
{
    /// <summary>
    /// Modo de integridade do PFX (PKCS#12): MAC com senha (AuthSafe Data)
    /// ou assinatura com chave pública (AuthSafe SignedData).
    /// </summary>
    public enum IntegrityMode
    {
        Password,
        PublicKey
    }
}
