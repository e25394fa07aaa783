using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.country.br.icpbrasil.policies.cades;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades
{
    /// <summary>
    ///     Clase base para la implementación de soporte para diferentes políticas de firma PADES.
    /// </summary>
    public abstract class ICPBrasilPadesPolicy : ICPBrasilPolicy
    {
        #region Constructor

        /// <summary>
        /// Protected, so only derived policy classes can be instantiated.
        /// </summary>
        protected ICPBrasilPadesPolicy()
        {
        }

        #endregion

        #region DSS, VRI and DocTimeStamp / must and optionals

        /// <summary>
        ///     Gets all mandatory DSS that PKCS7 must have.
        /// </summary>
        /// <returns>List with every DSS to add.</returns>
        public abstract List<DSS> GetMustDSS();

        /// <summary>
        ///     Gets all optional DSS that PKCS7 can have.
        /// </summary>
        /// <returns>List of every optional DSS.</returns>
        public abstract List<DSS> GetOptionalDSS();

        /// <summary>
        ///     Gets all mandatory VRI that the last added DSS must have.
        /// </summary>
        /// <returns>List with every VRI to add.</returns>
        public abstract List<VRI> GetMustVRI();

        /// <summary>
        ///     Gets all optional VRI that the last added DSS can have.
        /// </summary>
        /// <returns>List with every VRI to add.</returns>
        public abstract List<VRI> GetOptionalVRI();

        /// <summary>
        ///     Gets all mandatory DocTimeStamp that Catalog Dictionary must have, and they are in the latest signature.
        /// </summary>
        /// <returns>List with every DocTimeStamp to add.</returns>
        public abstract List<DocTimeStamp> GetMustDocTimeStamp();

        /// <summary>
        ///     Gets all optional DocTimeStamp that Catalog Dictionary can have, and they are in the latest signature.
        /// </summary>
        /// <returns>List with every DocTimeStamp to add.</returns>
        public abstract List<DocTimeStamp> GetOptionalDocTimeStamp();

        #endregion

        /// <summary>
        ///     O atributo signing-certificate exigido: signing-certificate-v2 (SHA-256).
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            // Every PAdES policy built on this class asks for signing-certificate-v2 unless it
            // overrides this. The CAdES AD-RV policies return the version-1 OID instead.
            return BravoOidBase.SigningCertificateV2;
        }

        /// <summary>
        /// Builds the V2 attribute from the certificate passed in. It must stay in step with
        /// GetProperSigningCertificate, so the attribute produced matches the OID listed as
        /// mandatory.
        /// </summary>
        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateV2Attribute(certificate);
        }

        /// <summary>
        ///     Não há classes de versão das políticas PAdES: nenhum OID é reconhecido.
        /// </summary>
        public override Policy RetrivePolicyByOid(string oid)
        {
            // Always null, so no PAdES OID resolves to a versioned policy through this method;
            // callers must handle a null result.
            return null;
        }
    }
}
