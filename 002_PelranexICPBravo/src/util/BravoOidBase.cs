/*
 * Registers a fixed set of OIDs, each with a label, and resolves dotted strings to BravoOid
 * instances. Every public field is created by Add, which stores the same instance in a dictionary.
 * GetBravoOid therefore returns that shared object for a registered id and builds a fresh,
 * uncached one otherwise. Algorithm labels double as BouncyCastle names read by CryptoManager and
 * DigestManager; the other labels are descriptive. The type initializer fills the whole registry,
 * so it is complete before the first lookup returns.
 */
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;

namespace Pelranex.ICPBravo.util
{
    /// <summary>
    /// OIDs conhecidos pela biblioteca.
    /// </summary>
    public static class BravoOidBase
    {
        /// <summary>
        /// This must stay declared above every Add field. Static initializers run in textual order,
        /// so moving it below them would leave it null when the first Add executes, and the type
        /// initializer would fail. Only the type initializer writes to it; afterwards it is only
        /// read.
        /// </summary>
        private static readonly Dictionary<string, BravoOid> _known = new Dictionary<string, BravoOid>();

        /// <summary>
        /// Returns the instance it stores, so each field and its dictionary entry are the same
        /// object. If an id were added twice, the second call would overwrite the entry. The
        /// earlier field would then hold an instance GetBravoOid no longer returns, though Equals,
        /// which compares Id, would still match it.
        /// </summary>
        private static BravoOid Add(string id, string info)
        {
            var oid = new BravoOid(id, info);
            _known[id] = oid;
            return oid;
        }

        /// <summary>
        /// Retorna a instância conhecida do OID ou uma nova para OIDs desconhecidos.
        /// </summary>
        public static BravoOid GetBravoOid(string id)
        {
            // A null id throws from TryGetValue. A registered id returns the shared instance, so
            // reference comparison with the fields works here.
            if (_known.TryGetValue(id, out BravoOid oid))
            {
                return oid;
            }
            // An unregistered id is parsed first, which rejects a string that is not a valid
            // dotted OID. Its label is the BouncyCastle signer name, else the digest name, else
            // null. The new instance is not added to the registry, so repeated calls return
            // distinct but equal objects.
            var derOid = new DerObjectIdentifier(id);
            return new BravoOid(id, SignerUtilities.GetEncodingName(derOid) ?? DigestUtilities.GetAlgorithmName(derOid));
        }

        public static BravoOid GetBravoOid(DerObjectIdentifier oid)
        {
            // Delegates through the dotted string, so both overloads resolve the same way.
            return GetBravoOid(oid.Id);
        }

        #region Algoritmos
        /// <summary>
        /// Labels here are BouncyCastle algorithm names. DigestManager keeps the part of a
        /// signature label before WITH, so SHA256WITHRSA gives SHA256, and CryptoManager.Verify
        /// hands a signature label to SignerUtilities.GetSigner. Renaming one of these labels
        /// breaks those lookups.
        /// </summary>
        public static readonly BravoOid Sha1 = Add("1.3.14.3.2.26", "SHA-1");
        public static readonly BravoOid Sha256 = Add("2.16.840.1.101.3.4.2.1", "SHA-256");
        public static readonly BravoOid RsaWithSha1Encryption = Add("1.2.840.113549.1.1.5", "SHA1WITHRSA");
        public static readonly BravoOid RsaWithSha256Encryption = Add("1.2.840.113549.1.1.11", "SHA256WITHRSA");
        /// <summary>
        /// BravoMacOperations passes the PBE entries to PbeUtilities through their Oid, so their
        /// labels are not read there.
        /// </summary>
        public static readonly BravoOid PbeShaAnd3Key3DesCbc = Add("1.2.840.113549.1.12.1.3", "PBEWITHSHAAND3-KEYTRIPLEDES-CBC");
        public static readonly BravoOid PbeShaAnd40BitRc2Cbc = Add("1.2.840.113549.1.12.1.6", "PBEWITHSHAAND40BITRC2-CBC");
        #endregion

