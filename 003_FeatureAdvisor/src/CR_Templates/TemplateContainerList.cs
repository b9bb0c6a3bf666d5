/*
 * Keeps templates as a dictionary whose key and value are the same template, giving a collection
 * without duplicates. Concatenation merges two such lists, keeping list1's entries and adding
 * those from list2 not already present. ToList copies the keys out.
 */
using System.Xml.Serialization;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates
{
    public class TemplateContainerList : System.Collections.Generic.Dictionary<Template, Template> 
    {
        public static TemplateContainerList Concatenation(TemplateContainerList list1, TemplateContainerList list2)
        {
            // Returns null when both inputs are null or empty.
            if ((list1 == null || list1.Count == 0))
                if (list2 == null || list2.Count == 0) 
                    return null;
            // The input itself is returned here, not a copy. An empty but non-null list2 still
            // leads to a fresh merged list.
            if (list1 == null || list1.Count == 0)
                return list2;
            if (list2 == null)
                return list1;

            TemplateContainerList list = new TemplateContainerList();
            foreach (Template tmpl1 in list1.Keys) 
                list.Add(tmpl1);
            foreach (Template tmpl2 in list2.Keys)
            {
                // The check is needed because Dictionary.Add throws on a duplicate key.
                if (!list.ContainsKey(tmpl2))
                    list.Add(tmpl2);
            }
            return list;
        }
        /// <summary>
        /// Null is ignored. A template that is already present makes base.Add throw.
        /// </summary>
        public void Add(Template template)
        {
            if (template == null) 
                return;
            base.Add(template, template);
        }

        /// <summary>
        /// Returns a new list in the dictionary's key enumeration order.
        /// </summary>
        public System.Collections.Generic.List<Template> ToList()
        {
            System.Collections.Generic.List<Template> list = new System.Collections.Generic.List<Template>();
            System.Collections.Generic.Dictionary<Template, Template>.KeyCollection keys = this.Keys;
            if (keys == null) 
                return null;
            foreach (Template template in keys)
            {
                list.Add(template);
            }
            return list;
        }
    }
}
