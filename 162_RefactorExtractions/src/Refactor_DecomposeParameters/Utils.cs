/*
 * Static helpers for a CodeRush refactoring that splits a parameter into the members it is reached
 * through. They read source text from open editor documents or from disk, find the parameter,
 * method, prototype or implementation at an element, and walk qualified reference chains to find
 * the outermost member access that can stand in for a use of the parameter.
 * GetPublicMemberReferences gathers references to a declaration whose leftmost qualifier is the
 * given parameter, filtered by the member path text that GetPropertyOrFieldLocation builds. The
 * ParamWrapper list helpers keep wrappers unique by that same path text or by parameter name.
 * Every method is static and no state is shared between calls.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace Refactor_DecomposeParameters {
    public class Utils {
        /// <summary>
        /// The protected constructor stops outside code from creating instances but still lets
        /// derived classes exist.
        /// </summary>
        protected Utils() {
        }
        /// <summary>
        /// Reads the whole file from disk and cuts out the range with StrUtil.GetText. It returns
        /// an empty string for an empty path, an empty range or a file that does not exist.
        /// GetText(LanguageElement) uses it when the element has no open TextDocument.
        /// </summary>
        static string GetText(string path, SourceRange range) {
            string result = string.Empty;
            if (CodeRush.StrUtil.IsNullOrEmpty(path) || range.IsEmpty)
                return result;

            if (!File.Exists(path))
                return result;

            using (StreamReader reader = new StreamReader(path)) {
                string txt = reader.ReadToEnd();
                result = CodeRush.StrUtil.GetText(txt, range);
            }
            return result;
        }

        /// <summary>
        /// Open editor documents are checked first, so unsaved edits win over the disk copy. Paths
        /// are compared without regard to case, so "C:\A.cs" matches "c:\a.cs", and the first
        /// matching document is used.
        /// </summary>
        public static string GetText(string path) {
            if (CodeRush.StrUtil.IsNullOrEmpty(path))
                return string.Empty ;

            foreach (TextDocument document in CodeRush.Documents.AllTextDocuments) {
                if (string.Compare(document.FullName, path, true) == 0)
                    return document.Text;
            }
            
            // The file is read from disk only when no open document matches, and a missing file
            // gives an empty string.
            if (!File.Exists(path))
                return string.Empty;

            using (StreamReader reader = new StreamReader(path)) {
                return reader.ReadToEnd();                
            }
        }

        /// <summary>
        /// Uses the element's own TextDocument when it has one. Otherwise it reads the element's
        /// range from its file path on disk.
        /// </summary>
        public static string GetText(LanguageElement e) {
            SourceFile file = e.FileNode; 
            SourceRange range = e.Range;
            if (e.Document is TextDocument )
                return ((TextDocument)e.Document).GetText(range);
            else 
                return GetText(file.FilePath, range);
        }

        /// <summary>
        /// Passes straight through to SourceModelUtils and adds no logic of its own.
        /// </summary>
        public static TypeReferenceExpression SimplifyTypeReference(SourceFile fileNode, TypeReferenceExpression type) {
            return SourceModelUtils.SimplifyTypeReference(fileNode, type);
        }

        /// <summary>
        /// Returns the element itself when it is a Param, or else the nearest Param ancestor. It
        /// returns null for null input or when no Param encloses the element.
        /// </summary>
        public static Param GetActiveParameter(LanguageElement e) {
            if (e == null)
                return null;

            if (e is Param)
                return e as Param;

            return e.GetParent(LanguageElementType.Param) as Param; 
        }

        /// <summary>The method at the element: the element itself, or the method that holds it.</summary>
        public static Method GetActiveMethod(LanguageElement e) {
            if (e == null)
                return null;
            if (e is Method)
                return (Method)e;
            return e.GetParentMethod();
        }

        /// <summary>
        /// Returns null for null input and for a Method element whose NameQualifier is null,
        /// without resolving anything. An element that is already a MethodPrototype is returned as
        /// is. Otherwise the prototype is resolved with SourceTreeResolver and turned back into a
        /// Method element, or null if none is found.
        /// </summary>
        public static Method GetPrototype(Method method) {
            if (method == null)
                return null;
            if (((method.ElementType == LanguageElementType.Method) && (method.NameQualifier == null))) {
                return null;
            }

            if (method.ElementType == LanguageElementType.MethodPrototype)
                return method;
            SourceTreeResolver resolver = new SourceTreeResolver();
            IElement proto = resolver.FindPrototype(method);
            if (proto == null)
                return null;
            return LanguageElementRestorer.ConvertToLanguageElement(proto) as Method;
        }

        /// <summary>
        /// The search covers only the active project, and when several implementations match, only
        /// the first is returned.
        /// </summary>
        public static Method GetImplementation(MethodPrototype prototype) {
            LanguageElement root = CodeRush.Source.ActiveProject;
            if (root == null || prototype == null)
                return null;
            SourceTreeResolver resolver = new SourceTreeResolver();

            MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
            IElementCollection methods = searcher.Search(root, prototype);
            if (methods == null || methods.Count == 0)
                return null;
            return LanguageElementRestorer.ConvertToLanguageElement(methods[0]) as Method;
        }

        /// <summary>
        /// Gives the zero-based index of the parameter at the element within its owning method, so
        /// a caret in the second parameter gives 1. It returns -1 when no Param encloses the
        /// element or the Param's parent is not a Method.
        /// </summary>
        public static int GetActiveParameterPos(LanguageElement e) {
            Param param = GetActiveParameter(e);
            if (param == null)
                return -1;

            Method method = param.Parent as Method;
            if (method == null)
                return -1;

            return method.Parameters.IndexOf(param);
        }

        /// <summary>
        /// Takes the start element of the qualified expression, resolves its declaration and
        /// returns that declaration's parameter position. It returns -1 when the start is not an
        /// Expression or is the expression itself, meaning nothing qualifies it.
        /// </summary>
        public static int GetActiveParameterPosFromExpression(ReferenceExpressionBase expresson) {
            Expression left = QualifiedExpressionHelper.GetStartElement(expresson) as Expression;
            if (left == null || left == expresson)
                return -1;

            LanguageElement source = CodeRush.Source.GetDeclaration(left) as LanguageElement;
            return GetActiveParameterPos(source);

        }

        /// <summary>
        /// Follows Source links while each Source is a reference expression whose Parent is the
        /// current node. For a.b.c starting at c this passes b and returns a. Null input returns
        /// null.
        /// </summary>
        public static IReferenceExpression GetTopQualifier(IReferenceExpression expression) {
            IReferenceExpression current = expression;
            IReferenceExpression q;
            for (; current != null; current = q) {
                q = current.Source as IReferenceExpression;
                if (q == null || q.Parent != current)
                    break;
            }
            
            return current;
        }

        /// <summary>
        /// True as soon as any element in AllChildren is a method reference, a method call or
        /// anything with arguments. Such a reference cannot simply be replaced by a plain value.
        /// </summary>
        static bool HasDependentReferences(IElement element) {
            if (element == null)
                return false;
            IEnumerable<IElement> enumerator = element.AllChildren;
            foreach (IElement item in enumerator) {
                if (item is IMethodReferenceExpression || item is IMethodCallExpression || item is IHasArguments)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A getter qualifies only when it is a property get marked as a const member function and
        /// takes no parameters, whether the list is null or empty.
        /// </summary>
        static bool IsConstGetterMethod(IMethodElement method) {
            return (method != null) && 
                (method.MethodType == MethodTypeEnum.PropertyGet) && 
                method.IsMemberFunctionConst && 
                ((method.Parameters == null) || (method.Parameters.Count == 0));
        }

        /// <summary>
        /// A reference is replaceable only when it is not written to and it resolves to one of two
        /// things. The first is a field or property with no calls or arguments inside it. The
        /// second is a const, parameterless getter method. The assignment check runs first, so a
        /// written reference is rejected before any resolving.
        /// </summary>
        public static bool CanReplacePublicMemberReference(SourceTreeResolver resolver, IExpression reference) {
            if (reference == null)
                return false;

            if (HasAssignment(reference))
                return false;

            IElement declaration = resolver.FindFirstElementDeclaration(reference);
            if (!(declaration is IFieldElement) && !(declaration is IPropertyElement)) {
                if (!IsConstGetterMethod(declaration as IMethodElement))
                    return false;
            } else if (HasDependentReferences(reference))
                return false;
            return true;
        }

        /// <summary>
        /// Starts from the outermost end of the chain and steps inward one Source link at a time
        /// until a replaceable expression is found. For p.A.B = 1, B is rejected as assigned and
        /// p.A is tried next. It returns null when the chain runs out.
        /// </summary>
        public static IExpression GetEndExpressionWithOutAssignment(SourceTreeResolver resolver, IExpression element) {
            if (element == null)
                return null;
            IExpression res = GetEndExpression(resolver, element); 
            while (res != null) {
                if (CanReplacePublicMemberReference(resolver, res))
                    break;
                IWithSource right = res as IWithSource; 
                if (right == null) {
                    res = null;
                    break;
                }
                res = right.Source;
            }
            return res;
        }

        public static IExpression GetEndExpression(SourceTreeResolver resolver, IExpression element) {
            if ((element == null) && (element is IWithSource))
                return null;

            // Climbs from the element to its parent while the current node is that parent's
            // Source. Starting from p in p.A.B it therefore reaches p.A.B.
            IExpression current = element;
            IExpression parent = null;
            bool break_loop = false;
            while (!break_loop && current != null) {
                if (current.Parent is IWithSource) {
                    parent = current.Parent as IExpression;
                    // A parent that is IWithSource but not an expression ends the climb at the
                    // current node.
                    if (parent == null)
                        return current;
                    // When the parent resolves to a nullable type reference, the parent is
                    // included and the climb stops there.
                    if (parent is IElementReferenceExpression) {
                        ITypeReferenceExpression typeRef = resolver.Resolve(parent as IElementReferenceExpression) as ITypeReferenceExpression;
                        if ((typeRef != null) && (typeRef.IsNullable)) {
                            current = parent;
                            break_loop = true;
                            continue;
                        }
                    }
                    // A method reference whose call passes arguments stops the climb below it, so
                    // calls with arguments are never taken in. Parameterless calls fall through
                    // and can be climbed.
                    if (parent is IMethodReferenceExpression) {
                        IMethodCallExpression call = parent.Parent as IMethodCallExpression;
                        if ((call != null) && (call.Arguments != null) && (call.Arguments.Count > 0)) {
                            break_loop = true;
                            continue;
                        }
                    }
                    // The climb goes up only when the current node is the parent's Source, and
                    // not, for example, one of its arguments.
                    if (((IWithSource)parent).Source == current) {
                        current = parent;
                        continue;
                    }
                } 
                break_loop = true;
            }
            
            return current;
        }

        /// <summary>
        /// Matches by resolving the reference's declaration and comparing parameter names with case
        /// sensitivity. The caller must pass a non-null param, because its Name is read without a
        /// check.
        /// </summary>
        static bool IsParamReference(IParameterElement param, IReferenceExpression reference) {
            if (reference == null)
                return false;

            IParameterElement refParam = CodeRush.Source.GetDeclaration(reference) as IParameterElement;
            return (refParam != null) && string.Compare(refParam.Name, param.Name, false) == 0;

        }

        /// <summary>
        /// Collects lite references to the declaration within scope and keeps those whose leftmost
        /// qualifier resolves to the parameter. A reference is also kept only when its member path
        /// text is empty or equals referenceLocation exactly, case included. Any null argument, or
        /// no references at all, gives an empty collection.
        /// </summary>
        public static IElementCollection GetPublicMemberReferences(IElement scope, IParameterElement param, IElement declaration, string referenceLocation) {
            IElementCollection res = new IElementCollection();
            if (scope == null || param == null || declaration == null)
                return res;
            ReferenceSearcher searcher = new ReferenceSearcher();
            IElementCollection references = searcher.FindLiteReferences(scope, declaration);
            if (references == null || references.Count == 0)
                return res;
            foreach (IElement item in references) {
                IReferenceExpression reference = item as IReferenceExpression;
                if (reference != null) {
                    IReferenceExpression qualifier = GetTopQualifier(reference);
                    if (IsParamReference(param, qualifier)) {
                        // The location is the reference chain's text with its starting element,
                        // the parameter, removed.
                        var location = GetPropertyOrFieldLocation(reference);
                        if (string.IsNullOrEmpty(location) || (string.Compare(location, referenceLocation, false) == 0))
                            res.Add(item); 
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns param itself when the method already holds it. Otherwise it maps param by
        /// position from its own method. For example, index 2 in a prototype maps to
        /// method.Parameters[2], and an index outside the target's parameter count gives null.
        /// </summary>
        public static Param FindParamInMethod(Method method, Param param) {
            if (method == null)
                return null;

            if (method.HasInDetails(param))
                return param;

            Method paramContainer = param.Parent as Method;
            if (paramContainer == null)
                return null;
            int pos = paramContainer.Parameters.IndexOf(param);
            if ((pos < 0) || (pos > (method.ParameterCount - 1)))
                return null;
            return method.Parameters[pos] as Param;
        }

        /// <summary>
        /// Methods, properties, events and prototypes are returned as they are. References, calls
        /// and object creations are resolved to their first declaration, which is kept only if it
        /// is a method, property, event or variable. An HTML attribute is resolved through its
        /// value, and anything else gives null.
        /// </summary>
        public static IElement GetNearestDeclaration(LanguageElement element) {
            if (element == null)
                return null;

            switch (element.ElementType) {
                case LanguageElementType.Method:
                case LanguageElementType.Property:
                case LanguageElementType.Event:
                case LanguageElementType.MethodPrototype:
                    return element;

                case LanguageElementType.ElementReferenceExpression:
                case LanguageElementType.MethodReferenceExpression:
                case LanguageElementType.MethodCallExpression:
                case LanguageElementType.MethodCall:
                case LanguageElementType.QualifiedElementReference:
                case LanguageElementType.QualifiedMethodReference:
                case LanguageElementType.ObjectCreationExpression:
                    {
                        IElement decl = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(element);
                        if ((decl is IMethodElement) || (decl is IPropertyElement) || (decl is IEventElement) || (decl is IBaseVariable))
                            return decl;
                    }
                    break;
            }

            HtmlAttribute attr = element as HtmlAttribute;
            if (attr != null)
                return CodeRush.Source.GetDeclaration(element, attr.Value); 

            return null;
        }

        /// <summary>
        /// The propagation group key includes the scope's full name when there is one, so equal
        /// values link only within the same scope. For scope N.C.M and value x the key is
        /// "scopeN.C.M namex".
        /// </summary>
        public static string GenerateMultiLinkTag(IElement scope, string value) {
            if (scope != null)
                return GenerateMultiLinkTag(value, Propagation.None, string.Format( "scope{0} name{1}", scope.FullName, value));
            else
                return GenerateMultiLinkTag(value, Propagation.None, string.Format("name{0}", value));
        }

        /// <summary>
        /// A null or empty value gives an empty string without adding tags. The propagation enum is
        /// passed as its name text.
        /// </summary>
        public static string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroup) {
            string res = string.Empty;
            if (string.IsNullOrEmpty(value))
                return res;
            return CodeRush.StrUtil.AddMultiLinkTagsToText(value, propagation.ToString(), propagationGroup);     
        }

        /// <summary>
        /// Only the immediate parent is checked. Increment, decrement, being the left side of an
        /// assignment expression or statement, or an argument direction other than In counts as a
        /// write. So in p.A.B = 1 only the p.A.B node is seen as assigned.
        /// </summary>
        public static bool HasAssignment(IElement element) {
            if ((element == null) || (element.Parent == null))
                return false;
            IElement parent = element.Parent;
            if ((parent is IUnaryIncrementExpression) || (parent is IUnaryDecrementExpression))
                return true;

            IAssignmentExpression assignmentExpr = parent as IAssignmentExpression;
            if ((assignmentExpr != null) && (assignmentExpr.LeftSide == element))
                return true;

            IAssignmentStatement assignment = parent as IAssignmentStatement;
            if ((assignment != null) && (assignment.LeftSide == element))
                return true;

            IArgumentDirectionExpression argument = parent as IArgumentDirectionExpression;
            if ((argument != null) && (argument.Direction != ArgumentDirection.In))
                return true;
            
            return false;
        }

        /// <summary>
        /// Returns an empty string for null input or an element without a parent.
        /// </summary>
        public static string GetPropertyOrFieldLocation(IExpression expr) {
            if (expr == null)
                return string.Empty;

            LanguageElement source = expr.ToLanguageElement();
            if (source == null || (source.Parent == null))
                return string.Empty;

            // The element is cloned so that removing its start node does not change the real
            // source tree.
            LanguageElement copy = source.Clone() as LanguageElement;
            LanguageElement start = QualifiedExpressionHelper.GetStartElement(copy);
            LanguageElement expParent = start.Parent;
            if (expParent == null)
                return string.Empty;
            
            // Removing the start element leaves only the member path, and the path is then
            // generated as code text.
            expParent.RemoveDetailNode(start);

            return CodeRush.Language.GenerateElement(copy); 
        }

        /// <summary>
        /// Returns the first non-null wrapper whose PropertyOrFieldLocation equals location, case
        /// included, or null when none matches or the list is null.
        /// </summary>
        public static ParamWrapper GetParamWrapper(List<ParamWrapper> wrappers, string location) {
            if (wrappers == null)
                return null;
            for (int i = 0; i < wrappers.Count; i++) {
                ParamWrapper wrapper = wrappers[i];
                if (wrapper == null)
                    continue;
                if (string.Compare(wrapper.PropertyOrFieldLocation, location, false) == 0)
                    return wrapper;
            }
            return null;
        }

        /// <summary>
        /// Items are added in order, and duplicates inside wrappersToAdd are also dropped, because
        /// each add updates wrappers before the next check. A null wrappersToAdd does nothing.
        /// </summary>
        public static void AddUniqParameters(List<ParamWrapper> wrappers, List<ParamWrapper> wrappersToAdd) {
            if (wrappersToAdd == null) 
                return;
            for (int i = 0; i < wrappersToAdd.Count; i++) {
                AddUniqParameter(wrappers, wrappersToAdd[i]);
            }  
        }

        /// <summary>
        /// The wrappers list itself must not be null, because IsUniqParam indexes it without a
        /// check.
        /// </summary>
        public static void AddUniqParameter(List<ParamWrapper> wrappers, ParamWrapper wrapperToAdd) {
            if (wrapperToAdd == null)
                return; 
            if (IsUniqParam(wrappers, wrapperToAdd))
                wrappers.Add(wrapperToAdd);
        }

        /// <summary>
        /// Uniqueness is by PropertyOrFieldLocation text, case included. Null entries are skipped,
        /// and a null candidate is never unique.
        /// </summary>
        public static bool IsUniqParam(List<ParamWrapper> wrappers, ParamWrapper wrapperToAdd) {
            if (wrapperToAdd == null)
                return false;
            for (int i = 0; i < wrappers.Count; i++) {
                ParamWrapper wrapper = wrappers[i];
                if (wrapper == null)
                    continue;
                if (string.Compare(wrapper.PropertyOrFieldLocation, wrapperToAdd.PropertyOrFieldLocation, false) == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uniqueness is by ParamName, case included. The candidate itself is skipped, so a wrapper
        /// already in the list is not counted as its own duplicate.
        /// </summary>
        public static bool IsUniqByNameParam(List<ParamWrapper> wrappers, ParamWrapper wrapperToAdd) {
            if (wrapperToAdd == null)
                return false;
            for (int i = 0; i < wrappers.Count; i++) {
                ParamWrapper wrapper = wrappers[i];
                if (wrapper == null)
                    continue;
                if ((wrapper != wrapperToAdd) &&  string.Compare(wrapper.ParamName, wrapperToAdd.ParamName, false) == 0)
                    return false;
            }
            return true;
        }
    }
}
