/*
 * Builds and reads X.509 GeneralNames values as an ordered list of BravoGeneralName wrappers, each
 * holding a GeneralName tag and its ASN.1 content. The static GetInstance methods parse a value by
 * wrapping each contained name in order, and each Generate method adds one entry to the end of the
 * list. The readers filter that same list by tag and decode the matches. GetStructure turns the
 * list back into a GeneralNames sequence, so entries keep the order in which they were parsed or
 * added.
 */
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

    /// <summary>
    /// Returns the backing list itself, not a copy, so entries a caller adds or removes show up in
    /// GetStructure and in the readers.
    /// </summary>
    public List<BravoGeneralName> GeneralNamesList{
      get { return _bravoGeneralNames; }
    }

    public BravoGeneralNames(){
    }

    /// <summary>
    /// Keeps the caller's list as the backing store, so later Generate calls also add to that list.
    /// </summary>
    public BravoGeneralNames(List<BravoGeneralName> generalNames){
      _bravoGeneralNames = generalNames;
    }

    public List<OtherName> GetOtherNames(){
      var result = new List<OtherName>();
      foreach (BravoGeneralName generalName in _bravoGeneralNames){
        // Only entries tagged as otherName are decoded; a list with none gives an empty result,
        // not null.
        if (generalName.Tag == GeneralName.OtherName){
          result.Add(OtherName.GetInstance(generalName.DecodeName()));
        }
      }
      return result;
    }

    public List<DerIA5String> GetUniformResourceIdentifiers(){
      return _bravoGeneralNames.Where(generalName => generalName.Tag == GeneralName.UniformResourceIdentifier).Select(
        generalName => DerIA5String.GetInstance(generalName.DecodeName())).ToList();
    }

    public List<DerIA5String> GetRfc822Name(){
      return _bravoGeneralNames.Where(generalName => generalName.Tag == GeneralName.Rfc822Name).Select(
        generalName => DerIA5String.GetInstance(generalName.DecodeName())).ToList();
    }

    /// <summary>
    /// Parses the object as GeneralNames first, then wraps each contained name through the overload
    /// below.
    /// </summary>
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
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.OtherName, otherName.ToAsn1Object());
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateRfc822Name(string name){
      DerIA5String alternativeName = new DerIA5String(name);
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.Rfc822Name, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateDnsName(string name){
      DerIA5String alternativeName = new DerIA5String(name);
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.DnsName, alternativeName);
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
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.UniformResourceIdentifier, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateIpAddress(byte[] address){
      DerOctetString alternativeName = new DerOctetString(address);
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.IPAddress, alternativeName);
      _bravoGeneralNames.Add(generalName);
    }

    public void GenerateIpAddress(string address){
      byte[] bytes = System.Net.IPAddress.Parse(address).GetAddressBytes();
      GenerateIpAddress(bytes);
    }

    public void GenerateRegisteredID(BravoOid oid){
      DerObjectIdentifier alternativeName = oid.Oid;
      BravoGeneralName generalName = new BravoGeneralName(GeneralName.RegisteredID, alternativeName);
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
