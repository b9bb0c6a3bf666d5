using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Gets a list of primary and secondary templates. <note type="caution">This class is provided to support Template Manager and is subject to change. Do <b>not</b> use this class for any purpose. It has no value outside Template Manager.</note>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateList
    {
        /// <summary>
        /// Templates are kept in insertion order, and each entry is a reference to the template
        /// inside its category rather than a copy. Only the trigger-filtered constructor sorts the
        /// list.
        /// </summary>
        private ArrayList _InnerList = new ArrayList();

        /// <summary>
        /// This constructor is reserved for FromName, which builds a filtered list by adding items
        /// to an empty instance.
        /// </summary>
        private TemplateList()
        {
        }

        /// <summary>
        /// Adds a collection of Neutral and specific templates. Currently only called by TemplateManager.
        /// </summary>
        /// <param name="neutralCollection">A <b>TemplateCategoryCollection</b> of language neutral templates.</param>
        /// <param name="collection">A <b>TemplateCategoryCollection</b> of language specific templates.</param>
        public TemplateList(TemplateCategoryCollection neutralCollection, TemplateCategoryCollection collection)
        {
            // The neutral collection must not be null, because WalkCollection reads its Count
            // without a check. The language-specific collection may be null.
            WalkCollection(neutralCollection, true);
            if (collection != null)
                WalkCollection(collection, false);
        }

        /// <summary>
        /// This selects which trigger flag decides whether a template is included when the list is
        /// built.
        /// </summary>
        enum Trigger
        {
            Primary,
            Secondary
        }

        private TemplateList(TemplateCategoryCollection neutralCollection, TemplateCategoryCollection collection, Trigger trigger)
        {
            // The neutral templates are added first, so after sorting the tie order between
            // neutral and specific templates depends only on how Template compares.
            WalkCollection(neutralCollection, trigger, true);
            if (collection != null)
                WalkCollection(collection, trigger, false);
            // ArrayList.Sort uses each Template's IComparable implementation. It throws if
            // Template does not implement it or if any item is null.
            _InnerList.Sort();
        }

        /// <summary>
        /// Adds the primary or secondary triggered templates from a list.
        /// </summary>
        /// <param name="neutralCollection"></param>
        /// <param name="collection"></param>
        /// <param name="useSecondaryKey"></param>
        public TemplateList(TemplateCategoryCollection neutralCollection, TemplateCategoryCollection collection, bool useSecondaryKey)
            : this(neutralCollection, collection, useSecondaryKey ? Trigger.Secondary : Trigger.Primary)
        {
        }

        private void AddItem(Template template)
        {
            _InnerList.Add(template);
        }

        /// <summary>
        /// This walks categories depth first: the templates in a category come before the templates
        /// in its subcategories. Disabled categories are skipped together with their whole subtree.
        /// </summary>
        void WalkCollection(TemplateCategoryCollection collection, Trigger trigger, bool langNeutral)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                TemplateCategory category = collection[i];
                // When a category is disabled, the continue also skips its recursive call, so none
                // of its descendants are walked even if they are enabled.
                if (!category.Enabled) continue;
                for (int j = 0; j < category.Templates.Count; j++)
                {
                    Template template = category.Templates[j];
                    // A template with both flags set is included in both the Primary and the
                    // Secondary list. A template with neither flag set is included in neither.
                    if (((trigger == Trigger.Primary && template.IsPrimaryTriggered)) ||
                        (trigger == Trigger.Secondary && template.IsSecondaryTriggered))
                    {
                        // This writes the flag onto the shared template object. If the same
                        // template is reached from both collections, the last walk wins, and that
                        // is always the language-specific one.
                        template.IsLangNeutral = langNeutral;
                        this.AddItem(template);
                    }
                }
                // The recursion depth follows the depth of category nesting. A category that
                // contains itself would recurse until the stack overflows.
                WalkCollection(category.Categories, trigger, langNeutral);
            }
        }

        /// <summary>
        /// This is the unfiltered variant: every template in an enabled category is added, whatever
        /// its trigger flags, and the list is left unsorted.
        /// </summary>
        private void WalkCollection(TemplateCategoryCollection collection, bool langNeutral)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                TemplateCategory category = collection[i];
                if (!category.Enabled) continue;
                for (int j = 0; j < category.Templates.Count; j++)
                {
                    Template template = category.Templates[j];
                    // As in the filtered walk, this mutates the shared template. Templates from
                    // the specific collection end up with the flag set to false.
                    template.IsLangNeutral = langNeutral;
                    this.AddItem(template);
                }
                WalkCollection(category.Categories, langNeutral);
            }
        }

        /// <summary>
        /// Getsa list of templates by name.
        /// </summary>
        /// <param name="templateName">This can be the trigger or the name of the template.</param>
        /// <returns>A TemplateList of templates triggered or named templateName</returns>
        public TemplateList FromName(string templateName)
        {
            // The result is always a new list, never null. When nothing matches, it is empty.
            TemplateList list = new TemplateList();
            for (int i = 0; i < this._InnerList.Count; i++)
            {
                Template template = (Template)this._InnerList[i];
                // Matching is left entirely to Template.NameMatches. The documentation says that
                // can match either the trigger or the template name.
                if (template.NameMatches(templateName))
                    list.AddItem(template);
            }
            return list;
        }

        /// <summary>
        /// Adds a template to the list.
        /// </summary>
        /// <param name="template">The Template to add to the end of the TemplateList.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Add(Template template)
        {
            // Null templates are silently dropped, so the ToArray cast and the indexer never meet
            // a null from this path.
            if (template != null)
                this.AddItem(template);
        }

        /// <summary>
        /// Adds a List of templates to the current list.
        /// </summary>
        /// <param name="list">A TemplateList of templates to be added to the end of this TemplateList.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddRange(TemplateList list)
        {
            // Passing this same list is allowed, and it duplicates every item. The loop bound is
            // read once before the loop, so items added during the loop are not walked again.
            if (list == null || list.Count == 0) return;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                Add(list[i]);
            }
        }

        /// <summary>
        /// Converts the current list into an array of templates
        /// </summary>
        /// <returns>An array of Templates.</returns>
        public Template[] ToArray()
        {
            // The typed overload of ToArray produces a real Template[]. It throws
            // InvalidCastException if a non-Template element were ever present.
            return (Template[])_InnerList.ToArray(typeof(Template));
        }

        /// <summary>
        /// Converts the templates of a given name to an array of templates.
        /// </summary>
        /// <param name="templateName">The name of the triggers or templates to include in the resulting array.</param>
        /// <returns>An array of templates named templateName.</returns>
        public Template[] ToArray(string templateName)
        {
            return FromName(templateName).ToArray();
        }

        /// <summary>
        /// Gets the number of templates in the list.
        /// <seealso cref="Item"/>
        /// </summary>
        public int Count
        {
            get
            {
                return _InnerList.Count;
            }
        }

        /// <summary>
        /// Gets templates from the list by index.
        /// <seealso cref="Count"/>
        /// </summary>
        public Template this[int index]
        {
            get
            {
                // The index must lie between 0 and Count - 1. Otherwise ArrayList throws
                // ArgumentOutOfRangeException.
                return (Template)_InnerList[index];
            }
        }

    }
}
