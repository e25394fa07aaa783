/*
 * Holds the attributes of a distinguished name as a list of single-attribute sets, each carrying
 * one AttributeTypeAndValue as its first element. Attributes come from a parsed sequence or from
 * AddAttribute, and GetAttribute looks them up by OID for the text getters. The static tables give
 * each supported OID a short alias and a default position. Sort and ToDnString use these to order
 * attributes and render text such as "C=XX, O=Example, CN=Test". ToAsn1Object encodes the sets in
 * whatever order the list currently has.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Crmf;
using Pelranex.ICPBravo.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelranex.ICPBravo.cert.structure.asn1
{

  public class RelativeDistinguishedName : Asn1Encodable
  {
    /// <summary>
    /// Position in this list defines the sort order; Sort drops attributes whose type is not
    /// listed.
    /// </summary>
    private static readonly IList<BravoOid> DefaultOrder = new List<BravoOid>();

    /// <summary>
    /// Maps an OID string to the alias that ToDnString writes; attributes whose type has no entry
    /// here are not printed.
    /// </summary>
    public static readonly Dictionary<string, string> DefaultSymbols = new Dictionary<string, string>();

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so two of these OIDs sharing one Id would make type
    /// initialization fail. Both tables list the same OIDs, so every attribute that survives Sort
    /// also has an alias.
    /// </summary>
    static RelativeDistinguishedName(){
      DefaultSymbols.Add(BravoOidBase.CountryName.Id, "C");
      DefaultSymbols.Add(BravoOidBase.OrganizationName.Id, "O");
      DefaultSymbols.Add(BravoOidBase.Title.Id, "T");
      DefaultSymbols.Add(BravoOidBase.OrganizationUnitName.Id, "OU");
      DefaultSymbols.Add(BravoOidBase.CommonName.Id, "CN");
      DefaultSymbols.Add(BravoOidBase.LocalityName.Id, "L");
      DefaultSymbols.Add(BravoOidBase.StateOrProvinceName.Id, "ST");
      DefaultSymbols.Add(BravoOidBase.SerialNumber.Id, "SERIALNUMBER");
      DefaultSymbols.Add(BravoOidBase.EmailAddress.Id, "E");
      DefaultSymbols.Add(BravoOidBase.DomainComponent.Id, "DC");
      DefaultSymbols.Add(BravoOidBase.UserId.Id, "UID");
      DefaultSymbols.Add(BravoOidBase.StreetAddress.Id, "STREET");
      DefaultSymbols.Add(BravoOidBase.Surname.Id, "SURNAME");
      DefaultSymbols.Add(BravoOidBase.GivenName.Id, "GIVENNAME");
      DefaultSymbols.Add(BravoOidBase.Initials.Id, "INITIALS");
      DefaultSymbols.Add(BravoOidBase.GenerationQualifier.Id, "GENERATION");
      DefaultSymbols.Add(BravoOidBase.UnstructuredAddress.Id, "unstructuredAddress");
      DefaultSymbols.Add(BravoOidBase.UnstructuredName.Id, "unstructuredName");
      DefaultSymbols.Add(BravoOidBase.UniqueIdentifier.Id, "UniqueIdentifier");
      DefaultSymbols.Add(BravoOidBase.DnQualifier.Id, "DN");
      DefaultSymbols.Add(BravoOidBase.Pseudonym.Id, "Pseudonym");
      DefaultSymbols.Add(BravoOidBase.PostalAddress.Id, "PostalAddress");
      DefaultSymbols.Add(BravoOidBase.NameAtBirth.Id, "NameAtBirth");
      DefaultSymbols.Add(BravoOidBase.CountryOfCitizenship.Id, "CountryOfCitizenship");
      DefaultSymbols.Add(BravoOidBase.CountryOfResidence.Id, "CountryOfResidence");
      DefaultSymbols.Add(BravoOidBase.Gender.Id, "Gender");
      DefaultSymbols.Add(BravoOidBase.PlaceOfBirth.Id, "PlaceOfBirth");
      DefaultSymbols.Add(BravoOidBase.DateOfBirth.Id, "DateOfBirth");
      DefaultSymbols.Add(BravoOidBase.PostalCode.Id, "PostalCode");
      DefaultSymbols.Add(BravoOidBase.BusinessCategory.Id, "BusinessCategory");
      DefaultSymbols.Add(BravoOidBase.TelephoneNumber.Id, "TelephoneNumber");

        /* default look up order */
      DefaultOrder.Add(BravoOidBase.CountryName);
      DefaultOrder.Add(BravoOidBase.OrganizationName);
      DefaultOrder.Add(BravoOidBase.Title);
      DefaultOrder.Add(BravoOidBase.OrganizationUnitName);
      DefaultOrder.Add(BravoOidBase.CommonName);
      DefaultOrder.Add(BravoOidBase.LocalityName);
      DefaultOrder.Add(BravoOidBase.StateOrProvinceName);
      DefaultOrder.Add(BravoOidBase.SerialNumber);
      DefaultOrder.Add(BravoOidBase.StreetAddress);
      DefaultOrder.Add(BravoOidBase.EmailAddress);
      DefaultOrder.Add(BravoOidBase.DomainComponent);
      DefaultOrder.Add(BravoOidBase.UserId);
      DefaultOrder.Add(BravoOidBase.Surname);
      DefaultOrder.Add(BravoOidBase.GivenName);
      DefaultOrder.Add(BravoOidBase.Initials);
      DefaultOrder.Add(BravoOidBase.GenerationQualifier);
      DefaultOrder.Add(BravoOidBase.UnstructuredAddress);
      DefaultOrder.Add(BravoOidBase.UnstructuredName);
      DefaultOrder.Add(BravoOidBase.UniqueIdentifier);
      DefaultOrder.Add(BravoOidBase.DnQualifier);
      DefaultOrder.Add(BravoOidBase.Pseudonym);
      DefaultOrder.Add(BravoOidBase.PostalAddress);
      DefaultOrder.Add(BravoOidBase.NameAtBirth);
      DefaultOrder.Add(BravoOidBase.CountryOfCitizenship);
      DefaultOrder.Add(BravoOidBase.CountryOfResidence);
      DefaultOrder.Add(BravoOidBase.Gender);
      DefaultOrder.Add(BravoOidBase.PlaceOfBirth);
      DefaultOrder.Add(BravoOidBase.DateOfBirth);
      DefaultOrder.Add(BravoOidBase.PostalCode);
      DefaultOrder.Add(BravoOidBase.BusinessCategory);
      DefaultOrder.Add(BravoOidBase.TelephoneNumber);
    }

    public static RelativeDistinguishedName GetInstance(Asn1Encodable obj){
      if (obj is RelativeDistinguishedName || obj == null){
        return (RelativeDistinguishedName) obj;
      }

      if (obj is Asn1Sequence){
        return GetInstance((Asn1Sequence) obj);
      }
      throw new ArgumentException("unknown object in factory: " + obj.GetType().Name, "obj");
    }

    public static RelativeDistinguishedName GetInstance(Asn1Sequence sequence){
      var result = new RelativeDistinguishedName();
      var oi = sequence.GetEnumerator();
      while (oi.MoveNext()){
        object o = oi.Current;
        // Only DerSet elements are kept, and any other element of the sequence is skipped without
        // error. An empty sequence gives an instance with no attributes.
        if (o is DerSet){
          var set = (DerSet)o;
          result._atributeAndTypeValues.Add(set);
        }
      }
      return result;
    }

    public Asn1Encodable GetAttribute(BravoOid attributeType){
      return GetAttribute(attributeType.Oid);
    }

    public Asn1Encodable GetAttribute(DerObjectIdentifier attributeType){
      // Reads element 0 of each stored set and returns the value of the first one whose type
      // matches, or null when none does. The cast to DerSet holds because GetInstance and
      // AddAttribute only store DerSet instances.
      var iter = _atributeAndTypeValues.GetEnumerator();
      while (iter.MoveNext()){
        var attrTypeAndValue =AttributeTypeAndValue.GetInstance(((DerSet)iter.Current)[0]);
        if (attrTypeAndValue.Type.Equals(attributeType)){
          return attrTypeAndValue.Value;
        }
      }
      return null;
    }

    /// <summary>
    /// Public; each set holds one AttributeTypeAndValue at index 0, and GetAttribute, Sort and
    /// ToDnString read only that element.
    /// </summary>
    public List<Asn1Set> _atributeAndTypeValues = new List<Asn1Set>();

    public RelativeDistinguishedName(){
    }

    private string GetAndParseRDNAttr(BravoOid oid){
      return GetAndParseRDNAttr(oid.Oid);
    }

    private string GetAndParseRDNAttr(DerObjectIdentifier oid){
      // Returns the text of PrintableString, IA5String, UTF8String or BMPString values; any other
      // value type, and an absent attribute, both give the empty string.
      Asn1Encodable value = GetAttribute(oid);
      if (value is DerPrintableString) return DerPrintableString.GetInstance(value).GetString();
      if (value is DerIA5String) return DerIA5String.GetInstance(value).GetString();
      if (value is DerUtf8String) return DerUtf8String.GetInstance(value).GetString();
      if (value is DerBmpString) return DerBmpString.GetInstance(value).GetString();
      return "";
    }
    /// <summary>
    /// Order the list of attributes
    /// </summary>
    /// <param name="reverse">If true reverse the order </param>
    public void Sort(bool reverse){
      // Builds the new list by walking DefaultOrder forwards, or backwards when reverse is true,
      // and collecting the matching sets at each step. Sets of the same type keep their relative
      // order; for example, CN, O, C become C, O, CN, or CN, O, C when reversed.
      var orderedList = new List<Asn1Set>();
      if (!reverse){
        for (int i = 0; i < DefaultOrder.Count; i++){
          _atributeAndTypeValues.FindAll(c => AttributeTypeAndValue.GetInstance(c[0]).Type.Equals(DefaultOrder[i].Oid))
            .ForEach(c => {orderedList.Add(c);});
        }
      }
      else{
        for (int i = DefaultOrder.Count - 1; i >= 0; i--){
          _atributeAndTypeValues.FindAll(c => AttributeTypeAndValue.GetInstance(c[0]).Type.Equals(DefaultOrder[i].Oid))
            .ForEach(c => {orderedList.Add(c);});
        }
      }

      // The old list object is cleared before it is replaced, so a reference to it taken earlier
      // ends up empty.
      _atributeAndTypeValues.Clear();
      _atributeAndTypeValues = orderedList;
    }

    public void AddAttribute(BravoOid attributeType, Asn1Encodable attributeValue){
      var attr = new DerSet(new AttributeTypeAndValue(attributeType.Oid, attributeValue));
      _atributeAndTypeValues.Add(attr);
    }

    public void AddAttribute(BravoOid attributeType, string attributeValue){
      // String values are always encoded as PrintableString.
      AddAttribute(attributeType, new DerPrintableString(attributeValue));
    }

    public string GetCommonName(){
      return GetAndParseRDNAttr(BravoOidBase.CommonName);
    }

    public string GetCountryName(){
      return GetAndParseRDNAttr(BravoOidBase.CountryName);
    }

    public string GetOrganizationName(){
      return GetAndParseRDNAttr(BravoOidBase.OrganizationName);
    }

    public string GetOrganizationUnityName(){
      return GetAndParseRDNAttr(BravoOidBase.OrganizationUnitName);
    }

    public string GetStreet(){
      return GetAndParseRDNAttr(BravoOidBase.StreetAddress);
    }

    public string GetLocalityName(){
      return GetAndParseRDNAttr(BravoOidBase.LocalityName);
    }

    public string GetStateOrProvince(){
      return GetAndParseRDNAttr(BravoOidBase.StateOrProvinceName);
    }

    public override Asn1Object ToAsn1Object(){
      // Each set becomes one element of the sequence in current list order, so calling Sort first
      // changes the encoding.
      return new DerSequence(_atributeAndTypeValues.ToArray());
    }

    protected bool Asn1Equals(Asn1Encodable asn1Object){
      var other = asn1Object as RelativeDistinguishedName;
      // Compares the lists of sets element by element, so the same attributes in a different order
      // are unequal.
      return other != null && _atributeAndTypeValues.SequenceEqual(other._atributeAndTypeValues);
    }

    protected int Asn1GetHashCode(){
      // XOR of the set hashes, which does not depend on order; an empty list hashes to 0.
      int hash = 0;
      foreach (var attr in _atributeAndTypeValues){
        hash ^= attr.GetHashCode();
      }
      return hash;
    }

    public string ToDnString(bool ordering = false){
      // Sort clears the list in place, so this separate copy is what restores the caller's order
      // at the end.
      var unsorted = new List<Asn1Set>(_atributeAndTypeValues);
      Sort(ordering);
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < _atributeAndTypeValues.Count; i++){
        var attrTypeValue =
          Org.BouncyCastle.Asn1.Crmf.AttributeTypeAndValue.GetInstance(((DerSet)_atributeAndTypeValues[i])[0]);
        string alias = null;
        string value;
        value = GetAndParseRDNAttr(attrTypeValue.Type);
        // Attributes without an alias are skipped. The text written is the value's ToString with
        // each comma escaped, so CN "a,b" and C "XX" give "C=XX, CN=a\,b" by default. Only the
        // last entry of the sorted list gets no trailing separator.
        if (DefaultSymbols.TryGetValue(attrTypeValue.Type.Id, out alias))
        {
          string template;
          if (i + 1 == _atributeAndTypeValues.Count){
            template = "{0}={1}";
          }else{
            template = "{0}={1}, "; 
          }
          value = attrTypeValue.Value.ToString().Replace(",", "\\,");
          sb.Append(string.Format(template, alias, value));
        }
      }

      _atributeAndTypeValues = unsorted;
      return sb.ToString();
    }

    public override string ToString(){
      // Uses the default forward ordering.
      return ToDnString();
    }
  }
}
