/*
 * Rewrites one method-call argument into a comma-separated list of member accesses on it, one per
 * converted parameter, and finds source points where new statements can be placed.
 * ConvertToParametersTransformer reads the argument from a MethodCallRange. When the argument is
 * neither a primitive nor a reference, it first declares a generated local variable for it, adds
 * that declaration's text to the range's BaseExpressions, and then replaces the argument text.
 * DeclarationHelper walks a LanguageElement's parents to locate the statement or top-level element
 * to insert before. LanguageElementComparer orders elements by range start.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class ConvertToParametersTransformer {
        const string STR_VarName = "var";
        /// <summary>
        /// Static, so one counter is shared by every transformer. It starts at -1 so the first
        /// increment yields 0, and it is reset to 0 whenever the call range starts in a new method.
        /// </summary>
        static int _VariablesCounter = -1;

        MethodCallRange _MethodCallRange;
        /// <summary>
        /// Positional arguments get an empty name, which makes GetArgumentFromParameter emit the
        /// bare expression with no name prefix.
        /// </summary>
        string GetParamName(string name, bool isNamed) {
            if (!isNamed)
                return string.Empty;
            return name;
        }
        /// <summary>
        /// Builds the member access through the active language's element builder, so the generated
        /// text follows that language's syntax. The pointer member-access operator is used when the
        /// qualifier is a pointer.
        /// </summary>
        string GetParamExpression(string qualifier, string memberName, bool isPointer) {
            MemberAccesOperatorType operatorType = MemberAccesOperatorType.Default;
            if (isPointer)
                operatorType = MemberAccesOperatorType.Pointer;
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            eb.AddMemberAccessReference(null, qualifier, memberName, operatorType);
            return eb.GenerateCode();
        }
        /// <summary>
        /// Only expressions other than primitives and references are hoisted into a variable, so an
        /// expression such as a call or object creation is evaluated once rather than once per
        /// generated member access. Null needs no variable.
        /// </summary>
        bool CalculationNecessity(Expression expression) {
            if (expression == null)
                return false;
            return !(expression is PrimitiveExpression) && !(expression is ReferenceExpressionBase);
        }
        /// <summary>
        /// Produces "var" plus the counter, e.g. "var0" at the start of a new method, or "var3"
        /// when the counter was 2. It is then made unique within the active member when that member
        /// is a LanguageElement.
        /// </summary>
        string GetNewVariableName() {
            if(_MethodCallRange.StartsInNewMethod)
                _VariablesCounter = 0;
            else
                _VariablesCounter++;
            string varName = String.Format("{0}{1}", STR_VarName, _VariablesCounter);
            LanguageElement element = CodeRush.Source.ActiveMember as LanguageElement;
            if (element == null)
                return varName;
            return NameCollision.GetUniqueNameInsideScope(CodeRush.Source.ActiveMember, varName);
        }
        /// <summary>
        /// Returns a new TypeReferenceExpression built from the given one and marked as a pointer.
        /// IsManaged is true unless the project uses native compile options.
        /// </summary>
        TypeReferenceExpression TransformToPointer(TypeReferenceExpression typeRef, bool projectIsNative) {
            typeRef = new TypeReferenceExpression(typeRef);
            typeRef.TypeReferenceType = TypeReferenceType.Pointer;
            typeRef.IsManaged = !projectIsNative;
            return typeRef;
        }
        bool IsPointer(TypeReferenceExpression typeRef) {
            return typeRef != null && typeRef.TypeReferenceType == TypeReferenceType.Pointer;
        }
        /// <summary>
        /// Generates "Type varN = expression" with the namespace stripped from the type and adds
        /// that text to BaseExpressions. Through the ref parameters, the argument expression
        /// becomes the new variable's name, and hasPointerType may be set so later member accesses
        /// use the pointer operator.
        /// </summary>
        void DeclareNewVariable(ArgumentRange arg, ref string expression, ref bool hasPointerType) {
            string newVarName = CodeRush.StrUtil.AddNameTagsToText(GetNewVariableName());
            string argType = CodeRush.Source.StripNamespace(arg.Type);
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            var newVariable = eb.AddInitializedVariable(null, argType, newVarName, expression);
            if (arg.TypeReference != null) {
                TypeReferenceExpression typeRef = arg.TypeReference;
                // In C++ an object-creation argument that is not already a pointer gets a pointer
                // variable type, and the flag is raised so the transformation happens at most
                // once.
                if ((arg.Expression is ObjectCreationExpression) && !hasPointerType && CodeRush.Language.IsCPlusPlus) {
                    typeRef = TransformToPointer(typeRef, _MethodCallRange.HasNativeCompileOptions);
                    hasPointerType = true;
                }
                newVariable.MemberTypeReference = typeRef;
            }
            string strVarDeclaration = eb.GenerateCode();
            expression = newVarName;
            _MethodCallRange.AddExpressionToCollection(_MethodCallRange.BaseExpressions, strVarDeclaration);
        }
        /// <summary>
        /// An empty expression yields null, which MakeTransformation turns into an empty item. A
        /// non-empty name wraps the expression in an initializer with a ":=" token, giving the
        /// named-argument form.
        /// </summary>
        Expression GetArgumentFromParameter(string name, string expr) {
            if (CodeRush.StrUtil.IsNullOrEmpty(expr))
                return null;
            Token token = new Token(0, 0, 0, 0, 0, ":=");
            Expression expression = new SnippetExpression(expr);
            if (!CodeRush.StrUtil.IsNullOrEmpty(name))
                expression = new AttributeVariableInitializer(new SnippetExpression(name), token, expression);
            return expression;
        }
        public ConvertToParametersTransformer(MethodCallRange call) {
            _MethodCallRange = call;
        }
        /// <summary>
        /// Reads the shared counter, which stays -1 until the first variable is generated.
        /// </summary>
        public static int VariablesCounter { get { return _VariablesCounter; } }
        /// <summary>
        /// paramNumber is the parameter's declaration number. convertedParameters[i] is paired with
        /// memberNames[i] up to the shorter count. Example: a positional argument "GetPoint()" with
        /// members X and Y declares "var0 = GetPoint()" and the argument text becomes "var0.X,
        /// var0.Y".
        /// </summary>
        public void MakeTransformation(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames) {
            ArgumentRange arg = _MethodCallRange.GetArgumentByDeclarationNumber(paramNumber);
            if (arg == null || convertedParameters == null || memberNames == null)
                return;
            // With no pairs, nothing changes and no variable is declared.
            int length = Math.Min(convertedParameters.Count, memberNames.Count);
            if (length == 0)
                return;
            string result = string.Empty;
            // Pointer state starts from the argument's own type and may be raised by
            // DeclareNewVariable.
            bool hasPointerType = IsPointer(arg.TypeReference);
            string itemExpression = arg.Text;
            bool needDeclareNewVariable = CalculationNecessity(arg.Expression);
            if (needDeclareNewVariable)
                DeclareNewVariable(arg, ref itemExpression, ref hasPointerType);
            for (int i = 0; i < length; i++) {
                // Entries that are not Param produce no item.
                Param param = convertedParameters[i] as Param;
                if (param != null) {
                    string paramName = GetParamName(param.Name, arg.IsNamedParameter);
                    string paramExpression = GetParamExpression(itemExpression, memberNames[i], hasPointerType);
                    Expression result_expr = GetArgumentFromParameter(paramName, paramExpression);
                    string expressionResult = string.Empty;
                    if (result_expr != null)
                        expressionResult = CodeRush.Language.GenerateElement(result_expr);
                    result += expressionResult;
                    // The separator goes after every index except the last.
                    if (i < length - 1)
                        result += ", ";
                }
            }
            // Overwrites the argument's text in the call range with the generated list.
            arg.Text = result;
        }
    }
    public sealed partial class DeclarationHelper {
        /// <summary>
        /// The private constructor prevents instances; the shown members are all static.
        /// </summary>
        DeclarationHelper() { }

        /// <summary>
        /// Variables are excluded, so a field or local declaration does not count as the enclosing
        /// member and the search continues to the method or property.
        /// </summary>
        static bool ElementIsMember(LanguageElement element) {
            return (element != null) && element is Member && !(element is Variable);
        }
        /// <summary>
        /// Returns the element itself when it is a member, otherwise the nearest ancestor member,
        /// or null when none exists.
        /// </summary>
        static Member GetParentMember(LanguageElement element) {
            if (element == null)
                return null;
            if (ElementIsMember(element))
                return element as Member;
            Member result = null;
            for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent) {
                if (ElementIsMember(parent)) {
                    result = parent as Member;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the first direct child whose range contains the point, or null for an empty
        /// point or no match.
        /// </summary>
        static LanguageElement GetNearestChild(LanguageElement element, SourcePoint point) { 
            if (element == null || point.IsEmpty)
                return null;
            for (int i = 0; i < element.NodeCount; i++) {
                LanguageElement child = element.Nodes[i] as LanguageElement;
                if (child == null)
                    continue;
                if (child.Range.Contains(point))
                    return child;
            }
            return null;
        }
        /// <summary>
        /// Fallback that locates the element at the point in the active file, then its enclosing
        /// member, then the start of that member's direct child containing the point. Any failed
        /// step yields SourcePoint.Empty.
        /// </summary>
        static SourcePoint GetDefaultLocationForNewStatements(SourcePoint point) {
            if (point.IsEmpty)
                return SourcePoint.Empty;
            LanguageElement rootElement = CodeRush.Source.ActiveFileNode as LanguageElement;
            if (rootElement == null)
                return SourcePoint.Empty;
            LanguageElement currentElement = rootElement.GetChildAt(point);
            if (currentElement == null)
                return SourcePoint.Empty;
            Member parentMember = GetParentMember(currentElement);
            if (parentMember == null)
                return SourcePoint.Empty;
            LanguageElement firstStatement = GetNearestChild(parentMember, point);
            if (firstStatement != null)
                return firstStatement.Range.Start;
            else
                return SourcePoint.Empty;
        }

        /// <summary>
        /// Returns the start of the element's first-level parent inside its method or property.
        /// When that parent can't be found, it logs an error and uses the default location.
        /// </summary>
        public static SourcePoint GetPointBeforeTopLevelParent(LanguageElement element) {
            if (element == null)
                return SourcePoint.Empty;
            LanguageElement topParent = element.GetFirstLevelParentInParentMethodOrProperty();
            if (topParent == null) {
                Log.SendError(String.Format("MethodCallsReplacer : can not get first level parent for element {0}, SourceRange: {1}", element, element.Range.ToString()));
                return GetDefaultLocationForNewStatements(element.Range.Start);
            }
            return new SourcePoint(topParent.StartLine, topParent.StartOffset);
        }
        [Obsolete("Use GetPointBeforeParentStatement instead.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static SourcePoint GetPointBeforeParetStatement(LanguageElement element) {
            return GetPointBeforeParentStatement(element);
        }
        /// <summary>
        /// For a multi-variable initialized declaration, the point is taken from its first
        /// variable. A node that completes a previous one moves to that sibling, and a detail node
        /// moves to its parent, so insertion lands before the whole construct. Without a parent
        /// statement it falls back to the top-level parent.
        /// </summary>
        public static SourcePoint GetPointBeforeParentStatement(LanguageElement element) {
            if (element == null)
                return SourcePoint.Empty;
            LanguageElement topParent = element.GetParentStatementOrVariable();
            if (topParent is InitializedVariable)
                topParent = ((InitializedVariable)topParent).FirstVariable;
            if (topParent != null) {
                if (topParent.CompletesPrevious)
                    topParent = topParent.PreviousSibling;
                if (topParent.IsDetailNode)
                    topParent = topParent.Parent;
            } else {
                return GetPointBeforeTopLevelParent(element);
            }
            return new SourcePoint(topParent.StartLine, topParent.StartOffset);
        }
        /// <summary>Whether the element stands in a loop of its method or accessor.</summary>
        static bool ElementInLoopStatement(LanguageElement element) {
            // The walk stops at the first Member, so loops outside the enclosing member don't
            // count. A null element gives false.
            for (LanguageElement parent = element == null ? null : element.Parent; parent != null && !(parent is Member); parent = parent.Parent) {
                if (parent.IsLoop)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Inside a loop, the point is before the member's top-level statement rather than inside
        /// the loop body. Otherwise it is directly before the enclosing statement.
        /// </summary>
        public static SourcePoint GetNewDeclarationPoint(LanguageElement element) {
            if (element == null)
                return SourcePoint.Empty;
            if (ElementInLoopStatement(element))
                return GetPointBeforeTopLevelParent(element);
            return GetPointBeforeParentStatement(element);
        }
    }
    public class LanguageElementComparer : IComparer {
        /// <summary>
        /// When true, elements from source files with different names compare as equal.
        /// </summary>
        bool _ConsiderSourceFiles;
        public LanguageElementComparer()
            : this(true) {
        }
        public LanguageElementComparer(bool considerSourceFiles) {
            _ConsiderSourceFiles = considerSourceFiles;
        }
        #region IComparer Members
        public int Compare(object x, object y) {
            if (x == null && y == null)
                return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            LanguageElement elementX = x as LanguageElement;
            LanguageElement elementY = y as LanguageElement;
            if(_ConsiderSourceFiles) {
                SourceFile fileX = elementX.FileNode;
                SourceFile fileY = elementY.FileNode;
                if (fileX.Name != fileY.Name)
                    return 0;
            }
            SourceRange rangeX = elementX.Range;
            SourceRange rangeY = elementY.Range;

            if (rangeX.Start == rangeY.Start)
                return 0;
            if (rangeX.Start > rangeY.Start)
                return 1;
            if (rangeX.Start < rangeY.Start)
                return -1;
            return 0;
        }

        #endregion
    }
}
