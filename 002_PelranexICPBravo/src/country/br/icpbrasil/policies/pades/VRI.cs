namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades
{
    /// <summary>
    ///     Entradas de um dicionário VRI (Validation-Related Information) do DSS.
    /// </summary>
    public enum VRI
    {
        Type,
        Cert,
        OCSP,
        CRL,
        TU,
        TS,
        PBAD_PolicyArtifacts,
        PBAD_LpaArtifacts,
        PBAD_LpaSignatures
    }
}
