/*
 * Rules that prune FeatureAdvisorHistory when new advice arrives. Combine on
 * AdviceCombiningRuleBase removes every other advice in history that is combinable, still bound in
 * AdviceCodeBinder, of the same element type and accepted by the subclass's CheckBindingRanges.
 * The property and catch-statement rules accept advice whose ranges all fit inside the bounding
 * range of the new advice. RenamingCombiningRule compares the new advice only with the latest
 * other advice and removes that one when their ranges start at the same points.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureAdvisor
{
    public abstract class AdviceCombiningRuleBase : IAdviceCombiningRule
    {
        #region Implementation of IAdviceCombiningRule

        protected abstract bool CheckBindingRanges(FeatureAdvice advice, FeatureAdvice newAdvice);
        public abstract LanguageElementType GetElementType();
        /// <summary>
        /// Returns the bounding range, from the earliest start to the latest end: (3,0)-(3,10) and
        /// (1,4)-(2,2) give (1,4)-(3,10); null or empty input gives SourceRange.Empty.
        /// </summary>
        protected SourceRange GetCombinedRange(SourceRange[] bindingRanges)
        {
            if (bindingRanges == null || bindingRanges.Length == 0)
                return SourceRange.Empty;
            SourcePoint start = bindingRanges[0].Start;
            SourcePoint end = bindingRanges[0].End;
            foreach (SourceRange range in bindingRanges)
            {
                if (range.StartsBefore(start.Line, start.Offset))
                    start = range.Start;
                if (range.EndsAfter(end.Line, end.Offset))
                    end = range.End;
            }
            return new SourceRange(start, end);
        }
        protected virtual List<FeatureAdvice> GetAdviceForCombine(FeatureAdvice newAdvice)
        {
            List<FeatureAdvice> result = new List<FeatureAdvice>();
            // The filters are applied in order, and the new advice itself, identified by
            // reference, never qualifies.
            foreach (FeatureAdvice advice in FeatureAdvisorHistory.Instance.Advices)
            {
                if (ReferenceEquals(advice, newAdvice))
                    continue;
                if (!advice.IsCombinable)
                    continue;
                if (!AdviceCodeBinder.Instance.IsBinded(advice))
                    continue;
                if (advice.ElementType != newAdvice.ElementType)
                    continue;
                if (!CheckBindingRanges(advice, newAdvice))
                    continue;
                result.Add(advice);
            }
            return result;
        }

        public void Combine(FeatureAdvice newAdvice)
        {
            List<FeatureAdvice> advicesForRemove = GetAdviceForCombine(newAdvice);
            // All matches are removed in a single call, and an empty list is passed on as well.
            FeatureAdvisorHistory.Instance.RemoveAdvice(advicesForRemove);
        }

        #endregion

        /// <summary>
        /// The defaults leave the name unchecked but check advice type and element type, with type
        /// Template and an empty name.
        /// </summary>
        public virtual bool CheckAdviceName()
        {
            return false;
        }

        public virtual bool CheckAdviceType()
        {
            return true;
        }

        public virtual bool CheckElementType()
        {
            return true;
        }

        public virtual string GetAdviceName()
        {
            return string.Empty;
        }

        public virtual FeatureAdviceType GetAdviceType()
        {
            return FeatureAdviceType.Template;
        }
    }

    public class PropertyCombiningRule : AdviceCombiningRuleBase
    {
        public override LanguageElementType GetElementType()
        {
            return LanguageElementType.PropertyDeclaration;
        }
        /// <summary>
        /// The old advice is removed only when every one of its ranges lies inside the new advice's
        /// bounding range; an old advice with an empty range array passes.
        /// </summary>
        protected override bool CheckBindingRanges(FeatureAdvice advice, FeatureAdvice newAdvice)
        {
            SourceRange combinedRange = GetCombinedRange(newAdvice.BindingRanges);
            foreach (SourceRange range in advice.BindingRanges)
                if (!combinedRange.Contains(range))
                    return false;
            return true;
        }
    }

    /// <summary>
    /// Applies to refactoring advice named Renaming and, unlike the base rules, removes at most one
    /// advice.
    /// </summary>
    public class RenamingCombiningRule : IAdviceCombiningRule
    {

        private bool CheckBindingRanges(FeatureAdvice advice, FeatureAdvice latestAdvice)
        {
            if (advice == null || latestAdvice == null)
                return false;
            if (advice.BindingRanges == null || latestAdvice.BindingRanges == null)
                return false;
            // Both advices need the same number of ranges, which are paired by index.
            if (advice.BindingRanges.Length != latestAdvice.BindingRanges.Length)
                return false;
            int i;
            for (i = 0; i < latestAdvice.BindingRanges.Length; i++)
            {
                SourceRange latestAdviceBindingRange = latestAdvice.BindingRanges[i];
                SourceRange advicBindingRange = advice.BindingRanges[i];
                // Only starts are compared, so ranges of different lengths at the same places
                // still match.
                if (latestAdviceBindingRange.Start != advicBindingRange.Start)
                    return false;
            }
            return true;
        }
        private FeatureAdvice GetLatestAdvice(FeatureAdvice advice)
        {
            FeatureAdvice latestAdvice = FeatureAdvisorHistory.Instance.GetLatestAdvice();
            if (ReferenceEquals(latestAdvice, advice))
            {
                // When the latest advice is the one being combined, GetAdvice(1) is used instead,
                // or null when the history holds only that one.
                latestAdvice = FeatureAdvisorHistory.Instance.AdviceCount > 1 ?
                    FeatureAdvisorHistory.Instance.GetAdvice(1) : null;
            }
            return latestAdvice;
        }
        public void Combine(FeatureAdvice advice)
        {
            FeatureAdvice latestAdvice = GetLatestAdvice(advice);
            if (latestAdvice == null)
                return;
            if (CheckBindingRanges(advice, latestAdvice))
                FeatureAdvisorHistory.Instance.RemoveAdvice(latestAdvice);
        }

        public bool CheckAdviceName()
        {
            return true;
        }

        public bool CheckAdviceType()
        {
            return true;
        }

        /// <summary>
        /// Element type is not part of this rule's match.
        /// </summary>
        public bool CheckElementType()
        {
            return false;
        }

        public LanguageElementType GetElementType()
        {
            throw new NotImplementedException();
        }

        public string GetAdviceName()
        {
            return "Renaming";
        }

        public FeatureAdviceType GetAdviceType()
        {
            return FeatureAdviceType.Refactoring;
        }
    }

    public class TryCatchCombiningRule : AdviceCombiningRuleBase
    {
        public override LanguageElementType GetElementType()
        {
            return LanguageElementType.CatchStatement;
        }
        /// <summary>
        /// Uses the same containment test as PropertyCombiningRule, applied to catch statements.
        /// </summary>
        protected override bool CheckBindingRanges(FeatureAdvice advice, FeatureAdvice newAdvice)
        {
            SourceRange combinedRange = GetCombinedRange(newAdvice.BindingRanges);
            foreach (SourceRange range in advice.BindingRanges)
                if (!combinedRange.Contains(range))
                    return false;
            return true;
        }
    }
}
