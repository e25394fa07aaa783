using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.country.br.icpbrasil.policies.cades;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades
{
    /// <summary>
    ///     Clase base para la implementación de soporte para diferentes políticas de firma PADES.
    /// </summary>
    public abstract class ICPBrasilPadesPolicy : ICPBrasilPolicy
    {
        #region Constructor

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
    }
}
