/*
 * Declares the CAdES type as BravoSignedData with no additions.
 */
namespace Pelranex.ICPBravo.ades.cades
{
    public class Cades:Pelranex.ICPBravo.src.ades.cades.BravoSignedData
    {
    }
}
