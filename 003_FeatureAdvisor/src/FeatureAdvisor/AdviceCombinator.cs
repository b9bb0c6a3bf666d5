/*
 * Passes each advice to every registered combining rule whose enabled checks on element type,
 * advice type and name all match it. The constructor stores itself as the shared instance, and
 * Combine locks on that shared instance, so calls through any object are serialized.
 */
namespace FeatureAdvisor
{
    using System.Collections.Generic;

    public class AdviceCombinator
    {
        private static AdviceCombinator _Instance;
        private List<IAdviceCombiningRule> _Rules;

        public static AdviceCombinator Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AdviceCombinator();
                }

                return _Instance;
            }
        }

        public AdviceCombinator()
        {
            // Each new object replaces the shared instance, so Instance then returns the latest
            // one.
            _Instance = this;

            RegisterRules();
        }

        public void RegisterRules()
        {
            // A new list is built, so calling this again drops earlier rules instead of
            // duplicating them.
            _Rules = new List<IAdviceCombiningRule>();

            _Rules.Add(new PropertyCombiningRule());
            _Rules.Add(new TryCatchCombiningRule());
            _Rules.Add(new RenamingCombiningRule());
        }

        private bool CanApply(IAdviceCombiningRule rule, FeatureAdvice advice)
        {
            // Starting at true means a rule with no checks enabled matches every advice.
            bool result = true;

            if (rule.CheckElementType())
            {
                result = result && (rule.GetElementType() == advice.ElementType);
            }

            if (rule.CheckAdviceType())
            {
                result = result && (rule.GetAdviceType() == advice.Type);
            }

            if (rule.CheckAdviceName())
            {
                result = result && (rule.GetAdviceName() == advice.Name);
            }

            return result;
        }

        public void Combine(FeatureAdvice advice)
        {
            lock (_Instance)
            {
                // Rules run in registration order, and several may combine the same advice.
                foreach (var adviceMergingRule in _Rules)
                {
                    if (CanApply(adviceMergingRule, advice))
                    {
                        adviceMergingRule.Combine(advice);
                    }
                }
            }
        }
    }
}
