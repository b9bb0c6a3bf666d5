using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    /// <summary>
    /// Rules Provider used for source code reformatting (unlike clone detection normalization), so none of the semantically significant statements is removed.
    /// </summary>
    public class ConsolidationNormalizationRulesProvider : NormalizationRulesProvider
    {
        /// <summary>
        /// No unused-local removal or variable cleaning runs here, so no statement that changes
        /// behaviour is dropped.
        /// </summary>
        public override IEnumerable<INormalizationRule> Get()
        {
            yield return new RemoveEmptyStatementNormalizationRule();
            
            yield return new QualificationNormalizationRule();
            
            yield return new SortLocalsNormalizationRule();
            yield return new MoveInitizationToDeclarationNormalizationRule();
            yield return new InlineTempsNormalizationRule();
            
            // Parameters are sorted before renaming so names are assigned in a stable order.
            yield return new SortParametersNormalizationRule();
            yield return new RenameLocalsNormalizationRule();
        }
    }
}
