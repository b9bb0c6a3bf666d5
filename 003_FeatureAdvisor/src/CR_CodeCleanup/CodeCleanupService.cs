using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    /// <summary>
    /// The code cleanup rules of each language, as the options page shows them: every rule class of
    /// this assembly that serves the language, with its on/off state and order read from and saved
    /// to the options storage (one section a language).
    /// </summary>
    public class CodeCleanupService
    {
        const string STR_ApplyFormatting = "ApplyFormatting";
        const string STR_EnableConfirmation = "EnableConfirmation";
        const string STR_IndexSuffix = ".Index";

        readonly Dictionary<ParserLanguageID, CodeCleanupSettings> _Settings = new Dictionary<ParserLanguageID, CodeCleanupSettings>();

        static DecoupledStorage GetStorage()
        {
            return CodeRush.Options.GetStorage(OptCodeCleanup.GetCategory(), OptCodeCleanup.GetPageName());
        }

        /// <summary>The settings of a language, read from the storage the first time they are asked for.</summary>
        public CodeCleanupSettings GetCleanupRules(ParserLanguageID language)
        {
            CodeCleanupSettings settings;
            if (_Settings.TryGetValue(language, out settings))
                return settings;
            settings = new CodeCleanupSettings(language);
            string section = language.ToString();
            using (DecoupledStorage storage = GetStorage())
            {
                settings.ApplyFormatting = storage.ReadBoolean(section, STR_ApplyFormatting, false);
                settings.EnableConfirmation = storage.ReadBoolean(section, STR_EnableConfirmation, true);
                foreach (Type type in LoadableTypes())
                {
                    if (type.IsAbstract || !typeof(CodeCleanupRuleBase).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    CodeCleanupRuleBase rule = (CodeCleanupRuleBase)Activator.CreateInstance(type);
                    if (rule.SupportedLanguage != ParserLanguageID.None && rule.SupportedLanguage != language)
                        continue;
                    rule.Value = storage.ReadBoolean(section, rule.Name, (bool)rule.DefaultValue);
                    rule.Index = storage.ReadInt32(section, rule.Name + STR_IndexSuffix, settings.Rules.Count);
                    rule.LoadAdvancedOptions(storage);
                    settings.Rules.Add(rule);
                }
            }
            settings.Rules.Sort((x, y) => x.Index != y.Index ? x.Index.CompareTo(y.Index) : string.CompareOrdinal(x.Name, y.Name));
            _Settings[language] = settings;
            return settings;
        }

        /// <summary>Drops the settings read so far: the next request reads them from the storage again.</summary>
        public void ResetCleanupRules()
        {
            _Settings.Clear();
        }

        /// <summary>Writes the settings of every language read so far to the storage.</summary>
        public void SaveCodeCleanup()
        {
            using (DecoupledStorage storage = GetStorage())
                foreach (CodeCleanupSettings settings in _Settings.Values)
                {
                    string section = settings.Language.ToString();
                    storage.WriteBoolean(section, STR_ApplyFormatting, settings.ApplyFormatting);
                    storage.WriteBoolean(section, STR_EnableConfirmation, settings.EnableConfirmation);
                    foreach (CodeCleanupRuleBase rule in settings)
                    {
                        storage.WriteBoolean(section, rule.Name, rule.Enabled);
                        storage.WriteInt32(section, rule.Name + STR_IndexSuffix, rule.Index);
                        rule.SaveAdvancedOptions(storage);
                    }
                }
        }

        /// <summary>A new page of the rule's own options: the page class of this assembly marked as the rule's; null when it has none.</summary>
        /// <summary>
        /// The types of this assembly that load: where some can't (a field typed in WPF, which Mono lacks), the
        /// rules and pages are still found among the others, as the loader does.
        /// </summary>
        static Type[] LoadableTypes()
        {
            try
            {
                return typeof(CodeCleanupService).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                return Array.FindAll(ex.Types, type => type != null);
            }
        }

        public AdvancedCleanupRuleControl GetAdvancedCleanupRuleOptionsPage(CodeCleanupRuleBase rule)
        {
            if (rule == null)
                return null;
            foreach (Type type in LoadableTypes())
            {
                AdvancedOptionsTargetAttribute target = type.GetCustomAttribute<AdvancedOptionsTargetAttribute>();
                if (target != null && target.TargetRuleType == rule.GetType() && typeof(AdvancedCleanupRuleControl).IsAssignableFrom(type))
                    return (AdvancedCleanupRuleControl)Activator.CreateInstance(type);
            }
            return null;
        }
    }
}
