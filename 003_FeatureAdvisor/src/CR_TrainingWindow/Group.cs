using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CR_TrainingWindow {
    /// <summary>
    /// A template category of the training window: a named group of template items (kept in
    /// templatesCategories.xml, see GroupsManager), shown when the caret is on an empty line.
    /// </summary>
    public class Group {
        private string name;
        private string description;
        private List<TemplateItem> items = new List<TemplateItem>();

        /// <summary>
        /// Xml constructor
        /// </summary>
        public Group() {
        }
        public Group(string name) {
            this.name = name;
        }

        public void AddItem(TemplateItem item) {
            if (item == null)
                return;
            items.Add(item);
        }

        public void PrepareSerialization() {
            foreach (TemplateItem item in items)
                if (item != null)
                    item.PrepareSerialization();
        }

        public void AfterDeserialization() {
            foreach (TemplateItem item in items)
                if (item != null)
                    item.AfterDeserialization();
        }

        /// <summary>
        /// Resolves each item's templates against the language's templates (see TemplateItem.InitContexts).
        /// </summary>
        public void Init(TemplateNames templatesCache) {
            foreach (TemplateItem item in items)
                if (item != null)
                    item.InitContexts(templatesCache);
        }

        /// <summary>
        /// The items whose templates match the current context, or null when none does.
        /// </summary>
        public List<TemplateItem> GetSatisfiedContexts() {
            List<TemplateItem> result = null;
            foreach (TemplateItem item in items) {
                if (item == null || !item.IsSatisfied())
                    continue;
                if (result == null)
                    result = new List<TemplateItem>();
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// A group of the same name and description holding the given items only.
        /// </summary>
        public Group CreateGroup(List<TemplateItem> items) {
            Group result = new Group(name);
            result.description = description;
            if (items != null)
                result.items.AddRange(items);
            return result;
        }

        public override string ToString() {
            return Name;
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }
        public string Description {
            get { return description; }
            set { description = value; }
        }
        public List<TemplateItem> Items {
            get { return items; }
            set { items = value ?? new List<TemplateItem>(); }
        }
    }
}
