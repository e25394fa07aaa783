using Pelranex.ICPBravo.util.validation;

namespace ICPBravoAccess.Windows.Common.models.request
{
  public class EncryptRequestContent : RequestContent
  {
    /// <summary>
    /// Thumbprint do certificado com o qual será feita a criptografia.
    /// </summary>
    public string thumbprint { get; set;}

    /// <summary>
    /// Dados para encriptar em Base 64
    /// </summary>
    public string toEncrypt { set; get; }

    /// <summary>
    /// True caso queira utilizar o padrão OAEP.
    /// </summary>
    public bool oaep { get; set; }

    #region Methods

    /// <summary>
    /// Checks only that thumbprint and toEncrypt are non-empty, since oaep is a bool with no
    /// missing state. Each empty field adds its own error named after the field, so both can be
    /// reported together.
    /// </summary>
    public override BravoValidationReport ValidateRequestContent()
    {
      BravoValidationReport report = new BravoValidationReport();

      if (string.IsNullOrEmpty(thumbprint))
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = "Thumbprint";
        report.AddError(item);
      }

      if (string.IsNullOrEmpty(toEncrypt))
      {
        BravoValidationItem item = new BravoValidationItem();
        item.Message = "ToEncrypt";
        report.AddError(item);
      }

      return report;
    }
    #endregion
  }
}
