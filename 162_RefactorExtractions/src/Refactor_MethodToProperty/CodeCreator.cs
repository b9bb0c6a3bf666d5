/*
 * Turns a method element into the source text of a property or of a lone get or set accessor, or
 * of a bodiless accessor or property prototype. GenerateProperty, GenerateGetter and
 * GenerateSetter build syntax nodes through the private GetGetter and GetSetter helpers, adjust
 * them for interface or abstract context, and pass them to CodeRush.Language.GenerateElement at
 * the requested indent. When the language supports prototypes and implementations, accessors are
 * clones of the method renamed to get or set. Otherwise the method's body text is read from the
 * open document or the file on disk, and parameter uses are renamed before the text is wrapped as
 * a snippet body.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MethodToProperty
{
    internal sealed partial class CodeCreator
    {
        private const string STR_Value = "value";

        /// <summary>
        /// Private constructor, so the class is never instantiated and all of its members are used
        /// statically.
        /// </summary>
        private CodeCreator()
        {
        }

        #region Other Methods

        /// <summary>
        /// Returns an empty string for an empty path, an empty range or a file that does not exist;
        /// otherwise reads the whole file and cuts the range out of its full text.
        /// </summary>
        static string GetText(string path, SourceRange range)
        {
            string content = String.Empty;
            if (CodeRush.StrUtil.IsNullOrEmpty(path) || range.IsEmpty)
                return content;

            if (!File.Exists(path))
                return content;

            using (StreamReader sr = new StreamReader(path))
            {
                string fileContent = sr.ReadToEnd();
                content = CodeRush.StrUtil.GetText(fileContent, range);
            }

            return content;
        }

        /// <summary>
        /// Prefers the live TextDocument so unsaved edits are included, and reads from disk only
        /// when the file node has no text document.
        /// </summary>
        static string GetText(SourceFile fileNode, SourceRange range)
        {
            if (fileNode == null || range.IsEmpty)
                return String.Empty;

            TextDocument doc = fileNode.Document as TextDocument;
            if (doc != null)
                return doc.GetText(range);
            return GetText(fileNode.FilePath, range);
        }

        /// <summary>
        /// Starts from the logical range of the method's extended block code range, which is the
        /// span later copied as the accessor body.
        /// </summary>
        static SourceRange GetMethodRange(Method method)
        {
            if (method == null)
                return SourceRange.Empty;

            SourceRange result = method.ExtendedBlockCodeRange.LogicalRange;
            SourcePoint blockStart = method.BlockStart.End;

            // For block type 1, when the end of the block start is set and lies before the range
            // start, the range is widened back to begin there.
            if (method.BlockType == (DelimiterBlockType)1 &&
                !blockStart.IsEmpty && blockStart < result.Start)
                result.Start = blockStart;

            return result;
        }

        /// <summary>
        /// Whitespace-only text is treated as empty so callers only need to check for an empty
        /// string.
        /// </summary>
        static string GetMethodText(Method method)
        {
            SourceFile fileNode = method.FileNode;
            SourceRange range = GetMethodRange(method);
            if (range.IsEmpty)
                return String.Empty;

            string result = GetText(fileNode, range);
            if (result.Trim() == String.Empty)
                return String.Empty;

            return result;
        }

        /// <summary>
        /// Every text reference in the buffer receives the same new text, so all linked occurrences
        /// change together; a null buffer or empty name leaves it untouched.
        /// </summary>
        static void ChangeBufferReferences(SmartTextBuffer buffer, string newName)
        {
            if (buffer == null || CodeRush.StrUtil.IsNullOrEmpty(newName))
                return;

            for (int i = 0; i < buffer.TextReferences.Count; i++)
                buffer.TextReferences[i].Text = newName;
        }

        /// <summary>
        /// Builds a setter body from the method text, with each use of the first parameter renamed
        /// to referencesName.
        /// </summary>
        static string GetMethodText(Method method, string referencesName)
        {
            string result = GetMethodText(method);
            // The method must have at least one parameter, since the first one is indexed without
            // a count check.
            ArrayList references = (method.Parameters[0] as Param).References;
            if (references == null || references.Count == 0)
                return result.Trim();
            
            // Checked only after the reference check, so a method without parameter uses returns
            // its trimmed text even when it is empty.
            if (CodeRush.StrUtil.IsNullOrEmpty(result))
                return result;

            SmartTextBuffer buffer = new SmartTextBuffer(result);

            // Buffer positions are relative to the extracted text, whose first character is this
            // start point.
            SourcePoint startPoint = GetMethodRange(method).Start;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement element = references[i] as LanguageElement;
                if (element == null)
                    continue;

                // Re-bases each reference range against the start point so that it addresses
                // positions inside the extracted text rather than the whole document.
                SourceRange refRange = element.Range.ExtractFromDocument(startPoint);
                buffer.CreateReference(refRange);
            }

            ChangeBufferReferences(buffer, referencesName);

            return buffer.Text.Trim();
        }

        /// <summary>
        /// Builds a qualified reference such as a qualifier followed by the property name, used as
        /// the accessor's name qualifier.
        /// </summary>
        static Expression CompleteQualifier(Expression baseExpr, string name)
        {
            return new QualifiedNestedReference(baseExpr, name, SourceRange.Empty);
        }

        /// <summary>
        /// A prototype setter has a parameter but no body, because an empty code string skips the
        /// snippet block.
        /// </summary>
        static Set GetSetterPrototype(TypeReferenceExpression paramType, string paramName)
        {
            Set setter = GetSetter(paramType, paramName, String.Empty);
            setter.IsPrototype = true;
            return setter;
        }

        /// <summary>
        /// The prototype getter has no body; its accessor type is set to the return type
        /// explicitly.
        /// </summary>
        static Get GetGetterPrototype(TypeReferenceExpression returnType)
        {
            Get getter = GetGetter(String.Empty);
            getter.AcessorType = returnType;
            getter.IsPrototype = true;
            return getter;
        }

        /// <summary>
        /// The parameter is added only when both the type and a non-empty name are given, and the
        /// body only when the code is non-empty, so either part can be left out.
        /// </summary>
        static Set GetSetter(TypeReferenceExpression paramType, string paramName, string code)
        {
            Set setter = new Set();
            if (paramType != null && !CodeRush.StrUtil.IsNullOrEmpty(paramName))
            {
                Param param = new Param(paramName);
                param.MemberTypeReference = paramType;
                setter.AddDetailNode(param);
            }

            if (!CodeRush.StrUtil.IsNullOrEmpty(code))
            {
                SnippetCodeStatementBlock body = new SnippetCodeStatementBlock(code);
                setter.AddNode(body);
            }
            return setter;
        }

        static Get GetGetter(string code)
        {
            Get result = new Get();
            if (!CodeRush.StrUtil.IsNullOrEmpty(code))
            {
                SnippetCodeStatementBlock body = new SnippetCodeStatementBlock(code);
                result.AddNode(body);
            }
            return result;
        }

        static LanguageElement GetSetter(Method method, string propName, string paramName, bool generateVisibility)
        {
            return GetSetter(method, propName, paramName, generateVisibility, true);
        }

        /// <summary>
        /// In the prototype-supporting branch the method is cloned, renamed to set, and each
        /// reference to its first parameter in the clone is replaced with a new reference named
        /// paramName. In the other branch a Set node is built from the first parameter's type and
        /// the rewritten body text.
        /// </summary>
        static LanguageElement GetSetter(Method method, string propName, string paramName, bool generateVisibility, bool generateQualifier)
        {
            if (method == null)
                return null;

            LanguageElement result;
            if (CodeRush.Language.SupportsPrototypesAndImplementations())
            {
                Method setter = method.Clone() as Method;
                setter.Name = "set";
                if (generateQualifier)
                    setter.NameQualifier = CompleteQualifier(method.NameQualifier, propName);
                if (setter.ParameterCount > 0)
                {
                    Param param = (Param)setter.Parameters[0];
                    ArrayList references = param.References;
                    if (references != null)
                    {
                        for (int i = 0; i < references.Count; i++)
                        {
                            LanguageElement element = references[i] as LanguageElement;
                            element.Parent.ReplaceDetailNode(element, new ElementReferenceExpression(paramName, SourceRange.Empty));
                        }
                    }
                    // The parameter node is renamed to the new parameter name after its uses
                    // have been redirected.
                    param.Name = paramName;
                }
                result = setter;
            } else {
                // Reads the first parameter without checking the count, so this branch needs a
                // method with at least one parameter.
                TypeReferenceExpression paramType = ((Param)method.Parameters[0]).MemberTypeReference;
                string body = GetMethodText(method, paramName);
                Set setter = GetSetter(paramType, paramName, body);
                // Visibility is copied only in the text-based branch; the cloned method already
                // carries its own.
                if (generateVisibility)
                    setter.Visibility = method.Visibility;

                result = setter;
            }
            return result;
        }

        static LanguageElement GetGetter(Method method, string propName, bool generateVisibility)
        {
            return GetGetter(method, propName, generateVisibility, true);
        }

        /// <summary>
        /// Mirrors the setter path: a clone renamed to get, optionally qualified by the property
        /// name, or a Get node whose body is the method's trimmed text.
        /// </summary>
        static LanguageElement GetGetter(Method method, string propName, bool generateVisibility, bool generateQualifier)
        {
            if (method == null)
                return null;

            LanguageElement result;
            if (CodeRush.Language.SupportsPrototypesAndImplementations())
            {
                Method getter = method.Clone() as Method;
                getter.Name = "get";
                if (generateQualifier)
                    getter.NameQualifier = CompleteQualifier(method.NameQualifier, propName);
                result = getter;
            } else {
                string body = GetMethodText(method);
                if (!String.IsNullOrEmpty(body))
                    body = body.Trim();
                Get getter = GetGetter(body);
                if (generateVisibility)
                    getter.Visibility = method.Visibility;
                result = getter;
            }
            return result;
        }

        /// <summary>
        /// Clones the doc comment first and then each attribute section in order, so the list keeps
        /// the comment ahead of the attributes; a null source adds nothing.
        /// </summary>
        static void AddSupportElementsForGeneration(ElementList list, Method source)
        {
            if (source == null)
                return;

            LanguageElement element = null;

            if (source.DocComment != null)
            {
                element = source.DocComment.Clone() as LanguageElement;
                list.AddNode(element);
            }

            for (int i = 0; i < source.AttributeSectionsCount; i++)
            {
                LanguageElement item = source.AttributeSections[i] as LanguageElement;
                if (item == null)
                    continue;
                element = item.Clone() as LanguageElement;
                list.AddNode(element);
            }

        }

        /// <summary>
        /// Open documents are matched by case-insensitive full-path comparison and win over the
        /// disk copy; an unknown or missing path yields an empty string.
        /// </summary>
        public static string GetText(string path)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(path))
                return String.Empty;

            foreach (TextDocument doc in CodeRush.Documents.AllTextDocuments)
                if (String.Compare(doc.FullName, path, true) == 0)
                    return doc.Text;

            if (!File.Exists(path))
                return String.Empty;

            using (StreamReader sr = new StreamReader(path))
                return sr.ReadToEnd();
        }

        public static string GenerateSetterPrototype(TypeReferenceExpression paramType, string paramName, int spacesCount)
        {
            return CodeRush.Language.GenerateElement(GetSetterPrototype(paramType, paramName), spacesCount);
        }

        public static string GenerateGetterPrototype(TypeReferenceExpression type, int spacesCount)
        {
            return CodeRush.Language.GenerateElement(GetGetterPrototype(type), spacesCount);
        }

        /// <summary>
        /// Produces a one-accessor property declaration with no body: a setter prototype when
        /// isSetter is true, otherwise a getter prototype with the same type.
        /// </summary>
        public static string GeneratePropertyPrototype(TypeReferenceExpression type, string propName, string paramName,
                                                       bool isSetter, int spacesCount)
        {
            Property prop = new Property(string.Empty, propName);
            prop.MemberTypeReference = type;
            if (isSetter)
                prop.AddNode(GetSetterPrototype(type, paramName));
            else
                prop.AddNode(GetGetterPrototype(type));
            return CodeRush.Language.GenerateElement(prop, spacesCount);
        }

        /// <summary>
        /// Turns off the accessor's block and parents it under a property that belongs to a new
        /// interface, so generation sees the accessor in an interface context.
        /// </summary>
        static void PlaceAccessorIntoInterface(LanguageElement element)
        {
            ParentingStatement statement = element as ParentingStatement;
            if (statement != null)
                statement.HasBlock = false;
            Interface fake = new Interface();
            Property prop = new Property("fake");
            prop.AddNode(element);
            prop.SetParent(fake);
        }

        /// <summary>
        /// Like the interface case, but the holding property is marked abstract and is not placed
        /// in any type.
        /// </summary>
        static void PlaceAccessorIntoAbstractProperty(LanguageElement element)
        {
            ParentingStatement statement = element as ParentingStatement;
            if (statement != null)
                statement.HasBlock = false;
            Property prop = new Property("fake");
            prop.IsAbstract = true;
            prop.AddNode(element);
        }

        /// <summary>
        /// The interface check comes first, so a method inside an interface is never handled as
        /// abstract.
        /// </summary>
        static void ProcessAccessor(Method method, LanguageElement element)
        {
            if (method == null || element == null)
                return;

            if (method.InsideInterface)
            {
                PlaceAccessorIntoInterface(element);
                return;
            }

            if (method.IsAbstract)
                PlaceAccessorIntoAbstractProperty(element);
        }

        /// <summary>
        /// A property from an interface method is parented under a new interface and keeps its
        /// abstract flag unchanged; otherwise the flag is copied from the method.
        /// </summary>
        static void ProcessProperty(Method method, Property prop)
        {
            if (method == null || prop == null)
                return;

            if (method.InsideInterface)
            {
                Interface fake = new Interface("fake");
                prop.SetParent(fake);
                return;
            }

            prop.IsAbstract = method.IsAbstract;

        }

        /// <summary>
        /// Returns an empty string when no setter can be built, which happens only for a null
        /// method.
        /// </summary>
        public static string GenerateSetter(Method method, string propName, string paramName, bool generateVisibility, int indent, bool generateQualifier)
        {
            LanguageElement setter = GetSetter(method, propName, paramName, generateVisibility, generateQualifier);
            if (setter == null)
                return String.Empty;

            ProcessAccessor(method, setter);
            return CodeRush.Language.GenerateElement(setter, indent);
        }

        public static string GenerateGetter(Method method, string propName, bool generateVisibility, int indent, bool generateQualifier)
        {
            LanguageElement getter = GetGetter(method, propName, generateVisibility, generateQualifier);
            if (getter == null)
                return String.Empty;

            ProcessAccessor(method, getter);
            return CodeRush.Language.GenerateElement(getter, indent);
        }

        /// <summary>
        /// Assembles a complete property from the method: name, type, visibility, access
        /// specifiers, implements clauses and one accessor, then renders it at the given indent.
        /// </summary>
        public static string GenerateProperty(SourceTreeResolver resolver, Method method, string propName, string clearName, string paramName, bool isSetter, bool generateVisibility, int indent, bool generateLinkForImplementers)
        {
            if (method == null)
                return string.Empty;

            string name = propName;
            string language = CodeRush.Language.GetLanguageID(method);
            // For a C# explicit implementation the name is qualified like the first implemented
            // member; for example a method implementing IFoo.GetValue with propName Value yields
            // the name rendered for IFoo.Value.
            if (CodeRush.Language.IsCSharpLanguage(language) && method.ImplementsExpressions != null && method.ImplementsExpressions.Count > 0)
            {
                QualifiedElementReference qualifiedReference = method.ImplementsExpressions[0] as QualifiedElementReference;
                if (qualifiedReference != null && qualifiedReference.Qualifier != null)
                {
                    QualifiedElementReference qualifiedPropertyReference = new QualifiedElementReference(qualifiedReference.Qualifier.Clone() as Expression, propName, SourceRange.Empty);
                    name=CodeRush.Language.GetLanguageElementCodeGenerator(method, language).GenerateCode(qualifiedPropertyReference);
                }
            }
            Property prop = new Property(method.MemberType, name);
            prop.MemberTypeReference = method.MemberTypeReference;
            if (generateVisibility)
                prop.Visibility = method.Visibility;

            if (method.AccessSpecifiers != null)
                prop.AccessSpecifiers = method.AccessSpecifiers.Clone();

            // When HidesBaseTypeMember reports true, the property is marked new and the overloads
            // flag is cleared.
            if (HidesBaseTypeMember(resolver, method, clearName))
            {
                if (prop.AccessSpecifiers == null)
                    prop.AccessSpecifiers = new AccessSpecifiers();
                prop.AccessSpecifiers.IsNew = true;
                prop.AccessSpecifiers.IsOverloads = false;
            }

            if (method.ImplementsExpressions != null)
                for (int i = 0; i < method.ImplementsExpressions.Count; i++)
                {
                    Expression item = method.ImplementsExpressions[i];
                    if (item != null)
                    {
                        Expression expr = item.Clone() as Expression;
                        string implName = expr.Name;
                        // The comparison is case-sensitive; a clause naming the method itself is
                        // renamed to the property, and other names optionally become multi-link
                        // tags grouped by their own name.
                        if (String.Compare(implName, method.Name, false) == 0)
                            implName = propName;
                        else if (generateLinkForImplementers)
                            implName = Utils.GenerateMultiLinkTag(implName, Propagation.None, String.Format("Method to Property group - {0}", implName));
                        expr.Name = implName;
                        prop.AddImplementsExpression(expr);
                    }
                }


            LanguageElement accessor = null;
            if (isSetter)
            {
                // A setter property takes its type from the method's first parameter instead of
                // the method's return type.
                if (method.ParameterCount > 0)
                    prop.MemberTypeReference = ((Param)method.Parameters[0]).MemberTypeReference;

                // Passes false for visibility and qualifier because the enclosing property already
                // carries both.
                accessor = GetSetter(method, propName, paramName, false, false);
            }
            else
            {
                accessor = GetGetter(method, propName, false, false);
            }

            prop.AddNode(accessor);

            // Only one accessor is generated, so the property is marked write-only or read-only to
            // match it.
            if (isSetter)
                prop.IsWriteOnly = true;
            else
                prop.IsReadOnly = true;

            // The property is wrapped in an element list before generation.
            ElementList list = new ElementList();
            list.AddNode(prop);

            ProcessProperty(method, prop);

            // The trailing line terminator is removed from the generated text before it is
            // returned.
            return CodeRush.StrUtil.RemoveTrailingLineTerminator(CodeRush.Language.GenerateElement(list, indent));
        }

        #endregion
    }
}
