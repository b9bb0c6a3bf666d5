/*
 * Inserts an exit guard into the method or property accessor at the caret: an if statement whose
 * condition ORs checks on the parameters, or on the declaration of the reference under the caret,
 * and whose body leaves with a plain return, a return of a result variable, or a yield break.
 * GetChanges drives the work. InitializeExpansions builds up to three text pieces: out-parameter
 * initializations plus a default-initialized result variable, the guard itself, and a trailing
 * return. The first two go in at the caret, moved past the last top-level out-parameter
 * assignment, and the return goes at the member's end. The private fields carry these pieces and
 * the result name between steps, so InitializeExpansions must run before anything reads them;
 * after the edit, ExecutePostChanges reparses and puts the caret on the result variable's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_CreateMethodContract {
    public class ExitMethodRefactoring : MethodContractRefactoring {
        /// <summary>
        /// Chosen by GetDeclarationName and used by the declaration, by the guard's return, and by
        /// ExecutePostChanges to find the variable again.
        /// </summary>
        private string _ResultName;
        /// <summary>
        /// Generated text pieces; a null or empty value means that piece is not inserted.
        /// </summary>
        private string _DeclarationExpansion;
        private string _ConditionExpansion;
        private string _ReturnExpansion;
        /// <summary>
        /// Set as a side effect of ParametersToExpressions; GetChanges clears it before
        /// InitializeExpansions runs and reads it afterwards to fill namespaceReferences.
        /// </summary>
        internal bool needDeclareSystemNamespace = false;

        /// <summary>
        /// Matched exactly against the resolved return type's full name; generic interfaces use the
        /// backtick-arity form, so IEnumerable&lt;int&gt; resolves to
        /// System.Collections.Generic.IEnumerable`1.
        /// </summary>
        readonly string[] _IteratorReturnTypes = new string[] {
            "System.Collections.IEnumerator" ,  
            "System.Collections.Generic.IEnumerator`1", 
            "System.Collections.IEnumerable", 
            "System.Collections.Generic.IEnumerable`1" 
         };

        public ExitMethodRefactoring()
            : base() {
        }

        /// <summary>
        /// Starts from "result", applies the user's local-name formatting, and then, when a member
        /// is active, replaces it with a name not already used in that member's scope.
        /// </summary>
        private void GetDeclarationName() {
            string resultName = "result";
            resultName = CodeRush.Strings.Get("FormatLocalName", resultName);
            if (_ActiveMember != null)
                resultName = NameCollision.GetUniqueNameInsideScope(_ActiveMember, resultName);
            _ResultName = resultName;
        }

        /// <summary>
        /// Getters and normal non-void methods need a result variable; setters never do.
        /// </summary>
        private bool GetReturnDeclarationNecessity() {
            if (_PropertyAccessor != null && _PropertyAccessor is Get)
                return true;
            if (FunctionReeturnsValue() == false)
                return false;

            // Only reached when FunctionReeturnsValue is true, which requires _ActiveMember to be
            // a value-returning Method.
            if (_PropertyAccessor != null && _PropertyAccessor is Set)
                return false;

            return true;
        }

        /// <summary>
        /// Types the variable with the active member's type and initializes it with the default
        /// initializer for that type, so the guard's return of the result has a value.
        /// </summary>
        private InitializedVariable GetDeclarationStatement() {
            InitializedVariable result = new InitializedVariable();
            TypeReferenceExpression reference = InfoUtils.GetTypeReference(_ActiveMember);
            result.Name = _ResultName;
            result.MemberTypeReference = reference;
            result.Expression= DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(reference);
            return result;
        }

        private string GetDeclarationExpansion() {
            // Out-parameter initializations come first and are kept even when no result variable
            // is needed.
            string result = GetOutInitializationExpansion();
            if (GetReturnDeclarationNecessity() == false)
                return result;
            var element = GetDeclarationStatement();
            if (element != null)
                result += CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(element));
            return result;
        }

        private ArrayList ParametersToExpressions() {
           ArrayList result = new ArrayList();
            // When an accessor is active its parameters are checked instead of the member's.
            IHasParameters parameters = _ActiveMember;
            if (_PropertyAccessor!=null)
                parameters = _PropertyAccessor;

            // Only parameters the helper selects for exit checks are considered; a null or empty
            // list gives an empty result rather than null.
            ArrayList allParameters = InfoUtils.GetReferenceTypeParameters(parameters, CheckType.Exit);
            if (allParameters == null || allParameters.Count==0)  
                return result;

            for (int i = 0; i < allParameters.Count; i++) {
                // Elements that are not Param are skipped, as are parameters for which no check is
                // built.
                Param paramElement = allParameters[i] as Param;
                if (paramElement != null) {
                    bool needDeclareSystemNamespace;
                    bool isParamsParameter;
                    // A local shadows the field here, so the field is written with "this." and
                    // keeps an OR of the flags of all conditions added.
                    Expression condition = GetCheckForParameter(paramElement, out isParamsParameter, out needDeclareSystemNamespace);
                    if (condition != null) {
                        this.needDeclareSystemNamespace |= needDeclareSystemNamespace;
                        result.Add(condition);
                    }
                }
            }


            return result;
        }

        private Expression GetLogicalExpression() {
            ArrayList conditions = null;
            // When the reference under the caret has a declaration, conditions come from it
            // instead of from the parameters.
            if (ActiveReferenceDeclaration!=null) {
                conditions = GetExpressionsForActiveDeclaration(ActiveReferenceDeclaration, this);
            } else {
                conditions = ParametersToExpressions();
            }
            if (conditions == null || conditions.Count == 0)
                return null;

            // If the first entry is not an Expression, the whole guard is dropped.
            Expression result = conditions[0] as Expression;
            if (result == null)
                return null;

            // Builds a left-nested chain: for checks a, b and c the loop yields (a || b) || c, so
            // the guard fires when any check holds and stops evaluating at the first true one.
            for (int i = 1; i < conditions.Count; i++) {
                Expression right = conditions[i] as Expression;
                if (result != null)
                    result = new LogicalOperation(result, LogicalOperator.ShortCircuitOr, right);
            }
           
            return result;
        }

        private string GetConditionExpansion() {
            Expression condition = GetLogicalExpression();
            if (condition == null)
                return string.Empty;

            // The return statement becomes the if body; GetReturnStatement gives null only when
            // neither a member nor an accessor is set, which leaves the if empty.
            If ifStatement =_Builder.BuildIf(condition);
            LanguageElement ret = GetReturnStatement();
            if (ret != null)
              ifStatement.AddNode(ret);

            return CodeRush.Language.GenerateElement(ifStatement);
        }

        public bool ElementHasFlowBreak(LanguageElement element) {
            if (element == null)
                return false;
            // True when Detect's result for the element's child nodes equals the default
            // FlowBreakAnalysisResult; a null element gives false.
            return DevExpress.CodeRush.StructuralParser.CodeAnalysis.FlowBreakAnalysis.Detect(element.Nodes) == default(DevExpress.CodeRush.StructuralParser.CodeAnalysis.FlowBreakAnalysisResult);
        }

        /// <summary>
        /// A trailing return is added only for value-returning functions whose body does not
        /// already end the flow as judged by ElementHasFlowBreak, so no second return follows a
        /// body that already ends.
        /// </summary>
        private bool NeedAddReturnStatement() {
            if (_PropertyAccessor != null && _PropertyAccessor is Set)
                return false;

            if (FunctionReeturnsValue() == false)
                return false;

            // An active accessor is analysed instead of the whole member.
            LanguageElement ie = _ActiveMember;
            if (_PropertyAccessor != null)
                ie = _PropertyAccessor;
            if (ElementHasFlowBreak(ie))
                return false;


            return true;
        }

        private bool IsVoidMethod(Method method) {
            TypeReferenceExpression reference = method.MemberTypeReference;
            if (reference == null)
                return false;

            // An unresolved return type counts as non-void, so the function is treated as
            // returning a value.
            ITypeElement returnType = reference.Resolve(new SourceTreeResolver()) as ITypeElement;
            if (returnType == null)
                return false;

            // Only System.Void from a referenced assembly counts; a source type with that full
            // name does not.
            if (returnType.InReferencedAssembly && returnType.FullName == "System.Void")
                return true;
            return false;
        }
        private bool FunctionReeturnsValue() {
            var method = _ActiveMember as Method;
            if (method == null)
                return false;
            // Only Function methods can return a value here; other method types, and any member
            // that is not a Method, give false.
            if (method.MethodType == MethodTypeEnum.Function) {
                if (IsVoidMethod(method))
                    return false;
                else
                    return true;
            }
            return false;
        }

        private bool IsIteratorReturnType(ITypeElement type) {
            if (type == null)
                return false;
            foreach (string rt in _IteratorReturnTypes) {
                // string.Compare is case-sensitive and culture-aware; 0 means the names match.
                if (string.Compare(rt, type.FullName) == 0)
                    return true;
            }

            return false;
        }
        private bool ShouldUseYieldBreak() {
            TypeReferenceExpression reference = null;
            if (_ActiveMember!=null)
                reference = _ActiveMember.MemberTypeReference;
            if (reference == null)
                return false;
            // Yield statements anywhere beneath the member are collected.
            IElementCollection yields = ElementCollector.CollectAllChildren(_ActiveMember, new ElementTypeFilter(LanguageElementType.Yield));
            bool hasYield = yields != null && yields.Count > 0;
            ITypeElement returnType = reference.Resolve(new SourceTreeResolver()) as ITypeElement;
            // True only when the declared type is one of the iterator interfaces and the member
            // contains no yield statement yet.
            return (hasYield == false) && IsIteratorReturnType(returnType);
        }

        /// <summary>
        /// A getter returns the result variable, which the declaration step declares for getters
        /// even though FunctionReeturnsValue is false for accessors.
        /// </summary>
        private bool ReturnHasExpression() {
            if (_ResultName == null || _ResultName.Length == 0)
                return false;
            if (_PropertyAccessor!=null && _PropertyAccessor is Get)
                return true;
            else if (FunctionReeturnsValue())
                return true;
            return false;
        }
        
        private LanguageElement GetReturnStatement() {
            if (_ActiveMember == null && _PropertyAccessor == null)
                return null;
            
            // yield break takes priority, since in that mode InitializeExpansions declares no
            // result variable to return.
            if (ShouldUseYieldBreak()) {
                return new YieldBreak();
            }
            if (ReturnHasExpression())
                return _Builder.BuildReturn(_ResultName);
            else
                return _Builder.BuildReturn();
        }

        private string GetReturnExpansion() {
            if (NeedAddReturnStatement() == false)
                return string.Empty;

            LanguageElement rs = GetReturnStatement();
            if (rs == null)
                return string.Empty;

            return CodeRush.Language.GenerateElement(rs);
        }

        /// <summary>
        /// Scans references to the parameter inside its parent member and keeps the last one, in
        /// search order, that is the left side of an assignment. If any such assignment is not a
        /// direct child of the member, for example one inside an if block, the method gives null
        /// and the insertion point is not moved.
        /// </summary>
        private Assignment GetLastRootAssignment(Param param) {
            if (param == null)
                return null;
            LanguageElement method = param.Parent;
            if (method == null)
                return null;
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElementCollection coll = searcher.FindReferences(method, param);
            if (coll == null)
                return null;
            Assignment result = null;
            for (int i = 0, count = coll.Count; i < count; ++i) {
                LanguageElement reference = coll[i];
                if (reference != null) {
                    Assignment assignment = reference.Parent as Assignment;
                    if (assignment != null && assignment.LeftSide == reference) {
                        if (assignment.Parent != method)
                            return null;
                        result = assignment;
                    }
                }
            }
            return result;
        }

        private Assignment GetLastRootOutParamAssignment(NodeList parameters) {
            if (parameters == null)
                return null;
            Assignment result = null;
            // i holds the parameter count and j walks the parameters.
            for (int i = parameters.Count, j = 0; j < i; j++) {
                Param param = parameters[j] as Param;
                if (param != null && param.IsOutParam) {
                    Assignment assignment = GetLastRootAssignment(param);
                    if (assignment != null) {
                        if (result == null || assignment.Range.End > result.Range.End)
                            result = assignment;
                    }
                }
            }
            return result;
        }

        private void CorrectInsertPositionIfNeeded(ref SourcePoint pos) {
            MemberWithParameters member = _ActiveMember;
            if (member == null)
                return;
            // A reference under the caret uses the base class's own correction and skips the
            // out-parameter logic.
            if (ActiveReference != null) {
                CorrectReferenceInsertPositionIfNeeded(ref pos);
                return;
            }
            Assignment lastAssignment = GetLastRootOutParamAssignment(member.Parameters);
            if (lastAssignment == null || lastAssignment.Parent != member)
                return;
            // The guard goes right after the last top-level out assignment, so out values are set
            // before the guard can return; this can move pos either before or after the caret.
            pos = lastAssignment.Range.End;                      
        }

        private SourcePoint GetMethodCodeEndSourcePoint() {
            SourcePoint result = SourcePoint.Empty;
            switch (CodeRush.Language.Active) {
                // Visual Basic: column 1 of the member's last line, so the text lands before that
                // line.
                case "Basic":
                    if (_PropertyAccessor != null)
                        return new SourcePoint(_PropertyAccessor.EndLine, 1);
                    else
                        return new SourcePoint(_ActiveMember.EndLine, 1);
                // C# and C++: the start of the closing brace, so the return sits inside the block.
                case "CSharp":
                case "C/C++":
                    if (_PropertyAccessor != null)
                        return new SourcePoint(_PropertyAccessor.BlockEnd.Start.Line, _PropertyAccessor.BlockEnd.Start.Offset);
                    else
                        return new SourcePoint(_ActiveMember.BlockEnd.Start.Line, _ActiveMember.BlockEnd.Start.Offset);
                // Other languages get SourcePoint.Empty, and GetChanges raises the position to at
                // least startPos.
                default:
                    break;
            }
            return result;
        }
        private bool NeedToInsertExpansions() {
            return !CodeRush.StrUtil.IsNullOrEmpty(_DeclarationExpansion) || !CodeRush.StrUtil.IsNullOrEmpty(_ConditionExpansion) || !CodeRush.StrUtil.IsNullOrEmpty(_ReturnExpansion);
        }
        private void InitializeExpansions() {
            // The name must be set first, because the guard's return statement built next refers
            // to _ResultName.
            GetDeclarationName();
            // Reset so that pieces from an earlier call are not inserted when this call finds no
            // condition.
            _DeclarationExpansion = null;
            _ReturnExpansion = null;
            _ConditionExpansion = GetConditionExpansion();
            // Without a guard condition nothing else is generated.
            if (CodeRush.StrUtil.IsNullOrEmpty(_ConditionExpansion))
                return;
            bool shouldUseYieldBreak = ShouldUseYieldBreak();
            // In yield break mode neither a result variable nor a trailing return is generated.
            _DeclarationExpansion = shouldUseYieldBreak == false ? GetDeclarationExpansion() : null;
            _ReturnExpansion = shouldUseYieldBreak==false?GetReturnExpansion():null;
        }

        protected override void ExecuteBeforeChanges(RefactoringContext context) {
        }
        protected override void ExecutePostChanges(RefactoringContext context) {
            // Reparsing makes the inserted declaration visible in the tree before it is looked up.
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement active = CodeRush.Source.Active;
            if (active == null)
                return;
            LanguageElement me = InfoUtils.GetActiveMethodOrPropertyAccessor(active);
            if (me == null)
                return;
            // If no variable with the result name exists, for example because no declaration was
            // needed, the caret stays where it is.
            Variable _result = me.FindChildByName(_ResultName) as Variable;
            if (_result == null) return;

            context.Caret.MoveTo(_result.NameRange.Start);
        }

        protected override FileChangeCollection GetChanges(out List<String> namespaceReferences) {
            needDeclareSystemNamespace = false;
            InitializeExpansions();
            // namespaceReferences is null unless System is needed, and it is set before the early
            // return so the out value is always assigned.
            namespaceReferences = needDeclareSystemNamespace? new List<string>(new string[] { "System" }):null;
            if (NeedToInsertExpansions()==false)
                return null;
            SourcePoint startPos = _ActiveView.Caret.SourcePoint;
            CorrectInsertPositionIfNeeded(ref startPos);
            string path = _ActiveDocument.FullName;
            FileChangeCollection result = new FileChangeCollection();
            FileChange change = null;
            if (!string.IsNullOrEmpty(_DeclarationExpansion)) {
                // Declaration and guard form one insertion, declaration first, so the result
                // variable exists before the guard that returns it.
                change = new FileChange(path, new SourceRange(startPos, startPos), _DeclarationExpansion+ _ConditionExpansion);
                result.Add(change);
            } else if (!string.IsNullOrEmpty(_ConditionExpansion)) {
                change = new FileChange(path, new SourceRange(startPos, startPos), _ConditionExpansion);
                result.Add(change);
            }
            if (!string.IsNullOrEmpty(_ReturnExpansion)) {
                SourcePoint endPos = GetMethodCodeEndSourcePoint();
                // The trailing return never goes before the guard's insertion point.
                if (startPos > endPos)
                    endPos = startPos;
                change = new FileChange(path, new SourceRange(endPos, endPos), _ReturnExpansion);
                result.Add(change);
            }
            return result;
        }

        protected override bool IsAvailable(RefactoringContext context) {
            // Reference state from an earlier availability check is cleared, so an old reference
            // cannot steer GetLogicalExpression or the insertion position.
            ActiveReference=null;
            ActiveReferenceDeclaration=null;
            // The ref-parameter case is tried first and leaves ActiveReference null.
            if (AvailabilityHelper.IsAvailableForRefParameters(context, CheckType.Exit))
                return true;
            if (AvailabilityHelper.IsAvailableForReference(context,this,CheckType.Exit)) {
                // The element under the caret is kept for CorrectInsertPositionIfNeeded.
                ActiveReference = context.CodeActive;
                return true;
            }
          
            return false;
        }

        public override string Name {
            get { return DevExpress.Refactor.Core.UI.ExitMethodContract.Name; }
        }

        public override string Caption {
            get { return DevExpress.Refactor.Core.UI.ExitMethodContract.Name; }
        }

        public override string Description {
            get { return DevExpress.Refactor.Core.UI.ExitMethodContract.Description; }
        }
    }
}
