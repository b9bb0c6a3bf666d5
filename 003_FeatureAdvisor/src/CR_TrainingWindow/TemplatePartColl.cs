/*
 * A list of TemplatePart items that can be copied into a new list or joined into one name.
 */
namespace CR_TrainingWindow
{
    using System.Collections.Generic;
    using System.Text;

    public class TemplatePartColl : List<TemplatePart>
    {
        /// <summary>
        /// Copies the references into a new list, so adding or removing items in the copy leaves
        /// this list unchanged, while the parts themselves are shared.
        /// </summary>
        public TemplatePartColl GetItemsWithinNewInstance()
        {
            TemplatePartColl coll = new TemplatePartColl();
            foreach (TemplatePart item in this)
                coll.Add(item);
            return coll;
        }


        /// <summary>
        /// Concatenates each part's FullName in list order with no separator; an empty list gives
        /// an empty string.
        /// </summary>
        public string FullName()
        {
            StringBuilder buf = new StringBuilder();
            foreach (TemplatePart item in this)
            {
                string n = item.FullName;
                buf.Append(n);
            }
            return buf.ToString();

        }

        /// <summary>
        /// False for an empty list or a null last item; otherwise it returns the last part's
        /// IsWhole.
        /// </summary>
        public bool LastPartIsWhole
        {
            get
            {
                if (Count == 0)
                    return false;
                TemplatePart last = this[this.Count - 1];
                if (last == null)
                    return false;
                return last.IsWhole;
            }
        }
    }
}
