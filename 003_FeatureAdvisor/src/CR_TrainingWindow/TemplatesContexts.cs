/*
 * Decides whether a template-backed item applies in the current context. TemplatesContexts keeps
 * one TemplateContext per resolved template and is satisfied as soon as any of them is. A
 * TemplateContext checks its template's data items with ContextMatches. When index numbers were
 * given it checks only those items; otherwise it checks all of them.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    public class TemplatesContexts {
        private List<TemplateContext> templateContexts = null;

        public void AddTemplateContexts(TemplateDataName data, Template template) {
            if (data == null || template == null)
                return;
            if (templateContexts == null)
                templateContexts = new List<TemplateContext>();
            // The indexes are copied into the new context, so later changes to data.Indexes take
            // effect only when the contexts are rebuilt.
            templateContexts.Add(new TemplateContext(template, data.Indexes));
        }

        public bool IsSatisfied() {
            if (templateContexts == null || templateContexts.Count == 0)
                return false;
            foreach (TemplateContext context in templateContexts)
                if (context != null) {
                    if (context.IsSatisfied())
                        return true;
                }
            return false;
        }
    }

    public class TemplateContext {
        private TemplateDataCollection templateData = null;


        //another index dimension
        private Dictionary<int, int> dataIndexes = null;

        public TemplateContext(Template template, List<int> indexes) {
            // With a null template, templateData stays null and IsSatisfied always returns false.
            if (template == null)
                return;
            templateData = template.Items;
            if (indexes != null && indexes.Count != 0) {
                dataIndexes = new Dictionary<int, int>();
                // Each index must appear only once, because Dictionary.Add throws on a repeated
                // value.
                foreach (int ind in indexes)
                    dataIndexes.Add(ind, ind);
            }
        }

        public void AddValidIndex(int index) {
            if (index < 0)
                return;
            if (dataIndexes == null)
                dataIndexes = new Dictionary<int, int>();
            // Adding the first index changes the context from checking all items to checking only
            // the listed ones. Adding an index that is already present throws.
            dataIndexes.Add(index, index);
        }

        /// <summary>
        /// Template context is satisfied if any of the template data items matches the current context.
        /// If indexes are stored only the data items with those indexes are checked, otherwise all of them.
        /// </summary>
        public bool IsSatisfied() {
            if (templateData == null)
                return false;
            for (int i = 0; i < templateData.Count; i++) {
                //daa indexes on zero base
                if (dataIndexes == null || dataIndexes.Count == 0 || dataIndexes.ContainsKey(i)) {
                    if (templateData[i].ContextMatches())
                        return true;
                }
            }
            return false;
        }
    }
}