        #region Extensões
        /// <summary>
        /// Extension labels are descriptive only. ToString returns the Id, so a label appears only
        /// where Info is read explicitly.
        /// </summary>
        public static readonly BravoOid SubjectKeyIdentifier = Add("2.5.29.14", "SubjectKeyIdentifier");
        public static readonly BravoOid KeyUsage = Add("2.5.29.15", "KeyUsage");
        public static readonly BravoOid SubjectAltName = Add("2.5.29.17", "SubjectAltName");
        public static readonly BravoOid IssuerAltName = Add("2.5.29.18", "IssuerAltName");
        public static readonly BravoOid BasicConstraints = Add("2.5.29.19", "BasicConstraints");
        public static readonly BravoOid CrlNumber = Add("2.5.29.20", "CrlNumber");
        public static readonly BravoOid NameConstraints = Add("2.5.29.30", "NameConstraints");
        public static readonly BravoOid CrlDistributionPoints = Add("2.5.29.31", "CrlDistributionPoints");
        public static readonly BravoOid CertificatePolicies = Add("2.5.29.32", "CertificatePolicies");
        public static readonly BravoOid AuthorityKeyIdentifier = Add("2.5.29.35", "AuthorityKeyIdentifier");
        public static readonly BravoOid PolicyConstraints = Add("2.5.29.36", "PolicyConstraints");
        public static readonly BravoOid ExtKeyUsage = Add("2.5.29.37", "ExtKeyUsage");
        public static readonly BravoOid FreshestCrl = Add("2.5.29.46", "FreshestCrl");
        public static readonly BravoOid InhibitAnyPolicy = Add("2.5.29.54", "InhibitAnyPolicy");
        public static readonly BravoOid AuthorityInfoAccess = Add("1.3.6.1.5.5.7.1.1", "AuthorityInfoAccess");
        public static readonly BravoOid SigPolicyUri = Add("1.2.840.113549.1.9.16.5.1", "SigPolicyUri");
        #endregion

        #region Usos estendidos de chave
        /// <summary>
        /// These are extended key usage purposes, the values an ExtKeyUsage extension lists.
        /// </summary>
        public static readonly BravoOid ServerAuth = Add("1.3.6.1.5.5.7.3.1", "ServerAuth");
        public static readonly BravoOid ClientAuth = Add("1.3.6.1.5.5.7.3.2", "ClientAuth");
        public static readonly BravoOid CodeSigning = Add("1.3.6.1.5.5.7.3.3", "CodeSigning");
        public static readonly BravoOid EmailProtection = Add("1.3.6.1.5.5.7.3.4", "EmailProtection");
        public static readonly BravoOid TimeStamping = Add("1.3.6.1.5.5.7.3.8", "TimeStamping");
        public static readonly BravoOid OcspSigning = Add("1.3.6.1.5.5.7.3.9", "OcspSigning");
        #endregion

