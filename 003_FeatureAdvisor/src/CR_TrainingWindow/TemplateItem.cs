/*
 * Represents one named item with a description and a set of template full names, each carried by a
 * TemplateDataName with an optional list of data-item indexes. Membership is kept in a dictionary
 * keyed by full name, which the add, remove and lookup methods work on. The TemplateNames list
 * property is the form that is serialized. PrepareSerialization copies the dictionary into that
 * list before saving, and AfterDeserialization rebuilds the dictionary from the list after
 * loading. InitContexts resolves the names against a per-language template cache into a
 * TemplatesContexts object, which IsSatisfied then queries.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    /// <summary>
    /// Storage element. Independent from Xml stuff
    /// </summary>
    public class TemplateItem  {

        private string name;
        private string description;

        /// <summary>
        /// List form of the names, exposed through the TemplateNames property for XML; it is only
        /// in step with templatesNames right after PrepareSerialization or AfterDeserialization.
        /// </summary>
        private List<TemplateDataName> names = null;
        /// <summary>
        /// Working set keyed by full template name, which keeps each name at most once.
        /// </summary>
        private Dictionary<string, TemplateDataName> templatesNames = null;

        /// <summary>
        /// Null until InitContexts runs, and while it is null IsSatisfied returns false.
        /// </summary>
        private TemplatesContexts context = null;

        //tree constructor
        public TemplateItem(string name, string description) {
            this.name = name;
            this.description = description;
            // The parameterless XML constructor leaves this null, and AfterDeserialization creates
            // it once the list has been read.
            templatesNames = new Dictionary<string, TemplateDataName>();
        }

        /// <summary>
        /// Xml constructor
        /// </summary>
        public TemplateItem() {
        }

        public void PrepareSerialization() {
            //names is filled up only when saving into Xml on save
            if (templatesNames == null)
                return;
            if (names == null)
                names = new List<TemplateDataName>();
            else
                names.Clear();
            foreach (TemplateDataName data in templatesNames.Values) {
                if (data != null) {
                    // A null list and an empty list both mean every data item of the template (see
                    // TemplateContext), so empty lists are stored as null.
                    if (data.Indexes != null && data.Indexes.Count == 0)
                        data.Indexes = null;
                    names.Add(data);
                }
            }
        }

        public void AfterDeserialization() {
            if (names == null)
                return;
            ProfilingHelper.Enter();
            //fill up persistant data 
            if (templatesNames == null)
                templatesNames = new Dictionary<string, TemplateDataName>();
            else
                //protect against multisaves
                templatesNames.Clear();
            foreach (TemplateDataName data in names) {
                if (data != null) {
                    string strName = data.Name;
                    if (strName != null) {
                        if (data.Indexes != null && data.Indexes.Count == 0)
                            data.Indexes = null;
                        // Entries without a name are dropped. Two entries with the same name make
                        // Dictionary.Add throw an ArgumentException.
                        templatesNames.Add(strName, data);
                    }
                }
            }
            ProfilingHelper.Exit();
        }

        public void InitContexts(TemplateNames templatesCache) {
            if (templatesCache == null || templatesNames == null)
                return;
            ProfilingHelper.Enter();
            // A fresh object each time, so calling Init again replaces the old contexts instead of
            // adding to them.
            context = new TemplatesContexts();
            foreach (TemplateDataName data in templatesNames.Values)
                InitTemplateContext(data, templatesCache);
            ProfilingHelper.Exit();
        }

        public bool HasTemplateName(string templateName) {
            if (String.IsNullOrEmpty(templateName) || templatesNames == null)
                return false;
            return templatesNames.ContainsKey(templateName);
        }

        /// <summary>
        /// Add new template name
        /// </summary>
        public void AddTemplate(string fullName) {
            if (String.IsNullOrEmpty(fullName))
                return;
            if (templatesNames == null)
                templatesNames = new Dictionary<string, TemplateDataName>();
            else
                //already added
                if (templatesNames.ContainsKey(fullName))
                    return;
            // Only the name is recorded here; indexes are added afterwards through AddOnlyIndex on
            // a name that already exists.
            templatesNames.Add(fullName, new TemplateDataName(fullName));
        }

        /// <summary>
        /// Has no effect unless the full name was added first through AddTemplate or loaded from
        /// XML.
        /// </summary>
        public void AddOnlyIndex(string fullName, int index) {
            //-1 means no index. But index has to be positive
            if (index < 0 || !HasTemplateName(fullName))
                return;
            TemplateDataName names = templatesNames[fullName];
            if (names == null)
                return;
            names.AddIndex(index);
        }

        public void RemoveOnlyIndex(string fullName, int index) {
            //-1 means no index. But index has to be positive
            if (index < 0 || !HasTemplateName(fullName))
                return;
            TemplateDataName names = templatesNames[fullName];
            if (names == null)
                return;
            names.RemoveIndex(index);
        }

        public void RemoveTemplate(string fullName) {
            if (String.IsNullOrEmpty(fullName) || !HasTemplateName(fullName))
                return;
            // The existing context still includes this template until InitContexts runs again.
            templatesNames.Remove(fullName);
        }

        /// <summary>
        /// Tries to restore template context from cache. 
        /// Own stored name string is used to retrieve CR Template.
        /// Template context is subsequently used to build phisycal tree
        /// </summary>
        private void InitTemplateContext(TemplateDataName data, TemplateNames templatesCache) {
            if (templatesCache == null || data == null)
                return;
            // The name must match the cache key built by TemplateNames: category path and template
            // name joined with "/", for example "A/B/name". Names that are not found are skipped
            // silently.
            string fullName = data.Name;
            // Templates in cache are pointing to template that should be offered to the user
            Template template = templatesCache.GetTemplate(fullName);
            // could be not present
            if (template == null)
                return;
            if (context == null)
                context = new TemplatesContexts();
            context.AddTemplateContexts(data, template);
        }

        /// <summary>
        /// Using different indexes
        /// </summary>
        public bool IsSatisfied() {
            // Returns true when at least one resolved template has a matching data item.
            if (context == null)
                return false;
            return context.IsSatisfied();
        }

        #region public overrides
        public override string ToString() {
            return Name;
        }
        #endregion public overrides

        public string Name {
            set { name = value; }
            get { return name; }
        }

        public string Description {
            set { description = value;}
            get { return description;  }
        }

        /// <summary>
        /// Changes made through AddTemplate or RemoveTemplate show up here only after
        /// PrepareSerialization.
        /// </summary>
        public List<TemplateDataName> TemplateNames {
            set { names = value;}
            get { return names; }
        }

        public TemplateDataName GetDataName(string fullName) {
            if (!HasTemplateName(fullName))
                return null;
            return (TemplateDataName)templatesNames[fullName];
        }
    }
}
