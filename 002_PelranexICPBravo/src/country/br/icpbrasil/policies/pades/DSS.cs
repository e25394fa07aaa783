namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades
{
    /// <summary>
    ///     Entradas do dicionário DSS (Document Security Store) de um PDF assinado.
    /// </summary>
    public enum DSS
    {
        Type,
        VRI,
        Certs,
        CRLs,
        OCSPs,
        PBAD_PolicyArtifacts,
        PBAD_LpaArtifacts,
        PBAD_LpaSignatures
    }
}
