/*
 * Holds a template with the filled part collections found for it. GetFirstFilledTemplate returns
 * the first collection, or null when the list is null or empty.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    public class TemplateResult
    {
        Template _Template;
        List<TemplatePartColl> _FilledTemplate;

        public TemplateResult(Template template, List<TemplatePartColl> filledTemplate)
        {
            _Template = template;
            // Stores the caller's list reference, so later changes made by the caller show through
            // FilledTemplate.
            _FilledTemplate = filledTemplate;
        }

        public TemplatePartColl GetFirstFilledTemplate()
        {
            if (_FilledTemplate == null || _FilledTemplate.Count == 0)
            {
                return null;
            }

            return _FilledTemplate[0];
        }

        public List<TemplatePartColl> FilledTemplate
        {
            get { return _FilledTemplate; }
        }

        public Template Template
        {
            get { return _Template; }
        }
    }
}
