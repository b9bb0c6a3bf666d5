/*
 * Declares a rule with a Check and a Get method for advice name, advice type and element type,
 * plus Combine.
 */
namespace FeatureAdvisor
{
    public interface IAdviceCombiningRule
    {
        bool CheckAdviceName();
        bool CheckAdviceType();
        bool CheckElementType();

        string GetAdviceName();
        FeatureAdviceType GetAdviceType();
        DevExpress.CodeRush.StructuralParser.LanguageElementType GetElementType();

        void Combine(FeatureAdvice advice);
    }
}
