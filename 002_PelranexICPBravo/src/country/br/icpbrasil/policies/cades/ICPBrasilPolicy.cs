/*
 * Maps a signature-policy OID to a Policy object for the ICP-Brasil CAdES policy families. The
 * static lookup compares the OID's prefix with five base ids and hands the full OID to a new
 * instance of the matching family. Subclasses also supply the OID and builder of the
 * signing-certificate attribute they require.
 */
using System;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    ///     Clase base para la implementación de soporte para duferentes políticas de firma AD-RB.
    /// </summary>
    public abstract class ICPBrasilPolicy : Policy
    {
        public abstract BravoOid GetProperSigningCertificate();
        public abstract SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate);
        public abstract Policy RetrivePolicyByOid(string oid);

        public ICPBrasilPolicy()
        {
        }

        /// <summary>
        /// Checks run in this order, and the first base id that prefixes policyOid picks the family
        /// whose RetrivePolicyByOid builds the result.
        /// </summary>
        public static Policy RetrivePolicyFromOid(string policyOid)
        {
            if (policyOid.StartsWith(BravoOidBase.CadesADRB.Id))
            {
                return new AdRBPolicy().RetrivePolicyByOid(policyOid);
            }
            if (policyOid.StartsWith(BravoOidBase.CadesADRT.Id))
            {
                return new AdRTPolicy().RetrivePolicyByOid(policyOid);
            }
            if (policyOid.StartsWith(BravoOidBase.CadesADRV.Id))
            {
                return new AdRVPolicy().RetrivePolicyByOid(policyOid);
            }
            if (policyOid.StartsWith(BravoOidBase.CadesADRC.Id))
            {
                return new AdRCPolicy().RetrivePolicyByOid(policyOid);
            }
            if (policyOid.StartsWith(BravoOidBase.CadesADRA.Id))
            {
                return new AdRAPolicy().RetrivePolicyByOid(policyOid);
            }

            // Reached when none of the five prefixes match.
            return null;
        }
    }
}
