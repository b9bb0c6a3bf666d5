/*
 * Keeps a list of target elements with no two sharing a SubMenuIndex, and looks entries up by that
 * key. Add may change the static flag of the new element and of stored elements, so keys are
 * computed only after those changes. Sort runs two passes, and the final order depends on the
 * comparisons of the sorter built with true.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Collections.Generic;

namespace Refactor_Extractions {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExtractMethodToTypeTargetElementCollection:CollectionBase {
        public void Add(ExtractMethodToTypeTargetElement element) {
            // Two different elements with the same target type both lose the static flag. Their
            // keys then include element names, so static keys made of the type name alone do not
            // collide. Stored elements keep this change even if the new one is then rejected.
            foreach(ExtractMethodToTypeTargetElement targetElement in this) {
                if(!object.ReferenceEquals(targetElement.Element, element.Element)) {
                    if(object.ReferenceEquals(targetElement.TargetType, element.TargetType)) {
                        targetElement.NeedCreateStaticMethod = false;
                        element.NeedCreateStaticMethod = false;
                    }
                }
            }
            // The duplicate check runs after the static flags are cleared, so the key reflects the
            // final flag; only a stored key equal to the new one counts as a duplicate.
            foreach(ExtractMethodToTypeTargetElement targetElement in this)
                if(targetElement.SubMenuIndex == element.SubMenuIndex)
                    return;
            List.Add(element);
        }
        public void Sort() {
            ExtractMethodToTypeTargetElementSorter ascSorter = new ExtractMethodToTypeTargetElementSorter(false);
            InnerList.Sort(ascSorter);
            ExtractMethodToTypeTargetElementSorter sorter = new ExtractMethodToTypeTargetElementSorter(true);
            InnerList.Sort(sorter);
        }
        public void Remove(ExtractMethodToTypeTargetElement item) {
            // InnerList bypasses the CollectionBase OnRemove hooks.
            InnerList.Remove(item);
        }
        public ExtractMethodToTypeTargetElement this[int index] {
            get { return List[index] as ExtractMethodToTypeTargetElement; }
        }
        public ExtractMethodToTypeTargetElement this[string subMenuIndex] {
            get {
                foreach(ExtractMethodToTypeTargetElement element in this) {
                    // A suffix also matches, so the key "Customer" finds an entry keyed
                    // "N.Customer". The first match in list order wins.
                    if(element.SubMenuIndex == subMenuIndex || element.SubMenuIndex.EndsWith(subMenuIndex))
                        return element;
                }
                return null;
            }
        }
        public ExtractMethodToTypeTargetElement this[string typeFullName, string elementName] {
            // This builds the key the same way SubMenuIndex does for non-static entries.
            get { return this[typeFullName + elementName]; }
        }
    }
}
