using Pelranex.ICPBravo.cert.extensions;
using Pelranex.ICPBravo.cert.structure;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.security;
using Pelranex.ICPBravo.util;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Pelranex.ICPBravo.cert
{
    /**
     * This class generates V3 x509certificates to be used as bravo certificates.
     */

    public class BravoCertificateGenV3 : X509V3CertificateGenerator
    {
        /// <summary>
        /// Null means no issuer has been given, so setting Subject also writes the subject as
        /// issuer DN and the result is self-signed.
        /// </summary>
        private BravoCertificate _issuer = null;

        /**
         * Sets the issuer DN. If the issuer is not defined, the self-signed certificate is impossible to generate
         *
         * @param issuer The issuer certificate.
         */
        public BravoCertificate Issuer
        {
            set
            {
                // Set Issuer before Subject when the certificate is not self-signed. The Subject
                // setter overwrites the issuer DN with the subject only while this field is null.
                // Assigning null leaves the last issuer DN in place, but a later Subject
                // assignment will then replace it.
                _issuer = value;
                if (_issuer != null)
                {
                    // The issuer DN comes from the issuer certificate's subject, so the two names
                    // line up in a chain.
                    SetIssuerDN(_issuer.SubjectDn.Name(false));
                }
            }

        }

        /**
         * Sets the subject DN. If the issuer DN is not already defined, self-signed certificates are created
         *
         * @param subject The certificate subject.
         */
        public X509Name Subject
        {
            set
            {
                SetSubjectDN(value);
                // Self-signed fallback: while no issuer is set, the issuer DN equals the subject
                // DN. A later Issuer assignment replaces it.
                if (_issuer == null)
                {
                    SetIssuerDN(value);
                }
            }
        }
        /**
         * Sets the serial number...
         *
         * @param serialNumber The serial number in bytes.
         */
        public void SetSerialNumber(byte[] serialNumber)
        {
            // Sign 1 reads the bytes as an unsigned big-endian magnitude, so {0x80} gives serial
            // 128, not -128.
            SetSerialNumber(new Org.BouncyCastle.Math.BigInteger(1, serialNumber));
        }

        public void SetSubject(BravoName name, bool reverse)
        {
            SetSubject(name.RelativeDistinguishedName.ToDnString(reverse));
        }

        public void SetSubject(String commonName, String organizationUnityName, String organizationName, String countryName)
        {
            // Values are inserted unescaped, so a comma, plus or equals sign inside one splits or
            // alters the parsed DN components.
            String subject = String.Format("CN={0}, OU={1}, O={2}, C={3}",
                commonName, organizationUnityName, organizationName, countryName);
            SetSubject(subject);
        }

        public void SetSubject(String value)
        {
            // The true flag reverses the parsed order, so "CN=a, OU=b, O=c, C=d" is encoded with C
            // first and CN last.
            Subject = new X509Name(true, value);
        }

        /**
         * Sets the serial number...
         *
         * @param serialNumber The serial number in bytes.
         */
        public byte[] SerialNumber
        {
            set
            {
                // Same unsigned reading as SetSerialNumber(byte[]).
                SetSerialNumber(new Org.BouncyCastle.Math.BigInteger(1, value));
            }
        }

        /**
         * Sets the signature algorithm...
         *
         * @param signatureAlg The signature algorithm description.
         */
        public BravoOid SignatureAlgorithm
        {
            set
            {
                SetSignatureAlgorithm(value.Info);
            }
        }

        /**
         * Sets the not before...
         *
         * @param notBefore The not before date.
         */
        public DateTimeOffset NotBefore
        {
            set
            {
                // Converted to UTC; for example, 10:00 at +02:00 is stored as 08:00.
                SetNotBefore(value.UtcDateTime);
            }
        }

        /**
         * Sets the not after...
         *
         * @param notAfter The not after date.
         */
        public DateTimeOffset NotAfter
        {
            set
            {
                // Same UTC conversion as NotBefore.
                SetNotAfter(value.UtcDateTime);
            }
        }

        public void SetSubjectPublicKeyInfo(RSACryptoServiceProvider rsaCsp)
        {
            // Only the public part of the RSA key is embedded in the certificate.
            RsaKeyParameters keyPar = BravoPrivateKeyFactory.ToRsaKeyParameters(rsaCsp);
            SetSubjectPublicKeyInfo(keyPar);
        }

        public void SetSubjectPublicKeyInfo(SubjectPublicKeyInfo subjectPublicKeyInfo)
        {
            AsymmetricKeyParameter keyPar = PublicKeyFactory.CreateKey(subjectPublicKeyInfo);
            SetPublicKey(keyPar);
        }

        public void SetSubjectPublicKeyInfo(AsymmetricKeyParameter publicKey)
        {
            SetPublicKey(publicKey);
        }

        public void SetSubjectPublicKeyInfo(byte[] key)
        {
            // The bytes must be a DER-encoded SubjectPublicKeyInfo, not a bare RSA key.
            AsymmetricKeyParameter keyPar = PublicKeyFactory.CreateKey(key);
            SetPublicKey(keyPar);
        }

        public BravoCertificate GenerateCertificate(object privateKey)
        {
            // Accepts either key form. Any other type, or null, yields null rather than an
            // exception.
            if (privateKey is AsymmetricKeyParameter)
            {
                return GenerateCertificate((AsymmetricKeyParameter)privateKey);
            }
            return privateKey is AsymmetricAlgorithm ? GenerateCertificate((AsymmetricAlgorithm)privateKey) : null;
        }

        public BravoCertificate GenerateCertificate(AsymmetricAlgorithm asymmetricAlgorithm)
        {
            // Only RSACryptoServiceProvider is converted; any other AsymmetricAlgorithm subclass
            // returns null.
            if (asymmetricAlgorithm is RSACryptoServiceProvider)
            {
                // The private CRT parameters are needed because this key signs the certificate.
                RsaPrivateCrtKeyParameters keyParameters = BravoPrivateKeyFactory.ToRsaPrivateCrtKeyParameters((RSACryptoServiceProvider)asymmetricAlgorithm);
                return GenerateCertificate(keyParameters);
            }
            return null;
        }

        public BravoCertificate GenerateCertificate(AsymmetricKeyParameter asymmetricKeyParameter)
        {
            // Signs with the algorithm given through SignatureAlgorithm, so that, the DNs, serial,
            // validity dates and public key must be set before this call. The DER output is parsed
            // back into a BravoCertificate.
            return new BravoCertificate(Generate(asymmetricKeyParameter).GetEncoded());
        }

        /**
         * Adds the Authority Key Identifier using the rsaCSP as base to create the key.
         *
         * @param rsacsp The RSA key used to create the Authority Key Identifier.
         */
        public void AddAuthorityKeyIdentifier(RSACryptoServiceProvider rsacsp)
        {
            // Pass the signing authority's key here; for a self-signed certificate, that is the
            // subject's own key.
            BravoAuthorityKeyIdentifier bravoAuthorityKeyIdentifier = new BravoAuthorityKeyIdentifier(rsacsp);
            AddAuthorityKeyIdentifier(bravoAuthorityKeyIdentifier);
        }

        public void AddAuthorityKeyIdentifier(BravoCertificate certificate)
        {
            // The given certificate is the issuer's, and its public key becomes the authority key
            // identifier.
            AddAuthorityKeyIdentifier(certificate.PublicKeyInfo());
        }

        public void AddAuthorityKeyIdentifier(SubjectPublicKeyInfo subjectPublicKeyInfo)
        {
            BravoAuthorityKeyIdentifier bravoAuthorityKeyIdentifier = new BravoAuthorityKeyIdentifier(subjectPublicKeyInfo);
            AddAuthorityKeyIdentifier(bravoAuthorityKeyIdentifier);
        }

        /**
         * Finalizer for the Authority Key Identifier extension.
         *
         * @param bravoAuthorityKeyIdentifier The Authority Key Identifier extension.
         */
        public void AddAuthorityKeyIdentifier(BravoAuthorityKeyIdentifier bravoAuthorityKeyIdentifier)
        {
            // Each extension OID can be added only once per generator, so calling any Add method
            // twice for the same extension throws.
            AddExtension(BravoOidBase.AuthorityKeyIdentifier.Oid, false, bravoAuthorityKeyIdentifier.EncodedExtension);
        }

        /**
         * Adds the Subject Key Identifier using the public key of the given certificate.
         *
         * @param certificate The certificate whose public key is used.
         */
        public void AddSubjectKeyIdentifier(BravoCertificate certificate)
        {
            AddSubjectKeyIdentifier(certificate.PublicKeyInfo());
        }
        public void AddSubjectKeyIdentifier(RSACryptoServiceProvider rsacsp)
        {
            BravoSubjectKeyIdentifier bravoSubjectKeyIdentifier = new BravoSubjectKeyIdentifier(rsacsp);
            AddSubjectKeyIdentifier(bravoSubjectKeyIdentifier);
        }

        public void AddSubjectKeyIdentifier(AsymmetricKeyParameter publickey)
        {
            // Wrapped into a SubjectPublicKeyInfo first, so the identifier is derived the same way
            // as in the other overloads.
            SubjectPublicKeyInfo spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publickey);
            AddSubjectKeyIdentifier(spki);
        }

        public void AddSubjectKeyIdentifier(SubjectPublicKeyInfo subjectPublicKeyInfo)
        {
            BravoSubjectKeyIdentifier bravoSubjectKeyIdentifier = new BravoSubjectKeyIdentifier(subjectPublicKeyInfo);
            AddSubjectKeyIdentifier(bravoSubjectKeyIdentifier);
        }

        /**
         * Finalizer for the Subject Key Identifier extension.
         *
         * @param bravoSubjectKeyIdentifier The bravo certificate Subject Key Identifier extension.
         */
        public void AddSubjectKeyIdentifier(BravoSubjectKeyIdentifier bravoSubjectKeyIdentifier)
        {
            AddExtension(BravoOidBase.SubjectKeyIdentifier.Oid, false, bravoSubjectKeyIdentifier.EncodedExtension);
        }

        /**
         * Adds the basic constraints in the gerated certificate.
         *
         * @param isCa Whether the certificate belongs to a certification authority.
         */
        public void AddBasicConstraints(bool isCa)
        {
            BravoBasicConstraints bravoBasicConstraints = new BravoBasicConstraints(isCa);
            AddBasicConstraints(bravoBasicConstraints);
        }

        /**
         * Finalizer for the Basic Constraints extension.
         *
         * @param basicConstraints The Basic Constraints extension
         */
        public void AddBasicConstraints(BravoBasicConstraints basicConstraints)
        {
            // Marked critical only for a CA, so an end-entity basic constraints extension is
            // non-critical.
            AddExtension(BravoOidBase.BasicConstraints.Oid, basicConstraints.IsCa, basicConstraints.EncodedExtension);
        }

        /**
         * Adds the Key Usage extension in the generated certifcate.
         *
         * @param usages The usages of this key. For more info abou the KeyUsages see BravoKeyUsage class
         */
        public void AddKeyUsage(int usages)
        {
            BravoKeyUsage bravoKeyUsage = new BravoKeyUsage(usages);
            AddKeyUsage(bravoKeyUsage);
        }

        /**
         * Finalizer for the Key Usage extension.
         *
         * @param keyUsage The key usage extension.
         */
        public void AddKeyUsage(BravoKeyUsage keyUsage)
        {
            // Key usage is always marked critical, so a verifier that does not understand it must
            // reject the certificate.
            AddExtension(BravoOidBase.KeyUsage.Oid, true, keyUsage.EncodedExtension);
        }

        /**
         * Creates and adds the Certificate Policies extension to the certificate.
         *
         * @param policyInformationList The List of policies to be added.
         */
        public void AddCertificatePolicies(List<BravoPolicyInformation> policyInformationList)
        {
            BravoCertificatePolicies bravoCertificatePolicies = new BravoCertificatePolicies(policyInformationList);
            AddCertificatePolicies(bravoCertificatePolicies);
        }

        /**
         * Finalizer for the Key Certificate Policies extension.
         *
         * @param certificatePolicies The Certificate Policies extension.
         */
        public void AddCertificatePolicies(BravoCertificatePolicies certificatePolicies)
        {
            AddExtension(BravoOidBase.CertificatePolicies.Oid, false, certificatePolicies.EncodedExtension());
        }
        /**
         * Creates and adds the Subject Alt Name extension to the certificate.
         *
         * @param generalNames The Subject Alt Name extension.
         */
        public void AddSubjectAlternativeName(BravoGeneralNames generalNames)
        {
            BravoAlternativeName subjectAltName = new BravoAlternativeName(generalNames);
            AddSubjectAlternativeName(subjectAltName);
        }

        /**
         * Finalizer for the Key Subject Alt Name extension.
         *
         * @param subjectAltName The Subject Alt Name extension.
         */
        public void AddSubjectAlternativeName(BravoAlternativeName subjectAltName)
        {
            AddExtension(BravoOidBase.SubjectAltName.Oid, false, subjectAltName.EncodedExtension);
        }

        /**
         * Creates and adds the Issuer Alt Name extension to the certificate.
         *
         * @param generalNames The Issuer Alt Name extension.
         */
        public void AddIssuerAlternativeName(BravoGeneralNames generalNames)
        {
            BravoAlternativeName issuerAltName = new BravoAlternativeName(generalNames);
            AddIssuerAlternativeName(issuerAltName);
        }

        /**
         * Finalizer for the Issuer Alt Name extension.
         *
         * @param issuerAltName The Issuer Alt Name extension.
         */
        public void AddIssuerAlternativeName(BravoAlternativeName issuerAltName)
        {
            // Subject and issuer alternative names share BravoAlternativeName; only the OID passed
            // to AddExtension differs.
            AddExtension(BravoOidBase.IssuerAltName.Oid, false, issuerAltName.EncodedExtension);
        }

        /**
         * Creates and adds the Name Constraints extension to the certificate.
         *
         * @param permittedSubtrees The permitted subtrees.
         * @param excludedSubtrees The excluded subtrees.
         */
        public void AddNameConstraints(BravoGeneralSubtrees permittedSubtrees = null, BravoGeneralSubtrees excludedSubtrees = null)
        {
            BravoNameConstraints nameConstraints = new BravoNameConstraints(permittedSubtrees, excludedSubtrees);
            AddNameConstraints(nameConstraints);
        }

        /**
         * Finalizer for the Name Constraints extension.
         *
         * @param nameConstraints The Name Constraints extension.
         */
        public void AddNameConstraints(BravoNameConstraints nameConstraints)
        {
            AddExtension(BravoOidBase.NameConstraints.Oid, false, nameConstraints.EncodedExtension);
        }

        /**
         * Creates and adds the Policy Constraints extension to the certificate.
         *
         * @param requireExplicitPolicy The value of the requireExplicitPolicy.
         * @param inhibitPolicyMapping The value of the inhibitPolicyMapping.
         */
        public void AddPolicyConstraints(int? requireExplicitPolicy = null, int? inhibitPolicyMapping = null)
        {
            BravoPolicyConstraints policyConstraints = new BravoPolicyConstraints(requireExplicitPolicy, inhibitPolicyMapping);
            AddPolicyConstraints(policyConstraints);
        }

        /**
         * Finalizer for the Policy Constraints extension.
         *
         * @param policyConstraints The Policy Constraints extension.
         */
        public void AddPolicyConstraints(BravoPolicyConstraints policyConstraints)
        {
            AddExtension(BravoOidBase.PolicyConstraints.Oid, false, policyConstraints.EncodedExtension);
        }

        /**
         * Creates and adds the Ext Key Usage extension to the certificate.
         *
         * @param bravoOids The List of oids with the Extended Key Usages.
         */
        public void AddExtendedKeyUsage(List<BravoOid> bravoOids)
        {
            BravoExtKeyUsage extendedKeyUsage = new BravoExtKeyUsage(bravoOids);
            AddExtendedKeyUsage(extendedKeyUsage);
        }

        /**
         * Finalizer for the  Ext Key Usage extension.
         *
         * @param extendedKeyUsage The Ext Key Usage extension.
         */
        public void AddExtendedKeyUsage(BravoExtKeyUsage extendedKeyUsage)
        {
            AddExtension(BravoOidBase.ExtKeyUsage.Oid, false, extendedKeyUsage.EncodedExtension);
        }

        /**
         * Creates and adds the CRL Distribution Point extension to the certificate.
         *
         * @param distPoints The List of CRL distribution points.
         */
        public void AddCRLDistributionPoints(List<BravoDistributionPoint> distPoints)
        {
            BravoCrlDistributionPoints crlDistPoints = new BravoCrlDistributionPoints(distPoints);
            AddCRLDistributionPoints(crlDistPoints);
        }

        /**
         * Finalizer for the CRLD Distribution extension.
         *
         * @param crlDistPoints The CRL Distribution extension.
         */
        public void AddCRLDistributionPoints(BravoCrlDistributionPoints crlDistPoints)
        {
            AddExtension(BravoOidBase.CrlDistributionPoints.Oid, false, crlDistPoints.EncodedExtension);
        }

        public void AddInhibitAnyPolicy(int value)
        {
            BravoInhibitAnyPolicy inhibit = new BravoInhibitAnyPolicy(value);
            AddInhibitAnyPolicy(inhibit);
        }

        public void AddInhibitAnyPolicy(Org.BouncyCastle.Math.BigInteger value)
        {
            BravoInhibitAnyPolicy inhibit = new BravoInhibitAnyPolicy(value);
            AddInhibitAnyPolicy(inhibit);
        }

        /**
         * Finalizer for the Inhibit Any Policy extension.
         *
         * @param bravoInhibitAnyPolicy The Inhibit Any Policy extension.
         */
        public void AddInhibitAnyPolicy(BravoInhibitAnyPolicy bravoInhibitAnyPolicy)
        {
            // Always marked critical, unlike most other extensions added here.
            AddExtension(BravoOidBase.InhibitAnyPolicy.Oid, true, bravoInhibitAnyPolicy.EncodedExtension);
        }

        /**
         * Creates and adds the Freshest CRL extension to the certificate.
         *
         * @param distPoints The List of CRL distribution points.
         */
        public void AddFreshestCRL(List<BravoDistributionPoint> distPoints)
        {
            BravoCrlDistributionPoints bravoCrlDistributionPoints = new BravoCrlDistributionPoints(distPoints);
            AddFreshestCRL(bravoCrlDistributionPoints);
        }

        /**
         * Finalizer for the Freshest CRL extension.
         *
         * @param bravoCrlDistributionPoints The Freshest extension.
         */
        public void AddFreshestCRL(BravoCrlDistributionPoints bravoCrlDistributionPoints)
        {
            // Freshest CRL reuses the CRL distribution points structure; only the OID differs from
            // AddCRLDistributionPoints.
            AddExtension(BravoOidBase.FreshestCrl.Oid, false, bravoCrlDistributionPoints.EncodedExtension);
        }
    }
}
