/*
 * Represents a PKCS#12 shrouded key bag, which holds a password-encrypted PKCS#8 key. GetInstance
 * parses the algorithm identifier and ciphertext from an existing bag. The public constructor
 * encrypts raw key bytes and builds a new bag. The two decode methods derive a cipher from the
 * password, salt and iteration count, decrypt PrivateKeyData and parse the resulting key.
 * Algorithm and PrivateKeyData are set only by GetInstance, so the decode methods work on parsed
 * bags.
 */
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.util;

namespace Pelranex.ICPBravo.pkcs.pkcs12.safeBags
{
    public class BravoPkcs8ShroudedKeyBag : BravoSafeBag
    {

        /// <summary>
        /// Returns the algorithm identifier of the safebag
        /// </summary>
        public BravoAlgorithmIdentifier Algorithm { get; private set; }
        /// <summary>
        /// Returns the cyphered shrouded key
        /// </summary>
        public byte[] PrivateKeyData { get; private set; }


        /// <summary>
        /// Expects the bag value to be a sequence whose element 0 is the algorithm identifier and
        /// element 1 is an octet string. Other shapes make the casts throw.
        /// </summary>
        public static BravoPkcs8ShroudedKeyBag GetInstance(Asn1Sequence sequence)
        {
            var retorno = new BravoPkcs8ShroudedKeyBag { _safeBag = new SafeBag(sequence) };


            var s = (Asn1Sequence)retorno._safeBag.BagValue;

            retorno.Algorithm = BravoAlgorithmIdentifier.GetInstance((Asn1Sequence)s[0]);
            retorno.PrivateKeyData = ((Asn1OctetString)s[1]).GetOctets();
            return retorno;
        }



        /// <summary>
        /// Private so that parsed instances come only from GetInstance, which fills the properties.
        /// </summary>
        BravoPkcs8ShroudedKeyBag()
        {
        }

        /// <summary>
        /// Cyphers the key and generates the pkcs8 bag
        /// </summary>
        /// <param name="algorithmIdentifier">algorithm used to cypher the private key</param>
        /// <param name="password">password to cypher the private key</param>
        /// <param name="privateKey">private key byte array</param>
        /// <param name="wrongPkcs12Zero">wrongPkcs12Zero</param>
        public BravoPkcs8ShroudedKeyBag(string password, byte[] privateKey,
                                          BravoAlgorithmIdentifier algorithmIdentifier = null,
                                          bool wrongPkcs12Zero = false)
        {
            // The default is PBE with SHA and 3-key 3DES-CBC, a fresh random 20-byte salt and 1024
            // iterations.
            if (algorithmIdentifier == null)
            {
                algorithmIdentifier = new BravoAlgorithmIdentifier(BravoOidBase.PbeShaAnd3Key3DesCbc, BravoUtil.GenerateRandomBytes(20), 1024);
            }

            // Decrypting later needs the same password, algorithm parameters and wrongPkcs12Zero
            // flag used here.
            var cyphered = BravoMacOperations.EncodeContent(password, privateKey,algorithmIdentifier, wrongPkcs12Zero);

            // EncryptedPrivateKeyInfo pairs the algorithm parameters with the ciphertext, and the
            // pair becomes the value of a shrouded-key-bag SafeBag.
            var encryptedPrivateKeyInfo = new EncryptedPrivateKeyInfo(algorithmIdentifier.AlgorithmIdentifier, cyphered);

            _safeBag = new SafeBag(BravoOidBase.Pkcs8ShroudedKeyBag.Oid, encryptedPrivateKeyInfo.ToAsn1Object());
        }

      
  

