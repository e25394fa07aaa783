/*
 * Holds an ordered list of BravoGeneralSubtree wrappers. The list is filled either by parsing an
 * ASN.1 sequence in GetInstance or by calling Add one subtree at a time, and
 * GetGeneralSubtreesList turns it back into library GeneralSubtree objects.
 */
using System.Collections;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Pelranex.ICPBravo.cert.structure
{
    public class BravoGeneralSubtrees
    {
        /// <summary>
        /// Lista de subárboles
        /// </summary>
        public List<BravoGeneralSubtree> BravoGeneralSubtreesList { get; private set; }

        /// <summary>
        /// Devuelve la lista de subárboles
        /// </summary>
        /// <returns></returns>
        public List<GeneralSubtree> GetGeneralSubtreesList()
        {
            // A new list is built on each call, so changes to the returned list do not reach
            // BravoGeneralSubtreesList. Its order matches the wrapper list.
            var temp = new List<GeneralSubtree>();

            foreach(var bravoGeneralSubtree in BravoGeneralSubtreesList)
            {
                temp.Add(bravoGeneralSubtree.GetStructure);
            }
            return temp;
        }

        /// <summary>
        /// Crea un nuevo objeto de este tipo a partir de la secuencia de tipo GeneralSubtree
        /// </summary>
        /// <param name="seq"></param>
        /// <returns></returns>
        public static BravoGeneralSubtrees GetInstance(Asn1Sequence seq)
        {
            var bravoGeneralSubtrees = new BravoGeneralSubtrees();

            // This relies on the constructor having already created the empty list. Each element
            // is converted by the library and then wrapped, keeping sequence order, and an empty
            // sequence gives an empty list.
            IEnumerator iter = seq.GetEnumerator();
            while (iter.MoveNext())
            {
                BravoGeneralSubtree bravoGeneralSubtree = BravoGeneralSubtree.GetInstance(GeneralSubtree.GetInstance(iter.Current));
                bravoGeneralSubtrees.BravoGeneralSubtreesList.Add(bravoGeneralSubtree);
            }
            return bravoGeneralSubtrees;
        }

        public BravoGeneralSubtrees()
        {
           BravoGeneralSubtreesList = new List<BravoGeneralSubtree>();
        }

        public void Add(BravoGeneralSubtree bravoGeneralSubtree)
        {
            BravoGeneralSubtreesList.Add(bravoGeneralSubtree);
        }
    }
}
