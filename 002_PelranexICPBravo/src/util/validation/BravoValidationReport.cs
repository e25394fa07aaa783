/*
 * Collects validation items in three lists by severity, where only errors affect validity. Reports
 * from several steps are combined by appending, and the error messages can be flattened into one
 * line for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelranex.ICPBravo.util.validation
{
    /// <summary>
    /// Relatório de validação: erros, avisos e informações.
    /// </summary>
    public class BravoValidationReport
    {
        public List<BravoValidationItem> Errors { get; } = new List<BravoValidationItem>();

        public List<BravoValidationItem> Warnings { get; } = new List<BravoValidationItem>();

        public List<BravoValidationItem> Infos { get; } = new List<BravoValidationItem>();

        /// <summary>
        /// Verdadeiro quando não há erros.
        /// </summary>
        public bool IsValid
        {
            get { return Errors.Count == 0; }
        }

        public void AddError(BravoValidationItem item)
        {
            Errors.Add(item);
        }

        public void AddWarning(BravoValidationItem item)
        {
            Warnings.Add(item);
        }

        public void AddInfo(BravoValidationItem item)
        {
            Infos.Add(item);
        }

        public void MergeWith(BravoValidationReport report)
        {
            if (report == null)
            {
                // A null report is ignored, so a step's null result can be merged without a check.
                return;
            }
            // Items are appended in order, after any already present, as the same object
            // references rather than copies.
            Errors.AddRange(report.Errors);
            Warnings.AddRange(report.Warnings);
            Infos.AddRange(report.Infos);
        }

        /// <summary>
        /// As mensagens de erro numa só linha.
        /// </summary>
        public string ErroSimpleReports()
        {
            // Two errors "A" and "B" give "A | B", and with no errors the result is an empty
            // string.
            return string.Join(" | ", Errors.Select(e => e.Message));
        }
    }
}
