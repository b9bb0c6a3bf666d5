/*
 * ExtractMethodInfo holds the state of one extract-method operation: the generated method and
 * prototype, the calling-side elements and text, invoke arguments, parameter names, return
 * parameter and flag, target element and selection. Callers fill it through its properties and the
 * collections the constructor creates. GetCallingSideString and BuildExtractedMethodExpansion turn
 * that state into code text, and CountOutParameters feeds the preview legend in ExtractionPreview.
 * In JavaScript, an extraction from an anonymous function that sits in an assignment or member
 * initializer is emitted as that same construct, bound to the new method's name, instead of as a
 * plain method.
 */
using System.Collections.Specialized;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions {
    public class ExtractMethodInfo {
        Method _ExtractedMethod;
        MethodPrototype _ExtractedMethodPrototype;
        Param _ReturnParameter;
        Param _ReturnFlag;
        Expression _Expression;
        /// <summary>
        /// Calling-side elements; if any is a MethodCall, the first one overrides the builder text
        /// in GetCallingSideString.
        /// </summary>
        LanguageElementCollection _CallingSide;
        ExpressionCollection _Arguments;
        Variable _ReturnedValue;
        Variable _ReturnFlagVariable;
        /// <summary>
        /// Created once in the constructor and exposed without a setter, so callers append to this
        /// same builder.
        /// </summary>
        StringBuilder _CallingSideBuilder;
        LanguageElement _InvokeExpressionElement;
        string _ExtractedCodeBody;
        bool _IsExpressionExtract;
        ExtractMethodOptions _Options;
        LanguageElement _Target;
        SourceRange _SelectionRange;
        /// <summary>
        /// Parameter names that the preview pairs by index with ExtractedMethod.Parameters, so both
        /// lists must stay in the same order.
        /// </summary>
        StringCollection _Parameters;
        string _BlockStartTag;
        string _BlockEndTag;
        bool _InvokeNeedsXmlEmbeding;
        bool _TryReplaceAll;
        /// <summary>
        /// Creates every collection so its getter is non-null from the start; the CallingSide and
        /// InvokeArguments setters can still replace them with null.
        /// </summary>
        public ExtractMethodInfo() {
            _CallingSide = new LanguageElementCollection();
            _CallingSideBuilder = new StringBuilder();
            _Arguments = new ExpressionCollection();
            _Parameters = new StringCollection();
        }
        /// <summary>
        /// Starts from the builder text. The first MethodCall found in CallingSide replaces it with
        /// generated code minus its final line terminator, and later elements are ignored. For
        /// example, a declaration followed by a call yields just the call text. With no MethodCall,
        /// or a null CallingSide, the builder text is returned unchanged.
        /// </summary>
        public string GetCallingSideString() {
            string result = CallingSideBuilder.ToString();
            LanguageElementCollection callingSide = CallingSide;
            if(callingSide != null) {
                foreach(LanguageElement element in callingSide) {
                    if(element is MethodCall) {
                        result = CodeRush.Language.GenerateElement(element);
                        result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Counts only entries that are Param with IsOutParam set and skips anything else; returns
        /// 0 when no method has been extracted yet.
        /// </summary>
        public int CountOutParameters() {
            if(_ExtractedMethod == null)
                return 0;
            int result = 0;
            LanguageElementCollection parameters = _ExtractedMethod.Parameters;
            for(int i = 0, count = parameters.Count; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param != null && param.IsOutParam)
                    result++;
            }
            return result;
        }
        /// <summary>
        /// Element kinds that can own an anonymous method: a method, property, event, any
        /// statement, or a member initializer.
        /// </summary>
        static bool ElementIsValidAnonumousMethodTarget(LanguageElement element) {
            return (element is IMethodElement) || (element is IPropertyElement) ||
                    (element is IEventElement) || (element is IStatement) || (element is IMemberInitializerExpression);
        }
        /// <summary>
        /// Tests the element itself before its ancestors and returns the nearest match, or null
        /// when the walk passes the root.
        /// </summary>
        public static LanguageElement GetExtractionTargetForAnonymousMethod(LanguageElement element) {
            while(element != null) {
                if(ElementIsValidAnonumousMethodTarget(element))
                    break;
                element = element.Parent;
            }
            return element;
        }
        /// <summary>
        /// Builds an anonymous method from clones of the method's parameters and child nodes, in
        /// their original order; child nodes that are not a LanguageElement are skipped.
        /// </summary>
        AnonymousMethodExpression ToAnonymousMethod(Method method) {
            if(method == null)
                return null;
            AnonymousMethodExpression anonymousMethod = new AnonymousMethodExpression();
            for(int i = 0; i < method.ParameterCount; i++) {
                Param param = method.Parameters[i].Clone() as Param;
                anonymousMethod.AddParameter(param);
            }
            for(int i = 0; i < method.NodeCount; i++) {
                LanguageElement node = method.Nodes[i] as LanguageElement;
                if(node == null)
                    continue;
                anonymousMethod.AddNode(node.Clone() as LanguageElement);
            }
            return anonymousMethod;
        }
        /// <summary>
        /// Returns empty text when no method exists. Otherwise it returns the plain generated
        /// method, except when all of these hold: the language is JavaScript, the target is an
        /// anonymous method, and its nearest owner is an Assignment or MemberInitializerExpression.
        /// In that case the owner is rebuilt with the method's name and a new anonymous method.
        /// </summary>
        public string BuildExtractedMethodExpansion() {
            if(this.ExtractedMethod == null)
                return string.Empty;
            string result = CodeRush.Language.GenerateElement(this.ExtractedMethod);
            if(!CodeRush.Language.IsJavaScript || !(_Target is AnonymousMethodExpression))
                return result;
            LanguageElement element = GetExtractionTargetForAnonymousMethod(_Target);
            if(element == null || !(element is Assignment || element is MemberInitializerExpression))
                return result;
            AnonymousMethodExpression anonymousMethod = ToAnonymousMethod(this.ExtractedMethod);
            LanguageElement parent = null;
            if(element is Assignment) {
                Assignment assignment = (Assignment)element;
                Assignment newAssignment = new Assignment();
                ElementReferenceExpression newLeftSide = null;
                // Keeps the qualifier of a qualified left side and swaps only the name. For
                // example, a left side "obj.handler" with the method named "Foo" becomes
                // "obj.Foo".
                if(assignment.LeftSide is QualifiedElementReference) {
                    QualifiedElementReference leftSide = (QualifiedElementReference)assignment.LeftSide;
                    if(leftSide.Qualifier != null)
                        newLeftSide = new QualifiedElementReference(leftSide.Qualifier.Clone() as Expression, this.ExtractedMethod.Name, SourceRange.Empty);
                }
                // Unqualified left sides, and qualified ones without a qualifier, become a bare
                // reference to the method name.
                if(newLeftSide == null)
                    newLeftSide = new ElementReferenceExpression(this.ExtractedMethod.Name);
                newAssignment.LeftSide = newLeftSide;
                newAssignment.Expression = anonymousMethod;
                parent = newAssignment;
            } else if(element is MemberInitializerExpression)
                parent = new MemberInitializerExpression(this.ExtractedMethod.Name, anonymousMethod);
            // parent is non-null here because the earlier check admits only these two owner types.
            return CodeRush.Language.GenerateElement(parent);
        }
        /// <summary>
        /// This and the similar setters skip assignment when the same reference is passed, and have
        /// no other side effect.
        /// </summary>
        public Method ExtractedMethod {
            get { return _ExtractedMethod; }
            set {
                if(_ExtractedMethod == value)
                    return;
                _ExtractedMethod = value;
            }
        }
        public LanguageElementCollection CallingSide {
            get { return _CallingSide; }
            set {
                if(_CallingSide == value)
                    return;
                _CallingSide = value;
            }
        }
        public StringBuilder CallingSideBuilder {
            get { return _CallingSideBuilder; }
        }
        public Param ReturnParameter {
            get { return _ReturnParameter; }
            set {
                if(_ReturnParameter == value)
                    return;
                _ReturnParameter = value;
            }
        }        
        /// <summary>
        /// True exactly when a ReturnFlag parameter has been set.
        /// </summary>
        public bool HasReturnFlag {
            get { return _ReturnFlag != null; }
        }
        public Param ReturnFlag {
            get { return _ReturnFlag; }
            set {
                if(_ReturnFlag == value)
                    return;
                _ReturnFlag = value;
            }
        }
        public Variable ReturnedValue {
            get { return _ReturnedValue; }
            set {
                if(_ReturnedValue == value)
                    return;
                _ReturnedValue = value;
            }
        }
        public ExpressionCollection InvokeArguments {
            get { return _Arguments; }
            set { _Arguments = value; }
        }
        public string ExtractedCodeBody {
            get { return _ExtractedCodeBody; }
            set { _ExtractedCodeBody = value; }
        }
        public Variable ReturnFlagVariable {
            get { return _ReturnFlagVariable; }
            set { _ReturnFlagVariable = value; }
        }
        public ExtractMethodOptions Options {
            get { return _Options; }
            set { _Options = value; }
        }
        public bool IsExpressionExtract {
            get { return _IsExpressionExtract; }
            set { _IsExpressionExtract = value; }
        }
        public LanguageElement Target {
            get { return _Target; }
            set {
                if(_Target == value)
                    return;
                _Target = value;
            }
        }
        public SourceRange SelectionRange {
            get { return _SelectionRange; }
            set {
                if(_SelectionRange == value)
                    return;
                _SelectionRange = value;
            }
        }
        /// <summary>
        /// No setter; callers fill the collection the constructor created.
        /// </summary>
        public StringCollection Parameters {
            get { return _Parameters; }
        }
        public MethodPrototype ExtractedMethodPrototype {
            get { return _ExtractedMethodPrototype; }
            set { _ExtractedMethodPrototype = value; }
        }
        public Expression Expression {
            get { return _Expression; }
            set { _Expression = value; }
        }
        public string BlockStartTag {
            get { return _BlockStartTag; }
            set { _BlockStartTag = value; }
        }
        public string BlockEndTag {
            get { return _BlockEndTag; }
            set { _BlockEndTag = value; }
        }
        public LanguageElement InvokeExpressionElement {
            get { return _InvokeExpressionElement; }
            set { _InvokeExpressionElement = value; }
        }
        public bool InvokeNeedsXmlEmbedding {
            get { return _InvokeNeedsXmlEmbeding; }
            set { _InvokeNeedsXmlEmbeding = value; }
        }
        public bool TryReplaceAll {
            get { return _TryReplaceAll; }
            set { _TryReplaceAll = value; }
        }
    }
}
