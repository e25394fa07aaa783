/*
 * Wraps a BouncyCastle PolicyQualifierInfo and decodes its qualifier once, at creation, according
 * to the qualifier's OID. Both the static GetInstance path and the public constructor set the
 * wrapped info first and then call DecodeQualifier, which reads it. As a result, Qualifier is
 * ready as soon as an instance exists.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.util;
using UserNotice = Pelranex.ICPBravo.cert.structure.asn1.UserNotice;

namespace Pelranex.ICPBravo.cert.structure{
  public class BravoPolicyQualifierInfo{
    private PolicyQualifierInfo _policyQualifierInfo;
    private Asn1Object _decodedQualifier;

    public DerObjectIdentifier PolicyQualifierId{
      get { return _policyQualifierInfo.PolicyQualifierId; }
    }

    public BravoOid BravoPolicyQualifierId{
      get { return BravoOidBase.GetBravoOid(_policyQualifierInfo.PolicyQualifierId); }
    }

    public Asn1Object Qualifier{
      get { return _decodedQualifier; }
    }

    private Asn1Object DecodeQualifier(){
      // The two OIDs are the standard CPS-pointer qualifier, whose value is an IA5String, and the
      // user-notice qualifier, parsed as a UserNotice sequence. Any other OID leaves Qualifier
      // null, and a qualifier of the wrong type for its OID makes decoding throw.
      switch (PolicyQualifierId.Id){
        case "1.3.6.1.5.5.7.2.1":
          return DerIA5String.GetInstance(_policyQualifierInfo.Qualifier);
        case "1.3.6.1.5.5.7.2.2":
          return UserNotice.GetInstance(_policyQualifierInfo.Qualifier).ToAsn1Object();
        default:
          return null;
      }
    }

    public static BravoPolicyQualifierInfo GetInstance(object policyQualifierInfo){
      return GetInstance(PolicyQualifierInfo.GetInstance(policyQualifierInfo));
    }

    public static BravoPolicyQualifierInfo GetInstance(PolicyQualifierInfo policyQualifierInfoObj){
      var result = new BravoPolicyQualifierInfo {_policyQualifierInfo = policyQualifierInfoObj};
      result._decodedQualifier = result.DecodeQualifier();
      return result;
    }

    private BravoPolicyQualifierInfo(){
    }

    public BravoPolicyQualifierInfo(BravoOid oid, Asn1Encodable obj){
      _policyQualifierInfo = new PolicyQualifierInfo(oid.Oid, obj);
      _decodedQualifier = DecodeQualifier();
    }

    public PolicyQualifierInfo GetStructure => _policyQualifierInfo;
  }
}
