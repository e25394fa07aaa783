using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Pelranex.ICPBravo.cert.extensions;
using System.IO;
using Org.BouncyCastle.Asn1;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.util.structure;
using Pelranex.ICPBravo.util.validation;

namespace Pelranex.ICPBravo.cert.crl
{
    /// <summary>
    /// Este objeto es el que utilizaremos para parsear la CRL devuelta por el servidor de revocaciones y poder
    /// Gestionar la revocación.
    /// </summary>
    public class BravoCrl
    {
        private CertificateList _crlStruct;
        private CrlEntry[] _crlEntries;

        private BravoAuthorityKeyIdentifier _bravoAuthorityKeyIdentifier;
        private BravoCrlNumber _bravoCrlNumber;

        public static BravoCrl GetInstance(Stream crlStream)
        {
            return GetInstance(new Asn1InputStream(crlStream));
        }

        public static BravoCrl GetInstance(string base64)
        {
            // Expects bare base64 text, so PEM header lines make decoding fail.
            return GetInstance(Convert.FromBase64String(base64));
        }

        public static BravoCrl GetInstance(byte[] crlBytes)
        {
            return GetInstance(new Asn1InputStream(crlBytes));
        }

        public static BravoCrl GetInstance(Asn1InputStream stream)
        {
            try
            {
                return GetInstance(CertificateList.GetInstance(stream.ReadObject()));
            }
            finally
            {
                // Closed even when reading or parsing throws. Only the first ASN.1 object in the
                // input is read.
                stream.Close();
            }
        }


        /// <summary>
        /// Convierte una CertificateList en una BravoCrl
        /// </summary>
        /// <param name="certificateList"></param>
        /// <returns></returns>
        public static BravoCrl GetInstance(CertificateList certificateList)
        {
            // The revoked entries are read once here, and IsRevoked scans this array.
            var bravoCrl = new BravoCrl {_crlStruct = certificateList, _crlEntries = certificateList.GetRevokedCertificates()};

            var extensionManager = BravoExtensionManager.GetInstance(certificateList.TbsCertList.Extensions);
            bravoCrl._bravoAuthorityKeyIdentifier = extensionManager.GetAuthorityKeyIdentifier();
            bravoCrl._bravoCrlNumber = extensionManager.GetCrlNumber();

            return bravoCrl;
        }

        /// <summary>
        /// Descarga, parsea y devuelve la primera CRL válida de todos los endpoints.
        /// </summary>
        /// <param name="distributionPoints">Endpoints</param>
        /// <param name="dateReference"></param>
        /// <param name="proxy">Opcional. Es el proxy que se usará para obtener las CRLs cuando estas se descarguen.</param>
        /// <param name="gateway">Opcional. Es la puerta de enlace que se usará para obtener las CRLs cuando estas se descarguen.</param>
        /// <returns></returns>
        public static BravoCrl GetCrlFromDownload(string[] distributionPoints, DateTimeOffset dateReference, BravoProxyConfig proxy = null, string gateway = null)
        {
            // Endpoints are tried in order, and the first CRL that parses and falls within its
            // ThisUpdate and NextUpdate window is returned. Its signature is not checked here;
            // CheckSignature does that.
            foreach (var crlUrl in distributionPoints)
            {
                var bravoWebUtil = new BravoWebUtil();
                try
                {
                    // Any download, parse or date failure is swallowed and the next endpoint is
                    // tried. Null is returned when none succeeds.
                    var bravoCrl = GetInstance(bravoWebUtil.LoadDataFromUrl(crlUrl, gateway, proxy));

                    if (bravoCrl.IsValid(dateReference).IsValid)
                    {
                        return bravoCrl;
                    }
                }
                catch
                {
                    //noop
                }
            }
            return null;
        }

        /// <summary>
        /// Comprobar que la CRL está sigada por el emisor correspondiente (la CA de revocación vinculada al certificado a revocar)
        /// </summary>
        /// <param name="issuerCertificate">Certificado de la CA de revocación del certificado que queremos revocar</param>
        /// <returns>Informe de validación de la firma</returns>
        public BravoValidationReport CheckSignature(BravoCertificate issuerCertificate)
        {
            // The signature covers the DER encoding of TbsCertList. It is verified with the
            // issuer's key and the algorithm mapped from the CRL's own signature OID.
            return issuerCertificate.Crypto.Verify(_crlStruct.TbsCertList.GetEncoded(), Signature, BravoOidBase.GetBravoOid(SigAlgOid));
        }

        /// <summary>
        /// Comprobar si la CRL es válida con la fecha actual
        /// </summary>
        /// <returns>Informe de validez de la CRL</returns>
        public BravoValidationReport IsValid()
        {
            return IsValid(DateTimeOffset.Now);
        }

