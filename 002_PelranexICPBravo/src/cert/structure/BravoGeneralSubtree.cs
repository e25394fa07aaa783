using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto GeneralSubtree.
    /// GeneralSubtree ::= SEQUENCE {
    /// base                    GeneralName,
    /// minimum         [0]     BaseDistance DEFAULT 0,
    /// maximum         [1]     BaseDistance OPTIONAL }
    /// </summary>
    public class BravoGeneralSubtree
    {
        private GeneralSubtree _generalSubtree;

        public BravoGeneralName Base { get; private set; }

        /// <summary>
        /// Read on each access from the wrapped structure, so it reflects the values given at
        /// construction or parsed from the sequence.
        /// </summary>
        public BigInteger Minimum
        {
            get { return _generalSubtree.Minimum; }
        }

        public BigInteger Maximum
        {
            get { return _generalSubtree.Maximum; }
        }

        public static BravoGeneralSubtree GetInstance(GeneralSubtree generalSubtree)
        {
            return new BravoGeneralSubtree 
            { 
                Base = BravoGeneralName.GetInstance(generalSubtree.Base), 
                _generalSubtree = generalSubtree 
            };
        }
        /// <summary>
        /// Leaves _generalSubtree and Base null; Minimum, Maximum and GetStructure throw or return
        /// null until the object comes from GetInstance or the other constructor.
        /// </summary>
        public BravoGeneralSubtree() { }

        /// <summary>
        /// Crea un nuevo objeto GeneralSubtree con el nombre, y los rangos de mínimo y máximo indicados
        /// </summary>
        /// <param name="bravoGeneralName"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        public BravoGeneralSubtree(BravoGeneralName bravoGeneralName, BigInteger minimum = null, BigInteger maximum = null)
        {
            // minimum and maximum are passed on as given, so null leaves the DEFAULT 0 and
            // OPTIONAL handling to GeneralSubtree. Base and the structure use the same name.
            _generalSubtree = new GeneralSubtree(bravoGeneralName.GetStructure, minimum, maximum);
            Base = bravoGeneralName;
        }

        /// <summary>
        /// Devuelve la estructura del objeto GeneralSubtree
        /// </summary>
        public GeneralSubtree GetStructure
        {
            get { return _generalSubtree; }
        }
    }
}
