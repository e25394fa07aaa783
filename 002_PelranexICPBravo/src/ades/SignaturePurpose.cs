namespace Pelranex.ICPBravo.ades
{
    /// <summary>
    /// Finalidade da assinatura que uma política gera ou valida.
    /// </summary>
    public enum SignaturePurpose
    {
        /// <summary>
        /// Assinatura principal (padrão de toda política).
        /// </summary>
        Signature,

        /// <summary>
        /// A mesma assinatura principal, nome usado pela CadesBES.
        /// </summary>
        ForSignature = Signature,

        /// <summary>
        /// Contra-assinatura de uma assinatura existente.
        /// </summary>
        CounterSignature,

        /// <summary>
        /// Carimbo de tempo da assinatura.
        /// </summary>
        SignatureTimeStamp
    }
}
