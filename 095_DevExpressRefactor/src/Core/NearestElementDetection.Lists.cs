using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core
{
    public sealed partial class NearestElementDetection
    {
        /// <summary>Adds the element to the list once.</summary>
        private static void AddElementToList(ArrayList list, LanguageElement element)
        {
            if (list != null && element != null && !list.Contains(element))
                list.Add(element);
        }
    }
}