        #region Atributos de nome
        /// <summary>
        /// Attribute types used in distinguished names. Lookup is by the exact dotted string, so
        /// the grouping into regions has no effect on resolution.
        /// </summary>
        public static readonly BravoOid CommonName = Add("2.5.4.3", "CommonName");
        public static readonly BravoOid Surname = Add("2.5.4.4", "Surname");
        public static readonly BravoOid SerialNumber = Add("2.5.4.5", "SerialNumber");
        public static readonly BravoOid CountryName = Add("2.5.4.6", "CountryName");
        public static readonly BravoOid LocalityName = Add("2.5.4.7", "LocalityName");
        public static readonly BravoOid StateOrProvinceName = Add("2.5.4.8", "StateOrProvinceName");
        public static readonly BravoOid StreetAddress = Add("2.5.4.9", "StreetAddress");
        public static readonly BravoOid OrganizationName = Add("2.5.4.10", "OrganizationName");
        public static readonly BravoOid OrganizationUnitName = Add("2.5.4.11", "OrganizationUnitName");
        public static readonly BravoOid Title = Add("2.5.4.12", "Title");
        public static readonly BravoOid BusinessCategory = Add("2.5.4.15", "BusinessCategory");
        public static readonly BravoOid PostalAddress = Add("2.5.4.16", "PostalAddress");
        public static readonly BravoOid PostalCode = Add("2.5.4.17", "PostalCode");
        public static readonly BravoOid TelephoneNumber = Add("2.5.4.20", "TelephoneNumber");
        public static readonly BravoOid GivenName = Add("2.5.4.42", "GivenName");
        public static readonly BravoOid Initials = Add("2.5.4.43", "Initials");
        public static readonly BravoOid GenerationQualifier = Add("2.5.4.44", "GenerationQualifier");
        public static readonly BravoOid UniqueIdentifier = Add("2.5.4.45", "UniqueIdentifier");
        public static readonly BravoOid DnQualifier = Add("2.5.4.46", "DnQualifier");
        public static readonly BravoOid Pseudonym = Add("2.5.4.65", "Pseudonym");
        public static readonly BravoOid UserId = Add("0.9.2342.19200300.100.1.1", "UserId");
        public static readonly BravoOid DomainComponent = Add("0.9.2342.19200300.100.1.25", "DomainComponent");
        public static readonly BravoOid EmailAddress = Add("1.2.840.113549.1.9.1", "EmailAddress");
        public static readonly BravoOid UnstructuredName = Add("1.2.840.113549.1.9.2", "UnstructuredName");
        public static readonly BravoOid UnstructuredAddress = Add("1.2.840.113549.1.9.8", "UnstructuredAddress");
        public static readonly BravoOid DateOfBirth = Add("1.3.6.1.5.5.7.9.1", "DateOfBirth");
        public static readonly BravoOid PlaceOfBirth = Add("1.3.6.1.5.5.7.9.2", "PlaceOfBirth");
        public static readonly BravoOid Gender = Add("1.3.6.1.5.5.7.9.3", "Gender");
        public static readonly BravoOid CountryOfCitizenship = Add("1.3.6.1.5.5.7.9.4", "CountryOfCitizenship");
        public static readonly BravoOid CountryOfResidence = Add("1.3.6.1.5.5.7.9.5", "CountryOfResidence");
        public static readonly BravoOid NameAtBirth = Add("1.3.36.8.3.14", "NameAtBirth");
        #endregion

        #region PKCS#7, PKCS#9 e PKCS#12
        /// <summary>
        /// Content types and PKCS#9 and PKCS#12 attribute and bag types. Labels such as Data and
        /// SignedData are descriptive, not BouncyCastle names.
        /// </summary>
        public static readonly BravoOid CmsData = Add("1.2.840.113549.1.7.1", "Data");
        public static readonly BravoOid CmsSignedData = Add("1.2.840.113549.1.7.2", "SignedData");
        public static readonly BravoOid CmsEncryptedData = Add("1.2.840.113549.1.7.6", "EncryptedData");
        public static readonly BravoOid FriendlyName = Add("1.2.840.113549.1.9.20", "FriendlyName");
        public static readonly BravoOid X509Certificate = Add("1.2.840.113549.1.9.22.1", "X509Certificate");
        public static readonly BravoOid Pkcs8ShroudedKeyBag = Add("1.2.840.113549.1.12.10.1.2", "Pkcs8ShroudedKeyBag");
        public static readonly BravoOid CertBag = Add("1.2.840.113549.1.12.10.1.3", "CertBag");
        #endregion

