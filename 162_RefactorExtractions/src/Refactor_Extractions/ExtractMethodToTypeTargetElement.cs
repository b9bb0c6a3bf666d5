/*
 * Describes one candidate target for moving extracted code: the type declaration to put the method
 * into, the language element it relates to, and whether the new method must be static. The
 * constructor resolves a type reference to its declaration. The name properties derive from those
 * fields, and SubMenuIndex combines them into the string key the collection uses to find entries
 * and reject duplicates.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace Refactor_Extractions {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExtractMethodToTypeTargetElement {
        public const string STR_PlaceHolder = "<PlaceHolder>";
        public TypeDeclaration TargetType;
        public LanguageElement Element;
        public bool NeedCreateStaticMethod;
        /// <summary>
        /// The static flag is true only when the element is a parameter whose parent is an
        /// anonymous method expression.
        /// </summary>
        public ExtractMethodToTypeTargetElement(LanguageElement element, IElement targetType)
            : this(element, targetType, CalcNeedStatic(element)) {
        }
        public ExtractMethodToTypeTargetElement(LanguageElement element, IElement targetType, bool createStatic) {
            if(targetType != null) {
                // A type reference is followed to its declaration; if that lookup returns null,
                // the reference stays and the cast below leaves TargetType null.
                LanguageElement languageElement = targetType.ToLanguageElement();
                if(languageElement != null && languageElement is TypeReferenceExpression) {
                    IElement declaration = languageElement.GetDeclaration();
                    if(declaration != null)
                        languageElement = declaration.ToLanguageElement();
                }
                // Any element that is not a TypeDeclaration gives a null TargetType, and then
                // TargetTypeFullName and TargetTypeName return empty strings.
                TargetType = languageElement as TypeDeclaration;
            }
            Element = element;
            NeedCreateStaticMethod = createStatic;
        }
        private static bool CalcNeedStatic(LanguageElement element) {
            if(element == null)
                return false;
            return element is Param && element.Parent != null && element.Parent is AnonymousMethodExpression;
        }
        public string Name {
            get {
                // Static targets report an empty name, so their SubMenuIndex is the type's full
                // name alone.
                if(Element == null || NeedCreateStaticMethod) return string.Empty;
                return Element.Name;
            }
        }
        public string TargetTypeName {
            get {
                if(string.IsNullOrEmpty(TargetTypeFullName))
                    return string.Empty;
                // Example: "A.B.Customer" has its last dot at index 3, and Remove(0, 4) leaves
                // "Customer".
                int lastDotIndex = TargetTypeFullName.LastIndexOf('.');
                if(lastDotIndex < 0)
                    return TargetTypeFullName;
                return TargetTypeFullName.Remove(0, lastDotIndex + 1);
            }
        }
        public string TargetTypeFullName {
            get {
                if(TargetType == null)
                    return string.Empty;
                return TargetType.FullName;
            }
        }
        public string SubMenuIndex {
            get {
                if(NeedCreateStaticMethod) return TargetTypeFullName;
                // The parts are joined with no separator: type "N.Customer" and element "order"
                // give "N.Customerorder".
                return TargetTypeFullName + Name;
            }
        }
        public bool IsParam { get { return Element is Param; } }
        /// <summary>
        /// Null ranges make the comparison false, as does an empty array.
        /// </summary>
        public bool NullCheckShouldBeMovedOut => NullCheckRanges?.Length > 0;
        public SourceRange[] NullCheckRanges { get; set; }
        public LanguageElement NullCheckForCallingSide { get; set; }
    }
}
