namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades
{
    /// <summary>
    ///     Entradas do dicionário DocTimeStamp (carimbo de tempo do documento) de um PDF.
    /// </summary>
    public enum DocTimeStamp
    {
        Type,
        SubFilter,
        Contents,
        V
    }
}
