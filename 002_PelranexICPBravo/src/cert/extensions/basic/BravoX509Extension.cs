/*
 * Base for the extension wrappers: it holds the raw library extension and its OID and decodes the
 * value on demand. Subclasses pass both through the protected constructor and then call
 * GetExtensionValue. The parameterless constructor leaves the extension null.
 */
using Pelranex.ICPBravo.cert.structure;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.extensions
{
    public abstract class BravoX509Extension : IBravoX509Extension
    {
        private readonly X509Extension _extension;

        public bool IsCritical
        {
            get { return _extension.IsCritical; }
        }

        public byte[] Value
        {
            get { return _extension.Value.GetOctets(); }
        }

        public DerObjectIdentifier ExtnId { get; set; }

        public Asn1Object GetExtensionValue()
        {
            Asn1InputStream asn1InputStream = new Asn1InputStream(_extension.Value.GetOctets());
            // Only the first object is read, and a new stream is made on each call, so every call
            // decodes the bytes again.
            return asn1InputStream.ReadObject();
        }

        protected BravoX509Extension()
        {

        }

        protected BravoX509Extension(X509Extension extension, DerObjectIdentifier extnId)
        {
            this._extension = extension;
            this.ExtnId = extnId;
        }
    }
}
