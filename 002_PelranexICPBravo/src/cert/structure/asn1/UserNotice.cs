/*
 * Models the certificate-policy UserNotice sequence, which has an optional notice reference and an
 * optional display text. The parsing constructor tells the two parts apart by element type, and
 * ToAsn1Object writes back whichever parts are present, reference first.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure.asn1{
  /// <summary>
  /// userNotice         UserNotice
  /// UserNotice ::= SEQUENCE {
  ///     noticeRef        NoticeReference OPTIONAL,
  ///     explicitText     DisplayText OPTIONAL }
  /// </summary>
  public class UserNotice : Asn1Encodable{
    public BravoNoticeReference NoticeReference { get; private set; }
    public BravoDisplayText DisplayText { get; private set; }
    public bool HasNoticeReference => NoticeReference != null;
    public bool HasDisplayText => DisplayText != null;

    public static UserNotice GetInstance(object obj){
      if (obj is UserNotice){
        return (UserNotice) obj;
      }

      // A null or non-sequence argument yields null rather than an exception.
      Asn1Sequence asn1Sequence = obj as Asn1Sequence;
      return asn1Sequence == null ? null : new UserNotice(asn1Sequence);
    }

    public UserNotice(Asn1Sequence obj){
      var enumerator = obj.GetEnumerator();
      // A nested sequence is taken as the notice reference and any ASN.1 string as the display
      // text. Other elements are ignored, and a repeated kind keeps its last occurrence.
      while (enumerator.MoveNext()){
        object current = enumerator.Current;
        if (current is Asn1Sequence){
          NoticeReference = BravoNoticeReference.GetInstance((Asn1Sequence) current);
        }

        if (current is IAsn1String){
          DisplayText = BravoDisplayText.GetInstance(Org.BouncyCastle.Asn1.X509.DisplayText.GetInstance(current));
        }
      }
    }

    public UserNotice(BravoNoticeReference noticeReference = null, BravoDisplayText displayText = null){
      NoticeReference = noticeReference;
      DisplayText = displayText;
    }

    public override Asn1Object ToAsn1Object(){
      var vector = new Asn1EncodableVector();
      if (NoticeReference != null){
        vector.AddOptional(NoticeReference.GetStructure);
      }

      if (DisplayText != null){
        vector.AddOptional(DisplayText.GetStructure);
      }

      // With neither part set, the result is an empty sequence.
      return new DerSequence(vector);
    }
  }
}
