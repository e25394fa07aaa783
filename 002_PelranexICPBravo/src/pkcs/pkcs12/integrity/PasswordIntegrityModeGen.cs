/*
 * Builds a PFX in password integrity mode. GenAuthSafe wraps the encoded authenticated safe as a
 * CMS data ContentInfo. GenMacData computes a password-based MAC over exactly those octets. The
 * PFX is then assembled and reparsed through BravoPkcs12.GetInstance into GeneratedPkcs12, using
 * the same password.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.pkcs.pkcs12;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;
using ContentInfo = Org.BouncyCastle.Asn1.Pkcs.ContentInfo;

namespace Pelranex.ICPBravo.pkcs.pkcs12.integrity
{
    /// <summary>
    /// Generate BravoPkcs12 with Password Integrity Mode
    /// </summary>
    public class PasswordIntegrityModeGen : BravoPkcs12Generator
    {
        /// <summary>
        /// Stores the password and public key in the generator state that GeneratePfx reads.
        /// </summary>
        public PasswordIntegrityModeGen(string encryptionPassword = null, byte[] encryptionPublicKey = null)
        {
            EncryptionPassword = encryptionPassword;
            EncryptionPublicKey = encryptionPublicKey;
        }

        public override BravoValidationReport GeneratePfx()
        {
            ContentInfo ci = GenAuthSafe();
            // This cast holds because GenAuthSafe always wraps its content in a DerOctetString.
            Asn1OctetString content = (Asn1OctetString)ci.Content;

            // The MAC covers the same octets that PasswordIntModeDec.VerifyPin feeds to its HMAC,
            // so a PIN check with the same password can succeed.
            MacData macData = GenMacData(EncryptionPassword, content.GetOctets());
            Pfx pfx = new Pfx(ci, macData);

            var validationReport = new BravoValidationReport();

            // Reparsing the assembled PFX gives the caller the decoded object model instead of raw
            // ASN.1.
            GeneratedPkcs12 = BravoPkcs12.GetInstance(pfx, EncryptionPassword);

            // No items are added to the report in this method, so it is returned empty.
            return validationReport;
        }





        public override ContentInfo GenAuthSafe()
        {
            var authenticatedSafe = EncodeAuthenticatedSafe();
            return new ContentInfo(BravoOidBase.CmsData.Oid, new DerOctetString(authenticatedSafe));
        }

        /// <summary>
        /// Gera o Mac Data recebendo a senha da chave privada e a sequência padrão que estará em "Data" no Pfx
        /// </summary>
        /// <param name="_encryptionPassword">Senha da chave privativa</param>
        /// <param name="toDigest">Content da Sequence )s</param>
        /// <returns>MacData gerado</returns>
        private MacData GenMacData(string _encryptionPassword, byte[] toDigest, BravoAlgorithmIdentifier algorithmIdentifier = null)
        {
            // The default is SHA-1 with a fresh random 20-byte salt and DefaultIC iterations, so
            // each generated PFX gets a different salt.
            if (algorithmIdentifier == null)
            {
                algorithmIdentifier = new BravoAlgorithmIdentifier(
                                                        BravoOidBase.Sha1,
                                                        BravoUtil.GenerateRandomBytes(20),
                                                        DefaultIC);
            }

            var digest = BravoMacOperations.DigestContent(_encryptionPassword, toDigest, algorithmIdentifier, false);
            // The stored MacData keeps only the algorithm OID, salt and iteration count, which
            // VerifyPin uses to rebuild the key.
            return new MacData(new DigestInfo(new AlgorithmIdentifier(algorithmIdentifier.Algorithm.Oid), digest), algorithmIdentifier.Salt, algorithmIdentifier.IterationCount);
        }


    }
}
