using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil
{
    /// <summary>
    ///     Determines the type of the certificate a Certificate Policy Identifier should have.
    /// </summary>
    public class BrCertificateType
    {
        /// <summary>
        ///     Identify the BrCertificateType of Certificate Policy Identifier.
        /// </summary>
        /// <param name="certPolicyId">Textual representation of the Certificate Policy Identifier OID.</param>
        /// <returns>Null if unable to retrieve Certificate Type.</returns>
        public static BrCertificateTypeEnum GetCertificateType (string certPolicyId)
        {
            // Each base OID gets a trailing dot, so only policy OIDs beneath that arc match, never
            // the base OID alone. Checks run A1 through T4 and the first match wins. A null
            // certPolicyId throws NullReferenceException.
            if (certPolicyId.StartsWith(BravoOidBase.ICPBrA1.Id + "."))
                return BrCertificateTypeEnum.A1;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrA2.Id + "."))
                return BrCertificateTypeEnum.A2;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrA3.Id + "."))
                return BrCertificateTypeEnum.A3;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrA4.Id + "."))
                return BrCertificateTypeEnum.A4;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrS1.Id + "."))
                return BrCertificateTypeEnum.S1;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrS2.Id + "."))
                return BrCertificateTypeEnum.S2;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrS3.Id + "."))
                return BrCertificateTypeEnum.S3;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrS4.Id + "."))
                return BrCertificateTypeEnum.S4;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrT3.Id + "."))
                return BrCertificateTypeEnum.T3;

            if (certPolicyId.StartsWith(BravoOidBase.ICPBrT4.Id + "."))
                return BrCertificateTypeEnum.T4;

            // Any OID not matched above yields Un. The method never returns null.
            return BrCertificateTypeEnum.Un;
        }
    }
}
