namespace Pelranex.ICPBravo.pkcs.pkcs12.integrity
{
    /// <summary>
    /// Generate BravoPkcs12 with Public Key Integrity (cms signature) Mode
    /// </summary>
    public class PublicKeyIntModeGen
    {
    }
}
