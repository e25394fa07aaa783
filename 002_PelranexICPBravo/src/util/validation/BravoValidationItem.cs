/*
 * Holds one validation finding: the area and the rule it concerns plus a message, which ToString
 * returns so that items print as their text.
 */
namespace Pelranex.ICPBravo.util.validation
{
    /// <summary>
    /// Item de um relatório de validação.
    /// </summary>
    public class BravoValidationItem
    {
        public ReportType ReportType { get; set; }

        public Operation Operation { get; set; }

        public string Message { get; set; }

        public BravoValidationItem()
        {
        }

        public BravoValidationItem(ReportType reportType, Operation operation, string format, params object[] args)
        {
            ReportType = reportType;
            Operation = operation;
            // With no args the format is kept verbatim, so its braces need no escaping; ("Falha
            // {0}", "x") gives "Falha x".
            Message = args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
