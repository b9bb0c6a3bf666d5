/*
 * Declares a rule that inspects code differences with their comparing contexts, reports whether it
 * can advise, and returns or resets its advice list.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor
{
    public interface IAdvisingRule
    {
        void CheckCodeDifferences(CodeDifferenceCollection differences, IEnumerable<ComparingContext> contexts);
        bool CanAdvise();
        void ResetAdvices();
        IList<FeatureAdvice> GetAdvices();
        bool Break { get; }
    }
}