        #region Atributos CAdES
        /// <summary>
        /// Signed and unsigned attribute types used by CAdES signatures.
        /// </summary>
        public static readonly BravoOid ContentType = Add("1.2.840.113549.1.9.3", "ContentType");
        public static readonly BravoOid MessageDigest = Add("1.2.840.113549.1.9.4", "MessageDigest");
        public static readonly BravoOid SigningTime = Add("1.2.840.113549.1.9.5", "SigningTime");
        public static readonly BravoOid CounterSignature = Add("1.2.840.113549.1.9.6", "CounterSignature");
        public static readonly BravoOid ContentHints = Add("1.2.840.113549.1.9.16.2.4", "ContentHints");
        public static readonly BravoOid SigningCertificate = Add("1.2.840.113549.1.9.16.2.12", "SigningCertificate");
        public static readonly BravoOid SignatureTimestampToken = Add("1.2.840.113549.1.9.16.2.14", "SignatureTimeStampToken");
        /// <summary>
        /// This is an alias, not a new registration. It is the same instance as
        /// SignatureTimestampToken, so both fields are reference-equal and the dictionary keeps one
        /// entry for that id.
        /// </summary>
        public static readonly BravoOid SignatureTimeStamp = SignatureTimestampToken;
        public static readonly BravoOid SignaturePolicyIdentifier = Add("1.2.840.113549.1.9.16.2.15", "SignaturePolicyIdentifier");
        public static readonly BravoOid SignerLocation = Add("1.2.840.113549.1.9.16.2.17", "SignerLocation");
        public static readonly BravoOid SignerAttributes = Add("1.2.840.113549.1.9.16.2.18", "SignerAttributes");
        public static readonly BravoOid ContentTimeStamp = Add("1.2.840.113549.1.9.16.2.20", "ContentTimeStamp");
        public static readonly BravoOid CompleteCertificateRefs = Add("1.2.840.113549.1.9.16.2.21", "CompleteCertificateRefs");
        public static readonly BravoOid CompleteRevocationRefs = Add("1.2.840.113549.1.9.16.2.22", "CompleteRevocationRefs");
        public static readonly BravoOid CertificateValues = Add("1.2.840.113549.1.9.16.2.23", "CertificateValues");
        public static readonly BravoOid RevocationValues = Add("1.2.840.113549.1.9.16.2.24", "RevocationValues");
        public static readonly BravoOid SigAndRefsTimeStamp = Add("1.2.840.113549.1.9.16.2.25", "SigAndRefsTimeStamp");
        public static readonly BravoOid AttributeCertificateRefs = Add("1.2.840.113549.1.9.16.2.44", "AttributeCertificateRefs");
        public static readonly BravoOid AttributeRevocationRefs = Add("1.2.840.113549.1.9.16.2.45", "AttributeRevocationRefs");
        public static readonly BravoOid SigningCertificateV2 = Add("1.2.840.113549.1.9.16.2.47", "SigningCertificateV2");
        /// <summary>
        /// The label reads ArchiveTimeStampV2 while the field is ArchiveTimeStamp, so code matching
        /// on Info must use the label text.
        /// </summary>
        public static readonly BravoOid ArchiveTimeStamp = Add("1.2.840.113549.1.9.16.2.48", "ArchiveTimeStampV2");
        /// <summary>
        /// The label, DocumentDescription, drops the CapiCom part of the field name.
        /// </summary>
        public static readonly BravoOid CapiComDocumentDescription = Add("1.3.6.1.4.1.311.88.2.2", "DocumentDescription");
        #endregion

        #region ICP-Brasil
        /// <summary>
        /// ICP-Brasil certificate type policies; their labels end in the same codes as the
        /// BrCertificateTypeEnum members other than Un. These labels contain spaces and hyphens, so
        /// they are not algorithm names and must not reach GetSigner or DigestManager.
        /// </summary>
        public static readonly BravoOid ICPBrA1 = Add("2.16.76.1.2.1", "ICP-Brasil A1");
        public static readonly BravoOid ICPBrA2 = Add("2.16.76.1.2.2", "ICP-Brasil A2");
        public static readonly BravoOid ICPBrA3 = Add("2.16.76.1.2.3", "ICP-Brasil A3");
        public static readonly BravoOid ICPBrA4 = Add("2.16.76.1.2.4", "ICP-Brasil A4");
        public static readonly BravoOid ICPBrS1 = Add("2.16.76.1.2.101", "ICP-Brasil S1");
        public static readonly BravoOid ICPBrS2 = Add("2.16.76.1.2.102", "ICP-Brasil S2");
        public static readonly BravoOid ICPBrS3 = Add("2.16.76.1.2.103", "ICP-Brasil S3");
        public static readonly BravoOid ICPBrS4 = Add("2.16.76.1.2.104", "ICP-Brasil S4");
        public static readonly BravoOid ICPBrT3 = Add("2.16.76.1.2.303", "ICP-Brasil T3");
        public static readonly BravoOid ICPBrT4 = Add("2.16.76.1.2.304", "ICP-Brasil T4");

