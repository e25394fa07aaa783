/*
 * Wraps the object identifier that names a policy qualifier type. GetInstance(object) first
 * converts its argument with DerObjectIdentifier.GetInstance, which throws for values that are not
 * an OID, and the instance only exposes the stored identifier.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure;

namespace Pelranex.ICPBravo.cert.structure
{
    class BravoPolicyQualifierId
    {
        private DerObjectIdentifier _policyQualifierId;

        public DerObjectIdentifier PolicyQualifierId {
            get {
                return _policyQualifierId;
            }
        }      

        public static BravoPolicyQualifierId GetInstance(object extension){
          return GetInstance(DerObjectIdentifier.GetInstance(extension));
        }

        public static BravoPolicyQualifierId GetInstance(DerObjectIdentifier policyQualifierIdObj){
            return new BravoPolicyQualifierId()
            {
                _policyQualifierId = policyQualifierIdObj
            };

        }
    }
}
