/*
 * Base for providers that supply an ordered sequence of normalization rules.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    public abstract class NormalizationRulesProvider
    {
        public abstract IEnumerable<INormalizationRule> Get();
    }
}
