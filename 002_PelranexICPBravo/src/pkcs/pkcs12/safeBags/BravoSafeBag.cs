using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    /// <summary>
    /// Wraps a BouncyCastle SafeBag. Every property reads _safeBag, so a subclass must set it
    /// before any property is used.
    /// </summary>
    public abstract class BravoSafeBag
    {

     

        /// <summary>
        /// Set by each subclass's GetInstance or constructor; reading a property while it is null
        /// throws.
        /// </summary>
        protected SafeBag _safeBag;

        /// <summary>
        /// Safebag
        /// </summary>
        public SafeBag SafeBag { get { return _safeBag; } }

        /// <summary>
        /// The encoded cypher text of encrypted safeBag.
        /// </summary>
        public Asn1Object BagValue{get{ return _safeBag.BagValue;}}

        /// <summary>
        /// SafeBag type Object Id
        /// </summary>
        public BravoOid BagOid{ get { return BravoOidBase.GetBravoOid(_safeBag.BagID.Id); }}

        /// <summary>
        /// SafeBag attributes (not often used).
        /// </summary>
        public Asn1Set BagAttributes{get { return _safeBag.BagAttributes; }}




    }
}
