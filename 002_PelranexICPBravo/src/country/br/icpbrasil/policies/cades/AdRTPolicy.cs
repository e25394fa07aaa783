using System.Collections.Generic;
using System;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.ades;
using Pelranex.ICPBravo.ades.cades;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.cert;

namespace Pelranex.ICPBravo.country.br.icpbrasil.policies.cades
{
    /// <summary>
    /// Representa a política que usa o atributo completed-revocation-references original definido no clause 6.3.6 do ETSI TS 101 733 v1.8.3, 
    /// caso venha a ser usado atributos não assinados.
    /// </summary>
    /// <remarks>http://politicas.icpbrasil.gov.br/PA_AD_RT.der</remarks>
    public class AdRTPolicy : ICPBrasilPolicy
    {
        private SignerLocationAttribute _signerLocationAttribute;
        private SigningTimeAttribute _signingTimeAttribute;

        /// <summary>
        /// Decide qual versão da política escolher antes de iniciar uma assinatura usando-a.
        /// </summary>
        /// <param name="certificate">Certificado que vai ser usado para gerar a assinatura.</param>
        public static AdRTPolicy GetProperVersion(BravoCertificate certificate)
        {
            // The SHA-256 branch is tested first and needs at least 2048 bits. A SHA-256
            // certificate with a 1024-bit key matches neither branch and throws. Versions 1.1 and
            // 2.0 are never chosen here; they are reached only through RetrivePolicyByOid.
            if (certificate.SignatureAlgorithm == BravoOidBase.RsaWithSha256Encryption && certificate.KeyLenght >= 2048)
            {
                return new AdRTv21Policy();
            }
            if (certificate.SignatureAlgorithm == BravoOidBase.RsaWithSha1Encryption && certificate.KeyLenght >= 1024)
            {
                return new AdRTv10Policy();
            }

            // Any other signature algorithm, or a key shorter than its branch requires, ends here
            // rather than returning null.
            throw new NotSupportedException("Não há nenhuma versão da política AD-RT que pode ser usada com o certificado especificado.");
        }