        /// <summary>
        /// Signature policy OIDs form a tree in their dotted strings. Each policy extends
        /// ICPBrSigPolicy, and each version extends its policy or an earlier version; for example,
        /// CadesADRBv21 is CadesADRBv20 plus .1. Equals compares the whole Id, so a version never
        /// equals its parent, and grouping by policy takes a prefix test on Id.
        /// </summary>
        public static readonly BravoOid ICPBrSigPolicy = Add("2.16.76.1.7.1", "ICP-Brasil Signature Policy");
        public static readonly BravoOid CadesADRB = Add("2.16.76.1.7.1.1", "AD-RB");
        public static readonly BravoOid CadesADRBv10 = Add("2.16.76.1.7.1.1.1", "AD-RB v1.0");
        public static readonly BravoOid CadesADRBv11 = Add("2.16.76.1.7.1.1.1.1", "AD-RB v1.1");
        public static readonly BravoOid CadesADRBv20 = Add("2.16.76.1.7.1.1.2", "AD-RB v2.0");
        public static readonly BravoOid CadesADRBv21 = Add("2.16.76.1.7.1.1.2.1", "AD-RB v2.1");
        public static readonly BravoOid CadesADRBv22 = Add("2.16.76.1.7.1.1.2.2", "AD-RB v2.2");
        /// <summary>
        /// AD-RT follows the same numbering as AD-RB, with versions hanging under the policy's id.
        /// </summary>
        public static readonly BravoOid CadesADRT = Add("2.16.76.1.7.1.2", "AD-RT");
        public static readonly BravoOid CadesADRTv10 = Add("2.16.76.1.7.1.2.1", "AD-RT v1.0");
        public static readonly BravoOid CadesADRTv11 = Add("2.16.76.1.7.1.2.1.1", "AD-RT v1.1");
        public static readonly BravoOid CadesADRTv20 = Add("2.16.76.1.7.1.2.2", "AD-RT v2.0");
        public static readonly BravoOid CadesADRTv21 = Add("2.16.76.1.7.1.2.2.1", "AD-RT v2.1");
        public static readonly BravoOid CadesADRV = Add("2.16.76.1.7.1.3", "AD-RV");
        public static readonly BravoOid CadesADRVv10 = Add("2.16.76.1.7.1.3.1", "AD-RV v1.0");
        public static readonly BravoOid CadesADRVv11 = Add("2.16.76.1.7.1.3.1.1", "AD-RV v1.1");
        public static readonly BravoOid CadesADRVv20 = Add("2.16.76.1.7.1.3.2", "AD-RV v2.0");
        public static readonly BravoOid CadesADRVv21 = Add("2.16.76.1.7.1.3.2.1", "AD-RV v2.1");
        /// <summary>
        /// AD-RC uses the same pattern: v1.1 sits under v1.0 and v2.1 under v2.0.
        /// </summary>
        public static readonly BravoOid CadesADRC = Add("2.16.76.1.7.1.4", "AD-RC");
        public static readonly BravoOid CadesADRCv10 = Add("2.16.76.1.7.1.4.1", "AD-RC v1.0");
        public static readonly BravoOid CadesADRCv11 = Add("2.16.76.1.7.1.4.1.1", "AD-RC v1.1");
        public static readonly BravoOid CadesADRCv20 = Add("2.16.76.1.7.1.4.2", "AD-RC v2.0");
        public static readonly BravoOid CadesADRCv21 = Add("2.16.76.1.7.1.4.2.1", "AD-RC v2.1");
        public static readonly BravoOid CadesADRA = Add("2.16.76.1.7.1.5", "AD-RA");
        public static readonly BravoOid CadesADRAv10 = Add("2.16.76.1.7.1.5.1", "AD-RA v1.0");
        public static readonly BravoOid CadesADRAv11 = Add("2.16.76.1.7.1.5.1.1", "AD-RA v1.1");
        /// <summary>
        /// v1.1 and v1.2 are siblings under v1.0's id, just as v2.1 and v2.2 sit under v2.0's.
        /// </summary>
        public static readonly BravoOid CadesADRAv12 = Add("2.16.76.1.7.1.5.1.2", "AD-RA v1.2");
        public static readonly BravoOid CadesADRAv20 = Add("2.16.76.1.7.1.5.2", "AD-RA v2.0");
        public static readonly BravoOid CadesADRAv21 = Add("2.16.76.1.7.1.5.2.1", "AD-RA v2.1");
        public static readonly BravoOid CadesADRAv22 = Add("2.16.76.1.7.1.5.2.2", "AD-RA v2.2");
        #endregion
    }
}
