using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Cuando se realiza la revocación de un certificado, su código de revocación será la suma de los valores
    /// de las flags que represente la razón de la revocación, de esta forma el código
    /// 00110000 representaría que el certificado se revocó por CA compromise y Affiliation changed.
    /// Se puede calcular el código de la revocación de un certificado con BravoReasonFlags
    /// </summary>
    public class BravoReasonFlags
    {
        /// <summary>
        /// Bit positions follow the ReasonFlags BIT STRING layout: the first named bit, Unused, is
        /// the high bit of the first byte, so KeyCompromise is 1&lt;&lt;6 = 64. Values combine with
        /// OR, e.g. KeyCompromise | Superseded = 64 | 8 = 72 (01001000).
        /// </summary>
        public const int Unused = (1 << 7);
        public const int KeyCompromise = (1 << 6);
        public const int CACompromise = (1 << 5);
        public const int AffiliationChanged = (1 << 4);
        public const int Superseded = (1 << 3);
        public const int CessationOfOperation = (1 << 2);
        public const int CertificateHold = (1 << 1);
        public const int PrivilegeWithdrawn = (1 << 0);
        /// <summary>
        /// The ninth named bit falls into a second byte, so it is 1&lt;&lt;15 = 32768 rather than
        /// continuing below PrivilegeWithdrawn.
        /// </summary>
        public const int AACompromise = (1 << 15);

        private ReasonFlags _reasonFlags;

        /// <summary>
        /// Indica si está activo el flag Unused
        /// </summary>
        public bool IsUnused
        {
            get
            {
                // Each property tests a single bit, so several can be true at once: code 48
                // (00110000) makes both IsCACompromise and IsAffiliationChanged true. A code of 0
                // makes all of them false.
                return (_reasonFlags.IntValue & Unused) == Unused;
            }
        }

        /// <summary>
        /// Indica si la clave privada del certificado ha quedado comprometida
        /// </summary>
        public bool IsKeyCompromise
        {
            get
            {
                return (_reasonFlags.IntValue & KeyCompromise) == KeyCompromise;
            }
        }

        /// <summary>
        /// Indica si la Autoridad de certificación ha quedado comprometida, por tanto revocando el certificado en base a la cadena de confianza de aquella (y el resto de certificados que pende de ella)
        /// </summary>
        public bool IsCACompromise
        {
            get
            {
                return (_reasonFlags.IntValue & CACompromise) == CACompromise;
            }
        }

        /// <summary>
        /// Indica si ha cambiado la afiliación del propietario del certificado.
        /// </summary>
        public bool IsAffiliationChanged
        {
            get
            {
                return (_reasonFlags.IntValue & AffiliationChanged) == AffiliationChanged;
            }
        }

        /// <summary>
        /// Indica si el certificado ha sido sustituido por uno nuevo
        /// </summary>
        public bool IsSuperseded
        {
            get
            {
                return (_reasonFlags.IntValue & Superseded) == Superseded;
            }
        }

        /// <summary>
        /// Indica si el certificado ha dejado de ser necesario para la operación para la que se emitió.
        /// </summary>
        public bool IsCessationOfOperation
        {
            get
            {
                return (_reasonFlags.IntValue & CessationOfOperation) == CessationOfOperation;
            }
        }

        /// <summary>
        /// Indica si el certificado ha sido suspendido temporalmente.
        /// </summary>
        public bool IsCertificateHold
        {
            get
            {
                return (_reasonFlags.IntValue & CertificateHold) == CertificateHold;
            }
        }

        /// <summary>
        /// Indica si se han retirado los privilegios concedidos al propietario del certificado.
        /// </summary>
        public bool IsPrivilegeWithdrawn
        {
            get
            {
                return (_reasonFlags.IntValue & PrivilegeWithdrawn) == PrivilegeWithdrawn;
            }
        }

        /// <summary>
        /// Indica si la Autoridad de atributos ha quedado comprometida.
        /// </summary>
        public bool IsAACompromise
        {
            get
            {
                return (_reasonFlags.IntValue & AACompromise) == AACompromise;
            }
        }

        /// <summary>
        /// The given ReasonFlags is stored as is and read on every property access; passing null
        /// makes every property throw.
        /// </summary>
        public static BravoReasonFlags GetInstance(ReasonFlags reasons)
        {
            return new BravoReasonFlags() { _reasonFlags = reasons };
        }

        private BravoReasonFlags() { }

        /// <summary>
        /// Crea un nuevo objeto BravoReasonFlags con el código pasado como parámetro.
        /// </summary>
        /// <param name="reasons"></param>
        public BravoReasonFlags(int reasons)
        {
            // reasons is the OR of the constants above, e.g. CACompromise | AffiliationChanged =
            // 32 | 16 = 48.
            _reasonFlags = new ReasonFlags(reasons);
        }

        /// <summary>
        /// Devuelve el objeto ReasonFlags del código actual
        /// </summary>
        public ReasonFlags GetStructure
        {
            get { return _reasonFlags; }
        }
    }
}
