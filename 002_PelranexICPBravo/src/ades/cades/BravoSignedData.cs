/*
 * Builds and reads CMS SignedData packages. Reading starts at GetInstance, which parses a
 * ContentInfo and fills the version, digest algorithms, encapsulated content, certificates, CRLs
 * and signer infos. Validate then asks each signer info to check itself and merges their reports.
 * Writing goes the other way: callers set the content and the Attached flags, add signers, and
 * GenSignaturePackage wraps a new SignedData in a ContentInfo tagged with the CMS signed-data OID.
 * The ValidationReport property is rebuilt on each generation and holds the errors behind a null
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.crl;
using Pelranex.ICPBravo.repository;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.validation;


namespace Pelranex.ICPBravo.src.ades.cades
{
    public class BravoSignedData
    {
        /// <summary>
        /// Holds the errors from the latest GenSignaturePackage call; Validate builds and returns a
        /// separate report and does not change this one.
        /// </summary>
        public Pelranex.ICPBravo.util.validation.BravoValidationReport ValidationReport { get; private set; }

        private int _version;
        private List<BravoOid> _digestAlgorithms;
        /// <summary>
        /// Raw encapsulated bytes. When a package is parsed they come from the octet string of
        /// eContent, and null means the package carried no content.
        /// </summary>
        private byte[] _content; //ContentInfo
        /// <summary>
        /// Filled from the certificates set when parsing and handed to every decoded signer info.
        /// When AttachedCertChain is set, genCertificates replaces it with each signer's chain in
        /// turn.
        /// </summary>
        private BravoCertificateRepository _certificateChain;
        private List<BravoCrl> _crls;
        private List<BravoSignerInfo> _signerInfos;

        private BravoOid _contentType;
        /// <summary>
        /// Generation flags: Attached embeds _content, AttachedCertChain embeds each signer's full
        /// chain instead of only its own certificate, and AttachedCrls adds each signer's CRLs.
        /// </summary>
        public bool Attached;
        public bool AttachedCertChain;
        public bool AttachedCrls;

        static BravoSignedData()
        {
            // A static constructor runs once per application domain, so the license check happens
            // before the first instance or static call such as GetInstance.
            BravoLicense.Instance.LicenseCheck();
        }

        public void SetContent(string filepath)
        {
            byte[] content = File.ReadAllBytes(filepath);
            SetContent(content);
        }
            
        /// <summary>
        /// Keeps the caller's array as given. genSignerInfos passes this same array to every
        /// signer, so it is signed even when Attached is false and it is left out of the package.
        /// </summary>
        public void SetContent(byte[] content)
        {
            _content = content;
        }

        public void SetContentType(BravoOid oid)
        {
            _contentType = oid;
        }
           
        /// <summary>
        /// Starts with no signers, so GenSignaturePackage returns null until AddSigner has been
        /// called.
        /// </summary>
        public BravoSignedData()
        {
            _signerInfos = new List<BravoSignerInfo>();
            ValidationReport = new BravoValidationReport();
        }

        /// <summary>
        /// Each signer checks itself against the optional trusted chain and CRLs. With no signers,
        /// the fresh report comes back with nothing merged into it.
        /// </summary>
        public BravoValidationReport Validate(BravoCertificateRepository trustedChain = null, List<BravoCrl> crlChain = null, bool validateCertificate = true)
        {

            BravoValidationReport finalReport = new BravoValidationReport();

            foreach (var signer in _signerInfos)
            {
                var report = signer.Validate(trustedChain, crlChain, validateCertificate);
                finalReport.MergeWith(report);
            }

            return finalReport;
        }

        /// <summary>
        /// Parse errors from Bouncy Castle are not caught here; they surface as exceptions rather
        /// than as report entries.
        /// </summary>
        public static BravoSignedData GetInstance(byte[] bytes)
        {
            var signedData = new BravoSignedData();

            var contentInfo = signedData.decodeContentInfo(bytes);

            signedData.decodeSignedData(contentInfo);

            return signedData;
        }

        private ContentInfo decodeContentInfo(byte[] bytes)
        {
            return ContentInfo.GetInstance((new Asn1InputStream(bytes)).ReadObject());
        }

        private void decodeSignedData(ContentInfo contentInfo)
        {
            SignedData signedData = SignedData.GetInstance(contentInfo.Content);

            _version = signedData.Version.Value.IntValue;
            _digestAlgorithms = decodeDigestAlgorithm(signedData.DigestAlgorithms);
            _content = decodeContent(signedData.EncapContentInfo);
            _certificateChain = decodeCertificates(signedData.Certificates);
            _crls = decodeCrls(signedData.CRLs);
            // Signer infos are decoded last because each one receives the certificate repository
            // built on the line above.
            _signerInfos = decodeSignerInfos(signedData.SignerInfos, _certificateChain);
        }

        private byte[] decodeContent(ContentInfo contentInfo)
        {
            // A detached signature has no eContent, so null stands for that case.
            if (contentInfo.Content == null)
                return null;

            return Asn1OctetString.GetInstance(contentInfo.Content).GetOctets();
        }

        private List<BravoOid> decodeDigestAlgorithm(Asn1Set digestAlgorithmsSet)
        {
            List<BravoOid> digestAlgorithms = new List<BravoOid>();

            var enumeratorAlgorithms = digestAlgorithmsSet.GetEnumerator();
            while (enumeratorAlgorithms.MoveNext())
            {
                var algorithm = AlgorithmIdentifier.GetInstance(enumeratorAlgorithms.Current);
                // Only the algorithm OID is kept; any algorithm parameters are dropped.
                digestAlgorithms.Add(BravoOidBase.GetBravoOid(algorithm.ObjectID));
            }

            return digestAlgorithms;
        }

        private BravoCertificateRepository decodeCertificates(Asn1Set certificatesSet)
        {
            BravoCertificateRepository certificateChain = new BravoCertificateRepository();

            // The certificates field is optional in SignedData. When it is absent the method
            // returns an empty repository, not null.
            if (certificatesSet == null)
                return certificateChain;

            var enumeratorCerts = certificatesSet.GetEnumerator();
            while (enumeratorCerts.MoveNext())
            {

                // The cast accepts only entries that are plain sequences. Any other certificate
                // choice, such as a tagged entry, throws InvalidCastException.
                var certificate = new BravoCertificate((Asn1Sequence)enumeratorCerts.Current);
                certificateChain.AddCertificate(certificate);
            }

            return certificateChain;
        }

        private List<BravoCrl> decodeCrls(Asn1Set crlsSet)
        {
            List<BravoCrl> crls = new List<BravoCrl>();

            // CRLs are optional too, so an absent set gives an empty list.
            if (crlsSet == null)
                return crls;

            var enumeratorCrls = crlsSet.GetEnumerator();
            while (enumeratorCrls.MoveNext())
            {
                var crl = BravoCrl.GetInstance(CertificateList.GetInstance(enumeratorCrls.Current));
                crls.Add(crl);
            }

            return crls;
        }

        private List<BravoSignerInfo> decodeSignerInfos(Asn1Set signerInfosSet, BravoCertificateRepository certificateChain)
        {
            List<BravoSignerInfo> signerInfos = new List<BravoSignerInfo>();

            var enumeratorSignerInfos = signerInfosSet.GetEnumerator();
            while (enumeratorSignerInfos.MoveNext())
            {
                var signerInfo = BravoSignerInfo.GetInstance(SignerInfo.GetInstance(enumeratorSignerInfos.Current), certificateChain);
                signerInfos.Add(signerInfo);
            }

            return signerInfos;
        }

        #region Add Signer

        public void AddSigner(BravoSignerInfo signerInfo)
        {
            _signerInfos.Add(signerInfo);
        }


        public BravoSignerInfo AddSigner(BravoCertificate certificate, Policy policy = null)
        {
            // Uses CadesBES when no policy is given. The new signer info is returned so the caller
            // can keep configuring it before generating.
            var signerInfo = new BravoSignerInfo(certificate, policy != null?policy:new Pelranex.ICPBravo.ades.cades.policy.CadesBES());
            _signerInfos.Add(signerInfo);

            return signerInfo;
        }

        #endregion

        #region Generate packages

        /// <summary>
        /// Returns null when generation fails; ValidationReport then says why.
        /// </summary>
        public byte[] GenSignaturePackage()
        {
            SignedData signedData = genSignedData();
            if (signedData == null)
            {
                return null;
            }
            var ci = new ContentInfo(BravoOidBase.CmsSignedData.Oid, signedData);
            return ci.GetEncoded();
        }

        private SignedData genSignedData()
        {
            // Resetting the report on each call keeps errors from an earlier attempt out of this
            // one.
            ValidationReport = new BravoValidationReport();
            if (_signerInfos.Count == 0)
            {
                ValidationReport.AddError(new BravoValidationItem(ReportType.Certificate, Operation.ObjectNotFound, "Signer not found"));
                return null;
            }

            Asn1Set digestAlgorithms = genDigestAlgorithm();
            ContentInfo encapsulatedContent = genEncapsulatedContent();
            Asn1Set certificates = genCertificates();
            Asn1Set crls = genCrls();
            // genEncapsulatedContent may already have logged "Content not found". In that case
            // signing is skipped and the null set is never used.
            Asn1Set signerInfoSet = ValidationReport.IsValid ? genSignerInfos() : null;

            // genSignerInfos merges every signer's report, so a single failing signer makes the
            // whole package fail even if other signers succeeded.
            if(ValidationReport.IsValid == false)
            {
                ValidationReport.AddError(new BravoValidationItem(ReportType.Signature, Operation.Invalid, "Não foi possivel gerar um pacote de assinaturas valido"));
                return null;
            }

            return new SignedData(digestAlgorithms, encapsulatedContent,
                            certificates, crls, signerInfoSet);
        }

        private Asn1Set genDigestAlgorithm()
        {
            var vector = new Asn1EncodableVector();

            foreach(var signer in _signerInfos)
            {
                // Adds one entry per signer and removes no repeats, so two signers that use the
                // same digest give two identical AlgorithmIdentifiers.
                vector.Add(new AlgorithmIdentifier(signer.SelectDigestAlgorithm().Oid));
            }
            return new DerSet(vector);
        }

        private ContentInfo genEncapsulatedContent()
        {
            if (_contentType == null)
                _contentType = BravoOidBase.CmsData;

            if (Attached)
            {
                if (_content == null)
                {
                    ValidationReport.AddError(new BravoValidationItem(ReportType.Unknown, Operation.ObjectNotFound, "Content not found"));
                    return null;
                }

                return new ContentInfo(_contentType.Oid, new DerOctetString(_content));
            }
            else
            {
                // Detached mode writes a ContentInfo with no content, so eContent is left out of
                // the encoding.
                return new ContentInfo(_contentType.Oid, null);
            }

        }

        private Asn1Set genCertificates()
        {
            var vector = new Asn1EncodableVector();

            if (AttachedCertChain)
            {
                //Obter certificados de todos os assinantes com a respectiva corrente
                foreach (var signer in _signerInfos)
                {
                    // Each signer's chain replaces the field in turn. After the loop it holds the
                    // last signer's chain, and certificates shared by several signers are added
                    // more than once.
                    _certificateChain = signer.Signer.CertificateChainRepository();

                    foreach (var cert in _certificateChain.Certificates)
                    {
                        vector.Add(cert._x509CertStructure);
                    }
                }
            }
            else
            {
                //Apenas o certificado do assinante
                foreach (var signer in _signerInfos)
                {
                    // Without a chain, only each signer's own certificate goes into the set.
                    vector.Add(signer.Signer._x509CertStructure);
                }
            }

            return new Org.BouncyCastle.Asn1.DerSet(vector);
        }

        private Asn1Set genCrls()
        {
            // Returning null leaves the optional crls field out of the SignedData.
            if (!AttachedCrls)
                return null;

            var vector = new Asn1EncodableVector();

            List<BravoCrl> crls = new List<BravoCrl>();

            foreach (var signer in _signerInfos)
            {
                // CRLs are concatenated across signers, so a CRL shared by two signers appears
                // twice.
                crls.AddRange(signer.Signer.CrlChain());
            }

            foreach (var crl in crls)
            {
                vector.Add(crl.CrlStruct);
            }

            return new DerSet(vector);
        }

        private Asn1Set genSignerInfos()
        {
            var vector = new Asn1EncodableVector();

            foreach (var signer in _signerInfos)
            {
                // A SignerInfo goes into the set only if its own report is valid, but every report
                // is merged so failures still reach ValidationReport.
                SignerInfo si = signer.GenSignerInfo(_content, out BravoValidationReport report);
                if (report.IsValid)
                {
                    vector.Add(si);
                }
                this.ValidationReport.MergeWith(report);
                
            }
            return new DerSet(vector);
        }
        #endregion
    }
}