        /// <summary>
        /// Comprobar si la CRL es válida en una fecha determinada
        /// </summary>
        /// <param name="dateReference"> Fecha de referencia para conocer si la CRL no ha caducado aún</param>
        /// <returns>Informe de validez</returns>
        public BravoValidationReport IsValid(DateTimeOffset dateReference)
        {
            var report = new BravoValidationReport();

            // DateTimeOffset comparison uses the UTC instant, so ToLocalTime does not change the
            // result. Expiry is inclusive: with NextUpdate at 12:00 and a reference of 12:00, the
            // CRL already counts as expired.
            if (dateReference.CompareTo(NextUpdate.ToLocalTime()) >= 0)
            {
                report.AddError(new BravoValidationItem(ReportType.Crl, Operation.Expired, "GetCrl expired"));
            }
            // ThisUpdate itself counts as valid; only a strictly earlier reference is not yet
            // valid. Both errors can appear in one report.
            if (dateReference.CompareTo(ThisUpdate.ToLocalTime()) < 0)
            {
                report.AddError(new BravoValidationItem(ReportType.Crl, Operation.NotYetValid, "crl not valid until"));
            }
            return report;
        }

        /// <summary>
        /// Comprobar si el certificado ha sido o no revocado en el momento actual
        /// </summary>
        /// <param name="certificate">Certificado a comprobar estado</param>
        /// <returns>Informe de revocación</returns>
        public BravoValidationReport IsRevoked(BravoCertificate certificate)
        {
            return IsRevoked(certificate, DateTimeOffset.Now);
        }

        /// <summary>
        /// Comprobar si el certificado fué revocado en el momento pasado por parámetro
        /// </summary>
        /// <param name="certificate">Certificado cuyo estado de revocación se quiere comprobar</param>
        /// <param name="date">Fecha por la que se quiere comprobar la revocación</param>
        /// <returns>Informe de revocación en la fecha dada</returns>
        public BravoValidationReport IsRevoked(BravoCertificate certificate, DateTimeOffset date)
        {
            var report = new BravoValidationReport();
            // Self-signed certificates are never reported as revoked.
            if (!certificate.IsAutoSign())
            {
                foreach (var crlEntry in _crlEntries)
                {
                    // Entries match on serial number alone, not on issuer. A revocation counts
                    // only for dates strictly after RevocationDate, and the first match ends the
                    // scan.
                    if (crlEntry.UserCertificate.Value.Equals(certificate.SeriaNumber) &&
                        date.CompareTo(crlEntry.RevocationDate.ToDateTime()) > 0)
                    {   //Está revocado
                        report.AddError(new BravoValidationItem(ReportType.Crl, Operation.Revoked, "Revoked!"));
                        return report;
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Estructura de la CRL.
        /// </summary>
        public CertificateList CrlStruct
        {
            get { return _crlStruct; }
        }

        /// <summary>
        ///  Devuelve la secuencia de la CRL.
        /// </summary>
        public byte[] Encoded
        {
            get
            {
                return _crlStruct.GetEncoded();
            }
        }

        /// <summary>
        /// Número de serie del certificado de la CA emisora
        /// </summary>
        public BigInteger CertificateSerialNumber
        {
            get { return _bravoAuthorityKeyIdentifier.CertificateSerialNumber; }
        }

        /// <summary>
        /// Identificador de la clave de la CA
        /// </summary>
        public byte[] AuthorityKeyIdentifier
        {
            get { return _bravoAuthorityKeyIdentifier.KeyIdentifier; }
        }

        /// <summary>
        /// Devuelve el número actual de la CRL(numeración incremtental de CRLs)
        /// </summary>
        public BigInteger CrlNumber
        {
            get { return _bravoCrlNumber.Number; }
        }

        /// <summary>
        /// Devuelve la versión de la CRL
        /// </summary>
        public int Version
        {
            get { return _crlStruct.Version; }
        }

        public BravoName IssuerDn
        {
            get { return new BravoName(_crlStruct.Issuer); }
        }

        /// <summary>
        /// Devuelve la fecha de la actualización actual de la CRL
        /// </summary>
        public DateTimeOffset ThisUpdate
        {
            get { return _crlStruct.ThisUpdate.ToDateTime(); }
        }

        /// <summary>
        /// Devuelve la fecha de la siguiente actualización planificada de la CRL
        /// </summary>
        public DateTimeOffset NextUpdate
        {
            get { return _crlStruct.NextUpdate.ToDateTime(); }
        }

        /// <summary>
        /// Devuelve la firma de la CRL.
        /// </summary>
        public byte[] Signature
        {
            get { return _crlStruct.Signature.GetBytes(); }
        }

        public string GetSigAlgInfo()
        {
            return BravoOidBase.GetBravoOid(SigAlgOid).Info;
        }

        public string SigAlgOid
        {
            get { return _crlStruct.SignatureAlgorithm.ObjectID.Id; }
        }

        public byte[] GetSigAlgParams()
        {
            if (_crlStruct.SignatureAlgorithm.Parameters != null)
            {
                // Present parameters are returned DER-encoded even when they are an ASN.1 NULL,
                // which gives the two bytes 05 00. Only absent parameters give null.
                return _crlStruct.SignatureAlgorithm.Parameters.ToAsn1Object().GetEncoded();
            }
            return null;
        }
    }
}
