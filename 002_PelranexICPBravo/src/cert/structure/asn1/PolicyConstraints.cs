/*
 * Models the X.509 PolicyConstraints extension value: a sequence of up to two implicitly tagged
 * integers, [0] requireExplicitPolicy and [1] inhibitPolicyMapping. An instance can be read from a
 * parsed sequence or built from optional integers, and ToAsn1Object writes back whichever of the
 * two fields are set.
 */
using Org.BouncyCastle.Asn1;

namespace Pelranex.ICPBravo.cert.structure.asn1{
  public class PolicyConstraints : Asn1Encodable{
    private Asn1TaggedObject _requireExplicitPolicy;
    private Asn1TaggedObject _inhibitPolicyMapping;

    public Asn1TaggedObject RequireExplicitPolicy => _requireExplicitPolicy;

    public Asn1TaggedObject InhibitPolicyMapping => _inhibitPolicyMapping;

    public static PolicyConstraints GetInstance(object obj){
      if (obj == null || obj is PolicyConstraints){
        return (PolicyConstraints) obj;
      }

      Asn1Sequence seq = obj as Asn1Sequence;

      if (seq != null){
        return new PolicyConstraints(seq);
      }

      throw new System.ArgumentException("unknown object in factory: " + obj.GetType().Name, "obj");
    }

    /// <summary>
    /// Sequences with more than two elements are rejected, and an element that is not a tagged
    /// object makes the cast throw. Tags other than 0 and 1 are ignored, and a repeated tag keeps
    /// its last occurrence. The fields hold the tagged object itself, so callers unwrap the
    /// integer.
    /// </summary>
    public PolicyConstraints(Asn1Sequence seq){
      if (seq.Count > 2){
        throw new System.ArgumentNullException("seq");
      }

      var objects = seq.GetEnumerator();
      while (objects.MoveNext()){
        Asn1TaggedObject tagged = (Asn1TaggedObject) objects.Current;
        switch (tagged.TagNo){
          case 0:
            _requireExplicitPolicy = (tagged);
            break;
          case 1:
            _inhibitPolicyMapping = (tagged);
            break;
        }
      }
    }

    public PolicyConstraints(
      int? requireExplicitPolicy = null,
      int? inhibitPolicyMapping = null){
      if (requireExplicitPolicy.HasValue){
        // Passing false to DerTaggedObject makes the tag implicit; for example,
        // inhibitPolicyMapping: 0 alone encodes as SEQUENCE { [1] 0 }.
        var value = new DerInteger(requireExplicitPolicy.Value);
        _requireExplicitPolicy =
          new DerTaggedObject(false, 0, value);
      }

      if (inhibitPolicyMapping.HasValue){
        var value = new DerInteger(inhibitPolicyMapping.Value);
        _inhibitPolicyMapping = new DerTaggedObject(false, 1, value);
      }
    }

    public override Asn1Object ToAsn1Object(){
      var vector = new Asn1EncodableVector();
      if (_requireExplicitPolicy != null){
        vector.AddOptional(_requireExplicitPolicy);
      }

      if (_inhibitPolicyMapping != null){
        vector.AddOptional(_inhibitPolicyMapping);
      }

      // Fields are written [0] first, then [1], whatever order the parsed sequence had; with
      // neither set the result is an empty sequence.
      return new DerSequence(vector);
    }
  }
}
