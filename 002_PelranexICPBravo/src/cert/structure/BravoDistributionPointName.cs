using Org.BouncyCastle.Asn1.X509;
using Pelranex.ICPBravo.cert.structure.asn1;

namespace Pelranex.ICPBravo.cert.structure
{
    /// <summary>
    /// Encapsula el objeto DistributionPointName.
    /// DistributionPointName ::= CHOICE {
    /// fullName                [0]     GeneralNames,
    /// nameRelativeToCRLIssuer [1]     RelativeDistinguishedName }
    /// </summary>
    public class BravoDistributionPointName
    {
        private DistributionPointName _distributionPointName;

        public RelativeDistinguishedName NameRelativeToCrlIssuer { get; private set; }
        public BravoGeneralNames FullName { get; private set; }

        /// <summary>
        /// Devuelve el tipo del punto de distribución
        /// </summary>
        public int PointType
        {
            get { return _distributionPointName.PointType; }
        }

        /// <summary>
        /// Encapsula en un objeto BravoDistributionPointName el objeto DistributionPointName pasado como parámetro
        /// </summary>
        /// <param name="distPointName"></param>
        /// <returns></returns>
        public static BravoDistributionPointName GetInstance(DistributionPointName distPointName)
        {
            var bravoDistributionPointName = new BravoDistributionPointName
            {
                       _distributionPointName = distPointName
            };


            // Only the field matching the CHOICE tag is filled and the other stays null; any other
            // PointType leaves both FullName and NameRelativeToCrlIssuer null.
            switch (distPointName.PointType)
            {
                case DistributionPointName.FullName:
                    {
                        // Name holds the untagged choice content, so it is read again as the type
                        // the tag implies.
                        bravoDistributionPointName.FullName =
                            BravoGeneralNames.GetInstance(distPointName.Name.ToAsn1Object());
                        break;
                    }
                case DistributionPointName.NameRelativeToCrlIssuer:
                    {
                        bravoDistributionPointName.NameRelativeToCrlIssuer =
                            RelativeDistinguishedName.GetInstance(distPointName.Name.ToAsn1Object());
                        break;
                    }
            }

            return bravoDistributionPointName;
        }

        /// <summary>
        /// Private so instances come only from GetInstance or the FullName constructor, both of
        /// which set _distributionPointName and PointType can be read.
        /// </summary>
        private BravoDistributionPointName() { }

        /// <summary>
        /// Crear un nuevo objeto de tipo FullName a partir de los GeneralNames pasados como parámetro
        /// </summary>
        /// <param name="fullName"></param>
        public BravoDistributionPointName(BravoGeneralNames fullName)
        {
            // FullName and the wrapped structure are built from the same names so they stay in
            // step; this constructor always yields the fullName [0] choice and leaves
            // NameRelativeToCrlIssuer null.
            FullName = fullName;
            _distributionPointName = new DistributionPointName(fullName.GetStructure());
        }

        /// <summary>
        /// Devuelve la estructura del objeto DistributionPointName
        /// </summary>
        public DistributionPointName GetStructure
        {
            get { return _distributionPointName; }
        }
    }
}
