/*
 * Pairs one template with the text typed so far and finds the ways that text completes the whole
 * template. The constructor splits the template name into bits using the mnemonic lists and feeds
 * them to a FillTemplateFrames built from the typed text. GetEndedTemplates then keeps only the
 * whole frames whose body has one part per bit.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    class TemplateInfo
    {
        TemplateBits _TemplateBits;
        string _TypedTemplateName;
        Template _Template;
        FillTemplateFrames _TemplatFrames;

        public TemplateInfo(Template template, string typedPart, MnemonicLists mnemonics)
        {
            _Template = template;
            _TemplateBits = TemplateBits.GetTemplateBits(template.Name, template.CaseSensitiveName, mnemonics);

            _TemplatFrames = new FillTemplateFrames(typedPart, false);
            _TemplatFrames.AddTemplateBits(_TemplateBits);

            _TypedTemplateName = typedPart;
        }

        /// <summary>
        /// Returns null when the frames or bits are missing; otherwise it returns a list, which may
        /// be empty. A frame counts only when it is whole, its body is non-empty, and the body has
        /// exactly as many parts as the template has bits. A two-bit template, for example, keeps
        /// only two-part bodies.
        /// </summary>
        public List<TemplatePartColl> GetEndedTemplates()
        {
            if (_TemplatFrames == null || _TemplateBits == null)
            {
                return null;
            }

            ProfilingHelper.Enter();

            List<TemplatePartColl> result = new List<TemplatePartColl>();

            foreach (FillTemplateFrame frame in _TemplatFrames)
            {
                if (frame.IsWhole)
                {
                    TemplatePartColl coll = frame.TemplateBody;

                    if (coll == null || coll.Count == 0)
                    {
                        continue;
                    }

                    if (coll.Count == _TemplateBits.Count)
                    {
                        result.Add(coll);
                    }
                }
            }

            ProfilingHelper.Exit();

            return result;
        }

        public Template Template
        {
            get { return _Template; }
        }

        public string TypedTemplateName
        {
            get { return _TypedTemplateName; }
        }
    }
}
