/*
 * Sorting rule that orders elements alphabetically by name using the current culture's string
 * comparison. CanCompare keeps out operators, destructors, indexers and fields of StructLayout
 * types. Before comparing names, CompareInternal moves types derived from
 * System.Windows.Forms.Control ahead of other elements.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using System.Collections.Generic;
namespace CR_CodeCleanup.Rules.OrganizeMembers.Sorting
{
    public class SortingByName : SortingRule
    {
        public SortingByName()
            : base()
        {
        }

        private const string STR_Name = "Name";

        private bool IsDesignerType(LanguageElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null) return false;
            // Forms and user controls, as Control descendants, count as designer types.
            return type.DescendsFrom("System.Windows.Forms.Control");
        }

        private bool IsStructLayoutType(TypeDeclaration type)
        {
            if (type == null) return false;
            // Matches the attribute written either with or without the Attribute suffix.
            return System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<LanguageElement>(type.Attributes), attribute => attribute.Name == "StructLayout" || attribute.Name == "StructLayoutAttribute");
        }

        protected override bool CanCompare(LanguageElement element)
        {
            Method method = element as Method;
            if (method != null)
            {
                if (method.IsClassOperator || method.IsDestructor) return false;
            }

            Property propr = element as Property;
            if (propr != null)
                if (propr.IsIndexed) return false;

            Variable variable = element as Variable;
            if (variable != null)
            {
                // Fields of a type marked StructLayout are left in place, since field order there
                // can define the memory layout.
                TypeDeclaration owner = variable.Parent as TypeDeclaration;
                if (IsStructLayoutType(owner)) return false;
            }
            return true;
        }
        protected override int CompareInternal(LanguageElement x, LanguageElement y)
        {
            StringComparer comparer = StringComparer.CurrentCulture;
            // A Control-derived type goes before the other element; x is tested first, so the name
            // comparison only runs when neither is one.
            if (IsDesignerType(x)) return -1;
            if (IsDesignerType(y)) return 1;

            // Culture-aware comparison, so ordering follows the current culture's collation rather
            // than ordinal character codes.
            return comparer.Compare(x.Name, y.Name);
        }

        public override string Name
        {
            get { return STR_Name; }
        }

        public override List<CriteriaScope> Scopes { get { return _Scopes; } }

        private List<CriteriaScope> _Scopes = new List<CriteriaScope>() {CriteriaScope.Types,
                                                        CriteriaScope.Class,
                                                        CriteriaScope.Methods,CriteriaScope.Structs,
                                                        CriteriaScope.Interfaces,CriteriaScope.Fields,
                                                        CriteriaScope.Enums};
    }
}
