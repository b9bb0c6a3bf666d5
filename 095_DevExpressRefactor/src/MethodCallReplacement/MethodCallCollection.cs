/*
 * Finds the calls to one method, either by searching a scope, by searching a set of documents, or
 * from a supplied list of elements, and holds them as MethodCallRange items. Each private
 * constructor works in the same order. First SaveMethodFields records the method's signature
 * facts, then the call elements are gathered, then GetMethodCallDescriptions nests calls found
 * inside other calls into a tree of MethodCallDescription nodes. Last, DefineMethodCallRanges
 * turns each root of that tree into a range. The static factories choose the scope or documents
 * and return null when no method is given. GetChangeNecessity compares a requested name,
 * return-parameter choice and parameter order with the saved signature.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Diagnostics;

using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

using Log = DevExpress.CodeRush.Diagnostics.General.Log;

namespace DevExpress.Refactor.MethodCallReplacement
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class MethodCallCollection : CollectionBase
    {
        string _MethodName = null;
        MethodTypeEnum _MethodType = MethodTypeEnum.None;
        bool _HasGenericType = false;
        bool _IsExtensionMethod = false;

        string _MemberType;
        TypeReferenceExpression _MemberTypeReference = null;
        Expression _DefaultValueExpression = null;

        StringCollection _ParamNames = null;
        int _ParamsCount = 0;

        /// <summary>
        /// Counts the leading parameters before the first optional or params-array parameter, less
        /// one for an extension method. HasEqualParamsOrder compares a requested order's length
        /// against it.
        /// </summary>
        int _MoveableParamsCount = 0;

        /// <summary>
        /// Scope constructor: the signature fields are saved before the search, and the search runs
        /// only for the two searcher types that GetMethodCallsFromScope accepts.
        /// </summary>
        private MethodCallCollection(LanguageElement scope, Method method, SearcherBase searcher)
        {
            SaveMethodFields(method);

            LanguageElementCollection references = GetMethodCallsFromScope(scope, method, searcher);
            ArrayList methodCallDescription = GetMethodCallDescriptions(method, references);

            DefineMethodCallRanges(methodCallDescription);
        }

        private MethodCallCollection(ReadOnlyDocumentCollection documents, Method method, SearcherBase searcher)
        {
            SaveMethodFields(method);

            LanguageElementCollection methodCalls = CollectMethodCallsFromDocuments(documents, method, searcher);
            ArrayList methodCallDescriptions = GetMethodCallDescriptions(method, methodCalls);

            DefineMethodCallRanges(methodCallDescriptions);
        }

        /// <summary>
        /// The supplied elements are used as given, with no search, implicit-variable filtering or
        /// active-document sorting.
        /// </summary>
        private MethodCallCollection(Method method, LanguageElementCollection methodCalls)
        {
            SaveMethodFields(method);
            ArrayList methodCallDescriptions = GetMethodCallDescriptions(method, methodCalls);

            DefineMethodCallRanges(methodCallDescriptions);
        }

        /// <summary>
        /// With a null method every field keeps its initial value: a null name,
        /// MethodTypeEnum.None, zero counts and a null ParamNames.
        /// </summary>
        private void SaveMethodFields(Method method)
        {
            if (method == null)
                return;

            _IsExtensionMethod = method.IsExtensionMethod();

            _MethodName = method.Name;
            _MethodType = method.MethodType;
            _ParamsCount = method.ParameterCount;
            // The extension flag is read first because both helpers below leave out the receiver
            // parameter when it is set.
            _MoveableParamsCount = GetMoveableParamsCount(method, _IsExtensionMethod);
            _ParamNames = GetParamNames(method, _IsExtensionMethod);
            DefineMemberType(method);
        }

        /// <summary>
        /// Clears the return-type fields and refills them only for functions. A function with an
        /// empty MemberType is treated as returning "object", with no type reference or default
        /// value. Otherwise the default value expression is generated from the declared return
        /// type, with parentheses added.
        /// </summary>
        private void DefineMemberType(Method method)
        {
            _MemberType = string.Empty;
            _MemberTypeReference = null;
            _DefaultValueExpression = null;
            _HasGenericType = false;

            if (method == null || _MethodType != MethodTypeEnum.Function)
                return;

            if (CodeRush.StrUtil.IsNullOrEmpty(method.MemberType))
            {
                _MemberType = "object";
                return;
            }

            _MemberType = method.MemberType;

            if (method.MemberTypeReference != null)
            {
                _MemberTypeReference = method.MemberTypeReference.Clone() as TypeReferenceExpression;
                _DefaultValueExpression = DefaultValueGenerator.GetDefaultInitializerForType(method.MemberTypeReference, InitialzeOptions.AddParentheses);
            }

            _HasGenericType = ContainsGenericType(method);
        }

        /// <summary>
        /// The return type counts as generic when it uses type parameters of the method itself or
        /// of its enclosing class, interface or struct. A missing return type reference gives
        /// false.
        /// </summary>
        private bool ContainsGenericType(Method method)
        {
            TypeReferenceExpression returnType = method.MemberTypeReference;

            if (returnType == null)
                return false;

            if (returnType.UsesTypeParameters(method))
                return true;

            IGenericElement parentDeclaration = method.GetParentClassInterfaceOrStruct() as IGenericElement;

            if (parentDeclaration != null && returnType.UsesTypeParameters(parentDeclaration))
                return true;

            return false;
        }

        /// <summary>
        /// Collects parameter names in declaration order and skips index 0 for extension methods.
        /// Entries that are not Param or have a null name are dropped, so the list can be shorter
        /// than the parameter count.
        /// </summary>
        private StringCollection GetParamNames(Method method, bool isExtensionMethod)
        {
            StringCollection result = new StringCollection();

            if (method == null)
                return result;

            int iStart = 0;
            if (isExtensionMethod)
                iStart++;

            for (int i = iStart; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;

                if (param != null && param.Name != null)
                    result.Add(param.Name);
            }

            return result;
        }

        /// <summary>
        /// Stops counting at the first optional or params-array parameter. For example, (int a, int
        /// b, params int[] c) gives 2, and an extension method (this string s, int a, int b = 0)
        /// counts s and a, then subtracts one to give 1.
        /// </summary>
        private int GetMoveableParamsCount(Method method, bool isExtensionMethod)
        {
            if (method == null)
                return 0;

            int result = 0;

            for (int i = 0; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;

                if (param.IsOptional || param.IsParamArray)
                    break;

                result++;
            }

            if (isExtensionMethod)
                result--;

            return result;
        }

        /// <summary>
        /// A returnParamNumber of 0 or more selects a parameter to return, so it always differs. A
        /// value of -1 always matches. A value below -1 differs only for functions: -2 gives false
        /// on a function and true on a method of any other type.
        /// </summary>
        private bool HasEqualReturnParams(int returnParamNumber)
        {
            if (returnParamNumber < -1 && _MethodType == MethodTypeEnum.Function)
                return false;

            if (returnParamNumber >= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true when the order is null or empty and there are no moveable parameters, or
        /// when it is exactly the identity permutation over all moveable parameters. For example,
        /// with 3 moveable parameters [0,1,2] matches, while [1,0,2] or a null order do not.
        /// Entries must be boxed ints, or the cast throws.
        /// </summary>
        private bool HasEqualParamsOrder(ArrayList paramsOrder)
        {
            if (paramsOrder == null || paramsOrder.Count == 0)
            {
                if (_MoveableParamsCount == 0)
                    return true;
            }

            if (paramsOrder == null || _MoveableParamsCount != paramsOrder.Count)
                return false;

            for (int i = 0; i < paramsOrder.Count; i++)
            {
                int j = (int)paramsOrder[i];

                if (j != i)
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Returns true only when the name, the return-parameter choice and the parameter order all
        /// match the saved signature.
        /// </summary>
        private bool HasEqualParameters(string methodName, int returnParamNumber, ArrayList paramsOrder)
        {
            if (methodName != _MethodName)
                return false;

            if (!HasEqualReturnParams(returnParamNumber))
                return false;

            if (!HasEqualParamsOrder(paramsOrder))
                return false;

            return true;
        }

        /// <summary>
        /// Walks up the Parent chain, starting with the element itself, so an element counts as
        /// parented by itself.
        /// </summary>
        private bool IsParentedBy(LanguageElement element, LanguageElement parent)
        {
            if (element == null)
                return false;

            if (element == parent)
                return true;

            return IsParentedBy(element.Parent, parent);
        }

        /// <summary>
        /// Returns the element itself when it is a Method, otherwise the nearest enclosing Method,
        /// or null at the top of the tree.
        /// </summary>
        private Method FindParentMethod(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is Method)
                return element as Method;

            if (element.Parent is Method)
                return element.Parent as Method;

            return FindParentMethod(element.Parent);
        }

        /// <summary>
        /// Searches each root's subtree depth-first and returns the first node whose element
        /// matches. A null element yields null, which makes the caller treat the call as a new
        /// root.
        /// </summary>
        private MethodCallDescription FindDescription(ArrayList methodCallDescriptions, LanguageElement element)
        {
            if (element == null || methodCallDescriptions == null)
                return null;

            for (int i = 0; i < methodCallDescriptions.Count; i++)
            {
                MethodCallDescription methodCallDescription = (MethodCallDescription)methodCallDescriptions[i];
                MethodCallDescription parentDescription = methodCallDescription.Find(element);

                if (parentDescription != null)
                    return parentDescription;
            }

            return null;
        }

        /// <summary>
        /// Relies on an enclosing call appearing before the calls nested inside it, because only
        /// earlier entries are checked as ancestors. For example, in Foo(Foo(1)) the outer call at
        /// index 0 becomes the root and the inner call at index 1 becomes its child. A call with no
        /// described ancestor becomes a new root.
        /// </summary>
        private ArrayList GetMethodCallDescriptions(Method declaration, LanguageElementCollection methodCalls)
        {
            ArrayList result = new ArrayList();

            if (methodCalls.Count == 0)
                return result;

            // Seeds the method tracking with the first call's enclosing method. The i == 0 test
            // below still marks the first root.
            Method previousMethod = FindParentMethod(methodCalls[0]);

            for (int i = 0; i < methodCalls.Count; i++)
            {

                if (SkipReference(declaration, methodCalls[i]))
                    continue;

                LanguageElement parentElement = null;

                // Scans backwards, so the nearest preceding ancestor is chosen when several
                // earlier calls enclose this one.
                for (int j = i - 1; j >= 0; j--)
                {
                    if (IsParentedBy(methodCalls[i], methodCalls[j]))
                    {
                        parentElement = methodCalls[j];
                        break;
                    }
                }

                // If the ancestor was dropped by SkipReference it has no description, so this call
                // falls through to become a root.
                MethodCallDescription parentmethodCallDescription = FindDescription(result, parentElement);

                if (parentmethodCallDescription != null)
                {
                    MethodCallDescription methodCallDescription = parentmethodCallDescription.AddDescription(methodCalls[i]);

                    if (methodCallDescription != null)
                    {
                        // Count is 1 right after adding, so this runs only for the first child. A
                        // root flagged as starting a new method hands the flag to that child and
                        // clears its own.
                        if (parentmethodCallDescription.StartsInNewMethod && parentmethodCallDescription.Count == 1)
                        {
                            methodCallDescription.StartsInNewMethod = true;
                            parentmethodCallDescription.StartsInNewMethod = false;
                        }
                    }
                }
                else
                {
                    MethodCallDescription methodCallDescription;

                    methodCallDescription = new MethodCallDescription(null, methodCalls[i]);
                    Method parentMethod = FindParentMethod(methodCalls[i]);

                    // Roots are flagged when their enclosing method differs from the previous
                    // root's enclosing method. Index 0 is flagged as well, because previousMethod
                    // was seeded with its method.
                    if (previousMethod != parentMethod || i == 0)
                    {
                        methodCallDescription.StartsInNewMethod = true;
                        previousMethod = parentMethod;
                    }

                    result.Add(methodCallDescription);
                }
            }

            return result;
        }

        /// <summary>
        /// Skips only an ElementReferenceExpression that lies inside the declaration itself and
        /// whose name matches the declaration's implicit variable. Every other element is kept.
        /// </summary>
        private bool SkipReference(Method declaration, LanguageElement element)
        {

            if (declaration == null || element == null || !(element is ElementReferenceExpression))
                return false;

            if (!element.IsParentedBy(declaration))
                return false;

            return declaration.HasImplicitVariable && LiteModelUtils.NamesMatch(declaration.ImplicitVariable, element);
        }

        /// <summary>
        /// Only roots are added here. Nested ranges are attached to their parent ranges inside
        /// ToMethodCallRange, and a root whose conversion fails and returns null is left out.
        /// </summary>
        private void DefineMethodCallRanges(ArrayList methodDescriptions)
        {
            this.Clear();

            for (int i = 0; i < methodDescriptions.Count; i++)
            {
                MethodCallDescription description = methodDescriptions[i] as MethodCallDescription;

                if (description != null)
                {
                    MethodCallRange callRange = description.ToMethodCallRange(this, null);

                    if (callRange != null)
                        this.Add(callRange);
                }
            }
        }

        /// <summary>
        /// Matches by reference against each entry of the collection.
        /// </summary>
        private bool GetDocumentPresence(TextDocument document, ReadOnlyDocumentCollection documents)
        {
            if (document == null || documents == null || documents.Count == 0)
                return false;

            for (int i = 0; i < documents.Count; i++)
            {
                if (documents[i] == document)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty input gives a new empty collection. If no resolver is available the
        /// references are returned unfiltered; otherwise the resolver's result is returned.
        /// </summary>
        private IElementCollection FilterImplicitVariableReferences(IElementCollection references, Method method)
        {
            IElementCollection filteredReferences = new IElementCollection();

            if (references == null || references.Count == 0)
                return filteredReferences;

            SourceTreeResolver resolver = MethodCallSearchHelper.GetResolver();

            if (resolver == null)
                return references;

            return resolver.GetNotImplicitVariableReferences(references, method);
        }

        /// <summary>
        /// Returns the input unchanged for a null document or empty input. Otherwise it keeps, in
        /// their original order, only the references whose Document is the given one.
        /// </summary>
        private LanguageElementCollection GetReferencesForDocument(TextDocument document, LanguageElementCollection references)
        {
            if (document == null || references == null || references.Count == 0)
                return references;

            LanguageElementCollection filteredReferences = new LanguageElementCollection();
            for (int i = 0; i < references.Count; i++)
            {
                if (references[i].Document == document)
                    filteredReferences.Add(references[i]);
            }

            return filteredReferences;
        }

        /// <summary>
        /// Moves the active document's references to the front and keeps their relative order. For
        /// example, [A1, B1, A2] with B active becomes [B1, A1, A2]. Nothing moves when the first
        /// reference is already in the active document, so [B1, A1, B2] stays as it is.
        /// </summary>
        private void SortReferences(LanguageElementCollection references)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (references == null || references.Count == 0 || activeDocument == null || references[0].Document == activeDocument)
                return;

            LanguageElementCollection filteredReferences = GetReferencesForDocument(activeDocument, references);
            if (filteredReferences == null)
                return;

            for (int i = 0; i < filteredReferences.Count; i++)
                references.Remove(filteredReferences[i]);
            for (int i = 0; i < filteredReferences.Count; i++)
                references.Insert(i, filteredReferences[i]);
        }

        /// <summary>
        /// Any other searcher type yields an empty collection. Sorting applies only to project or
        /// solution scopes, where the results can span several documents.
        /// </summary>
        private LanguageElementCollection GetMethodCallsFromScope(LanguageElement scope, Method method, SearcherBase searcher)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if (!(searcher is MethodCallSearcher) && !(searcher is ObjectCreationSearcher))
                return result;

            IElementCollection references = searcher.Search(scope, method);
            references = FilterImplicitVariableReferences(references, method);
            result = LanguageElementRestorer.ConvertToLanguageElements(references);
            if (scope is ProjectElement || scope is SolutionElement)
                SortReferences(result);

            return result;
        }

        /// <summary>
        /// Searches the active document first when it is in the set, then each other text document,
        /// skipping the active one so that it is not searched twice. Null or empty input, or a null
        /// method or searcher, gives an empty collection.
        /// </summary>
        private LanguageElementCollection CollectMethodCallsFromDocuments(ReadOnlyDocumentCollection documents, Method method, SearcherBase searcher)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if (documents == null || documents.Count == 0 || method == null || searcher == null)
                return result;

            LanguageElementCollection methodCalls;

            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;

            bool hasActiveDocument = GetDocumentPresence(activeDocument, documents);
            if (hasActiveDocument)
            {
                methodCalls = GetMethodCallsFromScope(activeDocument.FileNode, method, searcher);
                result.AddRange(methodCalls);
            }

            for (int i = 0; i < documents.Count; i++)
            {
                TextDocument document = documents[i] as TextDocument;

                if (document != null && document != activeDocument)
                {
                    methodCalls = GetMethodCallsFromScope(document.FileNode, method, searcher);
                    result.AddRange(methodCalls);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the caret's class, interface or struct as the scope and the caret's method as the
        /// target. The result is null when either is absent.
        /// </summary>
        static public MethodCallCollection CreateInstanceFromCaret(ObjectCreationSearcher searcher)
        {
            LanguageElement scope = CodeRush.Source.ActiveClassInterfaceOrStruct;
            Method method = CodeRush.Source.ActiveMethod;

            return CreateInstanceFromScope(scope, method, searcher);
        }

        static public MethodCallCollection CreateInstanceFromCaret(MethodCallSearcher searcher)
        {
            LanguageElement scope = CodeRush.Source.ActiveClassInterfaceOrStruct;
            Method method = CodeRush.Source.ActiveMethod;

            return CreateInstanceFromScope(scope, method, searcher);
        }

        static public MethodCallCollection CreateInstanceFromScope(LanguageElement scope, Method method, MethodCallSearcher searcher)
        {
            if (scope == null || method == null)
                return null;

            return new MethodCallCollection(scope, method, searcher);
        }

        static public MethodCallCollection CreateInstanceFromScope(LanguageElement scope, Method method, ObjectCreationSearcher searcher)
        {
            if (scope == null || method == null)
                return null;

            return new MethodCallCollection(scope, method, searcher);
        }

        /// <summary>
        /// Searches all open text documents and returns null when the documents service or its list
        /// is unavailable.
        /// </summary>
        static public MethodCallCollection CreateInstanceFromDocuments(Method method, MethodCallSearcher searcher)
        {
            if (method == null)
                return null;

            if (CodeRush.Documents == null || CodeRush.Documents.AllTextDocuments == null)
                return null;

            return new MethodCallCollection(CodeRush.Documents.AllTextDocuments, method, searcher);
        }

        static public MethodCallCollection CreateInstanceFromDocuments(Method method, ObjectCreationSearcher searcher)
        {
            if (method == null)
                return null;

            if (CodeRush.Documents == null || CodeRush.Documents.AllTextDocuments == null)
                return null;

            return new MethodCallCollection(CodeRush.Documents.AllTextDocuments, method, searcher);
        }

        static public MethodCallCollection CreateInstanceFromRerefences(Method method, LanguageElementCollection references)
        {
            if (method == null)
                return null;

            return new MethodCallCollection(method, references);
        }

        /// <summary>
        /// Returns true when the name, the return-parameter choice or the parameter order differs
        /// from the saved signature.
        /// </summary>
        public bool GetChangeNecessity(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder)
        {
            return !HasEqualParameters(newMethodName, newReturnParamNumber, paramsOrder);
        }

        public int Add(MethodCallRange methodCallRange)
        {
            return List.Add(methodCallRange);
        }

        /// <summary>
        /// Removes each given item by CollectionBase's IList.Remove, which throws if an item is not
        /// in the collection.
        /// </summary>
        public void RemoveCalls(ArrayList calls)
        {
            if (calls == null || calls.Count == 0) return;

            for (int i = 0; i < calls.Count; i++)
            {
                List.Remove(calls[i]);
            }
        }

        /// <summary>
        /// Compares by reference rather than Equals. It returns -1 for null or for a range that is
        /// not present.
        /// </summary>
        public int Find(MethodCallRange methodCallRange)
        {
            if (methodCallRange == null)
                return -1;

            for (int i = 0; i < this.List.Count; i++)
            {
                if (this.List[i] == methodCallRange)
                    return i;
            }

            return -1;
        }

        public MethodCallRange this[int index]
        {
            get { return (MethodCallRange)List[index]; }
            set { List[index] = value; }
        }

        public string MethodName { get { return _MethodName; } }
        public string MemberType { get { return _MemberType; } }

        public TypeReferenceExpression MemberTypeReference { get { return _MemberTypeReference; } }

        public bool IsExtensionMethod { get { return _IsExtensionMethod; } }

        /// <summary>
        /// Unlike ParamNames, this counts every parameter, including an extension method's
        /// receiver. Unlike the other signature properties, it can be set.
        /// </summary>
        public int ParamsCount
        {
            get { return _ParamsCount; }
            set { _ParamsCount = value; }
        }

        public Expression DefaultValueExpression { get { return _DefaultValueExpression; } }

        public MethodTypeEnum MethodType { get { return _MethodType; } }

        public StringCollection ParamNames { get { return _ParamNames; } }

        public bool HasGenericType { get { return _HasGenericType; } }
    }
}
