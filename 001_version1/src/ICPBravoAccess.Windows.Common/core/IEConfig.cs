namespace ICPBravoAccess.Windows.Common.core
{
  /// <summary>
  /// Installed and minimum required version strings for the IE app.
  /// </summary>
  public class IEConfig
  {
    /// <summary>
    /// Versao atual instalada.
    /// </summary>
    public string Current { get; set; }

    /// <summary>
    /// Versão minima exigida.
    /// </summary>
    public string Minimal { get; set; }
  }
}