        /// <summary>
        /// Decrypts the pkcs8 and returns private key bytes of a RSA pkcs8 key bag
        /// </summary>
        /// <param name="password">password to decrypt the private key</param>
        /// <param name="wrongPkcs12Zero">wrongPkcs12Zero</param>
        public AsymmetricKeyParameter DecodeRsaPrivateKey(string password, bool wrongPkcs12Zero = false)
        {
            // Rebuilds the PBE parameters from the salt and iteration count stored in the parsed
            // bag.
            var algorithmParams = PbeUtilities.GenerateAlgorithmParameters(Algorithm.Algorithm.Id, 
                                                                           Algorithm.Salt, 
                                                                           Algorithm.IterationCount);
            var cipherParams = PbeUtilities.GenerateCipherParameters(Algorithm.Algorithm.Id, 
                                                                     password.ToCharArray(),                                                     
                                                                     wrongPkcs12Zero,
                                                                     algorithmParams);

            // If the engine created for the algorithm OID is not a buffered cipher, the method
            // returns null.
            var cipher = (PbeUtilities.CreateEngine(Algorithm.Algorithm.Id) as IBufferedCipher);
            if (cipher != null)
            {
                // false puts the cipher in decrypt mode.
                cipher.Init(false, cipherParams);

                // A wrong password can surface as an exception here or as bytes that do not parse
                // as a key.
                var key = cipher.DoFinal(PrivateKeyData);
                // Returns whatever key type the decrypted bytes hold, with no RSA check.
                return PrivateKeyFactory.CreateKey(key);
             
            }
            return null;
        }

        /// <summary>
        /// Decrypts the pkcs8 and returns private key bytes of a DSA pkcs8 key bag
        /// </summary>
        /// <param name="password">password to decrypt the private key</param>
        /// <param name="wrongPkcs12Zero">wrongPkcs12Zero</param>
        public DSACryptoServiceProvider DecodeDsaPrivateKey(string password, bool wrongPkcs12Zero = false)
        {
            // The cipher setup is the same as in DecodeRsaPrivateKey.
            var algorithmParams = PbeUtilities.GenerateAlgorithmParameters(Algorithm.Algorithm.Id, 
                                                                           Algorithm.Salt,
                                                                           Algorithm.IterationCount);
            var cipherParams = PbeUtilities.GenerateCipherParameters(Algorithm.Algorithm.Id, 
                                                                     password.ToCharArray(),
                                                                     wrongPkcs12Zero, 
                                                                     algorithmParams);

            var cipher = (PbeUtilities.CreateEngine(Algorithm.Algorithm.Id) as IBufferedCipher);
            if (cipher != null)
            {
                cipher.Init(false, cipherParams);
                var privateKeyP = PrivateKeyFactory.CreateKey(cipher.DoFinal(PrivateKeyData));

                // for DSA 
                var dsaKey = privateKeyP as DsaPrivateKeyParameters;
                // Keys that are not DSA fall through and return null.
                if (dsaKey != null)
                {
                    var p = dsaKey.Parameters;

                    // Starting from the default value leaves Counter and Seed empty when the key
                    // has no validation parameters.
                    DSAParameters dsaParams = default(DSAParameters);
                    // ToByteArrayUnsigned drops the sign byte, giving the plain big-endian
                    // magnitudes used for DSAParameters.
                    dsaParams.G = p.G.ToByteArrayUnsigned();
                    dsaParams.P = p.P.ToByteArrayUnsigned();
                    dsaParams.Q = p.Q.ToByteArrayUnsigned();
                    dsaParams.X = dsaKey.X.ToByteArrayUnsigned();
                    // BouncyCastle's DSA private parameters carry no public value, so Y is
                    // computed as G to the power X mod P. For example, G=2, X=3 and P=11 give Y=8.
                    dsaParams.Y = p.G.ModPow(dsaKey.X, p.P).ToByteArrayUnsigned();
                    // The seed and counter are copied only when the domain parameters include
                    // validation data.
                    if (p.ValidationParameters != null)
                    {
                        dsaParams.Counter = p.ValidationParameters.Counter;
                        dsaParams.Seed = p.ValidationParameters.GetSeed();
                    }

                    var dsaCsp = new DSACryptoServiceProvider();
                    dsaCsp.ImportParameters(dsaParams);

                    return dsaCsp;
                }
            }
            return null;
        }
    }
}
