/*
 * Lists the normalization rules applied to a selected code block in a fixed order, with
 * inline-temp handling switchable and a block range handed to the parameter-sorting and
 * local-renaming rules.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    public class BlockNormalizationRulesProvider : NormalizationRulesProvider
    {
        public BlockNormalizationRulesProvider()
            : base()
        {
            UseInlineTemps = true;
        }

        /// <summary>
        /// As an iterator, Get reads UseInlineTemps and BlockRange only while being enumerated, so
        /// changes made after calling Get but before enumerating still apply; each enumeration
        /// creates new rule instances.
        /// </summary>
        public override IEnumerable<INormalizationRule> Get()
        {
            yield return new RemoveBlockStatementNormalizationRule();
            yield return new RemoveEmptyStatementNormalizationRule();
            yield return new SimplifyExpressionNormalizationRule();
            yield return new ReverseIfElseNormalizationRule();
            yield return new ExpandAssignmentNormalizationRule();
            yield return new SortLocalsNormalizationRule();
            yield return new MoveInitizationToDeclarationNormalizationRule();
            if (UseInlineTemps)
                yield return new InlineTempsNormalizationRule();
            yield return new CleanVariablesNormalizationRule();
            yield return new RemoveUnusedLocalsNormalizationRule();
            yield return new SortParametersNormalizationRule(this.BlockRange);
            yield return new MakeImplicitNormalizationRule();
            yield return new RenameLocalsNormalizationRule(this.BlockRange);
        }

        public bool UseInlineTemps
        {
            get;
            set;
        }

        public SourceRange BlockRange
        {
            get;
            set;
        }

        
    }
}
