using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    /// <summary>
    /// Separated helper class to avoid too much unnecessary calls
    /// Loads CRL templates. Templates are organized using tree where top element is TemplateCategory. 
    /// Category may contain templates or some other categories. 
    /// For T.C. templates stored in cache. Stored element is flat cache of valid templates keyed by their category path. 
    /// </summary>
    public class TemplateNames {

        //divide template names within a group either as info as well as our cache key 
        //should just in case if Dot is used as Template symbol
        public const string CategoryDelemiter = "/";

        private Dictionary<string, Template> templateNames = null;
        private static Dictionary<string, TemplateNames> cache = null;

        private TemplateNames() { }

        public static TemplateNames Get(string languageId) {
            ProfilingHelper.Enter();
            // A null languageId also wipes the whole cache.
            if (cache == null || languageId == null)
                cache = new Dictionary<string, TemplateNames>();
            if (languageId == null) {
                ProfilingHelper.Exit();
                return null;
            }
            if (cache.ContainsKey(languageId)) {
                ProfilingHelper.LogConditions("cache.ContainsKey(languageId)");
                ProfilingHelper.Exit();
                return cache[languageId];
            }

            //find CRL languages
            TemplateCategoryCollection templateCategories = CodeRush.Templates.GetCategories(languageId);
            if (templateCategories == null) {
                ProfilingHelper.Exit();
                return null;
            }
            TemplateNames instance = new TemplateNames();
            //instansiate root building
            instance.BuildCategoryTemplateTree(templateCategories, new StringBuilder());
            cache.Add(languageId, instance);
            ProfilingHelper.Exit();
            return instance;
        }

        public Template GetTemplate(string fullName) {
            if (String.IsNullOrEmpty(fullName) || templateNames == null || !templateNames.ContainsKey(fullName))
                return null;
            return templateNames[fullName];
        }

        // Populates templateNames from the templates
        private void BuildCategoryTemplateTree(TemplateCategoryCollection categories, StringBuilder parent) {
            if (categories == null)
                return;
            ProfilingHelper.Enter();
            //walk though tree
            for (int i = 0; i < categories.Count; i++) {
                TemplateCategory category = categories[i];
                if (category != null && category.Enabled) {
                    //will be sent down to all child
                    StringBuilder name = new StringBuilder(Concat(parent.ToString(),category.Name));
                    // Child categories are walked before this category's own templates. A disabled
                    // category hides its whole subtree.
                    BuildCategoryTemplateTree(category.Categories, name);
                    string parentName = name.ToString();
                    foreach (Template tpl in category.Templates) {
                        if (tpl.Enabled) {
                            string tplName = tpl.Name;
                            //ignore our own collection placeholders
                            //also ignore instance templates in that case Name is #templates
                            //which is not unique
                            if (!String.IsNullOrEmpty(tplName) && tplName[0] != '#') {
                                if (templateNames == null)
                                    templateNames = new Dictionary<string, Template>();
                                // Add throws if two enabled templates produce the same path.
                                templateNames.Add(Concat(parentName, tplName), tpl);
                            }
                        }
                    }
                }
            }
            ProfilingHelper.Exit();
        }

        /// <summary>
        /// Empty parts are dropped rather than joined. Concat("", "x") gives "x", and Concat("A",
        /// "x") gives "A/x".
        /// </summary>
        public static string Concat(string str1, string str2) {
            if (String.IsNullOrEmpty(str1) && String.IsNullOrEmpty(str2))
                return string.Empty;
            if (String.IsNullOrEmpty(str1))
                return str2;
            if (String.IsNullOrEmpty(str2))
                return str1;
            return String.Format("{0}{1}{2}", str1, CategoryDelemiter, str2);
        }
    }
}
