/*
 * Describes one namespace import candidate, with its type and namespace, alias and reference
 * flags, the assembly or project reference it needs, and optional XML namespace pairs. TheSameAs
 * decides whether two candidates are duplicates.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    public class ImportNamespaceItem
    {
        public string TypeName { get; set; }
        public string Namespace { get; set; }
        public bool UseAlias { get; set; }
        public bool IsProjectReference { get; set; }
        public bool IsNamespaceItem { get; set; }
        public string ReferenceName { get; set; }
        public string ReferencePath { get; set; }
        
        public string Location { get; set; }

        public IEnumerable<KeyValuePair<string, string>> Xmlns { get; set; }

        /// <summary>
        /// Flags, TypeName and Namespace must match exactly, while ReferenceName and ReferencePath
        /// are compared case-insensitively via ToUpper. Both items therefore need non-null
        /// ReferenceName and ReferencePath. Location and Xmlns are not compared.
        /// </summary>
        public bool TheSameAs(ImportNamespaceItem item)
        {
            return 
                IsProjectReference == item.IsProjectReference &&
                UseAlias == item.UseAlias &&
                IsNamespaceItem == item.IsNamespaceItem &&
                TypeName == item.TypeName &&
                Namespace == item.Namespace &&
                ReferenceName.ToUpper() == item.ReferenceName.ToUpper() &&
                ReferencePath.ToUpper() == item.ReferencePath.ToUpper();
        }
    }
}
