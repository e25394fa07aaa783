namespace Pelranex.ICPBravo.util.validation
{
    /// <summary>
    /// Área a que se refere um item de validação.
    /// </summary>
    public enum ReportType
    {
        Unknown,
        Technical,
        Certificate,
        Crl,
        Signature,
        Policy,
        Pkcs12,
        Misc
    }
}
