using System;
using System.Collections.Generic;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;


// ReSharper disable once CheckNamespace

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.pades.pades_Policies
{
    partial class PadesADRT : ICPBrasilPadesPolicy
    {
        #region Fields

        /// <summary>
        /// Each setter below overwrites the stored attribute. The Gen methods decide what is
        /// actually added to the signature.
        /// </summary>
        SignerLocationAttribute _signerLocationAttribute;
        CertificateValuesAttribute _certificateValuesAttribute;
        SigningTimeAttribute _signingTimeAttribute;

        #endregion

        #region Unsigned Attributes

        /// <summary>
        ///     Configura la marca de tiempo de la firma. Marca que debe se rtn UTC. Este atributo es opcional.
        /// </summary>
        public void SetSigningTime(DateTimeOffset signingTime)
        {
            _signingTimeAttribute = new SigningTimeAttribute(signingTime);
        }

        /// <summary>
        ///     Configura la marca de tiempo actual de la computadora. Marca que debe se rtn UTC. Este atributo es opcional.
        /// </summary>
        public void SetSigningTimeNow()
        {
            // Uses the machine clock at the moment of the call, with the local UTC offset.
            _signingTimeAttribute = new SigningTimeAttribute(DateTimeOffset.Now);
        }

        /// <summary>
        ///     Configura los datos de la localización física del signatorio.
        ///     Los datos son almacenados en formato DirectoryString.  Este atributo es opcional.
        /// </summary>
        /// <param name="countryName">(C) - País</param>
        /// <param name="localityName">(L) - Localidad o ciudad</param>
        /// <param name="postalAddress">
        ///     (POSTALADDRESS) datos de postaladdress, se guarda como dirección el primer parametro del
        ///     postaladdress, y como código postal el segungo parámetro de postalAddress
        /// </param>
        public void SetSignerLocation(string countryName = "",
            string localityName = "", List <string> postalAddress = null)
        {
            // All parameters have defaults, so callers may supply only the location parts they
            // know; postalAddress may be null.
            _signerLocationAttribute = new SignerLocationAttribute(countryName, localityName, postalAddress);
        }

        /// <summary>
        ///     Configura los valores de los certificados utilizados en la firma. Se debería usar el método anterior
        ///     para indicar el certificado de firma y por ultimo incluir el certificado raíz.
        /// </summary>
        /// <param name="certs">Lista de certificados a incluir con la firma en este atributo.</param>
        public void SetCertificateValues(List<BravoCertificate> certs)
        {
            // Kept until GenUnsignedAttributes runs, which adds it only for the Signature purpose.
            _certificateValuesAttribute = new CertificateValuesAttribute(certs);
        }

        #endregion

        #region Signed and Unsigned Atributes

        /// <summary>
        /// Adds the signed attributes for the current Purpose, then returns their encoding.
        /// CounterSignature and any other purpose add nothing.
        /// </summary>
        public override byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate)
        {
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    SignedAttributes.Add(new ContentType());
                    // The content digest uses the caller's algorithm, which must be the same one
                    // used for the signer's digest, or CMS validation of the message digest fails.
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    SignedAttributes.Add(GenProperSigningCertificate(certificate));
                    // The policy hash is decoded from base64 here, so an invalid HashB64 throws
                    // FormatException only when a signature is produced.
                    SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg,
                        Convert.FromBase64String(HashB64), Url));
                    break;
                // A timestamp signature omits the policy identifier, as GetMustSigned expects for
                // this purpose.
                case SignaturePurpose.SignatureTimeStamp:
                    SignedAttributes.Add(new ContentType());
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    SignedAttributes.Add(GenProperSigningCertificate(certificate));
                    break;
            }

            return GetEncodedSignedAttributes();
        }

        /// <summary>
        /// Unsigned attributes are added only for a plain signature, and only certificate values
        /// when they were set. Otherwise the existing list is encoded as it is.
        /// </summary>
        public override byte[] GenUnsignedAttributes()
        {
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    // Check added unsigned attributes

                    if (_certificateValuesAttribute != null)
                    {
                        UnsignedAttributes.Add(_certificateValuesAttribute);
                    }
                    break;
                case SignaturePurpose.CounterSignature:
                    break;
            }

            return GetEncodedUnsignedAttributes();
        }

        #endregion

        #region Mandatory and Optional Sigend and Unsigned OID´s

        /// <summary>
        /// Signature names the V2 OID directly; SignatureTimeStamp goes through
        /// GetProperSigningCertificate. Both resolve to signing-certificate-v2 unless that method
        /// is overridden.
        /// </summary>
        public override List<BravoOid> GetMustSigned()
        {
            var mandatorySigned = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    mandatorySigned.Add(BravoOidBase.ContentType);
                    mandatorySigned.Add(BravoOidBase.MessageDigest);
                    mandatorySigned.Add(BravoOidBase.SigningCertificateV2);
                    mandatorySigned.Add(BravoOidBase.SignaturePolicyIdentifier);
                    break;
                case SignaturePurpose.SignatureTimeStamp:
                    mandatorySigned.Add(BravoOidBase.ContentType);
                    mandatorySigned.Add(BravoOidBase.MessageDigest);
                    mandatorySigned.Add(GetProperSigningCertificate());
                    break;
            }
            return mandatorySigned;
        }

        public override List<BravoOid> GetOptionalSigned()
        {
            var optionalSigned = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    optionalSigned.Add(BravoOidBase.SignerAttributes);
                    optionalSigned.Add(BravoOidBase.ContentTimeStamp);
                    break;
                case SignaturePurpose.CounterSignature:
                    break;
                case SignaturePurpose.SignatureTimeStamp:
                    break;
            }

            return optionalSigned;
        }

        /// <summary>
        /// Empty for every purpose: this policy requires no unsigned attribute.
        /// </summary>
        public override List<BravoOid> GetMustUnsigned()
        {
            var mandatoryUnsigned = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    break;
                case SignaturePurpose.CounterSignature:
                    break;
                case SignaturePurpose.SignatureTimeStamp:
                    break;
            }

            return mandatoryUnsigned;
        }

        public override List<BravoOid> GetOptionalUnsigned()
        {
            var optionalUnsigned = new List<BravoOid>();

            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    // The signature timestamp token is allowed but not required here; only a plain
                    // signature may carry it.
                    optionalUnsigned.Add(BravoOidBase.SignatureTimestampToken);
                    break;
                case SignaturePurpose.CounterSignature:
                    break;
                case SignaturePurpose.SignatureTimeStamp:
                    break;
            }

            return optionalUnsigned;
        }

        #endregion

        // DSS and VRI

        #region DSS, VRI and DocTimeStamp / must and optionals

        /// <summary>
        ///     Gets all mandatory DSS that PKCS7 must have.
        /// </summary>
        /// <returns>List with every DSS to add.</returns>
        public override List<DSS> GetMustDSS()
        {
            // A fresh list on every call, so a caller's changes never affect another caller.
            var must = new List<DSS>
                       {
                           DSS.Type
                       };
            return must;
        }

        /// <summary>
        ///     Gets all optional DSS that PKCS7 can have.
        /// </summary>
        /// <returns>List of every optional DSS.</returns>
        public override List<DSS> GetOptionalDSS()
        {
            // Only Type is mandatory; the VRI dictionary, certificates, revocation data and PBAD
            // artifacts are all optional.
            var optional = new List<DSS>
                           {
                               DSS.VRI, // We SHOULD add VRI dictionary of required revocation information for the signature.
                               DSS.Certs,
                               DSS.CRLs,
                               DSS.OCSPs,
                               DSS.PBAD_PolicyArtifacts,
                               DSS.PBAD_LpaArtifacts,
                               DSS.PBAD_LpaSignatures
                           };
            return optional;
        }

        /// <summary>
        ///     Gets all mandatory VRI that the last added DSS must have.
        /// </summary>
        /// <returns>List with every VRI to add.</returns>
        public override List<VRI> GetMustVRI()
        {
            // No VRI entry is mandatory; any VRI content comes from the optional list.
            var must = new List<VRI>();
            return must;
        }

        /// <summary>
        ///     Gets all optional VRI that the last added DSS can have.
        /// </summary>
        /// <returns>List with every VRI to add.</returns>
        public override List<VRI> GetOptionalVRI()
        {
            var optional = new List<VRI>
                           {
                               VRI.Type,
                               VRI.Cert,
                               VRI.OCSP,
                               VRI.CRL,
                               VRI.TU,
                               VRI.TS,
                               VRI.PBAD_PolicyArtifacts,
                               VRI.PBAD_LpaArtifacts,
                               VRI.PBAD_LpaSignatures
                           };
            return optional;
        }

        /// <summary>
        ///     Gets all mandatory DocTimeStamp that Catalog Dictionary must have, and they are in the latest signature.
        /// </summary>
        /// <returns>List with every DocTimeStamp to add.</returns>
        public override List<DocTimeStamp> GetMustDocTimeStamp()
        {
            // A document timestamp must carry Type, SubFilter and Contents; V alone is optional.
            var must = new List<DocTimeStamp>
                       {
                           DocTimeStamp.Type,
                           DocTimeStamp.SubFilter,
                           DocTimeStamp.Contents
                       };
            return must;
        }

        /// <summary>
        ///     Gets all optional DocTimeStamp that Catalog Dictionary can have, and they are in the latest signature.
        /// </summary>
        /// <returns>List with every DocTimeStamp to add.</returns>
        public override List<DocTimeStamp> GetOptionalDocTimeStamp()
        {
            var optional = new List<DocTimeStamp>
                           {
                               DocTimeStamp.V
                           };
            return optional;
        }

        #endregion
    }
}
