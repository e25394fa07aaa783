/*
 * Wraps a NoticeReference, which is an organization text plus its notice numbers. GetInstance
 * copies both out of a parsed structure. The public constructor builds the library structure from
 * a display text and a list of numbers, and keeps DerInteger copies of those numbers.
 * NoticeNumbersInt turns the stored DerIntegers into plain ints.
 */
using System.Collections;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Esta clase encapsula el objeto NoticeReference.
    /// NoticeReference ::= SEQUENCE {
    /// organization     DisplayText,
    /// noticeNumbers    SEQUENCE OF INTEGER }
    /// </summary>
    public class BravoNoticeReference
    {
        private NoticeReference _noticeReference;

        /// <summary>
        /// Contiene el objeto DisplayText
        /// </summary>
        public BravoDisplayText Organization { get; private set; }

        /// <summary>
        /// Lista de número de avisos
        /// </summary>
        public IList<DerInteger> NoticeNumbers { get; private set; }

        /// <summary>
        /// Convierte la lista de números de avisos en una lista de enteros
        /// </summary>
        /// <returns>Lista de enteros de avisos</returns>
        public IList<int> NoticeNumbersInt()
        {
            // IntValue keeps only the low 32 bits of each number, so a value outside the int range
            // comes back altered instead of failing.
            List<int> listNumbers = new List<int>();
            foreach (var derIntObject in NoticeNumbers)
            {
                listNumbers.Add(derIntObject.Value.IntValue);
            }
            return listNumbers;
        }

        public static BravoNoticeReference GetInstance(Asn1Object obj)
        {
            return GetInstance(NoticeReference.GetInstance(obj));
        }

        public static BravoNoticeReference GetInstance(NoticeReference noticeReference)
        {
            BravoNoticeReference bravoNoticeReference = new BravoNoticeReference
            {
                _noticeReference = noticeReference,
            };


            bravoNoticeReference.Organization = BravoDisplayText.GetInstance(noticeReference.Organization);

            // Entries are appended to the list created by the private constructor. Each one goes
            // through DerInteger.GetInstance, and the encoded order is kept.
            IEnumerator iter = noticeReference.GetNoticeNumbers().GetEnumerator();
            while (iter.MoveNext())
            {
                bravoNoticeReference.NoticeNumbers.Add(DerInteger.GetInstance(iter.Current));
            }

            return bravoNoticeReference;
        }

        private BravoNoticeReference()
        {
            NoticeNumbers = new List<DerInteger>();
        }

        public BravoNoticeReference(BravoDisplayText organization, IList noticeNumbers)
        {
            // Only the organization's text is passed on, so the encoding variant chosen for the
            // BravoDisplayText is not carried into this structure.
            _noticeReference = new NoticeReference(organization.GetString, noticeNumbers);
            NoticeNumbers = new List<DerInteger>();

            foreach (var noticeNumber in noticeNumbers)
            {
                // Each element is unboxed as int, so the list must hold boxed ints. Any other
                // element type throws InvalidCastException.
                NoticeNumbers.Add(new DerInteger((int) noticeNumber));
            }
            Organization = organization;
        }

        public NoticeReference GetStructure
        {
            get { return _noticeReference; }
        }
    }
}
