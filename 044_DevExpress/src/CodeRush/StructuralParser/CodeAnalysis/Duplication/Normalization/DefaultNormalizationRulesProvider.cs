/*
 * Lists the default normalization rules in a fixed order, from qualification through to renaming
 * of locals and parameters; inline-temp handling can be switched off.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    public class DefaultNormalizationRulesProvider : NormalizationRulesProvider
    {
        public DefaultNormalizationRulesProvider()
            : base()
        {
            UseInlineTemps = true;
        }

        /// <summary>
        /// UseInlineTemps is read during enumeration, not when Get is called, and each enumeration
        /// yields new rule instances.
        /// </summary>
        public override IEnumerable<INormalizationRule> Get()
        {

            yield return new QualificationNormalizationRule();
            yield return new SortLocalsNormalizationRule();
            yield return new MoveInitizationToDeclarationNormalizationRule();
            if (UseInlineTemps)
                yield return new InlineTempsNormalizationRule();
            yield return new CleanVariablesNormalizationRule();
            yield return new RemoveUnusedLocalsNormalizationRule();
            yield return new SortParametersNormalizationRule();
            yield return new RenameLocalsAndParamsNormalizationRule();
        }
    
        public bool UseInlineTemps
        {
            get;
            set;
        }
    }
}
