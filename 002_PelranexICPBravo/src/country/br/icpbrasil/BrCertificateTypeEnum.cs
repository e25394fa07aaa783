namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    /// <summary>
    /// Tipos de certificado ICP-Brasil (Un: desconhecido).
    /// </summary>
    public enum BrCertificateTypeEnum
    {
        Un,
        A1,
        A2,
        A3,
        A4,
        S1,
        S2,
        S3,
        S4,
        T3,
        T4
    }
}
