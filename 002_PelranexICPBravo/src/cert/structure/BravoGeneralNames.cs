using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure.asn1;
using Pelranex.ICPBravo.util;
using OtherName = Pelranex.ICPBravo.cert.structure.asn1.OtherName;

namespace Pelranex.ICPBravo.cert.structure{
  public class BravoGeneralNames{
    private readonly List<BravoGeneralName> _bravoGeneralNames = new List<BravoGeneralName>();

    public List<BravoGeneralName> GeneralNamesList{
      get { return _bravoGeneralNames; }
    }

    public BravoGeneralNames(){
    }

    public BravoGeneralNames(List<BravoGeneralName> generalNames){
      _bravoGeneralNames = generalNames;
    }

    public List<OtherName> GetOtherNames(){
      var result = new List<OtherName>();
      foreach (BravoGeneralName generalName in _bravoGeneralNames){
        if (generalName.Tag == 0){
          result.Add(OtherName.GetInstance(generalName.DecodeName()));
        }
      }
      return result;
    }

    public List<DerIA5String> GetUniformResourceIdentifiers(){
      return _bravoGeneralNames.Where(generalName => generalName.Tag == 6).Select(
        generalName => DerIA5String.GetInstance(generalName.DecodeName())).ToList();
    }

    public List<DerIA5String> GetRfc822Name(){
      return _bravoGeneralNames.Where(generalName => generalName.Tag == 1).Select(
        generalName => DerIA5String.GetInstance(generalName.DecodeName())).ToList();
    }

    public static BravoGeneralNames GetInstance(Asn1Object extension){
      return GetInstance(GeneralNames.GetInstance(extension));
    }

    public static BravoGeneralNames GetInstance(GeneralNames generalNames){
      var result = new BravoGeneralNames();
      foreach (var generalName in generalNames.GetNames()){
        result._bravoGeneralNames.Add(BravoGeneralName.GetInstance(generalName));
      }
      return result;
    }

    public void GenerateOtherName(DerObjectIdentifier oid, Asn1Encodable value){
      OtherName otherName = new OtherName(oid, value);
      BravoGeneralName generalName = new BravoGeneralName(0, otherName.ToAsn1Object());
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateRfc822Name(string name){
      DerIA5String alternativeName = new DerIA5String(name);
      BravoGeneralName generalName = new BravoGeneralName(1, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateDnsName(string name){
      DerIA5String alternativeName = new DerIA5String(name);
      BravoGeneralName generalName = new BravoGeneralName(2, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateX400Address(){
    }

    public void GenerateDirectoryName(){
    }

    public void GenerateEdiPartyName(){
    }

    public void GenerateUniformResourceIdentifier(string name){
      DerIA5String alternativeName = new DerIA5String(name);
      BravoGeneralName generalName = new BravoGeneralName(6, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateIpAddress(byte[] address){
      DerOctetString alternativeName = new DerOctetString(address);
      BravoGeneralName generalName = new BravoGeneralName(7, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateIpAddress(string address){
      byte[] bytes = System.Net.IPAddress.Parse(address).GetAddressBytes();
      GenerateIpAddress(bytes);
    }

    public void GenerateRegisteredID(BravoOid oid){
      DerObjectIdentifier alternativeName = oid.Oid;
      BravoGeneralName generalName = new BravoGeneralName(8, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public GeneralNames GetStructure(){
      Asn1EncodableVector sequence = new Asn1EncodableVector();
      foreach (BravoGeneralName generalName in _bravoGeneralNames){
        sequence.Add(generalName.GetStructure);
      }
      return GeneralNames.GetInstance(new DerSequence(sequence));
    }
  }
}
