/*
 * Abstract base for PKCS#12 decoders that expose a privacy mode and safe contents. Subclasses
 * implement GetSafeContents, which takes an optional password or public key.
 */
using Pelranex.ICPBravo.pkcs.pkcs12;

namespace Pelranex.ICPBravo.src.pkcs.pkcs12.decoder
{
    public abstract class PrivacyModes
    {
        public PrivacyMode privacyMode { get; protected set; }

        public Pelranex.ICPBravo.pkcs.pkcs12.BravoSafeContents SafeContents { get; protected set; }

        public abstract Pelranex.ICPBravo.pkcs.pkcs12.BravoSafeContents GetSafeContents(string encryptionPassword = null, byte[] encryptionPublicKey = null);
    }
}
