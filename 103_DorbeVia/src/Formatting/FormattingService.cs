/*
 * Supplies formatting rules for each parser language, caching one collection per language, filling
 * it from stored options and saving it back. A cached collection starts as the language's rule
 * list. Each valid options category then reads its stored values over it, falling back per rule to
 * a freshly built default collection. C# defaults also take the VS settings when those load. The
 * cache and its builders share one lock, which the same thread re-enters while it loads defaults.
 * Formatting is passed on to VSIntegration, and TemporaryRuleChanger edits a cached collection in
 * place until it is disposed.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Core;

namespace DorbeVia.Formatting
{
    internal class FormattingService : IFormattingService
    {
        /// <summary>
        /// This may be null; Format and FormatRange check for that and then do nothing.
        /// </summary>
        private VSIntegration _VsIntegration;
        /// <summary>
        /// This guards _Rules. GetRules, SetDefaults and the indexer take it, and the value getters
        /// take it through GetRules.
        /// </summary>
        private object sync = new object();

        public FormattingService(VSIntegration vsIntegration)
        {
            _VsIntegration = vsIntegration;
        }
        /// <summary>
        /// Holds one collection per language, kept until SetDefaults replaces it. Fallback default
        /// collections built during loading are never stored here.
        /// </summary>
        Dictionary<ParserLanguageID, FormattingRuleCollection> _Rules = new Dictionary<ParserLanguageID, FormattingRuleCollection>();

        private FormattingRuleCollection GetRules(ParserLanguageID languageId, bool getDefaults)
        {
            lock (sync) {
                FormattingRuleCollection formattingRuleCollection = null;
                // With getDefaults false a cached collection is returned as it is. With true the
                // cache is skipped, so each call builds a new collection.
                if (!getDefaults && _Rules.TryGetValue(languageId, out formattingRuleCollection))  
                    return formattingRuleCollection;
                switch (languageId)
                {
                    case ParserLanguageID.CSharp:
                        formattingRuleCollection = GetCSRules(getDefaults);
                        break;
                    case ParserLanguageID.VBNet:
                        formattingRuleCollection = GetVBRules(getDefaults);
                        break;
                    case ParserLanguageID.Html:
                    case ParserLanguageID.XML:
                        formattingRuleCollection = GetHtmlXmlRules(languageId, getDefaults);
                        break;
                    // An unknown language gets an empty collection, which is cached like any
                    // other.
                    default:
                        formattingRuleCollection = new FormattingRuleCollection();
                        break;
                }
                // Only non-default builds are cached. Example: the first GetRules(CSharp) runs
                // GetCSRules(false), whose loading calls GetRules(CSharp, true) once per category.
                // Those inner calls re-enter this lock on the same thread and build defaults
                // without touching _Rules, and then the loaded collection is stored here.
                if (!getDefaults)
                    _Rules[languageId] = formattingRuleCollection;
                return formattingRuleCollection;
            }
        }
        public FormattingRuleCollection GetRules(ParserLanguageID languageId)
        {
             return GetRules(languageId, false);
        }

        /// <summary>
        /// VB has no separate default source: with getDefaults true, the rule list is returned just
        /// as GetRulesByLanguage gives it.
        /// </summary>
        private FormattingRuleCollection GetVBRules(bool getDefaults)
        {
            FormattingRuleCollection rules = FormattingRuleCollection.GetRulesByLanguage(ParserLanguageID.VBNet);
            if (!getDefaults)
            {
                LoadFromOptions(rules, ParserLanguageID.VBNet);
            }
            return rules;
        }
        private FormattingRuleCollection GetCSRules(bool getDefaults)
        {
            FormattingRuleCollection rules = FormattingRuleCollection.GetRulesByLanguage(ParserLanguageID.CSharp);
            if (!getDefaults)
            {
                LoadFromOptions(rules, ParserLanguageID.CSharp);
            }
            else
            {
                // C# defaults are the rule list with the VS settings assigned over it. When Load
                // returns false, the list stays as GetRulesByLanguage gave it.
                CSharpVSFormattingSettings vsFormattingSettings = new CSharpVSFormattingSettings();
                if (vsFormattingSettings.Load())
                    vsFormattingSettings.Assign(rules);
            }
            return rules;
        }
        public void SetDefaults(ParserLanguageID languageId)
        {
            lock (sync) {
                // Replaces the cached collection with a fresh default one but writes nothing to
                // storage, so the defaults last only if Save follows. Anyone still holding the old
                // collection, such as a TemporaryRuleChanger, keeps working on the old object.
                _Rules[languageId] = GetRules(languageId, true);
            }
        }

        private FormattingRuleCollection GetHtmlXmlRules(ParserLanguageID languageId, bool getDefaults)
        {
            // Html and XML are built from the Html rules; each loads the values stored under its own
            // language, where Save writes them.
            FormattingRuleCollection rules = FormattingRuleCollection.GetRulesByLanguage(ParserLanguageID.Html);
            if (!getDefaults)
            {
                LoadFromOptions(rules, languageId);
            }
            return rules;
        }
        /// <summary>
        /// Walks every category name, skips categories that IsValidCategory rejects, and passes
        /// each remaining one a new storage for that category.
        /// </summary>
        public void LoadFromOptions(FormattingRuleCollection rules, ParserLanguageID languageId)
        {
            foreach (string categoryName in BaseFormattingOptionsPage.GetFormattingCategoryNames())
            {
                FormattingCategory category = BaseFormattingOptionsPage.GetFormattingCategory(categoryName);
                if(BaseFormattingOptionsPage.IsValidCategory(category))
                    LoadFromOptions(rules, category, languageId, BaseFormattingOptionsPage.GetStorage(category));
            }
        }
        public void LoadFromOptions(FormattingRuleCollection rules, FormattingCategory category, ParserLanguageID languageId, DecoupledStorage decoupledStorage)
        {
            // This method takes ownership of decoupledStorage and disposes it when it ends, so
            // each call needs its own storage, as the overload above provides.
            using (DecoupledStorage storage = decoupledStorage)
            {
                storage.LanguageID = ParserLanguage.ToString(languageId);
                // A new default collection is built for each category and gives the fallback value
                // when storage holds none for a rule.
                FormattingRuleCollection defaults = GetRules(languageId, true);
                foreach (BaseFormattingRule rule in rules)
                {
                    // Rules of other categories are left for their own category's call.
                    if (rule.Category == category)
                    {
                        switch (rule.EditOption)
                        {
                            case FormattingOption.YesNo:
                                // The section key is the category's ToString, and the entry key is
                                // the rule name; Save writes under the same keys.
                                rule.Value = storage.ReadBoolean(rule.Category.ToString(), rule.Name, defaults[rule.Name].Enabled);
                                break;
                            case FormattingOption.Numeric:
                                rule.Value = storage.ReadInt32(rule.Category.ToString(), rule.Name, defaults[rule.Name].IntValue);
                                break;
                            case FormattingOption.Text:
                                rule.Value = storage.ReadString(rule.Category.ToString(), rule.Name, defaults[rule.Name].StringValue);
                                break;
                            // A rule whose EditOption is not YesNo, Numeric or Text keeps its
                            // current value.
                            default:
                                break;
                        }
                    }
                }
            }
        }
        public void Save(ParserLanguageID languageId)
        {
            // Walks the categories the same way LoadFromOptions does, with a new storage for each
            // valid one.
            foreach (string categoryName in BaseFormattingOptionsPage.GetFormattingCategoryNames())
            {
                FormattingCategory category = BaseFormattingOptionsPage.GetFormattingCategory(categoryName);
                if (BaseFormattingOptionsPage.IsValidCategory(category))
                    Save(category, languageId, BaseFormattingOptionsPage.GetStorage(category));
            }
        }

        public void Save(FormattingCategory category, ParserLanguageID languageId, DecoupledStorage decoupledStorage)
        {
            // The storage passed in is disposed when this method ends, just as in LoadFromOptions.
            using (DecoupledStorage storage = decoupledStorage)
            {
                storage.LanguageID = ParserLanguage.ToString(languageId);
                // Writes the cached collection, building and loading it first if it is absent.
                // Values changed through the rule objects are saved as they stand, including any a
                // TemporaryRuleChanger has not yet restored.
                FormattingRuleCollection rules = GetRules(languageId);
                foreach (BaseFormattingRule rule in rules)
                {
                    if (rule.Category == category)
                    {
                        switch (rule.EditOption)
                        {
                            case FormattingOption.YesNo:
                                storage.WriteBoolean(rule.Category.ToString(), rule.Name, rule.BoolValue);
                                break;
                            case FormattingOption.Numeric:
                                storage.WriteInt32(rule.Category.ToString(), rule.Name, rule.IntValue);
                                break;
                            case FormattingOption.Text:
                                storage.WriteString(rule.Category.ToString(), rule.Name, rule.StringValue);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gives the same result as GetRules(languageId); the lock is re-entrant, so the nested
        /// GetRules call can take it again.
        /// </summary>
        public FormattingRuleCollection this[ParserLanguageID languageId] { 
            get {
                lock (sync) {
                    if (_Rules.ContainsKey(languageId)) return _Rules[languageId];
                    else {
                        FormattingRuleCollection o = GetRules(languageId);
                        _Rules[languageId] = o;
                        return o;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the rule's current integer value; an unknown option name
        /// gives 0.
        /// </summary>
        public int GetIntValue(ParserLanguageID languageId, string optionName)
        {
            BaseFormattingRule rule = GetRules(languageId)[optionName];
            if (rule == null)
                return 0;
            return rule.IntValue;
        }
        /// <summary>
        /// An unknown option name gives an empty string.
        /// </summary>
        public string GetStringValue(ParserLanguageID languageId, string optionName)
        {
            BaseFormattingRule rule = GetRules(languageId)[optionName];
            if (rule == null)
                return string.Empty;
            return rule.StringValue;
        }
        public bool Enabled(ParserLanguageID languageId, string optionName)
        {
            // An unknown option name reads as disabled.
            BaseFormattingRule rule = GetRules(languageId)[optionName];
            return (rule != null && rule.Enabled);
        }
        /// <summary>
        /// Returns false without formatting when there is no VSIntegration; otherwise it returns
        /// whatever VSIntegration reports.
        /// </summary>
        public bool Format(SourceFile file, SourceRange range)
        {
            if (_VsIntegration == null)
                return false;
            return _VsIntegration.Format(file, range);
        }

        public void FormatRange(SourceFile file, SourceRange range)
        {
            if (_VsIntegration == null)
                return;
            _VsIntegration.FormatRange(file, range);
        }

        /// <summary>
        /// The changer works on the cached collection itself, so its changes are seen by every
        /// caller of this service until it is disposed.
        /// </summary>
        public IRuleChanger GetRuleChanger(ParserLanguageID language)
        {
            return new TemporaryRuleChanger(this.GetRules(language));
        }
    }
    /// <summary>
    /// Applies temporary values to rules of one collection and puts the old values back on Dispose.
    /// Using it in a using block makes the restore run even when an exception is thrown.
    /// </summary>
    class TemporaryRuleChanger : IRuleChanger, IDisposable
    {
        public TemporaryRuleChanger(FormattingRuleCollection rules)
        {
            _Rules = rules;
        }

        FormattingRuleCollection _Rules;
        /// <summary>
        /// Created on the first successful change; it maps each changed rule to its value from
        /// before that change.
        /// </summary>
        Dictionary<BaseFormattingRule, object> _ChangedRules;
        /// <summary>
        /// Remembers the value from before the first change so Dispose can restore it; changing the
        /// same rule a second time keeps that first remembered value.
        /// </summary>
        public bool AddRuleValue(string ruleName, object newValue)
        {
            BaseFormattingRule rule = _Rules[ruleName];
            // An unknown name changes nothing and records nothing.
            if (rule == null)
                return false;
            if (_ChangedRules == null)
                _ChangedRules = new Dictionary<BaseFormattingRule, object>();
            if (!_ChangedRules.ContainsKey(rule))
                _ChangedRules.Add(rule, rule.Value);
            rule.Value = newValue;
            return true;
        }

        public void Dispose()
        {
            if (_ChangedRules == null)
                return;
            // Each rule appears once, so the restore order does not matter. The map is kept
            // afterwards, so a second Dispose writes the same old values again.
            foreach (KeyValuePair<BaseFormattingRule, object> changedRule in _ChangedRules)
                changedRule.Key.Value = changedRule.Value;
        }
    }
}
