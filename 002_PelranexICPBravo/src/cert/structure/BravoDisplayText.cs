using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Esta clase encapsula el objeto DisplayText
    /// DisplayText ::= CHOICE
    /// { ia5String        IA5String      (SIZE (1..200)),
    /// visibleString    VisibleString  (SIZE (1..200)),
    /// bmpString        BMPString      (SIZE (1..200)),
    /// utf8String       UTF8String     (SIZE (1..200)) }
    /// </summary>
    public class BravoDisplayText
    {
        /// <summary>
        /// Type returns DisplayText's own content-type constants, so these values must stay equal
        /// to them for comparisons against Type to hold.
        /// </summary>
        public const int ContentTypeIA5String = 0;
        public const int ContentTypeBmpString = 1;
        public const int ContentTypeUtf8String = 2;
        public const int ContentTypeVisibleString = 3;

        private DisplayText _displayText;

        /// <summary>
        /// Devuelve el tipo del DisplayText. Hay 4 tipos posibles.
        /// </summary>
        public int Type
        {
            get
            {
                Asn1Object text = _displayText.ToAsn1Object();
                // Any encoding other than IA5, BMP or UTF8 is reported as VisibleString.
                return text is DerIA5String ? DisplayText.ContentTypeIA5String : text is DerBmpString ? DisplayText.ContentTypeBmpString
                    : text is DerUtf8String ? DisplayText.ContentTypeUtf8String : DisplayText.ContentTypeVisibleString;
            }
        }

        /// <summary>
        /// Devuelve el texto contenido en este objeto
        /// </summary>
        public string GetString
        {
            get
            {
                return _displayText.GetString();
            }
        }

        /// <summary>
        /// Encapsula el objeto DisplayText pasado como parámetro
        /// </summary>
        /// <param name="displayText"></param>
        /// <returns></returns>
        public static BravoDisplayText GetInstance(DisplayText displayText)
        {
            // The given DisplayText is kept by reference, not copied or re-encoded.
            return new BravoDisplayText { _displayText = displayText };
        }

        private BravoDisplayText() { }

        /// <summary>
        /// Crea un nuevo DisplayText con el contenido pasado como parámetro.
        /// </summary>
        /// <param name="text">Cadena que contendrá</param>
        public BravoDisplayText(string text)
        {
            // The string encoding is left to DisplayText's own choice.
            _displayText = new DisplayText(text);
        }

        /// <summary>
        /// Crea un nuevo DisplayText con el contenido y variante de codificación pasados como parámetro
        /// </summary>
        /// <param name="text"></param>
        /// <param name="type"></param>
        public BravoDisplayText(string text, int type)
        {
            // type is passed through unchecked and should be one of the constants above.
            _displayText = new DisplayText(type, text);
        }

        /// <summary>
        /// Devuelve la estructura del objeto DisplayText
        /// </summary>
        public DisplayText GetStructure
        {
            get { return _displayText; }
        }
    }
}
