/*
 * Models a method header for interactive parameter reordering. From a parsed method it takes the
 * header text as an editable code range and records key ranges and text references relative to
 * that range's saved text. It builds an ordered list of parameter declarations in which the return
 * type is itself a movable declaration: first for CSharp and C/C++, last for Basic. An active
 * declaration is tracked; MakeReordering or ChangeSignature changes the list, then RefreshDatas
 * restores the range, rewrites the header through MethodHeaderChanger and rebuilds ranges and
 * links. The final order can be read back as declaration IDs or turned into a new MethodPrototype.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_ReorderParams
{
    /// <summary>
    /// Instances come only from FromMethod, and all state is filled in by Initialize; later calls
    /// assume the code range and the declaration list already exist, and several of them index the
    /// list without checking it for emptiness.
    /// </summary>
    public class MethodDeclaration
    {
        /// <summary>
        /// Editable range over the header text. Ranges are passed through ExtractFromDocument with
        /// its SaveTextRange start when stored, and through RestoreToDocument with its PasteRange
        /// start when handed back in document coordinates.
        /// </summary>
        private CodeRange _CodeRange;
        private CodeEditor _CodeEditor;
        /// <summary>
        /// Current order of declarations, including the return declaration when there is one. Each
        /// inner declaration's ID is its original position among inner declarations, and the code
        /// looks up the declaration that began as the return by ID -1.
        /// </summary>
        private ParamCollection _ParamDeclarations;
        /// <summary>
        /// Declaration that MakeReordering moves and that the animation descriptions are computed
        /// for.
        /// </summary>
        private ParamDeclaration _ActiveParameter;
        /// <summary>
        /// Zero-width reference at the start of the name; GetNameRange() rebuilds the full name
        /// range from it and the current name length.
        /// </summary>
        private TextReference _NamePosReference;
        private TextReference _ParamOpenReference;
        private TextReference _ParamCloseReference;
        /// <summary>
        /// Covers the span from the first optional or param-array parameter to the last parameter;
        /// exposed as NotUsedParamsRange.
        /// </summary>
        private TextReference _NotUsedParamsReference;
        private TextReference _TypeArrayReference;
        private TextReference _UnsafeKeywordReference;
        private SourceRange _NameRange;
        private SourceRange _TypeRange;
        private SourceRange _ConstRange;
        private SourceRange _AsRange;
        private SourceRange _MethodKeyWordRange;
        private SourceRange _ExtensionParameterRange;
        private bool _IsConstructor;
        /// <summary>
        /// Name used by GetActiveName whenever there is no return declaration; writable through
        /// SavedName.
        /// </summary>
        private string _SaveName;
        private string _SaveType;
        /// <summary>
        /// Header text captured at initialization; stays null when no declaration range could be
        /// found.
        /// </summary>
        private string _SaveExpansion;
        private int _SaveParamCount;
        /// <summary>
        /// One ArgumentDirection per non-return declaration, in the initial order.
        /// </summary>
        private ArrayList _InitialParamsDirections;
        private bool _IsLink;
        /// <summary>
        /// Linked-identifier list that contains the method name, set only when DefineNameLink finds
        /// one.
        /// </summary>
        private ILinkedIdentifierList _LinkList;
        private bool _HasParamArray;
        private bool _HasOptionalParam;
        private bool _HasParenTags;
        private bool _CaretIsAvailable;
        /// <summary>
        /// Set when a move changed the active declaration's position or return state;
        /// ChangeSignature always sets it.
        /// </summary>
        private bool _ExpansionWasChanged;
        /// <summary>
        /// Set only when a declaration gained or lost the return role.
        /// </summary>
        private bool _NeedToChangeCode;
        private bool _ChangeName;
        private bool _IsUnsafe;
        private bool _ContainsYields;
        private bool _IsExtensionMethod;
        private bool _IsConst;
        private bool _IsPartial;
        private bool _IsMemberFunctionConst;
        private bool _HasTypeCharacter;
        private CallingConventionSpecifier _CallingConvention;
        private string _CharsetModifier;
        private Expression _Qualifier;
        private AccessSpecifiers _AccessSpecifiers;
        private MethodTypeEnum _MethodType;
        /// <summary>
        /// Parameters of the prototype when one exists, otherwise of the method;
        /// AddParametersToPrototype indexes it by declaration ID.
        /// </summary>
        private LanguageElementCollection _Params;
        #region private methods

        /// <summary>
        /// Stores the editor before Initialize runs, since every range computation reads the active
        /// language and text document from it.
        /// </summary>
        private MethodDeclaration(CodeEditor codeEditor, Method method)
        {
            _CodeEditor = codeEditor;
            _ParamDeclarations = new ParamCollection();
            Initialize(method);
        }
        /// <summary>
        /// Returns null for a null editor or method. Otherwise construction can still throw from
        /// DefineCodeRange when no declaration range can be found.
        /// </summary>
        public static MethodDeclaration FromMethod(CodeEditor codeEditor, Method method)
        {
            if (codeEditor == null || method == null)
                return null;

            return new MethodDeclaration(codeEditor, method);
        }
        /// <summary>
        /// The order of steps matters: the code range must exist before the range getters, the name
        /// range before DefineReferences, and the declaration list before the active parameter, the
        /// saved directions and the caret flag.
        /// </summary>
        private void Initialize(Method method)
        {
            if (method == null)
                return;

            // Renaming the method is allowed by default; callers can change it through ChangeName.
            _ChangeName = true;

            SaveInitialFields(method);
            // The range getters below read _CodeRange.SaveTextRange.Start, and only GetNameRange
            // checks _CodeRange for null, so this call must come first.
            DefineCodeRange(method);
            _IsConstructor = (method.MethodType == MethodTypeEnum.Constructor);
            _NameRange = GetNameRange(method);
            _TypeRange = GetTypeRange(method);
            _ConstRange = GetConstRange(method);
            _AsRange = GetAsRange(method);
            _MethodKeyWordRange = GetMethodKeyWordRange(method);
            _IsUnsafe = GetUnsafeFlag(method);
            _ContainsYields = RefactorUtils.ContainsYields(method);
            _IsExtensionMethod = method.IsExtensionMethod();
            _IsConst = method.IsConst;
            _IsMemberFunctionConst = method.IsMemberFunctionConst;
            _IsPartial = method.IsPartial;
            _CallingConvention = method.CallingConvention;
            _CharsetModifier = method.CharsetModifier;

            // A Basic type character suffix (no separate As clause) makes the Basic declaration
            // range end at the close paren and blocks the last declaration from moving right.
            _HasTypeCharacter = (method.MemberTypeReference != null) && (method.MemberTypeReference.IsTypeCharacter);

            if (method.NameQualifier != null)
                _Qualifier = method.NameQualifier.Clone() as Expression;
            
            if (method.AccessSpecifiers != null)
                _AccessSpecifiers = method.AccessSpecifiers.Clone();

            _MethodType = method.MethodType;
            
            // Must run after _NameRange is set, because the name position reference is built from
            // it.
            DefineReferences(method);
            
            // Saves the parameter list that CreateMethodPrototype later rebuilds from, independent
            // of how the declarations are reordered.
            SaveParams(method);

            // The declaration list has to exist before the active parameter and the initial
            // directions are worked out from it.
            DefineParamsDeclarations(method, _IsExtensionMethod);
            
            DefineNameLink(method);
            
            DefineActiveParameter(method);

            SaveInitialParamsDirections();

            // The caret flag depends on the active declaration chosen just above.
            SetCaretAvailability();
        }
        private void SaveInitialFields(Method method)
        {
            _SaveName = method.Name;
            _SaveType = method.MemberType;
            
            // An empty range leaves _SaveExpansion unset rather than failing; the hard failure for
            // an empty range happens in DefineCodeRange.
            SourceRange declarationRange = GetDeclarationRange(method);
            if (!declarationRange.IsEmpty)
                _SaveExpansion = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, declarationRange);
        }
        /// <summary>
        /// Throws when the language-specific declaration range is empty, so a method without a
        /// usable header cannot be modeled at all.
        /// </summary>
        private void DefineCodeRange(Method method)
        {
            if (method == null)
                return;

            SourceRange methodDeclRange = GetDeclarationRange(method);
            if (methodDeclRange == SourceRange.Empty)
                throw (new Exception(
                    String.Format(
                        "ParamReordering : can not define declaration range for the method : {0}", 
                        method.ToString())));

            _CodeRange = _CodeEditor.CreateCodeRange(methodDeclRange);

        }
        /// <summary>
        /// For Basic, a constructor covers only the parenthesised list. Otherwise the range runs
        /// from the method keyword to the end of the As type or, when there is no type or it is a
        /// type character, to the close paren. For example, "Function F(a) As Integer" ends after
        /// Integer, while "Sub S(a)" ends at its close paren. If neither end exists, the range is
        /// empty.
        /// </summary>
        private SourceRange GetBasicDeclarationRange(Method method)
        {
            if (method.MethodType == MethodTypeEnum.Constructor)
                return new SourceRange(method.ParamOpenRange.Start, method.ParamCloseRange.End);

            TypeReferenceExpression typeReference = method.MemberTypeReference;
            bool isTypeCharacter = (typeReference != null) && (typeReference.IsTypeCharacter);

            SourcePoint methodEnding = SourcePoint.Empty;
            if ((!method.TypeRange.IsEmpty) && !isTypeCharacter)
                methodEnding = new SourcePoint(method.TypeRange.End);
            else if (!method.ParamCloseRange.IsEmpty)
                methodEnding = new SourcePoint(method.ParamCloseRange.End);

            if (methodEnding.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(method.MethodKeyWordRange.Start, methodEnding);
        }
        /// <summary>
        /// Needs a close paren, otherwise it returns empty. A constructor covers only its
        /// parentheses. Other methods run from the start of the method to the close paren, extended
        /// to the end of the return type reference of a function when that reference ends later.
        /// </summary>
        private SourceRange GetCSharpDeclarationRange(Method method)
        {
            if (method.ParamCloseRange.IsEmpty)
                return SourceRange.Empty;

            if (method.MethodType == MethodTypeEnum.Constructor)
                return new SourceRange(method.ParamOpenRange.Start, method.ParamCloseRange.End);

            SourcePoint startMethodRange = method.Range.Start;
            SourcePoint endMethodRange = method.ParamCloseRange.End;

            if ((method.MethodType == MethodTypeEnum.Function) && method.MemberTypeReference != null)
            {
                SourcePoint typeRangeEnd = method.MemberTypeReference.Range.End;
                
                if (typeRangeEnd > endMethodRange)
                    endMethodRange = typeRangeEnd;
            }

            return new SourceRange(startMethodRange, endMethodRange);
        }
        /// <summary>
        /// Basic gets its own rules; CSharp, C/C++, JavaScript and any other language use the
        /// CSharp rules.
        /// </summary>
        private SourceRange GetDeclarationRange(Method method)
        {
            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    return GetBasicDeclarationRange(method);

                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    return GetCSharpDeclarationRange(method);

                default:
                    return GetCSharpDeclarationRange(method);
            }
        }
        /// <summary>
        /// Returns empty when the code range is missing or the method has no name range.
        /// </summary>
        private SourceRange GetNameRange(Method method)
        {
            if (_CodeRange != null && method.NameRange != SourceRange.Empty)
                return method.NameRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
            return SourceRange.Empty;
        }
        /// <summary>
        /// Uses RefactorUtils.GetMethodTypeRange rather than method.TypeRange, and keeps the result
        /// relative to the saved text.
        /// </summary>
        private SourceRange GetTypeRange(Method method)
        {
            if (method == null)
                return SourceRange.Empty;

            SourceRange methodTypeRange = RefactorUtils.GetMethodTypeRange(method);
            if (!methodTypeRange.IsEmpty)
                return methodTypeRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);

            return SourceRange.Empty;
        }
        private SourceRange GetConstRange(Method method)
        {
            if (method == null || method.ConstRange.IsEmpty)
                return SourceRange.Empty;
                
            SourcePoint rangesStartPos = _CodeRange.SaveTextRange.Start;

            return method.ConstRange.ExtractFromDocument(rangesStartPos);
        }
        /// <summary>
        /// Only Basic functions have an As clause range; every other case returns empty.
        /// </summary>
        private SourceRange GetAsRange(Method method)
        {
            if ((_CodeEditor.ActiveLanguage == "Basic") &&
                (method.MethodType == MethodTypeEnum.Function))
            {
                if (!method.AsRange.IsEmpty)
                    return method.AsRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
            }
            return SourceRange.Empty;
        }
        private SourceRange GetMethodKeyWordRange(Method method)
        {
            if (method.MethodKeyWordRange != SourceRange.Empty)
                return method.MethodKeyWordRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
            return SourceRange.Empty;
        }
        /// <summary>
        /// A method counts as unsafe if it is marked itself or its enclosing type declaration is
        /// marked.
        /// </summary>
        private bool GetUnsafeFlag(Method method)
        {
            if (method == null)
                return false;
                
            if (method.IsUnsafe)
                return true;
                
            TypeDeclaration declaration 
                = method.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
           
            if (declaration != null && declaration.IsUnsafe)
                return true;

            return false;
        }
        /// <summary>
        /// Finds linked identifiers at the method name. When some exist, the first one's list is
        /// kept and its options are set to NoConstraints; CorrectNameLink later re-creates the name
        /// link inside the rewritten header.
        /// </summary>
        private void DefineNameLink(Method method)
        {
            TextDocument activeDocument = _CodeEditor.TextDocument;
            if (activeDocument == null)
                return;

            ILinkedIdentifier[] linkIdentifiers
                = CodeRush.LinkedIdentifiers.Find(activeDocument, method.NameRange);

            _IsLink = linkIdentifiers.Length != 0;
            if (_IsLink)
            {
                _LinkList = linkIdentifiers[0].List;
                _LinkList.Options = LinkedIdentifierListOptions.NoConstraints;
            }
        }
        /// <summary>
        /// Checks the prototype's parameter instead of the given one when a prototype exists. A
        /// param array or optional parameter sets its flag and returns true, which makes the caller
        /// create no declaration for it.
        /// </summary>
        private bool CheckForLastParameter(Param param, Param prototypeParam)
        {
            if (prototypeParam != null)
                param = prototypeParam;

            if (RefactorUtils.IsParamArray(param))
            {
                _HasParamArray = true;
                return true;
            }
            if (param.IsOptional)
            {
                _HasOptionalParam = true;
                return true;
            }
            return false;
        }
        private Param FindParameterInProrotype(MethodPrototype prototype, int paramNumber)
        {
            if (prototype == null)
                return null;

            // Out-of-range positions, including negative ones, give null instead of throwing.
            if (paramNumber < 0 || paramNumber > prototype.ParameterCount - 1)
                return null;

            return prototype.Parameters[paramNumber] as Param;
        }
        private Param FindParameterInImplementation(Method method, int paramNumber)
        {
            if (method == null)
                return null;

            // Same bounds rule as the prototype lookup; an implementation with fewer parameters
            // yields null for the extra positions.
            if (paramNumber < 0 || paramNumber > method.ParameterCount - 1)
                return null;

            return method.Parameters[paramNumber] as Param;
        }
        private SourceRange GetExtensionParameterRange(Method method, bool isExtensionMethod)
        {
            // Empty unless this is an extension method with at least one parameter and a code
            // range; the first parameter is taken as the extension parameter.
            if (!isExtensionMethod || _CodeRange == null || method.ParameterCount == 0)
                return SourceRange.Empty;

            Param extensionParameter = method.Parameters[0] as Param;
            if (extensionParameter == null || extensionParameter.Range.IsEmpty)
                return SourceRange.Empty;
                        
            return extensionParameter.Range.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
        }
        /// <summary>
        /// Creates one declaration per ordinary parameter. For an extension method, the first
        /// parameter is left out and only its range is kept. Param arrays, optional parameters and
        /// IExtensionMethodParam parameters get no declaration.
        /// </summary>
        private void DefineInnerParamDeclarations(Method method, bool isExtensionMethod)
        {
            // Counts every parameter of the method, including the ones that get no declaration.
            _SaveParamCount = method.ParameterCount;

            MethodPrototype prototype = RefactorUtils.GetMethodPrototype(method) as MethodPrototype;
            Method firstImplementation = RefactorUtils.GetFirstMethodImplementation(method);

            // decPosition advances only when a declaration is made, so IDs have no gaps. For (this
            // T x, int a, params int[] r), only a gets a declaration, with ID 0, and HasParamArray
            // is set.
            int decPosition = 0;
            int extensionOffset = 0;
            _ExtensionParameterRange = SourceRange.Empty;
            if (isExtensionMethod)
            {
                extensionOffset++;
                _ExtensionParameterRange = GetExtensionParameterRange(method, isExtensionMethod);
            }

            for (int i = extensionOffset; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;
                if (param == null)
                    continue;

                // The lookups use the raw parameter index i, not the declaration ID, so for
                // extension methods they stay aligned with the parameter lists.
                Param prototypeParam = FindParameterInProrotype(prototype, i);
                Param implementationParam = FindParameterInImplementation(firstImplementation, i);

                // The skip test runs before the extension check, so the optional and param-array
                // flags are still set for any such parameter.
                if (CheckForLastParameter(param, prototypeParam))
                    continue;

                if (param is IExtensionMethodParam)
                    continue;

                ParamDeclaration declaration = new ParamDeclaration(param, implementationParam, this);
                declaration.ID = decPosition;
                decPosition++;

                _ParamDeclarations.Add(declaration);
            }
        }
        private void DefineReturnParamDeclaration(Method method)
        {
            // Adds a return declaration only when RefactorUtils reports that the method has one;
            // this constructor form gets no ID here.
            if (!RefactorUtils.HasReturnParameter(method))
                return;

            ParamDeclaration declaration = new ParamDeclaration(method, this);
            _ParamDeclarations.Add(declaration);
        }
        /// <summary>
        /// The return declaration goes before the inner declarations for CSharp and C/C++ and after
        /// them for Basic. JavaScript matches neither switch, so it never gets a return declaration
        /// here.
        /// </summary>
        private void DefineParamsDeclarations(Method method, bool isExtensionMethod)
        {
            _ParamDeclarations.Clear();
            switch (_CodeEditor.ActiveLanguage)
            {
                case "CSharp":
                case "C/C++":
                    DefineReturnParamDeclaration(method);
                    break;
            }

            DefineInnerParamDeclarations(method, isExtensionMethod);

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    DefineReturnParamDeclaration(method);
                    break;
            }
        }
        /// <summary>
        /// Records In, Out or Ref for each non-return declaration in the initial order, with Out
        /// checked before Ref; an empty list gives an empty array list.
        /// </summary>
        private void SaveInitialParamsDirections()
        {
            _InitialParamsDirections = new ArrayList();
            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return;

            for (int i = 0; i < _ParamDeclarations.Count; i++)
            {
                if (!_ParamDeclarations[i].IsReturn)
                {
                    ArgumentDirection direction = ArgumentDirection.In;

                    if (_ParamDeclarations[i].IsOut)
                        direction = ArgumentDirection.Out;
                    else if (_ParamDeclarations[i].IsRef)
                        direction = ArgumentDirection.Ref;

                    _InitialParamsDirections.Add(direction);
                }
            }
        }
        /// <summary>
        /// Prefers the prototype's parameters when a prototype exists. All parameters are kept,
        /// including optional, param-array and extension ones, so that AddParametersToPrototype can
        /// re-emit the ones without declarations.
        /// </summary>
        private void SaveParams(Method method)
        {
            if (method == null)
                return;

            Method prototype = RefactorUtils.GetMethodPrototype(method);
            if (prototype != null)
                method = prototype;

            _Params = new LanguageElementCollection();

            for (int i = 0, count = method.ParameterCount; i < count; i++)
                _Params.Add(method.Parameters[i].Clone() as Param);
        }
        /// <summary>
        /// Returns the first declaration whose selector position is not Undefined; with
        /// useReturnParam false, a return declaration is passed over even if it is movable.
        /// </summary>
        private ParamDeclaration GetFirstMoveableParameter(bool useReturnParam)
        {
            ParamDeclaration resultParam = null;
            if (_ParamDeclarations == null)
                return resultParam;

            for (int i = 0; i < _ParamDeclarations.Count; i++)
            {
                if (GetParamenterPosition(_ParamDeclarations[i]) != SelectorPosition.Undefined)
                {
                    if (useReturnParam || !_ParamDeclarations[i].IsReturn)
                        return _ParamDeclarations[i];
                }
            }
            return null;
        }
        /// <summary>
        /// The active source element counts if it is a Param itself or sits inside one.
        /// </summary>
        private Param GetActiveParam()
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null)
                return null;

            if (activeElement is Param)
                return (Param)activeElement;

            return (activeElement.GetParent(LanguageElementType.Param) as Param);
        }
        /// <summary>
        /// Defaults to the first movable declaration, return included. If the caret is inside a
        /// Param whose name matches a movable declaration, that declaration wins. Otherwise a caret
        /// inside the method type range selects the return declaration, and failing that the first
        /// movable non-return declaration.
        /// </summary>
        private void DefineActiveParameter(Method method)
        {
            _ActiveParameter = GetFirstMoveableParameter(true);
            
            if (method == null || _ParamDeclarations == null)
                return;

            Param activeParam = GetActiveParam();
            if (activeParam != null)
            {
                // Matches by parameter name. A name that no declaration has, such as an optional
                // parameter that got none, keeps the default choice.
                int activeParamPosition = _ParamDeclarations.Find(activeParam.Name);

                SelectorPosition activeParamPos = SelectorPosition.Undefined;
                if (activeParamPosition > -1 && activeParamPosition <= _ParamDeclarations.Count - 1)
                    activeParamPos = GetParamenterPosition(_ParamDeclarations[activeParamPosition]);

                if (activeParamPos != SelectorPosition.Undefined)
                    _ActiveParameter = _ParamDeclarations[activeParamPosition];
            }
            else
            {
                // Without an editor view, text view or caret, the default choice from above stays.
                SourcePoint activePoint = SourcePoint.Empty;
                if (_CodeEditor != null && _CodeEditor.TextView != null && _CodeEditor.TextView.Caret != null)
                    activePoint = _CodeEditor.TextView.Caret.SourcePoint;

                if (activePoint.IsEmpty)
                    return;

                SourceRange typeRange = method.TypeRange;
                if (!typeRange.IsEmpty)
                {
                    typeRange = method.TypeRange;
                    if (typeRange.Contains(activePoint) && ReturnParameter != null)
                    {
                        _ActiveParameter = ReturnParameter;
                        return;
                    }
                }

                ParamDeclaration firstMoveableParam = GetFirstMoveableParameter(false);
                if (firstMoveableParam != null)
                    _ActiveParameter = firstMoveableParam;
            }
        }
        /// <summary>
        /// The references are created against the code range, so they follow later edits of the
        /// header text; each helper handles its own language limits.
        /// </summary>
        private void DefineReferences(Method method)
        {
            DefineNamePosReference();
            DefineNotUsedParamsReference(method);
            DefineParamTagReferences(method);
            DefineArrayReference(method);
            DefineUnsafeKeywordReference(method);
        }
        /// <summary>
        /// Uses the first optional or param-array parameter of the method itself, not of the
        /// prototype, and stops after creating a single reference.
        /// </summary>
        private void DefineNotUsedParamsReference(Method method)
        {
            _NotUsedParamsReference = null;

            if (method == null)
                return;

            for (int i = 0; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;

                if (!param.IsOptional && !param.IsParamArray)
                    continue;

                Param lastParam = method.Parameters[method.ParameterCount - 1] as Param;

                SourcePoint textRangeBeginning = _CodeRange.SaveTextRange.Start;
                SourceRange range
                    = new SourceRange(param.Range.Start, lastParam.Range.End);

                range = range.ExtractFromDocument(textRangeBeginning);

                _NotUsedParamsReference = _CodeRange.CreateReference(range);
                break;
            }
        }
        private void DefineNamePosReference()
        {
            // A zero-width reference is enough, since the name text changes and its length is
            // taken from Name when the range is rebuilt.
            if (_NameRange.IsEmpty == false)
            {
                _NamePosReference = _CodeRange.CreateReference(
                    new SourceRange(_NameRange.Start, _NameRange.Start));
            }
        }
        /// <summary>
        /// Both paren references exist only together; _HasParenTags records whether they were
        /// created.
        /// </summary>
        private void DefineParamTagReferences(Method method)
        {
            _ParamOpenReference = null;
            _ParamCloseReference = null;
            _HasParenTags = false;

            if (method == null || _CodeRange == null || method.ParamOpenRange.IsEmpty || method.ParamCloseRange.IsEmpty)
                return;

            _HasParenTags = true;

            SourcePoint rangesStartPos = _CodeRange.SaveTextRange.Start;

            SourceRange openParamTagRange 
                = method.ParamOpenRange.ExtractFromDocument(rangesStartPos);
            SourceRange closeParamTagRange 
                = method.ParamCloseRange.ExtractFromDocument(rangesStartPos);
                
            _ParamOpenReference = _CodeRange.CreateReference(openParamTagRange);
            _ParamCloseReference = _CodeRange.CreateReference(closeParamTagRange);
        }
        /// <summary>
        /// C/C++ only. An existing array type reference is used, with its start moved to the close
        /// paren when it has a GC reference type. Without one, a zero-width point after the close
        /// paren marks where such text would go.
        /// </summary>
        private void DefineArrayReference(Method method)
        {
            if (method == null || _CodeEditor.ActiveLanguage != "C/C++")
                return;

            SourceRange arrayReferenceRange = SourceRange.Empty;
            TypeReferenceExpression typeReference 
                = RefactorUtils.GetMethodArrayReference(method);

            if (typeReference != null)
            {
                arrayReferenceRange = typeReference.Range;
                if (typeReference.GCType != GCReferenceType.None)
                    arrayReferenceRange.Start = method.ParamCloseRange.End;
            }
            else
            {
                SourcePoint placePoint = method.ParamCloseRange.End;
                arrayReferenceRange = new SourceRange(placePoint, placePoint);
            }

            if (arrayReferenceRange.IsEmpty)
                return;

            SourcePoint rangesStartPos = _CodeRange.SaveTextRange.Start;
            arrayReferenceRange = arrayReferenceRange.ExtractFromDocument(rangesStartPos);

            _TypeArrayReference = _CodeRange.CreateReference(arrayReferenceRange);
        }
        /// <summary>
        /// CSharp only. The existing unsafe keyword range is used when present. Otherwise a
        /// zero-width point is taken one column after the visibility keyword, or the method start
        /// when there is no visibility keyword. OffsetStartPos is set to false on this reference
        /// only.
        /// </summary>
        private void DefineUnsafeKeywordReference(Method method)
        {
            if (method == null)
                return;

            switch (_CodeEditor.ActiveLanguage)
            {
                case "CSharp":
                    break;
                default:
                    return;
            }
            SourceRange unsafeKeywordRange = SourceRange.Empty;
            if (!method.UnsafeRange.IsEmpty)
                unsafeKeywordRange = method.UnsafeRange;
            else if (!method.VisibilityRange.IsEmpty)
            {
                SourcePoint unsafePlacePoint = method.VisibilityRange.End;
                unsafePlacePoint = unsafePlacePoint.OffsetPoint(0, 1);

                unsafeKeywordRange = new SourceRange(unsafePlacePoint, unsafePlacePoint);
            }
            else
            {
                SourcePoint unsafePlacePoint = method.Range.Start;
                unsafeKeywordRange = new SourceRange(unsafePlacePoint, unsafePlacePoint);
            }

            if (unsafeKeywordRange.IsEmpty)
                return;

            SourcePoint rangeStartPoint = _CodeRange.SaveTextRange.Start;
            unsafeKeywordRange = unsafeKeywordRange.ExtractFromDocument(rangeStartPoint);

            _UnsafeKeywordReference = _CodeRange.CreateReference(unsafeKeywordRange);
            _UnsafeKeywordReference.OffsetStartPos = false;
        }
        /// <summary>
        /// Without a return declaration, the saved name is used, prefixed by the generated
        /// qualifier when useQualifier is true and a qualifier exists. With a return declaration,
        /// that declaration supplies the name through GetDefaultReturnParamName.
        /// </summary>
        private string GetActiveName(bool useQualifier)
        {
            string qualifierName = string.Empty;

            if (_Qualifier != null && useQualifier)
                qualifierName = CodeRush.Language.GenerateElement(_Qualifier);

            if (ReturnParameter == null)
                return SourceModelUtils.GetTypeQualifiedName(qualifierName, _SaveName);

            return ReturnParameter.GetDefaultReturnParamName(useQualifier);
        }
        /// <summary>
        /// Returns the length of the declaration's last text line; for single-line text, that is
        /// the whole length.
        /// </summary>
        private int GetDeclarationLastLineLength(ParamDeclaration declaration)
        {
            string lastDeclarationText = declaration.Text;

            int lastLineLenth = lastDeclarationText.Length;
            int declarationLinesCount = CodeRush.StrUtil.CountLines(lastDeclarationText);
            if (declarationLinesCount > 1)
                lastLineLenth = CodeRush.StrUtil.GetLineLength(lastDeclarationText, declarationLinesCount - 1);

            return lastLineLenth;
        }
        /// <summary>
        /// Moving left targets the start of the destination. Moving right on the same line puts the
        /// source where its start moves by the destination's first-line length plus the gap between
        /// them. Example: source at columns 10–15, destination "int b" at 17, offset 5 gives 10 + 5
        /// + (17 − 15) = 17. The result is mapped back to the document.
        /// </summary>
        private SourcePoint GetSourceRangeTarget(SourceRange srcRange, SourceRange destRange, MoveDirection direction)
        {
            SourcePoint destPoint = SourcePoint.Empty;

            if (direction == MoveDirection.Left)
                destPoint = destRange.Start;
            else
            {
                // Only the first line of the destination counts, so the offset is cut at the first
                // CRLF.
                string restOfLine = _CodeRange.GetText(destRange);
                if (restOfLine == null || restOfLine == String.Empty)
                    destPoint = destRange.Start;
                else
                {
                    int offset = restOfLine.Length;
                    int restOfLineIndex = restOfLine.IndexOf("\r\n");
                    if (restOfLineIndex > -1)
                        offset = restOfLineIndex;

                    if (srcRange == destRange)
                        destPoint = destRange.End;
                    else if (srcRange.Start.Line == destRange.Start.Line)
                        destPoint = new SourcePoint(destRange.Start.Line, 
                            srcRange.Start.Offset + offset + (destRange.Start.Offset - srcRange.End.Offset));
                    else
                        destPoint = destRange.Start;
                }
            }
            return destPoint.RestoreToDocument(_CodeRange.PasteRange.Start);
        }
        
        /// <summary>
        /// Basic border cases. Moving right onto itself sends the original return declaration (ID
        /// -1) to the close paren end or to its own text end, and other declarations to the close
        /// paren end or the name end. Moving the return declaration left targets the open paren or
        /// name when it is alone. Otherwise it targets the end of the last inner declaration when
        /// it is active, or that declaration's start when it is not.
        /// </summary>
        private void CorrectTargetForVBBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint)
        {
            ParamDeclaration nearDeclaration= GetNearDeclaration(declaration, direction);
            SourcePoint pasteRangeStart = _CodeRange.PasteRange.Start;

            if (pasteRangeStart.IsEmpty)
                return;

            if (direction == MoveDirection.Right && declaration == nearDeclaration)
            {
                if (declaration.ID == -1)
                    if (_ParamCloseReference != null)
                        targetPoint = _ParamCloseReference.Range.End.RestoreToDocument(pasteRangeStart);
                    else
                        targetPoint = declaration.TextRange.End.RestoreToDocument(pasteRangeStart);
                else
                    if (_ParamCloseReference != null)
                        targetPoint = _ParamCloseReference.Range.End.RestoreToDocument(pasteRangeStart);
                    else
                        targetPoint = _NameRange.End.RestoreToDocument(pasteRangeStart);
            }
            else if (direction == MoveDirection.Left && declaration.IsReturn)
            {
                // With only the return declaration in the list, it can only go inside the empty
                // parentheses, or after the name when there are none.
                if (_ParamDeclarations.Count == 1)
                {
                    if (_ParamOpenReference != null)
                        targetPoint = _ParamOpenReference.Range.End;
                    else
                        targetPoint = _NameRange.End;
                }
                else if (declaration == _ActiveParameter)
                    targetPoint = _ParamDeclarations[_ParamDeclarations.Count - 2].TextRange.End;
                else
                    targetPoint = _ParamDeclarations[_ParamDeclarations.Count - 2].TextRange.Start;

                targetPoint = targetPoint.RestoreToDocument(pasteRangeStart);
            }
        }
        /// <summary>
        /// CSharp-style border cases. Moving left onto itself sends the declaration to the type
        /// range start, where it becomes the return type. Moving right onto itself sends it just
        /// after the open paren, or after the name when there are no paren references.
        /// </summary>
        private void CorrectTargetForCSharpBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(declaration, direction);
            SourcePoint pasteRangeStart = _CodeRange.PasteRange.Start;

            if (pasteRangeStart.IsEmpty)
                return;

            if (direction == MoveDirection.Left && declaration == nearDeclaration)
                targetPoint = _TypeRange.Start.RestoreToDocument(pasteRangeStart);
            else if (direction == MoveDirection.Right && declaration == nearDeclaration)
                if (_ParamOpenReference != null)
                    targetPoint = _ParamOpenReference.Range.End.RestoreToDocument(pasteRangeStart);
                else
                    targetPoint = _NameRange.End.RestoreToDocument(pasteRangeStart);
        }
        /// <summary>
        /// Any language outside these cases leaves the target point unchanged.
        /// </summary>
        private void CorrectTargetForBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint)
        {
            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    CorrectTargetForVBBorderParams(direction, declaration, ref targetPoint);
                    break;

                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    CorrectTargetForCSharpBorderParams(direction, declaration, ref targetPoint);
                    break;
            }
        }

        /// <summary>
        /// CSharp-style rules: the return declaration never moves left. The first declaration
        /// cannot move left in a constructor or iterator, or when there is no return declaration
        /// and it cannot become one. With a return declaration in front, the declaration at
        /// position 1 cannot move left unless it can become the return. In Basic, only the first
        /// non-return declaration is blocked; other languages never move.
        /// </summary>
        private bool GetLeftMoveAbility(ParamDeclaration declaration)
        {
            int declarationPosition = _ParamDeclarations.Find(declaration);

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    if (declarationPosition == 0 && !declaration.IsReturn)
                        return false;
                    break;
                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    if (declaration.IsReturn
                        || (declarationPosition == 0 && (_IsConstructor || _ContainsYields))
                        || (declarationPosition == 0 && this.ReturnParameter == null && !declaration.CanBeReturnParameter)
                        || ((declarationPosition == 1) && (this.ReturnParameter != null) && !declaration.CanBeReturnParameter))
                        return false;
                    break;
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// For CSharp-style languages, only the last non-return declaration is blocked from moving
        /// right. Basic applies the mirrored return rules after the switch, also blocking the last
        /// declaration for a type character. Other languages never move.
        /// </summary>
        private bool GetRightMoveAbility(ParamDeclaration declaration)
        {
            int declarationPosition = _ParamDeclarations.Find(declaration);
            int declarationCount = _ParamDeclarations.Count;

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    break;
                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    if ((declarationPosition == _ParamDeclarations.Count - 1) && !declaration.IsReturn)
                        return false;
                    return true;
                default:
                    return false;
            }
            if (declaration.IsReturn

                || (declarationPosition == declarationCount - 1) && (_IsConstructor || _ContainsYields || _HasTypeCharacter)
                || (declarationPosition == declarationCount - 1) && (this.ReturnParameter == null) && !declaration.CanBeReturnParameter
                || ((declarationPosition == declarationCount - 2) && (this.ReturnParameter != null) && !declaration.CanBeReturnParameter)
                )
                return false;

            return true;
        }
        /// <summary>
        /// A Right selector position means the declaration can only move left, and Left means it
        /// can only move right, so each blocks the matching direction; Undefined blocks both.
        /// </summary>
        private bool GetMoveAvailability(MoveDirection direction, ParamDeclaration sourceParam, ParamDeclaration targetParam)
        {
            SelectorPosition sourceParamPos = GetParamenterPosition(sourceParam);
            if (sourceParamPos == SelectorPosition.Undefined
                || (direction == MoveDirection.Right && sourceParamPos == SelectorPosition.Right)
                || (direction == MoveDirection.Left && sourceParamPos == SelectorPosition.Left))
                return false;

            return true;
        }
        /// <summary>
        /// Decides whether the comma after a declaration should be animated. It never is for a
        /// return declaration or when source and target coincide. Basic also excludes the last
        /// declaration and the one just before a trailing return. CSharp-style languages exclude
        /// moving left onto the return and sources that can only move left.
        /// </summary>
        private bool GetCommaAnimationAvailability(MoveDirection direction, ParamDeclaration sourceParam, ParamDeclaration targetParam)
        {
            SelectorPosition sourceParamPos = GetParamenterPosition(sourceParam);

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    if (sourceParam.IsReturn 
                        || sourceParam == targetParam 
                        || ((targetParam.IsReturn && direction == MoveDirection.Right))
                        || (_ParamDeclarations.IndexOf(sourceParam) == _ParamDeclarations.Count - 1) 
                        || (_ParamDeclarations.IndexOf(sourceParam) == _ParamDeclarations.Count - 2 
                        && _ParamDeclarations[_ParamDeclarations.Count - 1].IsReturn))
                        return false;
                    break;

                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    if (sourceParam.IsReturn 
                        || sourceParam == targetParam 
                        || (targetParam.IsReturn && direction == MoveDirection.Left)
                        || (sourceParamPos == SelectorPosition.Right))
                        return false;
                    break;
            }
            return true;
        }
        /// <summary>
        /// Animates the comma that follows the source declaration, shifted by the difference in
        /// last-line lengths and line counts between the two declarations. Example: if the source's
        /// last line is 5 characters and the neighbour's is 8, the comma moves 3 columns right. It
        /// returns null when no comma is found or the comma is not on the source's last line.
        /// </summary>
        private AnimationDescription GetCommaAnimationDescription(ParamDeclaration declaration, MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(declaration, direction);
            SourceRange sourceRange = GetParamenterRange(declaration);
            SourceRange destRange = GetParamenterRange(nearDeclaration);

            int sourceLastLineLength = GetDeclarationLastLineLength(declaration);
            int declarationsLinesDifference = declaration.TextRange.End.Line - declaration.TextRange.Start.Line;

            int destLastLineLength = GetDeclarationLastLineLength(nearDeclaration);
            int destDeclarationsLinesDifference
                = nearDeclaration.TextRange.End.Line
                - nearDeclaration.TextRange.Start.Line
                - declarationsLinesDifference;

            int lengthsDifference = destLastLineLength - sourceLastLineLength;

            string text = ",";

            SourceRange commaRange 
                = CodeRush.StrUtil.RangeOf(_CodeRange.Text, declaration.TextRange.End, text);

            if (commaRange == SourceRange.Empty)
                return null;

            commaRange = commaRange.RestoreToDocument(_CodeRange.PasteRange.Start);

            // A leftward move within a single line gives no comma animation.
            if ((commaRange.Start.Line != sourceRange.End.Line)
                || ((direction == MoveDirection.Left) && (sourceRange.Start.Line == destRange.Start.Line)))
                return null;

            SourceRange targetRange = commaRange;
            // For a leftward move onto a different line, only the column shift is kept.
            if (direction == MoveDirection.Left && destRange.End.Line != sourceRange.Start.Line)
                destDeclarationsLinesDifference = 0;
            
            targetRange = commaRange.OffsetRange(destDeclarationsLinesDifference, lengthsDifference);
            
            return new AnimationDescription(commaRange, text, targetRange.Start);
        }
        /// <summary>
        /// True when an original inner declaration (ID above -1) now holds the return role, or when
        /// the original return declaration is no longer the return.
        /// </summary>
        private bool GetChangeCodeNecessity()
        {
            int retPosition = _ParamDeclarations.Find(-1);
            ParamDeclaration retParam = null;
            
            if (retPosition > -1)
                retParam = _ParamDeclarations[retPosition];

            return (this.ReturnParameter != null && this.ReturnParameter.ID > -1) 
                || ((retParam != null) && (!retParam.IsReturn));
        }
        /// <summary>
        /// Equal means the original return declaration (ID -1) is again the current return, or both
        /// are absent. Every declaration that was not a return must also have the ID of its current
        /// index, after subtracting one for a leading CSharp-style return.
        /// </summary>
        private bool IsEqualToInitialState()
        {
            int retPosition = ParamDeclarations.Find(-1);
            ParamDeclaration retParam = null;

            if (retPosition > -1)
                retParam = ParamDeclarations[retPosition];

            ParamDeclaration retParamDec = this.ReturnParameter;
            
            if (retParam != retParamDec)
                return false;

            // In Basic, the return declaration is last, so it does not shift the indexes and the
            // offset stays zero.
            int retOffset = 0;
            if (retParamDec != null)
            {
                switch (_CodeEditor.ActiveLanguage)
                {
                    case "CSharp":
                    case "C/C++":
                    case "JavaScript":
                        retOffset = 1;
                        break;
                }
            }
            for (int i = 0; i < _ParamDeclarations.Count; i++)
            {
                if (!_ParamDeclarations[i].WasReturnParameter)
                    if (_ParamDeclarations[i].ID != (i - retOffset))
                        return false;
            }
            return true;
        }
        /// <summary>
        /// Both overloads treat any ID at or below -1 as "was the return"; the index overload
        /// returns false for indexes past the end.
        /// </summary>
        private bool ParameterWasReturn(ParamDeclaration declaration)
        {
            if (declaration == null)
                return false;
            else
                return (declaration.ID <= -1);
        }
        private bool ParameterWasReturn(int patamNumber)
        {
            if (_ParamDeclarations == null || patamNumber >= _ParamDeclarations.Count)
                return false;
            else
                return (_ParamDeclarations[patamNumber].ID <= -1);
        }
        /// <summary>
        /// Walks from the active declaration in the given direction until it finds one that is not
        /// Undefined. It falls back to the active declaration when the walk comes full circle, the
        /// neighbour lookup gives null, or, without cycling, the last or first index is reached.
        /// </summary>
        private ParamDeclaration GetNearestMoveableParameter(MoveDirection direction, bool useCycle)
        {
            if (_ActiveParameter == null)
                return null;

            ParamDeclaration nearestParam = _ActiveParameter;
            while (true)
            {
                if (direction == MoveDirection.Right) 
                    nearestParam = _ParamDeclarations.GetNext(nearestParam, useCycle);
                else if (direction == MoveDirection.Left)
                    nearestParam = _ParamDeclarations.GetPrior(nearestParam, useCycle);

                if (nearestParam == _ActiveParameter)
                    break;

                if (nearestParam == null)
                {
                    nearestParam = _ActiveParameter;
                    break;
                }
                if (GetParamenterPosition(nearestParam) != SelectorPosition.Undefined)
                    break;

                if (!useCycle)
                {
                    if (direction == MoveDirection.Right 
                        && _ParamDeclarations.IndexOf(nearestParam) == _ParamDeclarations.Count - 1)
                    {
                        nearestParam = _ActiveParameter;
                        break;
                    }
                    else if (direction == MoveDirection.Left 
                        && _ParamDeclarations.IndexOf(nearestParam) == 0)
                    {
                        nearestParam = _ActiveParameter;
                        break;
                    }
                }
            }

            return nearestParam;
        }
        private ParamDeclaration GetNextMoveableParameter(bool useCycle)
        {
            return GetNearestMoveableParameter(MoveDirection.Right, useCycle);
        }
        private ParamDeclaration GetPriorMoveableParameter(bool useCycle)
        {
            return GetNearestMoveableParameter(MoveDirection.Left, useCycle);
        }
        /// <summary>
        /// Swaps the declarations at two positions. If the swap involves the return slot (right
        /// slot for Basic, left for CSharp-style), the return role moves to the other declaration
        /// first. In a constructor, the swap is cancelled.
        /// </summary>
        private void TransposeParams(int Pos1, int Pos2)
        {
            int left = Math.Min(Pos1,Pos2);
            int right = Math.Max(Pos1, Pos2);
            ParamDeclaration leftParam = _ParamDeclarations[left];

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    if (_ParamDeclarations[right].IsReturn)
                        if (_IsConstructor)
                            return;
                        else
                        {
                            _ParamDeclarations[right].FromReturnDeclaration();
                            _ParamDeclarations[left].ToReturnDeclaration(null);
                        }
                    break;

                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    if (_ParamDeclarations[left].IsReturn)
                        if (_IsConstructor)
                            return;
                        else
                        {
                            _ParamDeclarations[left].FromReturnDeclaration();
                            _ParamDeclarations[right].ToReturnDeclaration(null);
                        }
                    break;
            }

            // leftParam was read before the switch, so the swap still uses the original left entry
            // after the role change.
            _ParamDeclarations[left] = _ParamDeclarations[right];
            _ParamDeclarations[right] = leftParam;
        }
        private void TransposeParams(ParamDeclaration Param1, ParamDeclaration Param2)
        {
            // These are list positions found by reference, not IDs.
            int PosParam1 = _ParamDeclarations.Find(Param1);
            int PosParam2 = _ParamDeclarations.Find(Param2);
            TransposeParams(PosParam1,PosParam2);
        }
        /// <summary>
        /// At the list border, the neighbour lookup gives back the active declaration itself.
        /// Outside constructors, the active declaration then becomes the return declaration if it
        /// can; otherwise nothing happens.
        /// </summary>
        private void MoveParameterInList(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(direction);

            if (!GetMoveAvailability(direction, _ActiveParameter, nearDeclaration))
                return;

            if (_ActiveParameter == nearDeclaration && !_IsConstructor)
                if (_ActiveParameter.CanBeReturnParameter)
                {
                    _ActiveParameter.ToReturnDeclaration(null);
                    return;
                }
                else return;

            TransposeParams(_ActiveParameter, nearDeclaration);
        }
        /// <summary>
        /// Moving a return declaration in any allowed direction only removes its return role; its
        /// list position stays the same.
        /// </summary>
        private void MoveReturnParameter(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(direction);

            if (!GetMoveAvailability(direction, _ActiveParameter, nearDeclaration))
                return;
            _ActiveParameter.FromReturnDeclaration();
        }
        /// <summary>
        /// SetCaretAvailability runs in finally, so the caret flag follows the active declaration
        /// even if a move throws.
        /// </summary>
        private void MoveActiveParameter(MoveDirection direction)
        {
            SelectorPosition activeParamPos = GetActiveParamenterPosition();
            if (_ActiveParameter == null || activeParamPos == SelectorPosition.Undefined)
                return;
            try
            {
                if (_ActiveParameter.IsReturn)
                {
                    MoveReturnParameter(direction);
                    return;
                }

                MoveParameterInList(direction);
            }
            finally
            {
                SetCaretAvailability();
            }
        }
        /// <summary>
        /// A position change alone marks the expansion as changed; the code needs changing only
        /// when the return state flips.
        /// </summary>
        private void SetFlagsForExpansionChanges(int oldParamPos, bool oldReturnState)
        {
            int newParamPos = _ParamDeclarations.Find(_ActiveParameter);
            bool newReturnState = _ActiveParameter.IsReturn;
            _ExpansionWasChanged = (oldParamPos != newParamPos) ||  (oldReturnState != newReturnState);
            _NeedToChangeCode = (oldReturnState != newReturnState);
        }
        /// <summary>
        /// Looks up the new return target by ID. When it is already the current return, nothing
        /// changes and wasChanged stays false. Otherwise the old return loses the role and the
        /// target, if any, gains it under the new name; an ID matching no declaration only removes
        /// the old role.
        /// </summary>
        private void ProcessReturnParameter(string newMethodName, int newReturnParameterID, out bool wasChanged)
        {
            wasChanged = false;
            var oldReturnParam = this.ReturnParameter;
            ParamDeclaration targetParam = null;

            int targetParamPosition = _ParamDeclarations.Find(newReturnParameterID);
            if (targetParamPosition >= 0)
                targetParam = _ParamDeclarations[targetParamPosition];

            if (oldReturnParam == targetParam)
                return;

            wasChanged = true;
            if (oldReturnParam != null)
                oldReturnParam.FromReturnDeclaration();

            if (targetParam != null)
                targetParam.ToReturnDeclaration(newMethodName);

            return;
        }
        /// <summary>
        /// Builds the list in the order of the given IDs; IDs that match no declaration are
        /// dropped.
        /// </summary>
        private ParamCollection GetNewReorderedParameters(ArrayList newParamsOrder)
        {
            var newParams = new ParamCollection();

            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return newParams;


            for (int i = 0, count = newParamsOrder.Count; i < count; i++)
            {
                // Find parameter by New Position value
                int newParamPos = (int)newParamsOrder[i];
                int curParamPos = _ParamDeclarations.Find(newParamPos);
                ParamDeclaration targetParam = null;

                if (curParamPos >= 0)
                    targetParam = _ParamDeclarations[curParamPos];

                if (targetParam != null)
                    newParams.Add(targetParam);
            }
            return newParams;
        }
        /// <summary>
        /// Replaces the contents of the existing list rather than the list object, so holders of
        /// ParamDeclarations see the new order; a null or empty input leaves it empty.
        /// </summary>
        private void RefreshParameters(ParamCollection parameters)
        {
            if (_ParamDeclarations == null)
                return;

            _ParamDeclarations.Clear();

            if (parameters == null || parameters.Count == 0)
                return;

            for (int i = 0, count = parameters.Count; i < count; i++)
                _ParamDeclarations.Add(parameters[i]);
        }
        /// <summary>
        /// The return target is looked up before RefreshParameters clears the list. It is then
        /// appended for Basic or inserted in front for other languages, matching where
        /// ReturnParameter looks for it.
        /// </summary>
        private void ProcessInnerParameters(ArrayList newParamsOrder, int newReturnParameterID)
        {

            ParamCollection tempCollection = GetNewReorderedParameters(newParamsOrder);

            ParamDeclaration targetRetParam = null;
            int targetParamPosition = _ParamDeclarations.Find(newReturnParameterID);
            if (targetParamPosition >= 0)
                targetRetParam = _ParamDeclarations[targetParamPosition];

            RefreshParameters(tempCollection);
            if (targetRetParam != null)
                if (_CodeEditor.ActiveLanguage == "Basic")
                    _ParamDeclarations.Add(targetRetParam);
                else
                    _ParamDeclarations.Insert(0, targetRetParam);
        }
        /// <summary>
        /// Each declaration recomputes its ranges after the header text has been rewritten.
        /// </summary>
        private void CorrectParamDeclarationRanges()
        {
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                _ParamDeclarations[i].RestoreRange();
        }
        private void CorrectParamDeclarationLinks()
        {
            for (int i=0; i < _ParamDeclarations.Count; i++)
                _ParamDeclarations[i].RestoreNameLink();
        }
        /// <summary>
        /// Looks for the name in the text before the first "(" and takes its last occurrence;
        /// endPos is inclusive. For "void Foo(" and "Foo", start is 5 and end is 7. Both stay -1
        /// when there is no "(", and endPos stays -1 when the name is missing.
        /// </summary>
        private void GetNamePos(string name, out int startPos, out int endPos)
        {
            startPos = -1;
            endPos = -1;

            int tagPos = _CodeRange.Text.IndexOf("(");
            if (tagPos < 0)
                return;

            string pieceOfCode = _CodeRange.Text.Substring(0, tagPos);
            startPos = pieceOfCode.LastIndexOf(name);
            if (startPos > - 1)
                endPos = startPos + name.Length - 1;
        }
        /// <summary>
        /// Skipped unless the name was linked and an open paren reference exists.
        /// </summary>
        private void CorrectNameLink()
        {
            if (!_IsLink || OpenParenRange.IsEmpty)
                return;

            int namePosStart, namePosEnd;
            GetNamePos(this.Name, out namePosStart, out namePosEnd);
            _CodeRange.CreateLink(namePosStart, namePosEnd, _LinkList);
        }
        /// <summary>
        /// Old links are removed first so that the name link and the parameter links are created
        /// only once, against the rewritten text.
        /// </summary>
        private void CorrectCodeRangeLinks()
        {
            _CodeRange.RemoveLinks();
            CorrectNameLink();
            CorrectParamDeclarationLinks();
        }
        /// <summary>
        /// The caret is usable only while the active declaration is the return declaration and the
        /// method name is not linked.
        /// </summary>
        private void SetCaretAvailability()
        {
            _CaretIsAvailable =
                ((ActiveParameter != null) && (ActiveParameter.IsReturn))
                && (!_IsLink);
        }
        private void ChangeCodeRange()
        {
            MethodHeaderChanger headerChanger = new MethodHeaderChanger(this);
            headerChanger.ChangeCodeRange();
        }
        #endregion
    
        #region public methods
        /// <summary>
        /// The order is required: the code range state is restored before MethodHeaderChanger
        /// rewrites the header, and declaration ranges and links are rebuilt only after the new
        /// text exists.
        /// </summary>
        public void RefreshDatas()
        {
            _CodeRange.RestoreState();
            
            ChangeCodeRange();
            
            CorrectParamDeclarationRanges();
            CorrectCodeRangeLinks();
        }
        public void SetActiveParam(ParamDeclaration declaration)
        {
            // Ignores null and the current active declaration; any other declaration is accepted
            // without a movability check.
            if (declaration == null || declaration == _ActiveParameter)
                return;

            _ActiveParameter = declaration;
            SetCaretAvailability();
        }
        public void SetActiveParam(int paramPosition)
        {
            // The position is clamped into range. For example, 7 on a three-entry list selects
            // index 2 and -3 selects index 0.
            if (paramPosition < 0)
                paramPosition = 0;

            if (paramPosition > _ParamDeclarations.Count - 1)
                paramPosition = _ParamDeclarations.Count - 1;

            ParamDeclaration declaration = _ParamDeclarations[paramPosition];
            SetActiveParam(declaration);
        }
        public void ChangeActiveParam(MoveDirection direction)
        {
            ChangeActiveParam(direction, true);
        }
        /// <summary>
        /// Steps to the adjacent declaration whether or not it can move; with useCycle true, the
        /// lookup is allowed to wrap at the ends.
        /// </summary>
        public void ChangeActiveParam(MoveDirection direction, bool useCycle)
        {
            if (_ParamDeclarations.Count == 0)
                return;

            switch (direction)
            {
                case MoveDirection.Right:
                    _ActiveParameter = _ParamDeclarations.GetNext(_ActiveParameter, useCycle);
                    break;
                case MoveDirection.Left:
                    _ActiveParameter = _ParamDeclarations.GetPrior(_ActiveParameter, useCycle);
                    break;
            }
            SetCaretAvailability();
        }
        public void ChangeActiveMovableParam(MoveDirection direction)
        {
            ChangeActiveMovableParam(direction, true);
        }
        /// <summary>
        /// Like ChangeActiveParam, but it skips declarations whose selector position is Undefined.
        /// </summary>
        public void ChangeActiveMovableParam(MoveDirection direction, bool useCycle)
        {
            if (_ParamDeclarations.Count == 0)
                return;

            switch (direction)
            {
                case MoveDirection.Right:
                    _ActiveParameter = GetNextMoveableParameter(useCycle);
                    break;
                case MoveDirection.Left:
                    _ActiveParameter = GetPriorMoveableParameter(useCycle);
                    break;
            }
            SetCaretAvailability();
        }
        /// <summary>
        /// The old position and return state are taken before the move so that the finally block
        /// can compare them. The header is refreshed only when something actually changed, even if
        /// the move threw.
        /// </summary>
        public void MakeReordering(MoveDirection direction)
        {
            if (_ActiveParameter == null)
                return;

            int oldPos = _ParamDeclarations.Find(_ActiveParameter);
            bool oldState = _ActiveParameter.IsReturn;
            try
            {
                MoveActiveParameter(direction);
            }
            finally
            {
                SetFlagsForExpansionChanges(oldPos, oldState);
                if (_ExpansionWasChanged)
                    RefreshDatas();
            }
        }
        /// <summary>
        /// Applies a whole new signature: first the return role, which also sets _NeedToChangeCode,
        /// then the inner order. The finally block always marks the expansion as changed and
        /// refreshes, even after a failure.
        /// </summary>
        public void ChangeSignature(
            string newMethodName, int newReturnParameterID, ArrayList newParamsOrder)
        {
            try
            {
                ProcessReturnParameter(newMethodName, newReturnParameterID, out _NeedToChangeCode);
                ProcessInnerParameters(newParamsOrder, newReturnParameterID);
            }
            finally
            {
                _ExpansionWasChanged = true;
                
                RefreshDatas();
            }
        }
        public void SetReturnVariableName(string name)
        {
            // Does nothing when there is no return declaration.
            var retParam = this.ReturnParameter;
            if (retParam == null)
                return;

            retParam.SetParamName(name); 
        }
        /// <summary>
        /// Call sites need changing when an original parameter now holds the return role, or when a
        /// non-return declaration's ID differs from its index. The index is reduced by one behind a
        /// leading CSharp-style return. Example: [ret(-1), b(1), a(0)] gives b at index 1 with
        /// expected ID 0, so the result is true.
        /// </summary>
        public bool GetChangeMethodCallsNecessity()
        {
            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return false;

            int retOffset = 0;
            if (_CodeEditor.ActiveLanguage == "CSharp"
                || _CodeEditor.ActiveLanguage == "C/C++"
                || _CodeEditor.ActiveLanguage == "JavaScript")
            {
                if (_ParamDeclarations[0].IsReturn)
                    retOffset = 1;
            }

            for (int i = 0; i < _ParamDeclarations.Count; i++)
            {
                // Return is created on place of return parameter
                if (_ParamDeclarations[i].IsReturn && _ParamDeclarations[i].ID >= 0)
                    return true;
                // Parameter changed his position in paramaeters list
                else if (!_ParamDeclarations[i].IsReturn && _ParamDeclarations[i].ID != i - retOffset)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Adds parameters in the current declaration order. A former return declaration that is
        /// now ordinary gets a freshly created Param. A declaration with a valid ID gets its saved
        /// clone, unless it now holds the return role. Saved parameters that no declaration used,
        /// such as optional or param-array ones, are appended last in their original order.
        /// </summary>
        private void AddParametersToPrototype(MethodPrototype prototype)
        {
            var oldParamPositions = new ArrayList();

            for (int i = 0, paramsCount = _ParamDeclarations.Count; i < paramsCount; i++)
            {
                var paramDeclaration = _ParamDeclarations[i];

                if (!paramDeclaration.IsReturn
                    && paramDeclaration.WasReturnParameter)
                    prototype.Parameters.Add(paramDeclaration.CreateParam());

                // The ID is recorded even for the new return declaration, so its saved parameter
                // is not appended again by the final loop.
                int oldPosition = paramDeclaration.ID;

                if (oldPosition >= 0 && oldPosition < _Params.Count)
                {
                    oldParamPositions.Add(oldPosition);
                    if (!paramDeclaration.IsReturn)
                            prototype.Parameters.Add(_Params[oldPosition]);
                }
            }

            // Save nonused parameters
            for (int i = 0; i < _Params.Count; i++)
            {
                if (oldParamPositions.Contains(i))
                    continue;

                if (i < 0 || i >= _Params.Count) continue;
                prototype.Parameters.Add(_Params[i]);
            }
        }
        /// <summary>
        /// With an initial prototype, a copy keeps its modifiers, takes the new name and type,
        /// becomes a function when a type reference appears on a void, and drops its parameters.
        /// Otherwise a new prototype gets the saved modifiers and a constructor, function or void
        /// kind. Both then get their parameters from AddParametersToPrototype.
        /// </summary>
        public MethodPrototype CreateMethodPrototype(MethodPrototype initialPrototype)
        {
            string newType = string.Empty;
            string newName = this.GetActiveName(false);

            TypeReferenceExpression newTypeReference = null;

            ParamDeclaration returnParameter = this.ReturnParameter;
            if (returnParameter != null)
            {
                newType = returnParameter.ParamType;
                if (returnParameter.MemberTypeReference != null)
                {
                    newTypeReference = returnParameter.MemberTypeReference;
                    // A type taken from a former parameter goes through ReplaceReferenceType
                    // before it is used as a return type.
                    if (!returnParameter.WasReturnParameter)
                        newTypeReference = SourceModelUtils.ReplaceReferenceType(newTypeReference);
                }
            }

            MethodPrototype prototype = null;
            if (initialPrototype != null)
            {
                prototype = initialPrototype.Clone() as MethodPrototype;

                prototype.Name = newName;

                if (newTypeReference != null)
                {
                    prototype.MemberTypeReference = newTypeReference;
                    if (prototype.MethodType == MethodTypeEnum.Void)
                        prototype.MethodType = MethodTypeEnum.Function;
                }
                else
                    prototype.MemberType = newType;

                prototype.Parameters.Clear();
            }
            else
            {
                prototype = new MethodPrototype(newType, newName);
                if (newTypeReference != null)
                    prototype.MemberTypeReference = newTypeReference;

                prototype.AccessSpecifiers = _AccessSpecifiers;
                prototype.IsConst = _IsConst;
                prototype.IsMemberFunctionConst = _IsMemberFunctionConst;
                prototype.CallingConvention = _CallingConvention;
                prototype.CharsetModifier = _CharsetModifier;

                if (_IsConstructor)
                    prototype.MethodType = MethodTypeEnum.Constructor;
                else if (newTypeReference != null)
                    prototype.MethodType = MethodTypeEnum.Function;
                else
                    prototype.MethodType = MethodTypeEnum.Void;
            }

            AddParametersToPrototype(prototype);
           
            return prototype;
        }

        /// <summary>
        /// Drops the linked-identifier list reference; IsLink stays as it was.
        /// </summary>
        public void ClearFields()
        {
            _LinkList = null;
        }
        /// <summary>
        /// Built from the zero-width name start reference plus the current Name length, so it
        /// reflects a renamed method; empty when no name reference was made.
        /// </summary>
        public SourceRange GetNameRange()
        {
            if (_NamePosReference == null)
                return SourceRange.Empty;

            SourcePoint nameRangeStart = _NamePosReference.Range.Start;
            SourcePoint nameRangeEnd = nameRangeStart.OffsetPoint(0, Name.Length);
            SourceRange nameRange = new SourceRange(nameRangeStart, nameRangeEnd);
            return nameRange.RestoreToDocument(_CodeRange.PasteRange.Start);
        }
        /// <summary>
        /// Lists declaration IDs in current order, leaving out the return slot (last for Basic,
        /// first for CSharp-style). returnParamNum is -2 when there is no return declaration, -1
        /// when the original return still holds the role, or the ID of a parameter that took it.
        /// </summary>
        public void GetParamsOrder(out ArrayList paramsOrder, out int returnParamNum)
        {
            paramsOrder = new ArrayList();
            returnParamNum = -2;

            int startPos = 0;
            int endPos = _ParamDeclarations.Count;

            if (ReturnParameter != null)
                returnParamNum = ReturnParameter.ID;

            switch (_CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    if (returnParamNum != -2)
                        endPos--;
                    break;
                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    if (returnParamNum != -2)
                        startPos++;
                    break;
            }
            for (int i = startPos; i < endPos; i++)
                paramsOrder.Add(_ParamDeclarations[i].ID);
        }
        /// <summary>
        /// paramNames walks the whole declaration list, so it includes the return declaration's
        /// name as well as returnParamName.
        /// </summary>
        public void GetParameterNames(out StringCollection paramNames, out string returnParamName)
        {
            returnParamName = string.Empty;
            if (ReturnParameter != null)
                returnParamName = ReturnParameter.Name;
                
            paramNames = new StringCollection();
            for (int i = 0; i < ParamDeclarations.Count; i++)
                paramNames.Add(ParamDeclarations[i].Name);
        }
        /// <summary>
        /// An ID of -1 in the order means the original return became a parameter: TakeParameter if
        /// nothing replaced it (number -2), otherwise ChangeParameters. Without -1 but with a
        /// number above -1, a parameter became the return: PutParameter. Anything else that differs
        /// from the initial state is InnerChanging.
        /// </summary>
        public ReturnParamOperation GetReturnParamOperation()
        {
            if (IsEqualToInitialState())
                return ReturnParamOperation.None;

            ArrayList newOrder;
            int retParamNumber;
            GetParamsOrder(out newOrder, out retParamNumber);
            for (int i = 0; i < newOrder.Count; i++)
            {
                if ((int)newOrder[i] == -1)
                {
                    if (retParamNumber < -1)
                        return ReturnParamOperation.TakeParameter;
                    else
                        return ReturnParamOperation.ChangeParameters;
                }
            }
            if (retParamNumber > -1)
                return ReturnParamOperation.PutParameter;

            return ReturnParamOperation.InnerChanging;
        }

        /// <summary>
        /// Maps the two move abilities to a selector. Both is for either direction; Right means
        /// only a left move is possible and Left means only a right move; Undefined means fixed.
        /// </summary>
        public SelectorPosition GetParamenterPosition(ParamDeclaration declaration)
        {
            bool leftMovable = GetLeftMoveAbility(declaration);
            bool rightMovable = GetRightMoveAbility(declaration);

            if (leftMovable && rightMovable)
                return SelectorPosition.Both;
            else if (leftMovable && !rightMovable)
                return SelectorPosition.Right;
            else if (!leftMovable && rightMovable)
                return SelectorPosition.Left;
            else 
                return SelectorPosition.Undefined;
        }
        public SelectorPosition GetActiveParamenterPosition()
        {
            // With no active declaration, Both is reported.
            if (_ActiveParameter != null)
                return GetParamenterPosition(_ActiveParameter);
            else
                return SelectorPosition.Both;
        }
        /// <summary>
        /// Declaration text range mapped back to document coordinates; empty for null.
        /// </summary>
        public SourceRange GetParamenterRange(ParamDeclaration declaration)
        {
            if (declaration == null)
                return SourceRange.Empty;

            return declaration.TextRange.RestoreToDocument(_CodeRange.PasteRange.Start);
        }
        public SourceRange GetActiveParamenterRange()
        {
            return GetParamenterRange(_ActiveParameter);
        }
        public SourceRange GetReturnParamenterRange()
        {
            return GetParamenterRange(ReturnParameter);
        }
        /// <summary>
        /// Name of the declaration that began as the return (ID -1), wherever it is now; empty when
        /// there was none.
        /// </summary>
        public string GetInitialReturnParamName()
        {
            int position = _ParamDeclarations.Find(-1);
            if (position < 0 || position > _ParamDeclarations.Count - 1)
                return string.Empty;

            return _ParamDeclarations[position].Name;
        }
        /// <summary>
        /// Basic only: true when the current return declaration is the original one and is not
        /// visible.
        /// </summary>
        public bool GetEmptyReturnTypePresence()
        {
            if (CodeEditor.ActiveLanguage != "Basic")
                return false;

            ParamDeclaration returnParameter = this.ReturnParameter;
            return ((returnParameter != null) && (returnParameter.WasReturnParameter && !returnParameter.IsVisible));
        }
        /// <summary>
        /// Neighbour of the active declaration without wrapping; at the ends, the code treats the
        /// result as the declaration itself.
        /// </summary>
        private ParamDeclaration GetNearDeclaration(MoveDirection direction)
        {
            if (_ActiveParameter == null)
                return null;

            if (direction == MoveDirection.Left)
                return _ParamDeclarations.GetPrior(_ActiveParameter, false);
            else
                return _ParamDeclarations.GetNext(_ActiveParameter, false);
        }
        private ParamDeclaration GetNearDeclaration(ParamDeclaration declaration, MoveDirection direction)
        {
            if (declaration == null)
                return null;

            if (direction == MoveDirection.Left)
                return _ParamDeclarations.GetPrior(declaration, false);
            else
                return _ParamDeclarations.GetNext(declaration, false);
        }
        /// <summary>
        /// The active declaration's text, range and target for a move; null when the move is not
        /// allowed. The raw target is adjusted for border moves that turn a declaration into or out
        /// of the return role.
        /// </summary>
        public AnimationDescription GetSourceAnimationDescription(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(direction);
            if (!GetMoveAvailability(direction, _ActiveParameter, nearDeclaration))
                return null;

            SourcePoint targetPoint = GetSourceRangeTarget(_ActiveParameter.TextRange, nearDeclaration.TextRange, direction);
            CorrectTargetForBorderParams(direction, _ActiveParameter, ref targetPoint);
            return new AnimationDescription(GetActiveParamenterRange(), _ActiveParameter.Text, targetPoint);
        }
        /// <summary>
        /// Animates the neighbour moving the opposite way. It returns null when there is no
        /// distinct neighbour, when the neighbour cannot move back, when the active declaration is
        /// the return, or when the neighbour's range is empty or zero-width.
        /// </summary>
        public AnimationDescription GetDestinationAnimationDescription(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(direction);
            if (nearDeclaration == _ActiveParameter)
                return null;

            MoveDirection oDirection = MoveDirection.Left;
            if (direction == MoveDirection.Left)
                oDirection = MoveDirection.Right;

            if (!GetMoveAvailability(oDirection, nearDeclaration, _ActiveParameter))
                return null;

            if (_ActiveParameter.IsReturn)
                return null;

            SourceRange nearRange = GetParamenterRange(nearDeclaration);
            if (nearRange.IsEmpty || nearRange.Start == nearRange.End)
                return null;

            SourcePoint targetPoint = GetSourceRangeTarget(nearDeclaration.TextRange, _ActiveParameter.TextRange, oDirection);
            CorrectTargetForBorderParams(oDirection, nearDeclaration, ref targetPoint);
            return new AnimationDescription(nearRange, nearDeclaration.Text, targetPoint);
        }
        public AnimationDescription GetSourceCommaAnimationDescription(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(_ActiveParameter, direction);
            if (GetCommaAnimationAvailability(direction, _ActiveParameter, nearDeclaration))
                return GetCommaAnimationDescription(_ActiveParameter, direction);
            return null;
        }
        /// <summary>
        /// The roles are swapped: the neighbour is the comma source and the direction is reversed.
        /// </summary>
        public AnimationDescription GetDestinationCommaAnimationDescription(MoveDirection direction)
        {
            ParamDeclaration nearDeclaration = GetNearDeclaration(_ActiveParameter, direction);
            MoveDirection oDirection = MoveDirection.Left;
            if (direction == MoveDirection.Left)
                oDirection = MoveDirection.Right;

            if (GetCommaAnimationAvailability(oDirection, nearDeclaration, _ActiveParameter))
                return GetCommaAnimationDescription(nearDeclaration, oDirection);
            return null;
        }

        #endregion

        #region Read-only properties

        private bool WasFunction
        {
            // True while the declaration that began as the return (ID -1) is still in the list.
            get { return _ParamDeclarations != null && _ParamDeclarations.Find(-1) > -1; }
        }
        public CodeRange CodeRange
        {
            get { return _CodeRange; }
        }
        public CodeEditor CodeEditor
        {
            get { return _CodeEditor; }
        }
        public string Name
        {
            // Unqualified current name: the saved name, or the one given by the return
            // declaration.
            get { return GetActiveName(false); }
        }
        public string SavedName
        {
            get { return _SaveName; }
            set { _SaveName = value; }
        }
        public string SaveType
        {
            get { return _SaveType; }
        }
        public bool IsUnsafe
        {
            get { return _IsUnsafe; }
        }
        public bool IsExtensionMethod
        {
            get { return _IsExtensionMethod; }
        }
        public bool IsPartial
        {
            get { return _IsPartial; }
        }
        public SourceRange KeyWordRange
        {
            get { return _MethodKeyWordRange; }
        }
        public SourceRange NameRange
        {
            get { return _NameRange; }
        }
        public SourceRange TypeRange
        {
            get { return _TypeRange; }
        }
        public TextReference TypeArrayReference
        {
            get { return _TypeArrayReference; }
        }
        public TextReference UnsafeKeywordReference
        {
            get { return _UnsafeKeywordReference; }
        }
        public SourceRange ConstRange
        {
            get { return _ConstRange; }
        }
        public SourceRange AsRange
        {
            get { return _AsRange; }
        }
        public SourceRange OpenParenRange
        {
            // The paren and not-used ranges come from live references, so they follow edits; empty
            // when no reference was created.
            get 
            {
                if (_ParamOpenReference == null)
                    return SourceRange.Empty;
                else
                    return _ParamOpenReference.Range;
            }
        }
        public SourceRange CloseParenRange
        {
            get 
            {
                if (_ParamCloseReference == null)
                    return SourceRange.Empty;
                else
                    return _ParamCloseReference.Range;
            }
        }
        public SourceRange NotUsedParamsRange
        {
            get 
            {
                if (_NotUsedParamsReference == null)
                    return SourceRange.Empty;
                else
                    return _NotUsedParamsReference.Range;
            }
        }
        public SourceRange ExtensionParameterRange
        {
            get { return _ExtensionParameterRange; }
        }
        public bool ChangeName
        {
            get { return _ChangeName; }
            set { _ChangeName = value; }
        }
        public bool IsLink
        {
            get { return _IsLink; }
        }
        public ILinkedIdentifierList NameLinkList
        {
            get { return _LinkList; }
        }
        public ParamCollection ParamDeclarations
        {
            get { return _ParamDeclarations; }
        }
        /// <summary>
        /// Looks only at the last slot for Basic and the first slot for CSharp-style languages, and
        /// only when that entry is marked as the return; otherwise null.
        /// </summary>
        public ParamDeclaration ReturnParameter
        {
            get 
            {
                switch (_CodeEditor.ActiveLanguage)
                {
                    case "Basic":
                        if (_ParamDeclarations[_ParamDeclarations.Count - 1].IsReturn)
                            return _ParamDeclarations[_ParamDeclarations.Count - 1];
                        break;
                    case "CSharp":
                    case "C/C++":
                    case "JavaScript":
                        if (_ParamDeclarations[0].IsReturn)
                            return _ParamDeclarations[0];
                        break;
                }
                return null;
            }
        }
        public int ParamsCount
        {
            // Subtracts one only when the first entry is the return declaration.
            get
            {
                if (_ParamDeclarations[0].IsReturn)
                    return _ParamDeclarations.Count - 1;
                else
                    return _ParamDeclarations.Count;
            }
        }
        public ParamDeclaration ActiveParameter
        {
            get { return _ActiveParameter; }
        }
        public SelectorPosition ActiveParameterPosition
        {
            get { return GetActiveParamenterPosition(); }
        }
        public bool HasParamArray
        {
            get { return _HasParamArray; }
        }
        public bool HasOptionalParam
        {
            get { return _HasOptionalParam; }
        }
        public bool HasParenTags
        {
            get { return _HasParenTags; }
        }
        public bool ExpansionWasChanged
        {
            get { return _ExpansionWasChanged; }
        }
        public bool NeedToChangeCode
        {
            get { return _NeedToChangeCode; }
        }
        public bool EqualToInitialState
        {
            get { return IsEqualToInitialState(); }
        }
        public bool CaretIsAvailable
        {
            get { return _CaretIsAvailable; }
        }
        public bool HasEmptyReturnType
        {
            get { return GetEmptyReturnTypePresence(); }
        }
        #endregion
    }
}
