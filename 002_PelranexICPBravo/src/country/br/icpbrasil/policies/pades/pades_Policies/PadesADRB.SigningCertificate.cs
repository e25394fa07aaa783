using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades.pades_Policies
{
    partial class PadesADRB
    {
        /// <summary>
        ///     O atributo signing-certificate exigido: signing-certificate-v2 (SHA-256).
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            return BravoOidBase.SigningCertificateV2;
        }

        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateV2Attribute(certificate);
        }

        /// <summary>
        ///     Não há classes de versão das políticas PAdES: nenhum OID é reconhecido.
        /// </summary>
        public override Policy RetrivePolicyByOid(string oid)
        {
            return null;
        }
    }
}
