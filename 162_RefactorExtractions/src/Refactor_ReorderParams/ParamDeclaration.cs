/*
 * Models one entry in a method's parameter list as editable text tied to the method declaration's
 * code range. An entry is built either from a real Param or from the method's return type, which
 * is treated as an out pseudo-parameter with ID -1, while real parameters get ID -2. Each
 * constructor captures the text, its range relative to the code range text, the name offset,
 * direction flags and any linked-identifier list, then calls SaveState to snapshot them.
 * ToReturnDeclaration and FromReturnDeclaration switch the role and regenerate or restore the
 * text. SetParamStartPos must run before RestoreRange does anything, and RestoreNameLink relies on
 * the restored range and name offset.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;

namespace Refactor_ReorderParams
{
    public class ParamDeclaration
    {
        #region Variables

        /// <summary>
        /// Fallback type name, used when the method is null or when a function has no declared type
        /// outside Basic.
        /// </summary>
        private const string STR_DefaultTypeName = "SomeType";
        /// <summary>
        /// Type used for Basic functions without a declared type and for the synthesized "As
        /// object" return text.
        /// </summary>
        private const string STR_ObjectText = "object";

        /// <summary>
        /// Supplies the code editor, the code range text and the saved method name; most members
        /// dereference it without a null check.
        /// </summary>
        private MethodDeclaration _MethodDeclaration = null;

        private string _Name;
        private string _NameWithLink;
        private string _Qualifier;
        private string _Text;
        private string _ParamType;
        private TypeReferenceExpression _MemberTypeReference;
        private SourceRange _TextRange;
        /// <summary>
        /// Code range reference created by SetParamStartPos; RestoreRange reads its current
        /// position and does nothing while it is null.
        /// </summary>
        private TextReference _ParamStartPos;

        /// <summary>
        /// -1 marks the return-type entry and -2 a real parameter; WasReturnParameter and
        /// GetDefaultReturnParamName test for -1, and the setter can change it.
        /// </summary>
        private int _ID;

        private bool _HasPointerType;
        private bool _IsOut;
        private bool _IsRef;
        private bool _IsVisible;
        private bool _IsLink;
        private bool _IsConst;

        private bool _IsReturn;
        /// <summary>
        /// Role at construction; ChangeText compares it with _IsReturn to choose between the saved
        /// text and generated text.
        /// </summary>
        private bool _WasReturn;
        private bool _CanBeReturnParameter;

        private string _SavedDefaultReturnName;
        private string _SavedText;
        private SourceRange _SavedTextRange;

        private ILinkedIdentifierList _LinkList;

        /// <summary>
        /// For a real parameter, the distance in characters from the start of _TextRange to the
        /// name; -1 when there is no text range.
        /// </summary>
        private int _NameOffset;

        /// <summary>
        /// Set by ToReturnDeclaration; when non-empty it takes priority over every other source in
        /// GetDefaultReturnParamName.
        /// </summary>
        private string _NewMethodName;
        #endregion

        private ParamDeclaration(MethodDeclaration methodDeclaration)
        {
            _MethodDeclaration = methodDeclaration;
        }

        /// <summary>
        /// Builds the return-type entry: type text and reference, visibility, a name generated from
        /// the type, the source range and text, then flags that make it an out parameter with ID
        /// -1.
        /// </summary>
        public ParamDeclaration(Method method, MethodDeclaration methodDeclaration)
            : this(methodDeclaration)
        {
            _CanBeReturnParameter = true;

            _ParamType = GetMethodType(method);
            _MemberTypeReference = GetMemberTypeReference(method);
            _IsVisible = ReturnTypeIsVisible(method);

            _Name = RefactorUtils.GenerateParamNameByType(RefactorUtils.ProcessType(_ParamType));

            // The link tag wraps the generated name only when the editor uses link tags; the null
            // checks guard this step alone.
            if (_MethodDeclaration != null && _MethodDeclaration.CodeEditor != null && _MethodDeclaration.CodeEditor.UseLinkTags) 
              _Name = RefactorUtils.GenerateMultiLinkTag(method, _Name); 

            _Qualifier = GetQualifierName(method);
            _TextRange = DefineReturnRange(method);
            _NameOffset = DefineReturnNameOffset(method);
            _Text = DefineReturnParamText();

            _HasPointerType = method.MemberTypeReference != null && method.MemberTypeReference.IsPointerType;
            _IsConst = method.IsConst;
            _IsReturn = true;
            _IsLink = false;
            _IsRef = false;
            // A return value moved into the list becomes an out parameter, so CreateParam gives it
            // Out direction.
            _IsOut = true;
            _WasReturn = _IsReturn;
            _ID = -1;

            // Runs last so the snapshot holds the computed text and range.
            SaveState();
        }

        /// <summary>
        /// Builds a real-parameter entry; impParam only decides whether the parameter may become
        /// the return value, and it falls back to param when null.
        /// </summary>
        public ParamDeclaration(Param param, Param impParam, MethodDeclaration methodDeclaration)
            : this(methodDeclaration)
        {
            if (impParam == null)
                impParam = param;

            _CanBeReturnParameter = DefineReturnParameterAbility(impParam);

            _Name = param.Name;
            _NameWithLink = _Name;
            _Qualifier = GetQualifierName(param);
            _ParamType = param.ParamType;
            _MemberTypeReference = GetMemberTypeReference(param);
            SourceRange paramRange = GetParamRange(param);

            // Rebases the range onto the code range's save-text start so it indexes
            // CodeRange.Text; an empty range leaves _TextRange at its default.
            if (!paramRange.IsEmpty)
                _TextRange = paramRange.ExtractFromDocument(_MethodDeclaration.CodeRange.SaveTextRange.Start);

            _NameOffset = DefineNameOffset(param);
            _Text = CodeRush.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, _TextRange);

            _HasPointerType = param.MemberTypeReference != null && param.MemberTypeReference.IsPointerType;
            _IsConst = param.IsConst;
            _IsOut = param.IsOutParam;
            _IsRef = param.IsReferenceParam;
            _IsReturn = false;
            _IsVisible = true;
            _WasReturn = _IsReturn;
            _ID = -2;

            // Must follow the range setup; it only reads the name range and the editor document.
            DefineLinkPresence(param, _MethodDeclaration.CodeEditor);

            SaveState();
        }

        #region Language dependend members
        /// <summary>
        /// Null method gives the default name; a function with no type text gives "object" in Basic
        /// or the default name elsewhere; in every other case MemberType is returned as is, even
        /// when empty.
        /// </summary>
        private string GetMethodType(Method method)
        {
            if (method == null)
                return STR_DefaultTypeName;

            if (method.MethodType == MethodTypeEnum.Function)
            {
                if (method.MemberType == null || method.MemberType == string.Empty)
                {
                    if (_MethodDeclaration.CodeEditor.ActiveLanguage == "Basic")
                        return STR_ObjectText;
                    else
                        return STR_DefaultTypeName;
                }
            }

            return method.MemberType;
        }

        /// <summary>
        /// Returns a clone of the method's type reference; a function without one gets a new
        /// "object" reference, and other methods get null.
        /// </summary>
        private TypeReferenceExpression GetMemberTypeReference(Method method)
        {
            if (method == null)
                return null;

            if (method.MemberTypeReference != null)
                return method.MemberTypeReference.Clone() as TypeReferenceExpression;

            if (method.MethodType == MethodTypeEnum.Function && method.MemberTypeReference == null)
                return new TypeReferenceExpression(STR_ObjectText);

            return null;
        }

        private TypeReferenceExpression GetMemberTypeReference(Param param)
        {
            if (param == null || param.MemberTypeReference == null)
                return null;

            return param.MemberTypeReference.Clone() as TypeReferenceExpression;
        }

        /// <summary>
        /// Visible only when there is type text and its source range is not empty, so an implicit
        /// Basic return type counts as invisible.
        /// </summary>
        private bool ReturnTypeIsVisible(Method method)
        {
            bool result = false;

            if (method != null
                && method.MemberType != null
                && method.MemberType != string.Empty)
                result = !method.TypeRange.IsEmpty;

            return result;
        }

        /// <summary>
        /// Parameters with a type-character type reference and any parameter of a partial method
        /// are refused; otherwise assignment analysis decides.
        /// </summary>
        private bool DefineReturnParameterAbility(Param param)
        {
            if (param.MemberTypeReference != null && param.MemberTypeReference.IsTypeCharacter)
                return false;

            if (_MethodDeclaration.IsPartial)
                return false;

            return AssignmentAnalysis.ParamererCanBeReturn(param);
        }

        /// <summary>
        /// Empty or single-point ranges and whitespace-only text count as empty; with no method
        /// declaration, a real range counts as non-empty.
        /// </summary>
        private bool RangeTextIsEmpty(SourceRange range)
        {
            if (range.IsEmpty || range.IsPoint)
                return true;

            if (_MethodDeclaration == null)
                return false;

            SourceRange rng = range.ExtractFromDocument(_MethodDeclaration.CodeRange.SaveTextRange.Start);
            string str = CodeRush.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, rng);

            if (string.IsNullOrEmpty(str)) return true;

            str = str.Trim();

            return string.IsNullOrEmpty(str);
        }

        private SourceRange GetParamRange(Param param)
        {
            if (param == null)
                return SourceRange.Empty;

            SourceRange r = new SourceRange(param.Range.Start, param.Range.End);

            if (param.AttributeSectionsCount > 0)
            {
                LanguageElement le = param.AttributeSections[0] as LanguageElement;

                if (le != null && le.Range.Start < r.Start)
                    r.Start = le.Range.Start;
            }

            if (param.CommentCount > 0)
            {
                SourcePoint sourcePoint = r.End;

                for (int i = 0; i < param.CommentCount; i++)
                {
                    Comment comment = param.Comments[i];

                    // Comments that start before the current end are skipped; the first comment
                    // separated by non-blank text stops the scan.
                    if (comment.Range.Start < sourcePoint)
                        continue;

                    SourceRange distraction = new SourceRange(sourcePoint, comment.Range.Start);

                    if (RangeTextIsEmpty(distraction))
                        sourcePoint = comment.Range.End;
                    else
                        break;
                }

                r.End = sourcePoint;
            }

            return r;
        }
        #endregion

        private string GetQualifierName(Param param)
        {
            return GetQualifierName(param.Parent as Method);
        }

        private string GetQualifierName(Method method)
        {
            if (method == null || method.NameQualifier == null)
                return string.Empty;

            return CodeRush.Language.GenerateElement(method.NameQualifier);
        }

        /// <summary>
        /// Basic functions cover the "As Type" clause, while non-functions stay empty. C-like
        /// languages cover the text from the type, or an earlier const, to the end of the name,
        /// such as "const int Foo". The result is rebased onto the paste range start.
        /// </summary>
        private SourceRange DefineReturnRange(Method method)
        {
            SourceRange rng = SourceRange.Empty;

            switch (_MethodDeclaration.CodeEditor.ActiveLanguage)
            {
                case "Basic":
                    if (method.MethodType == MethodTypeEnum.Function)
                    {
                        if (!method.AsRange.Start.IsEmpty && !method.TypeRange.End.IsEmpty)
                            rng = new SourceRange(method.AsRange.Start, method.TypeRange.End);
                        else if (!method.ParamCloseRange.IsEmpty)
                        {
                            string defaultText = GetBasicDefaultReturnParamText(STR_ObjectText);
                            SourcePoint startPoint = method.ParamCloseRange.End.OffsetPoint(0, 1);
                            SourcePoint endPoint = new SourcePoint(startPoint.Line, startPoint.Offset + defaultText.Length);

                            rng = new SourceRange(startPoint, endPoint);
                        }
                    }

                    break;
                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    SourcePoint outP = RefactorUtils.GetMethodTypeRange(method).Start;

                    if (!method.ConstRange.IsEmpty && method.ConstRange.Start < outP)
                        outP = method.ConstRange.Start;

                    rng = new SourceRange(outP, method.NameRange.End);
                    break;
                default:
                    break;
            }

            if (!rng.IsEmpty)
                rng = rng.ExtractFromDocument(_MethodDeclaration.CodeRange.PasteRange.Start);

            return rng;
        }

        /// <summary>
        /// Invisible or rangeless returns get "As object", whatever the language.
        /// </summary>
        private string DefineReturnParamText()
        {
            if (_IsVisible && !_TextRange.IsEmpty)
                return CodeRush.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, _TextRange);

            return GetBasicDefaultReturnParamText(STR_ObjectText);
        }

        private int DefineSharpReturnNameOffset(Method method)
        {
            string text = _MethodDeclaration.CodeRange.Text;
            SourcePoint start = _MethodDeclaration.CodeRange.SaveTextRange.Start;
            SourcePoint nameStart = method.NameRange.Start;

            nameStart = nameStart.ExtractFromDocument(start);
            return CodeRush.StrUtil.ToIndex(text, nameStart);
        }

        private int DefineBasicReturnNameOffset(Method method)
        {
            return -1;
        }

        /// <summary>
        /// Returns -1 when there is no text range, in Basic, and for unsupported languages.
        /// </summary>
        private int DefineReturnNameOffset(Method method)
        {
            if (_TextRange == SourceRange.Empty)
                return -1;

            if (_MethodDeclaration.CodeEditor.ActiveLanguage == "CSharp"
                || _MethodDeclaration.CodeEditor.ActiveLanguage == "C/C++"
                || _MethodDeclaration.CodeEditor.ActiveLanguage == "JavaScript")
                return DefineSharpReturnNameOffset(method);

            if (_MethodDeclaration.CodeEditor.ActiveLanguage == "Basic")
                return DefineBasicReturnNameOffset(method);

            return -1;
        }

        /// <summary>
        /// Subtracts index positions within the code range text; with the range at index 10 over
        /// "ref int count", the name starts at 18, so the offset is 8.
        /// </summary>
        private int DefineNameOffset(Param param)
        {
            if (_TextRange == SourceRange.Empty)
                return -1;

            string text = _MethodDeclaration.CodeRange.Text;
            SourcePoint start = _MethodDeclaration.CodeRange.SaveTextRange.Start;
            SourcePoint nameStart = param.NameRange.Start;

            nameStart = nameStart.ExtractFromDocument(start);

            int nameStartIndex = CodeRush.StrUtil.ToIndex(text, nameStart);
            int paramStartIndex = CodeRush.StrUtil.ToIndex(text, _TextRange.Start);

            return nameStartIndex - paramStartIndex;
        }

        /// <summary>
        /// Takes the first linked-identifier list covering the name and sets it to snap extents;
        /// with no document, _IsLink stays false.
        /// </summary>
        private void DefineLinkPresence(Param param, CodeEditor codeEditor)
        {
            TextDocument document = codeEditor.TextDocument;

            if (document == null)
                return;
            
            ILinkedIdentifier[] ids = 
                CodeRush.LinkedIdentifiers.Find(document, param.NameRange);

            _IsLink = ids.Length > 0;

            if (_IsLink)
            {
                _LinkList = ids[0].List;
                _LinkList.Options = LinkedIdentifierListOptions.SnapExtents;
            }
        }

        /// <summary>
        /// The saved default return name comes from the declaration's saved name when available,
        /// otherwise from this entry's name.
        /// </summary>
        private void SaveState()
        {
            if (_MethodDeclaration != null)
                _SavedDefaultReturnName = _MethodDeclaration.SavedName;
            else
                _SavedDefaultReturnName = Name;

            _SavedTextRange = _TextRange;
            _SavedText = _Text;
        }

        #region members
        /// <summary>
        /// Returns null without a type reference; in C/C++ it replaces the reference type and may
        /// strip array modifiers; it always returns a clone.
        /// </summary>
        private TypeReferenceExpression GetBaseParamTypeReference(bool stripArrayModifiers)
        {
            if (_MemberTypeReference == null)
                return null;

            string language = _MethodDeclaration.CodeEditor.ActiveLanguage;
            TypeReferenceExpression re = _MemberTypeReference;

            if (language == "C/C++")
            {
                re = SourceModelUtils.ReplaceReferenceType(re);
                if (stripArrayModifiers)
                    re = RefactorUtils.GetTypeReferenceWithoutArrayModificator(re);
            }

            return re.Clone() as TypeReferenceExpression;
        }

        /// <summary>
        /// The caret offset produced by the generator is discarded.
        /// </summary>
        private string GetDefaultInnerParamText()
        {
            int caretPositionOffset;
            return RefactorUtils.GenerateParamText
                (_Name, _MemberTypeReference, _IsConst, _IsOut, _IsRef, _MethodDeclaration.CodeEditor.UseLinkTags, out caretPositionOffset);
        }

        private DevExpress.CodeRush.StructuralParser.SourceFile GetFile()
        {
            return _MethodDeclaration.CodeEditor.FileNode;
        }

        /// <summary>
        /// Prefers the type rendered from the reference for the current file over _ParamType. It
        /// yields "As T" in Basic and "[const] T Name" in C-like languages, and an empty string
        /// elsewhere.
        /// </summary>
        private string GetDefaultReturnParamText()
        {
            string language = _MethodDeclaration.CodeEditor.ActiveLanguage;

            TypeReferenceExpression re = GetBaseParamTypeReference(true);
            string type = _ParamType;
            
            if (re != null) type = RefactorUtils.GenerateType(GetFile(), re);
             
            if (language == "Basic") return GetBasicDefaultReturnParamText(type);
            
            if (language == "CSharp"
                || language == "C/C++"
                || language == "JavaScript") 
                return GetSharpDefaultReturnParamText(type, GetDefaultReturnParamName(), _IsConst);

            return string.Empty;
        }

        private string GetDefaultParamText()
        {
            if (_IsReturn)
                return GetDefaultReturnParamText();
            else
                return GetDefaultInnerParamText();
        }

        /// <summary>
        /// Going back to the original role restores the source text captured by SaveState; only a
        /// changed role regenerates the default text.
        /// </summary>
        private void ChangeText()
        {
            if (_IsReturn == _WasReturn)
            {
                _Text = _SavedText;
                return;
            }

            _Text = GetDefaultParamText();
        }

        /// <summary>
        /// Out wins over ref when both flags are set.
        /// </summary>
        private ArgumentDirection GetArgumentDirection()
        {
            if (_IsOut)
                return ArgumentDirection.Out;

            if (_IsRef)
                return ArgumentDirection.Ref;

            return ArgumentDirection.In;
        }
        #endregion

        #region virtual members
        /// <summary>
        /// For ("int", "GetCount", true) it returns "const int GetCount".
        /// </summary>
        public static string GetSharpDefaultReturnParamText(string type, string methodName, bool isConst)
        {
            if (isConst)
                return string.Format("{0} {1} {2}", "const", type, methodName);
            else
                return string.Format("{0} {1}", type, methodName);
        }

        /// <summary>
        /// Null or empty type gives an empty string; "object" gives "As object".
        /// </summary>
        public static string GetBasicDefaultReturnParamText(string type)
        {
            if (type == null || type.Length == 0)
                return string.Empty;

            return string.Format("As {0}", type);
        }

        public string GetDefaultReturnParamName()
        {
            return GetDefaultReturnParamName(true);
        }

        /// <summary>
        /// The name comes, in order, from the new method name, from the saved method name for a
        /// linked declaration or the return entry, or from the SharedText.Get prefix plus the
        /// capitalized processed name. Link tags and the saved name's qualifier are then applied,
        /// and finally the type qualifier unless useQualifier is false.
        /// </summary>
        public string GetDefaultReturnParamName(bool useQualifier)
        {
            string defaultParamName = string.Empty;
        
            if (!string.IsNullOrEmpty(_NewMethodName))
                defaultParamName = _NewMethodName;
            else if (_MethodDeclaration.IsLink || ID == -1)
                defaultParamName = _MethodDeclaration.SavedName;
            else
            {
                string processedName = RefactorUtils.ProcessName(_Name);
                defaultParamName = SharedText.Get + processedName[0].ToString().ToUpper() + processedName.Remove(0, 1);
            }

            defaultParamName = CodeRush.Language.CheckSimpleName(defaultParamName, CodeRush.Language.MemberAccessOperator);

            if (_MethodDeclaration.CodeEditor.UseLinkTags)
                defaultParamName = RefactorUtils.AddLinkTagsToMethodNameIfNeeded(_MethodDeclaration.SavedName, defaultParamName);

            // A complex saved name lends its qualifier part, joined with the language's member
            // access operator.
            if (RefactorUtils.NameIsComplex(_MethodDeclaration.SavedName))
                defaultParamName = string.Concat(RefactorUtils.GetNameQualifier(_MethodDeclaration.SavedName), CodeRush.Language.MemberAccessOperator, defaultParamName);

            if (!useQualifier)
                return defaultParamName;

            return SourceModelUtils.GetTypeQualifiedName(_Qualifier, defaultParamName);
        }
        #endregion

        /// <summary>
        /// Records the new name even when the entry is already a return, so later text generation
        /// uses it; the role change runs once.
        /// </summary>
        public void ToReturnDeclaration(string newMethodName)
        {
            _NewMethodName = newMethodName;

            if (_IsReturn)
                return;

            _IsReturn = true;

            ChangeText();
        }

        /// <summary>
        /// No-op unless currently a return; for an entry built as a real parameter this restores
        /// its saved source text.
        /// </summary>
        public void FromReturnDeclaration()
        {
            if (!_IsReturn)
                return;

            _IsReturn = false;

            ChangeText();
        }

        /// <summary>
        /// Reads the tracked reference's current start, clamps a negative value to 0 and searches
        /// for _Text from there. An invisible return entry instead gets an "As object"-length range
        /// at the reference's start.
        /// </summary>
        public void RestoreRange()
        {
            string text = _MethodDeclaration.CodeRange.Text;

            if (_ParamStartPos == null)
                return;

            if (_IsVisible || !_IsReturn)
            {
                int start = _ParamStartPos.StartPos;

                if (start < 0)
                    start = 0;

                _TextRange = CodeRush.StrUtil.RangeOf(text, start, _Text);
                return;
            }

            string defaultText = GetBasicDefaultReturnParamText(STR_ObjectText);
            SourcePoint startPoint = _ParamStartPos.Range.Start;
            SourcePoint endPoint = new SourcePoint(startPoint.Line, startPoint.Offset + defaultText.Length);
            
            _TextRange = new SourceRange(startPoint, endPoint);
        }

        /// <summary>
        /// Recreates the name link only for real parameters. With the range at index 10, offset 8
        /// and name "count", the link spans 18 to 22, end inclusive.
        /// </summary>
        public void RestoreNameLink()
        {
            if (_IsLink && !_IsReturn)
            {
                CodeRange codeRange = _MethodDeclaration.CodeRange;
                int start = CodeRush.StrUtil.ToIndex(codeRange.Text, _TextRange.Start) + _NameOffset;
                int finish = start + _Name.Length - 1;

                codeRange.CreateLink(start, finish, _LinkList);
            }
        }

        public void SetParamName(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// Ignores an empty point; otherwise it tracks a one-character range and removes any
        /// earlier reference, so only one is held.
        /// </summary>
        public void SetParamStartPos(SourcePoint pos)
        {
            if (pos.IsEmpty)
                return;

            SourceRange rng = new SourceRange(pos.Line, pos.Offset, pos.Line, pos.Offset + 1);

            if (_ParamStartPos != null)
                _MethodDeclaration.CodeRange.RemoveReference(_ParamStartPos);

            _ParamStartPos = _MethodDeclaration.CodeRange.CreateReference(rng);
        }

        /// <summary>
        /// Assigns the stored type reference directly; C++ out parameters get it wrapped as a
        /// reference type, and the direction comes from the flags.
        /// </summary>
        public Param CreateParam()
        {
            Param param = new Param(_ParamType, _Name);

            if (MemberTypeReference != null)
            {
                param.MemberTypeReference = _MemberTypeReference;

                if (_IsOut && CodeRush.Language.IsCPlusPlus)
                    param.MemberTypeReference =
                        SourceModelUtils.CreateReferenceType(_MemberTypeReference) as TypeReferenceExpression;
            }
            
            param.Direction = GetArgumentDirection();

            return param;
        }

        #region properties
        public string Name
        {
            get { return _Name; }
        }

        public string Text
        {
            set
            {
                if (_Text == value)
                    return;

                _Text = value;
            }
            get { return _Text; }
        }

        public SourceRange TextRange
        {
            set
            {
                if (_TextRange == value)
                    return;

                _TextRange = value;
            }
            get { return _TextRange; }
        }

        public SourceRange SavedTextRange
        {
            set
            {
                if (_SavedTextRange == value)
                    return;

                _SavedTextRange = value;
            }
            get { return _SavedTextRange; }
        }

        public string ParamType
        {
            set
            {
                if (_ParamType == value)
                    return;

                _ParamType = value;
            }
            get { return _ParamType; }
        }

        public TypeReferenceExpression BaseParamTypeReference
        {
            get { return GetBaseParamTypeReference(false); }
        }

        public TypeReferenceExpression MemberTypeReference
        {
            get { return _MemberTypeReference; }
        }

        public ILinkedIdentifierList LinkList
        {
            get { return _LinkList; }
        }

        public int ID
        {
            set
            {
                if (_ID == value)
                    return;

                _ID = value;
            }
            get { return _ID; }
        }

        /// <summary>
        /// A changed value regenerates the text while the entry is a return.
        /// </summary>
        public string SavedDefaultReturnName
        {
            set
            {
                if (_SavedDefaultReturnName == value)
                    return;

                _SavedDefaultReturnName = value;

                if (_IsReturn)
                    _Text = GetDefaultParamText();
            }
            get { return _SavedDefaultReturnName; }
        }

        public bool IsLink
        {
            get { return _IsLink; }
        }

        public bool IsOut
        {
            get { return _IsOut; }
        }

        public bool IsRef
        {
            get { return _IsRef; }
        }

        public bool IsReturn
        {
            get { return _IsReturn; }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
        }

        public bool HasPointerType
        {
            get { return _HasPointerType; }
        }

        /// <summary>
        /// Depends on ID rather than _WasReturn, so assigning ID changes the result.
        /// </summary>
        public bool WasReturnParameter
        {
            get { return _ID == -1; }
        }

        public bool CanBeReturnParameter
        {
            get { return _CanBeReturnParameter; }
        }
        #endregion
    }
}
