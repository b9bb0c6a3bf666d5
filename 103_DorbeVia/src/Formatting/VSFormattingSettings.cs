/*
 * Maps Visual Studio C# text-editor options onto CodeRush formatting rules. A subclass fills the
 * rule list through AddRule in Initialize. Load reads each mapping's value from the DTE
 * "TextEditor"/"CSharp-Specific" properties, and Assign passes those mappings into the given
 * formatting rules.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using EnvDTE;

namespace DorbeVia.Formatting
{
    // DO NOT localize the VS rules

    #region VSFormatting class
    abstract class VSFormattingSettings
    {
        /// <summary>
        /// Mappings are kept in the order they were added, and duplicates are kept too, so each
        /// lookup returns the first match.
        /// </summary>
        List<VSFormattingRule> _VSRules;
        #region Contstructors
        public VSFormattingSettings()
        {
            _VSRules = new List<VSFormattingRule>();
            Initialize();
        }
        #endregion
        /// <summary>
        /// The base constructor calls this before any subclass constructor body runs, so it must
        /// not rely on state that such a body sets.
        /// </summary>
        protected abstract void Initialize();

        protected void AddRule(string vsRule, string crRule)
        {
            AddRule(vsRule, crRule, false);
        }
        protected void AddRule(string vsRule, string crRule, bool inverted)
        {
            _VSRules.Add(new VSFormattingRule(vsRule, crRule, inverted));
        }

        /// <summary>
        /// Returns false when there is no DTE, when the property page is missing, or when reading
        /// it throws. An exception from one rule is swallowed, so the remaining rules still load
        /// and the result stays true.
        /// </summary>
        public bool Load()
        {
            try
            {
                DTE dte = CodeRush.ApplicationObject;
                if (dte == null)
                    return false;
                EnvDTE.Properties properties = dte.Properties["TextEditor", "CSharp-Specific"];
                if (properties == null)
                    return false;
                foreach (VSFormattingRule vsRule in _VSRules)
                    try
                    {
                        vsRule.Load(properties);
                    }
                    catch
                    {
                    }
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// A null sequence is ignored. Otherwise every mapping is offered every formatting rule.
        /// </summary>
        public void Assign(IEnumerable<BaseFormattingRule> formattingRules)
        {
            if (formattingRules == null)
                return;
            foreach (BaseFormattingRule formattingRule in formattingRules)
                foreach (VSFormattingRule vsRule in _VSRules)
                    vsRule.Assign(formattingRule);
        }
        /// <summary>
        /// Returns null for a null or empty name, or when no mapping matches.
        /// </summary>
        public VSFormattingRule GetByCRRule(string crRuleName)
        {
            if (string.IsNullOrEmpty(crRuleName))
                return null;
            foreach (VSFormattingRule vsRule in _VSRules)
                if (vsRule.CRRuleName == crRuleName)
                    return vsRule;
            return null;
        }
        public VSFormattingRule GetByVSRule(string vsRuleName)
        {
            if (string.IsNullOrEmpty(vsRuleName))
                return null;
            foreach (VSFormattingRule vsRule in _VSRules)
                if (vsRule.VSRuleName == vsRuleName)
                    return vsRule;
            return null;
        }
    }
    #endregion
}
