/*
 * Defines two advising rules. CreatingTypesAdvisingRule looks at added elements that
 * AdvisingHelper confirms are new and records template advice for them. That covers interfaces,
 * structs, enums, delegates that declare types, constructors named after their type,
 * test-attributed classes and methods, abstract classes, and classes whose resolved ancestor
 * matches "System.Exception". It stops at the first difference after which any advice is held.
 * DataDrivenTemplateAdvisingRule surrounds a caret marker with the text of each added element's
 * enclosing declarations and puts the expansion of the template found under "m" in place of that
 * marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor
{
    public class CreatingTypesAdvisingRule : AdvisingRuleBase
    {
        /// <summary>
        /// Every advice from this rule is template advice, so CreateAdvice looks the name up among
        /// the templates.
        /// </summary>
        public void AddAdvice(string name, IElement newElement)
        {
            AddAdvice(name, FeatureAdviceType.Template, newElement);
        }

        /// <summary>
        /// Matches attributes by the exact names "TestMethod" or "TestClass" and returns the first
        /// match, so the advice is bound to the attribute rather than to the declaration.
        /// </summary>
        private bool TestAttributeExist(LanguageElement element, out IElement attributeElement)
        {
            attributeElement = null;
            IHasAttributes attributedElement = element as IHasAttributes;
            if (attributedElement == null || ((ICollection)attributedElement.Attributes).Count == 0)
            {
                return false;
            }
            foreach (DevExpress.CodeRush.StructuralParser.Attribute attribute in (IEnumerable)attributedElement.Attributes)
            {
                if (attribute.Name == "TestMethod" || attribute.Name == "TestClass")
                {
                    attributeElement = attribute;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A class can yield up to three advices, each tested on its own: "a" when it is abstract,
        /// "t" for a test attribute, and "x" when its primary ancestor resolves to a type whose
        /// RootNamespaceFullName is "System.Exception"; an ancestor that does not resolve adds
        /// nothing.
        /// </summary>
        private void CheckClassElement(Class element)
        {
            if (element == null)
            {
                return;
            }
            if (element.IsAbstract)
            {
                AddAdvice("a", element);
            }
            IElement attributeElement;
            if (TestAttributeExist(element, out attributeElement))
            {
                AddAdvice("t", attributeElement);
            }
            TypeReferenceExpression ancestorType = element.PrimaryAncestorType;
            if (ancestorType != null)
            {
                ITypeElement ancestor = ancestorType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (ancestor != null && ancestor.RootNamespaceFullName == "System.Exception")
                {
                    AddAdvice("x", element);
                }
            }
        }

        /// <summary>
        /// A constructor gets "cc" only when its parent type's name equals its own; other methods
        /// are checked only for a test attribute.
        /// </summary>
        private void CheckMethodElement(Method element)
        {
            if (element == null)
            {
                return;
            }
            if (element.IsConstructor)
            {
                LanguageElement parentType = element.GetParentTypeDeclaration();
                if (parentType != null && parentType.Name == element.Name)
                {
                    AddAdvice("cc", element);
                }
            }
            else
            {
                IElement attributeElement;
                if (TestAttributeExist(element, out attributeElement))
                {
                    AddAdvice("t", attributeElement);
                }
            }
        }

        /// <summary>
        /// The result counts all held advices, not only those from this element, so advice kept
        /// from before a reset also ends the scan.
        /// </summary>
        private bool CheckNewElement(IElement newElement)
        {
            if (newElement == null)
            {
                return false;
            }
            switch (newElement.ElementType)
            {
                case LanguageElementType.Interface:
                    AddAdvice("i", newElement);
                    break;
                case LanguageElementType.Struct:
                    AddAdvice("s", newElement);
                    break;
                case LanguageElementType.Enum:
                    AddAdvice("e", newElement);
                    break;
                case LanguageElementType.Class:
                    CheckClassElement(newElement as Class);
                    break;
                case LanguageElementType.Delegate:
                    // Only delegates that declare a type get advice; the cast requires every
                    // element of the Delegate type to be a DelegateDefinition.
                    if (((DelegateDefinition)newElement).IsTypeDeclaration)
                    {
                        AddAdvice("d", newElement);
                    }
                    break;
                case LanguageElementType.Method:
                    CheckMethodElement(newElement as Method);
                    break;
            }
            return Advices.Count > 0;
        }

        /// <summary>
        /// Returns at the first added, truly new element after which advice is held, so at most one
        /// difference contributes advice per check.
        /// </summary>
        public override void CheckCodeDifferences(CodeDifferenceCollection differences)
        {
            foreach (CodeDifference difference in differences)
            {
                if (difference.Difference == DevExpress.CodeRush.StructuralParser.CodeDifferenceType.Add
                    && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences)
                    && CheckNewElement(difference.NewElement))
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Always asks for a stop through Break. GetAdvices returns null until the list exists, unlike
    /// the base class, which creates an empty list on read.
    /// </summary>
    public class DataDrivenTemplateAdvisingRule : IAdvisingRule
    {
        private List<FeatureAdvice> _Advice;

        /// <summary>
        /// Marks where the added element sits in the surrounding text;
        /// GetTemplateExpansionInContext replaces it with the expansion.
        /// </summary>
        private const string STR_Caret = "<<:caret:>>";
        private string[] _TemplateCategories = new string[] { "1-key" };

        /// <summary>
        /// Expansions are computed but never stored, so no advice is produced. An empty Find
        /// result passes no template to the expansion.
        /// </summary>
        public void CheckCodeDifferences(CodeDifferenceCollection differences, IEnumerable<ComparingContext> contexts)
        {
            foreach (CodeDifference difference in differences)
            {
                if (difference.Difference == DevExpress.CodeRush.StructuralParser.CodeDifferenceType.Add)
                {
                    string elementCode = GetElementContextCode(difference.NewElement as LanguageElement);
                    string templateName = "m";
                    TemplateList templates = CodeRush.Templates.Find(templateName, false);
                    string expCode = GetTemplateExpansionInContext(templates.Count > 0 ? templates[0] : null, elementCode);
                }
            }
        }

        public bool CanAdvise()
        {
            return _Advice != null && _Advice.Count > 0;
        }

        public void ResetAdvices()
        {
            _Advice = null;
        }

        public IList<FeatureAdvice> GetAdvices()
        {
            return _Advice;
        }

        public bool Break
        {
            get { return true; }
        }

        /// <summary>
        /// For a block, start is the text from the element start to the body start and end is the
        /// text from the body end to the element end. A non-block puts its whole text in start and
        /// leaves end empty. A missing document or an empty range gives two empty strings.
        /// </summary>
        private void GetElementBoundaries(LanguageElement element, out string start, out string end)
        {
            start = end = string.Empty;
            TextDocument doc = element.Document as TextDocument;
            if (doc == null)
            {
                return;
            }
            SourceRange range = element.Range;
            if (range.IsEmpty)
            {
                return;
            }
            DelimiterCapableBlock blockElement = element as DelimiterCapableBlock;
            if (blockElement == null)
            {
                start = doc.GetText(range);
                return;
            }
            SourceRange blockRange = blockElement.BlockCodeRange;
            start = doc.GetText(range.Start, blockRange.Start);
            end = doc.GetText(blockRange.End, range.End);
        }

        /// <summary>
        /// The parent at the last index wraps the caret first and ends up innermost, and the parent
        /// at index 0 is skipped. For parents [p0, p1, p2] the result is start(p1) + start(p2) +
        /// caret + end(p2) + end(p1).
        /// </summary>
        private string GetElementContextCode(LanguageElement element)
        {
            string code = STR_Caret;
            List<IElement> parents = DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetParents(element);
            for (int j = parents.Count - 1; j > 0; j--)
			{
                LanguageElement parent = parents[j] as LanguageElement;
                string start, end;
                GetElementBoundaries(parent, out start, out end);
                code = start + code + end;
			}
            return code;
        }

        /// <summary>
        /// Uses only the template's first item; its expansion is passed through
        /// CodeRush.Strings.Expand and then placed at the caret marker. A null template gives an
        /// empty string.
        /// </summary>
        private string GetTemplateExpansionInContext(Template template, string contextCode)
        {
            if (template == null)
            {
                return string.Empty;
            }
            TemplateDataCollection items = template.Items;
            string expCode = CodeRush.Templates.GetExpansion(items[0], template.Name);
            string subExpCode = CodeRush.Strings.Expand(expCode);
            subExpCode = contextCode.Replace(STR_Caret, subExpCode);
            return subExpCode;
        }

        private TemplateCategoryCollection GetRootTemplateCategories()
        {
            string languageID = CodeRush.Language.Active;
            TemplateCategoryCollection categories = null;
            if (string.IsNullOrEmpty(languageID))
            {
                categories = CodeRush.Templates.GetCategories();
            }
            else
            {
                categories = CodeRush.Templates.GetCategories(languageID);
            }
            return categories;
        }

        private TemplateList GetTemplatesFromCategory(TemplateCategory category)
        {
            return null;
        }

        private TemplateList GetTemplatesFromCategories()
        {
            GetRootTemplateCategories();
            return null;
        }
    }
}
