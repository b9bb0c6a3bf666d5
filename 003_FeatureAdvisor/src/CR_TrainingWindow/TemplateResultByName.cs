/*
 * Groups the templates that can continue one typed name and picks a completed match among them.
 * AddTemlates wraps each template in a TemplateInfo, using this object's name as the typed text.
 * GetEndedTemplate asks each wrapper for its whole frames and returns the result for the first
 * template that has any. Instances sort by name through CompareTo.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    class TemplateResultByName : IComparable<TemplateResultByName>
    {
        string _Name;
        List<TemplateInfo> _Info;

        public TemplateResultByName(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// Returns null before any AddTemlates call. Null templates and templates with no whole
        /// frames are left out, and the rest keep their add order.
        /// </summary>
        List<TemplateResult> GetEndedTemplates()
        {
            if (_Info == null)
            {
                return null;
            }

            ProfilingHelper.Enter();

            List<TemplateResult> templatesInfo = new List<TemplateResult>();

            foreach (TemplateInfo ti in _Info)
            {
                List<TemplatePartColl> templates = ti.GetEndedTemplates();

                Template template = ti.Template;

                if (template == null || templates == null || templates.Count == 0)
                {
                    continue;
                }

                TemplateResult result = new TemplateResult(template, templates);

                templatesInfo.Add(result);
            }

            ProfilingHelper.Exit();

            return templatesInfo;
        }

        #region IComparable<TemplateResultByName> Members

        /// <summary>
        /// A null other sorts before this object. Otherwise the names are ordered by
        /// string.CompareTo, a culture-sensitive comparison, and this object's name must not be
        /// null.
        /// </summary>
        public int CompareTo(TemplateResultByName other)
        {
            if (other == null)
            {
                return 1;
            }

            string otherName = other._Name;

            if (other == null)
            {
                if (_Name == null)
                {
                    return 0;
                }

                return 1;
            }

            return _Name.CompareTo(otherName);
        }

        #endregion

        /// <summary>
        /// A null list changes nothing. Each call appends, so adding the same templates twice wraps
        /// each of them twice.
        /// </summary>
        public void AddTemlates(List<Template> templates, MnemonicLists mnemonics)
        {
            if (templates == null)
            {
                return;
            }

            if (_Info == null)
            {
                _Info = new List<TemplateInfo>();
            }

            foreach (Template template in templates)
            {
                TemplateInfo ti = new TemplateInfo(template, _Name, mnemonics);
                _Info.Add(ti);
            }
        }

        /// <summary>
        /// Returns the first result in add order rather than a ranked best, and null when no
        /// template is complete.
        /// </summary>
        public TemplateResult GetEndedTemplate()
        {
            List<TemplateResult> bests = GetEndedTemplates();

            if (bests == null || bests.Count == 0)
            {
                return null;
            }

            return bests[0];
        }

        public string Name
        {
            get { return _Name; }
        }

        public List<TemplateInfo> Info
        {
            get { return _Info; }
        }

        /// <summary>
        /// Builds a new list on each read and skips null templates; it is null before any templates
        /// are added.
        /// </summary>
        public List<Template> Templates
        {
            get
            {
                if (Info == null)
                {
                    return null;
                }

                List<Template> templates = new List<Template>();

                foreach (TemplateInfo ti in Info)
                {
                    Template template = ti.Template;

                    if (template != null)
                    {
                        templates.Add(template);
                    }
                }

                return templates;
            }
        }
    }
}
