using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
namespace CR_CodeCleanup
{
    /// <summary>
    /// Provides a dictionary containing mappings between cleanup rules and cleanup control pages.
    /// </summary>
    public class CleanupPagesByRule : Dictionary<CodeCleanupRuleBase, AdvancedCleanupRuleControl>
    {
    }

    /// <summary>
    /// Provides a per-language dictionary containing mappings between cleanup rules and cleanup control pages.
    /// </summary>
    public class CleanupPagesByLanguage : Dictionary<string, CleanupPagesByRule>
    {

        /// <summary>
        /// Retrieves the control page associated with the given cleanup rule and language.
        /// </summary>
        /// <param name="language">The language the user is cleaning up code for (e.g. "C#")</param>
        /// <param name="rule">The rule being displayed.</param>
        public AdvancedCleanupRuleControl GetPage(string language, CodeCleanupRuleBase rule)
        {
            if (string.IsNullOrEmpty(language) || rule == null)
                return null;

            CleanupPagesByRule pageByRule;
            // A language key stored with a null map is treated as absent, so lookups return null
            // instead of throwing.
            if (!TryGetValue(language, out pageByRule) || pageByRule == null)
                return null;

            AdvancedCleanupRuleControl result;
            if (pageByRule.TryGetValue(rule, out result))
                return result;

            return null;
        }

        public void AddPage(string language, CodeCleanupRuleBase rule, AdvancedCleanupRuleControl page)
        {
            // Incomplete input is ignored silently rather than throwing, so nothing partial is
            // ever stored.
            if (string.IsNullOrEmpty(language) || rule == null || page == null)
                return;

            CleanupPagesByRule pagesByRule;
            // A missing or null per-language map is replaced here, so a null entry never blocks
            // adding pages.
            if (!TryGetValue(language, out pagesByRule) || pagesByRule == null)
            {
                pagesByRule = new CleanupPagesByRule();
                this[language] = pagesByRule;
            }
            // The indexer overwrites any page already registered for this rule, so the last page
            // added wins.
            pagesByRule[rule] = page;
        }
    }

    /// <summary>
    /// Base settings page for one cleanup rule; the virtual members do nothing unless a derived
    /// page overrides them.
    /// </summary>
    public class AdvancedCleanupRuleControl : ZenmeRixUserControl
    {
        internal virtual void RestoreDefaults()
        {
        }

        public virtual void CommitChanges(CodeCleanupRuleBase rule)
        {
        }

        public virtual void Initialize(CodeCleanupRuleBase rule)
        {
        }
    }

    /// <summary>
    /// Marks a page class with the single rule type it edits; only one target is allowed per class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    class AdvancedOptionsTargetAttribute : Attribute
    {
        public AdvancedOptionsTargetAttribute(Type targetRuleType)
        {
            this.TargetRuleType = targetRuleType;
        }

        public Type TargetRuleType { get; private set; }
    }
}