        /// <summary>
        /// Retorna a lista de atributos obrigatórios que devem aparecer na assinatura primária.
        /// </summary>
        public override List<BravoOid> GetMustSigned()
        {
            var list = new List<BravoOid>();
            // A Purpose other than Signature or CounterSignature matches no case, so this and the
            // three list methods below return an empty list.
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    list.Add(BravoOidBase.ContentType);
                    list.Add(BravoOidBase.MessageDigest);
                    // This is a virtual call, so version subclasses that override
                    // GetProperSigningCertificate change this entry. GenSignedAttributes uses the
                    // matching GenProperSigningCertificate, which keeps the list and the output in
                    // step.
                    list.Add(GetProperSigningCertificate());
                    list.Add(BravoOidBase.SignaturePolicyIdentifier);
                    break;
                // Counter-signatures carry no content-type and always use the first
                // signing-certificate form, whatever a version overrides. GenSignedAttributes
                // follows the same rule.
                case SignaturePurpose.CounterSignature:
                    list.Add(BravoOidBase.MessageDigest);
                    list.Add(BravoOidBase.SigningCertificate);
                    list.Add(BravoOidBase.SignaturePolicyIdentifier);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Retorna a lista de atributos opcionais que devem aparecer na assinatura primária.
        /// </summary>
        public override List<BravoOid> GetOptionalSigned()
        {
            var list = new List<BravoOid>();
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    list.Add(BravoOidBase.SignerAttributes);
                    list.Add(BravoOidBase.SigningTime);
                    list.Add(BravoOidBase.SignerLocation);
                    list.Add(BravoOidBase.ContentTimeStamp);
                    break;
                case SignaturePurpose.CounterSignature:
                    list.Add(BravoOidBase.SignerAttributes);
                    list.Add(BravoOidBase.SigningTime);
                    list.Add(BravoOidBase.SignerLocation);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Retorna a lista de atributos obrigatórios que devem aparecer na assinatura secundária.
        /// </summary>
        public override List<BravoOid> GetMustUnsigned()
        {
            var list = new List<BravoOid>();
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    // The signature timestamp is the only mandatory unsigned attribute here. The
                    // reference and value attributes are listed only as optional.
                    list.Add(BravoOidBase.SignatureTimestampToken);
                    break;
                case SignaturePurpose.CounterSignature:
                    list.Add(BravoOidBase.SignatureTimestampToken);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Retorna a lista de atributos opcionais que devem aparecer na assinatura secundária.
        /// </summary>
        public override List<BravoOid> GetOptionalUnsigned()
        {
            var list = new List<BravoOid>();
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    list.Add(BravoOidBase.CounterSignature);
                    list.Add(BravoOidBase.CompleteCertificateRefs);
                    list.Add(BravoOidBase.CompleteRevocationRefs);
                    list.Add(BravoOidBase.AttributeCertificateRefs);
                    list.Add(BravoOidBase.AttributeRevocationRefs);
                    list.Add(BravoOidBase.SigAndRefsTimeStamp);
                    list.Add(BravoOidBase.CertificateValues);
                    list.Add(BravoOidBase.RevocationValues);
                    break;
                case SignaturePurpose.CounterSignature:
                    list.Add(BravoOidBase.CounterSignature);
                    list.Add(BravoOidBase.CompleteCertificateRefs);
                    list.Add(BravoOidBase.CompleteRevocationRefs);
                    list.Add(BravoOidBase.AttributeCertificateRefs);
                    list.Add(BravoOidBase.AttributeRevocationRefs);
                    list.Add(BravoOidBase.SigAndRefsTimeStamp);
                    list.Add(BravoOidBase.CertificateValues);
                    list.Add(BravoOidBase.RevocationValues);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Define a data/hora da assinatura, caso esteja sendo incluido o atributo signing-time.
        /// </summary>
        /// <param name="signingTime">Data/Hora informado pelo signatário de quando ele gerou a assinatura.</param>
        public void SetSigningTime(DateTimeOffset signingTime)
        {
            // This takes effect only if it is called before GenSignedAttributes, the one place in
            // this class that reads the field.
            _signingTimeAttribute = new SigningTimeAttribute(signingTime);
        }

        /// <summary>
        /// Define o signing-time para a hora atual no momento que a assinatura foi gerada, caso esteja sendo incluido o atributo signing-time.
        /// </summary>
        public void SetSigningTimeNow()
        {
            // The time is taken when this method runs, not when the attributes are generated. It
            // uses the local clock and the local offset.
            _signingTimeAttribute = new SigningTimeAttribute(DateTimeOffset.Now);
        }

        /// <summary>
        /// Define a localidade geográfica de onde a assinatura foi gerada, já que este atributo é opcional para esta política.
        /// </summary>
        /// <remarks>
        /// Caso nenhum dos parâmetros seja informado, o atributo não será usado.
        /// </remarks>
        /// <param name="countryName">País de onde a assinatura foi gerada.</param>
        /// <param name="localityName">Cidade de onde a assinatura foi gerada.</param>
        /// <param name="postalAddress">Endereço de onde a assinatura foi gerada.</param>
        public void SetSignerLocation(string countryName = "", string localityName = "", List<string> postalAddress = null)
        {
            // Any call, even one with all defaults, leaves the field non-null, so
            // GenSignedAttributes will then add a signer-location attribute.
            _signerLocationAttribute = new SignerLocationAttribute(countryName, localityName, postalAddress);
        }

        /// <summary>
        /// Gera os atributos <code>signed attributes</code> para assinaturas do tipo <code>CAdES-BES</code>.
        /// </summary>
        /// <param name="content">Conteúdo a ser assinado, usado para gerar o atributo <code>message-digest</code></param>
        /// <param name="algorithm">Algoritmo de hash, usado para gerar o atributo <code>message-digest</code></param>
        /// <param name="certificate">Certificado digital, usado para gerar o atributo <code>signing-certificate</code></param>
        public override byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate)
        {
            // Optional attributes appear only if their setters ran first. With an unknown Purpose
            // nothing is added, and the current encoding is returned.
            switch (Purpose)
            {
                case SignaturePurpose.Signature:
                    SignedAttributes.Add(new ContentType());
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    SignedAttributes.Add(GenProperSigningCertificate(certificate));
                    // HashB64 is decoded on every call, so a malformed string throws
                    // FormatException here.
                    SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg, Convert.FromBase64String(HashB64), Url));
                    // opcionais
                    if (_signingTimeAttribute != null)
                    {
                        SignedAttributes.Add(_signingTimeAttribute);
                    }
                    if (_signerLocationAttribute != null)
                    {
                        SignedAttributes.Add(_signerLocationAttribute);
                    }
                    break;
                case SignaturePurpose.CounterSignature:
                    SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
                    SignedAttributes.Add(new SigningCertificateAttribute(Certificate));
                    SignedAttributes.Add(new SignaturePolicyIdentifierAttribute(policyOid, HashAlg, Convert.FromBase64String(HashB64), Url));
                    // opcionais
                    if (_signingTimeAttribute != null)
                    {
                        SignedAttributes.Add(_signingTimeAttribute);
                    }
                    if (_signerLocationAttribute != null)
                    {
                        SignedAttributes.Add(_signerLocationAttribute);
                    }
                    break;
            }

            return GetEncodedSignedAttributes();
        }

        /// <summary>
        /// Gera os atributos <code>unsigned attributes</code> já adicionados à política.
        /// </summary>
        public override byte[] GenUnsignedAttributes()
        {
            return GetEncodedUnsignedAttributes();
        }

        /// <summary>
        /// O atributo signing-certificate da versão atual (v2.1): signing-certificate-v2.
        /// </summary>
        public override BravoOid GetProperSigningCertificate()
        {
            return BravoOidBase.SigningCertificateV2;
        }

        /// <summary>
        /// Gera o atributo signing-certificate-v2 do certificado.
        /// </summary>
        public override SignaturePolicyAttribute GenProperSigningCertificate(BravoCertificate certificate)
        {
            return new SigningCertificateV2Attribute(certificate);
        }

        /// <summary>
        /// Retorna a versão da política AD-RT que corresponde ao OID, ou null.
        /// </summary>
        public override Policy RetrivePolicyByOid(string policyOid)
        {
            // The comparison is exact, case-sensitive string equality, and a null policyOid throws
            // before any check. An OID from another policy family returns null, which callers must
            // handle.
            if (policyOid.Equals(BravoOidBase.CadesADRTv10.Id))
            {
                return new AdRTv10Policy();
            }
            if (policyOid.Equals(BravoOidBase.CadesADRTv11.Id))
            {
                return new AdRTv11Policy();
            }
            if (policyOid.Equals(BravoOidBase.CadesADRTv20.Id))
            {
                return new AdRTv20Policy();
            }
            if (policyOid.Equals(BravoOidBase.CadesADRTv21.Id))
            {
                return new AdRTv21Policy();
            }
            return null;
        }
    }
}
