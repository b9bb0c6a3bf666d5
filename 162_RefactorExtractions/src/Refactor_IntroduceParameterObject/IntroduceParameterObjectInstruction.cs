/*
 * Builds the source edits that replace a chosen group of a method's parameters with one parameter
 * object. The object is either a generated "Args" type or an existing Tuple, Point/PointF or
 * Size/SizeF. The constructor runs Initialize once to fix the object's type name, parameter name,
 * nesting and generated type text. After that, the host calls CollectChangesForTarget once per
 * target. For a declaration it rewrites the signature, body references, leading out-parameter
 * assignments, namespace import and type insertion. For a call site it folds the selected
 * arguments into one object-creation argument, with an out local and copy-back assignments when
 * needed. Every edit is a FileChange, and most also register a format range with the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Core;

namespace Refactor_IntroduceParameterObject
{
    internal partial class IntroduceParameterObjectInstruction : DevExpress.CodeRush.Core.Replacement.FormatInstruction
    {
        /// <summary>
        /// Suffix for a generated type name: a method named Draw yields DrawArgs before
        /// GetParameterObjectTypeName resolves name collisions.
        /// </summary>
        private const string STR_Args = "Args";
        /// <summary>
        /// Outside preview, every emitted occurrence of the new parameter's name (in the signature,
        /// body references and out initialization) is wrapped by Utils.GenerateMultiLinkTag under
        /// this same name.
        /// </summary>
        internal const string STR_Parameters = "Parameters";
        /// <summary>
        /// Outside preview, this same name tags every emitted occurrence of the generated type's
        /// name (in the signature, creation expressions and out initialization), but only for the
        /// Simple target; Point, Size and Tuple names stay untagged.
        /// </summary>
        internal const string STR_ParameterType = "ParameterType";

        /// <summary>
        /// Chooses between a generated type (Simple) and the existing Tuple, Point or Size types;
        /// most generation methods branch on it.
        /// </summary>
        private TargetObjectType _TargetObjectType;
        private Method _Method;
        /// <summary>
        /// Positions of the selected parameters in the method's parameter list, compared both with
        /// call-site argument positions and with the parameter indexes reported for each argument.
        /// </summary>
        private int[] _ParamIndexes;
        private string _ObjectParamName;
        private IntroduceParameterObjectOptions _Options;
        /// <summary>
        /// Set in Initialize from Utils.FirstParametersIsOut. When true, each rewritten call site
        /// declares a local, passes it with out, and copies the object's properties back into the
        /// original argument variables afterwards.
        /// </summary>
        private bool _ShouldBeOutParameter;
        private bool _IsExtensionMethod;
        private string _ParameterObjectTypeName;
        /// <summary>
        /// True when the new type must be declared inside the target scope; then insertion happens
        /// at the method and references from other scopes get the scope's name as a prefix.
        /// </summary>
        private bool _IsNestedParamObject;
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Generated source text of the new type, ending with a line terminator; empty unless the
        /// target is Simple, since the other targets reuse existing types.
        /// </summary>
        private string _ParameterObject;
        /// <summary>
        /// File names that already received a namespace import from this instruction, so
        /// DeclareNamespaceReferences adds at most one import per file even when several targets
        /// live in that file.
        /// </summary>
        private Hashtable _FileReferenceTable = new Hashtable();
        private string _ParentNamespaceName = string.Empty;
        /// <summary>
        /// Filled by ObjectBuilder.Build. At call sites only the type parameters mapped to a
        /// negative value are appended to the creation type; in rewritten signatures every key is
        /// appended.
        /// </summary>
        private Dictionary<TypeParameter, int> _TypeParameterCollection;
        private TargetOverloadType _TargetOverloadType;
        /// <summary>
        /// References as handed to the constructor; the MethodReferences property converts them on
        /// first use and caches the result in _MethodReferences.
        /// </summary>
        private IElementCollection _LiteMethodReferences;
        private LanguageElementCollection _MethodReferences;
        private IElementCollection _Declarations;
		/// <summary>
		/// Container that receives the new type, taken from Utils.GetScope over the method and its
		/// declarations; each declaration's own container is compared with it to decide insertion
		/// and name qualification.
		/// </summary>
		private LanguageElement _TargetScope;

        /// <summary>
        /// Non-preview form: delegates with forPreview false, so generated names get multi-link
        /// tags.
        /// </summary>
        public IntroduceParameterObjectInstruction(Method method, int[] paramIndexes, 
            IElementCollection declarations, IElementCollection methodReferences, 
            TargetObjectType targetObjectType, TargetOverloadType targetOverloadType, IntroduceParameterObjectOptions options)
            : this(method, paramIndexes, declarations, methodReferences, targetObjectType, targetOverloadType, options, false)
        {
        }

        /// <summary>
        /// Stores the inputs and derives every shared value in Initialize, so all later
        /// CollectChangesForTarget calls reuse one type name, one parameter name and one generated
        /// type text.
        /// </summary>
        public IntroduceParameterObjectInstruction(Method method, int[] paramIndexes, 
            IElementCollection declarations, IElementCollection methodReferences, 
            TargetObjectType targetObjectType, TargetOverloadType targetOverloadType, IntroduceParameterObjectOptions options, bool forPreview)
            : base(forPreview)
        {
            _Method = method;
            _ParamIndexes = paramIndexes;
            _TargetObjectType = targetObjectType;
            _TargetOverloadType = targetOverloadType;
            _Options = options;
            _LiteMethodReferences = methodReferences;
            _Declarations = declarations;
            Initialize();
        }

        /// <summary>
        /// Order matters: _TargetScope must exist before the nesting test and type generation, and
        /// GenerateParameterObject must run first because it sets _ParameterObjectTypeName, which
        /// GetParameterObjectParamName reads.
        /// </summary>
        private void Initialize()
        {
            LanguageElementCollection parameters = Utils.GetParameters(_Method, _ParamIndexes);
            _ShouldBeOutParameter = Utils.FirstParametersIsOut(parameters);
           	_TargetScope = Utils.GetScope(_Method, _Declarations);
            MemberVisibility parameterObjectVisibility = GetParameterObjectVisibility(_Method);
            // Nested when the option asks for anything but visibility-based nesting, when the
            // method is neither internal nor public (for example private or protected), or when a
            // selected parameter's type is itself nested in the target scope.
            _IsNestedParamObject = _Options.NestParameterObject != NestParameterObject.AccordingVisibility ||
                                    (parameterObjectVisibility != MemberVisibility.Internal && parameterObjectVisibility != MemberVisibility.Public) 
                                    || ParametersHaveNestedTypes(_TargetScope, parameters);
            _ParameterObject = GenerateParameterObject(_Method, _TargetScope,
                                                       parameters, out _ParameterObjectTypeName, out _TypeParameterCollection);
            _ObjectParamName = GetParameterObjectParamName(_Method, parameters, _ParameterObjectTypeName);
            _IsExtensionMethod = _Method.IsExtensionMethod();
        }

        /// <summary>
        /// Returns true when any selected parameter's type resolves to a source-declared nested
        /// type or delegate whose declaration lies inside the scope's range in the same file. A
        /// parameter object outside the scope could not refer to such a type. A null scope gives
        /// false.
        /// </summary>
        private bool ParametersHaveNestedTypes(LanguageElement scope, LanguageElementCollection parameters)
        {
            if (scope == null)
            {
                return false;
            }

            foreach (Param param in parameters)
            {
                TypeReferenceExpression typeReference = param.MemberTypeReference;
                if (typeReference != null)
                {
                    ITypeElement typeElement = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    // Types from referenced assemblies are skipped because they have no source
                    // range to compare with the scope.
                    if (typeElement != null && !typeElement.InReferencedAssembly && typeElement.IsNestedType)
                    {
                        LanguageElement element = typeElement.ToLanguageElement();
                        if ((element is TypeDeclaration || element is DelegateDefinition))
                        {
                            // Ranges are only comparable within one file, so the file names are
                            // checked before the containment test.
                            if (element.FileNode != null && scope.FileNode != null && element.FileNode.Name == scope.FileNode.Name)
                            {
                                if (scope.Range.Contains(element.Range))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Derives the new parameter's name from the type name, or for Point from the common prefix
        /// of the two parameter names. The result is then made unique inside the method. Null
        /// inputs or an empty type name give an empty string.
        /// </summary>
        string GetParameterObjectParamName(Method method, LanguageElementCollection parameters, string parameterObjectName)
        {
            if (method == null || parameters == null || CodeRush.StrUtil.IsNullOrEmpty(parameterObjectName)) return string.Empty;
            string localName = parameterObjectName;
            if (_TargetObjectType == TargetObjectType.Point)
            {
                LanguageElement first = parameters[0];
                LanguageElement second = parameters[1];
                string firstName = first.Name;
                string secondName = second.Name;
                string commonString = string.Empty;
                // Example: parameters startX and startY share "start" (five characters, more than
                // three), so the local name comes from "start". For x and y the shared prefix is
                // empty, so the name comes from "Point".
                for (int i = 0; i < firstName.Length; i++)
                {
                    char current = firstName[i];
                    if (i >= secondName.Length || current != secondName[i]) break;
                    commonString += current;
                }
                if (commonString.Length > 3) localName = commonString;
            }

            // FormatLocalName shapes the base name as a local. If that equals the type name
            // (ignoring case in case-insensitive languages), "1" is appended so parameter and type
            // names differ.
            string tempParamName = CodeRush.Strings.Get("FormatLocalName", localName);
            if (string.Compare(tempParamName, parameterObjectName, !CodeRush.Language.IsCaseSensitive) == 0) tempParamName += "1";
            return NameCollision.GetUniqueNameInsideScope(method, tempParamName);
        }

        /// <summary>
        /// Visibility given to the generated type and used in the nesting test. A null method
        /// counts as Public, and explicit interface members are treated as Public because they
        /// carry no access modifier of their own.
        /// </summary>
        MemberVisibility GetParameterObjectVisibility(Method method)
        {
            if (method == null) return MemberVisibility.Public;
            if (method.IsExplicitInterfaceMember) return MemberVisibility.Public;
            return method.Visibility;
        }

        /// <summary>
        /// Always sets the type name when the method and parameters exist, but builds type text
        /// only for the Simple target. For Simple, ObjectBuilder creates the declaration and
        /// reports its type parameters, and the type gets the method's visibility. It is then
        /// rendered in the active language and given a trailing line terminator.
        /// </summary>
        private string GenerateParameterObject(Method method, LanguageElement targetScope, 
            LanguageElementCollection parameters, out string parameterObjectTypeName,
            out Dictionary<TypeParameter, int> typeParameterCollection)
        {
            parameterObjectTypeName = string.Empty;
            typeParameterCollection = null;
            if (method == null || parameters == null) return string.Empty;
            parameterObjectTypeName = GetParameterObjectTypeName(targetScope, method);
            if (_TargetObjectType != TargetObjectType.Simple) return string.Empty;
            ObjectBuilder builder = new ObjectBuilder(_Options);
            TypeDeclaration newObjectType = builder.Build(_Declarations, method, parameterObjectTypeName, parameters, base.ForPreview, out typeParameterCollection);
            newObjectType.Visibility = GetParameterObjectVisibility(method);
            string objectText = CodeRush.Language.GenerateElement(newObjectType);
            return CodeRush.StrUtil.AddLineTerminatorIfNecessery(objectText);
        }

        /// <summary>
        /// Fixed names for the built-in targets, with the float variants PointF and SizeF chosen by
        /// the WinFloat overload. For Simple, a qualified name such as IShape.Draw is split on the
        /// member access operator, keeping "Draw". That gives "DrawArgs", which is then made unique
        /// in the target scope and, unless the scope is a source file, in its parent namespace too.
        /// </summary>
        private string GetParameterObjectTypeName(LanguageElement targetScope, Method method)
        {
            switch (_TargetObjectType)
            {
                case TargetObjectType.Tuple:
                    return "Tuple";
                case TargetObjectType.Point:
                    if (_TargetOverloadType == TargetOverloadType.WinFloat) return "PointF";
                    return "Point";
                case TargetObjectType.Size:
                    if (_TargetOverloadType == TargetOverloadType.WinFloat) return "SizeF";
                    return "Size";
                case TargetObjectType.Simple:
                    string methodName = method.Name;
                    if (CodeRush.StrUtil.IsNullOrEmpty(methodName)) return string.Empty;
                    if (CodeRush.Language.IsQualifiedName(methodName))
                    {
                        string operatorName = CodeRush.Language.ActiveExtension.MemberAccessOperator;
                        string[] items = methodName.Split(new string[] { operatorName }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (items != null && items.Length > 0)
                            methodName = items[items.Length - 1];
                    }
                    methodName = string.Format("{0}{1}", methodName, STR_Args);
                    methodName = NameCollision.GetUniqueNameInsideScope(targetScope, methodName);
                    if (targetScope is ISourceFile) return methodName;
                    return NameCollision.GetUniqueNameInsideScope(targetScope.GetParentNamespace(), methodName);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the replacement for one call site, and also returns the call element so the
        /// caller can add a namespace import in its file. A reference without a file, or an empty
        /// generated text, yields null, so no change is made.
        /// </summary>
        private FileChange GetFileChangeElementForReference(Method method, IElement reference, int[] paramIndexes,out LanguageElement methodCall)
        {
            methodCall = null;
            if (method == null || reference == null) return null;
            if (reference.FirstFile == null) return null;
            SourceRange range;
            string newMethodCallText = GetNewMethodCallCode(method, reference, paramIndexes, _ShouldBeOutParameter, out range, out methodCall);
            if (CodeRush.StrUtil.IsNullOrEmpty(newMethodCallText)) return null;
            string fileName = reference.FirstFile.Name;
            // The replaced range is registered for formatting so the rewritten call is
            // reformatted.
            base.AddFormatRange(fileName, range);
            return new FileChange(fileName, range, newMethodCallText);
        }

        /// <summary>
        /// Starts with the call's own range, which GetNewInlinedMethodCallElement may widen to the
        /// call's parent. The out-local declaration is placed before the generated call and the
        /// copy-back assignments after it. The trailing line terminator is then dropped so the text
        /// fits the replaced range.
        /// </summary>
        private string GetNewMethodCallCode(Method method, IElement reference, int[] paramIndexes, bool shouldBeOutParameter, out SourceRange replaceRange, out LanguageElement methodCall)
        {
            methodCall = null;
            replaceRange = SourceRange.Empty;
            if (method == null || reference == null) return string.Empty;
            methodCall = GetMethodCallFromReference(reference);
            if (methodCall == null) return string.Empty;
            replaceRange = methodCall.Range;
            string prefix;
            string postfix;
            LanguageElement newMethodCall = GetNewInlinedMethodCallElement(method, methodCall, paramIndexes, shouldBeOutParameter, out prefix, out postfix, ref replaceRange);
            string newMethodCallText = prefix + CodeRush.Language.GenerateElement(newMethodCall) + postfix;
            return CodeRush.StrUtil.RemoveLastLineTerminator(newMethodCallText);
        }

        /// <summary>
        /// Rebuilds the call from a copy with its arguments cleared. Each original argument is
        /// either kept, replaced by the parameter-object argument, or dropped when another selected
        /// argument already produced the object. In out mode the prefix receives the local's
        /// declaration and default-value assignments, and the postfix receives assignments copying
        /// each property back to its original variable.
        /// </summary>
        private LanguageElement GetNewInlinedMethodCallElement(Method method, LanguageElement methodCall, int[] paramIndexes, bool shouldBeOutParameter, out string outVarDeclaration, out string postOutParamsReinitialization, ref SourceRange replaceRange)
        {
            outVarDeclaration = string.Empty;
            postOutParamsReinitialization = string.Empty;
            if (method == null || methodCall == null) return null;

            LanguageElementCollection parameters = Utils.GetParameters(method, paramIndexes);
            LanguageElement newMethodCall = BuildNewMethodCall(methodCall);
            ExpressionCollection methodCallArguments = GetMethodCallArguments(methodCall);
            bool parameterArgumentAdded = false;
            LanguageElement rootCall = null;
            LanguageElement newCall = null;
            for (int i = 0; i < methodCallArguments.Count; i++)
            {
                Expression argument = methodCallArguments[i];
                Dictionary<Expression, string> argumentToParamTable;
                Expression newArg = GetObjectCreationCallArgument(method, methodCall, argument, i, paramIndexes, shouldBeOutParameter, ref outVarDeclaration, ref parameterArgumentAdded, out argumentToParamTable);
                if (newArg != null)
                {
                    // A different instance means the argument was replaced by the object creation
                    // or a source reference, not passed through unchanged.
                    if (!ReferenceEquals(argument, newArg) && shouldBeOutParameter)
                    {
                        string outVarName;
                        outVarDeclaration += GetOutParameterVariableCode(parameters, methodCall, newArg, shouldBeOutParameter, out outVarName);
                        // In out mode the callee assigns the object, so the call passes the fresh
                        // local with out instead of the creation expression.
                        newArg = new ArgumentDirectionExpression(ArgumentDirection.Out, new SnippetExpression(outVarName));
                        if (argumentToParamTable != null)
                        {
                            // Example: for Point with arguments px and py, the postfix becomes
                            // assignments px = var.X and py = var.Y, with the property names taken
                            // from PropertyNameFromLocal and the local's actual name.
                            foreach (KeyValuePair<Expression, string> pair in argumentToParamTable)
                            {
                                argument = pair.Key;
                                string propertyAssignerName = GetRealArgumentName(argument);
                                if (!string.IsNullOrEmpty(propertyAssignerName))
                                {
                                    string propertyName = outVarName + CodeRush.Language.TypeAccessOperator + CodeRush.Strings.Get("PropertyNameFromLocal", pair.Value);
                                    Assignment assignment = this.ElementBuilder.BuildAssignment(propertyAssignerName, propertyName);
                                    postOutParamsReinitialization += CodeRush.Language.GenerateElement(assignment);
                                }
                            }
                        }
                        // For a detail-node call, the parent is cloned and the call found in the
                        // clone by name. The replaced range grows to the parent's range, so the
                        // prefix and postfix text surround the whole parent rather than the inner
                        // call.
                        if(methodCall.IsDetailNode && methodCall.Parent != null)
                        {
                            LanguageElement clonedRoot = (methodCall.Parent.Clone() as LanguageElement);
                            LanguageElement clonedCall = clonedRoot.FindChildByName(methodCall.Name, true);
                            if (clonedCall != null)
                            {
                                rootCall = clonedRoot;
                                newCall = clonedCall;
                                replaceRange = methodCall.Parent.Range;
                            }
                        }
                            
                    }
                    AddArgumentToNewMethodCall(newMethodCall, newArg);
                }
            }
            if (rootCall != null)
            {
                LanguageElement.ReplaceChildElement(newCall, newMethodCall);
                return rootCall;
            }
            return newMethodCall;
        }

        /// <summary>
        /// Names the variable behind an argument, looking through a ref or out wrapper, so
        /// copy-back assignments target the variable itself.
        /// </summary>
        private string GetRealArgumentName(Expression arg)
        {
            if(arg == null) return string.Empty;
            ArgumentDirectionExpression argExpression = arg as ArgumentDirectionExpression;
            if(argExpression != null && argExpression.Expression != null)
                return argExpression.Expression.Name;
            return  arg.Name;
        }

        /// <summary>
        /// Adds a copy, so the argument is not shared between the original call tree and the new
        /// call; elements without arguments are left unchanged.
        /// </summary>
        private void AddArgumentToNewMethodCall(LanguageElement newMethodCall, Expression newArgument)
        {
            if (newMethodCall == null || newArgument == null) return;
            if (newMethodCall is IHasArguments)
            {
                Expression newArgClone = newArgument.Clone() as Expression;
                ((IHasArguments)newMethodCall).Arguments.Add(newArgClone);
            }
        }

        /// <summary>
        /// Names the local "var", made unique in the enclosing method, property or event, and
        /// reports that name to the caller. In out mode the local is declared without an
        /// initializer because the callee assigns it. Otherwise it is initialized with a copy of
        /// the creation expression.
        /// </summary>
        private string GetOutParameterVariableCode(LanguageElementCollection parameters, LanguageElement methodCall, Expression newArgument, bool shouldBeOutParameter, out string outVarName)
        {
            LanguageElement parentMethodOrPropertyOrEvent = methodCall.GetParentMethodOrPropertyOrEvent();
            outVarName = NameCollision.GetUniqueNameInsideScope(parentMethodOrPropertyOrEvent, "var");
            LanguageElement varElem = null;
            if (shouldBeOutParameter)
            {
                Variable variable = new Variable();
                variable.Name = outVarName;
                variable.MemberTypeReference = GetParamObjectCreationType(parameters, methodCall);
                varElem = variable;
            }
            else
            {
                InitializedVariable variable = new InitializedVariable();
                variable.Name = outVarName;
                variable.MemberTypeReference = GetParamObjectCreationType(parameters, methodCall);
                variable.Expression = newArgument.Clone() as Expression;
                varElem = variable;
            }
            return CodeRush.Language.GenerateElement(varElem);
        }

        /// <summary>
        /// Copies the whole call, including target, qualifier and type arguments, and clears only
        /// its arguments so they can be re-added in rewritten form.
        /// </summary>
        private LanguageElement BuildNewMethodCall(LanguageElement methodCall)
        {
            LanguageElement newMethodCall = methodCall.Clone() as LanguageElement;
            if (newMethodCall is IHasArguments)
                ((IHasArguments)newMethodCall).Arguments.Clear();
            return newMethodCall;
        }

        /// <summary>
        /// Elements without arguments yield an empty collection, so callers can loop without a type
        /// check.
        /// </summary>
        private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            if (!(methodCall is IHasArguments)) return new ExpressionCollection();
            return ((IHasArguments)methodCall).Arguments;
        }

        /// <summary>
        /// Returns the original argument when its position is not selected, the parameter-object
        /// argument for the first selected position, and null for later selected positions.
        /// parameterArgumentAdded carries that state across the caller's loop.
        /// </summary>
        private Expression GetObjectCreationCallArgument(Method method, LanguageElement methodCall, Expression arg, int i, int[] paramIndexes, bool shouldBeOutParameter, ref string outVarDeclaration, ref bool parameterArgumentAdded, out Dictionary<Expression, string> argumentToParamTable)
        {
            argumentToParamTable = null;
            if (method == null || arg == null) return null;

            foreach (int paramIndex in paramIndexes)
            {
                // Call-site positions of an extension method omit the receiver, so argument i
                // matches parameter i + 1. Example: selected {1, 2}; argument 0 becomes the object
                // and argument 1 is dropped. When Utils.HasParamArray is true, every argument
                // counts as matching.
                if (paramIndex == i + (_IsExtensionMethod ? 1 : 0) || Utils.HasParamArray(method, paramIndexes))
                {
                    if (parameterArgumentAdded) return null;
                    parameterArgumentAdded = true;
                    return GetParamObjectCreationExpression(method, methodCall, paramIndexes, shouldBeOutParameter, ref outVarDeclaration, out argumentToParamTable);
                }
            }
            return arg;
        }

        /// <summary>
        /// True when the call lies inside the method or inside one of the collected declarations in
        /// the same file. In the declaration case, method is replaced by that declaration so its
        /// own parameters drive the rewrite.
        /// </summary>
        private bool IsRecursiveOrBaseCall(ref Method method, LanguageElement reference)
        {
            if (method == null || reference == null) return false;
            if (reference.IsParentedBy(method)) return true;
            if (method.Range.Contains(reference.Range))
            {
                SourceFile refSourceFile = reference.FileNode;
                SourceFile methodFile = method.FileNode;
                if (refSourceFile != null && methodFile != null)
                    return refSourceFile.Name == methodFile.Name;
            }
            if (reference.FileNode == null) return false;
            SourceRange referenceRange = reference.Range;
            string referenceFileName = reference.FileNode.Name;
            foreach (IMethodElement declaration in _Declarations)
            {
                if (declaration.FirstRange.Contains(referenceRange) && string.Compare(declaration.FirstFile.Name, referenceFileName) == 0)
                {
                    Method decl = declaration.ToLanguageElement() as Method;
                    if (decl != null)
                    {
                        method = decl;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each argument whose resolved parameter index is selected to the expression to pass
        /// into the object. Out or ref wrappers are removed, and for Tuple a named-argument
        /// initializer is reduced to its value. In a recursive call, an argument naming a selected
        /// parameter becomes the matching property access on the new parameter, because that
        /// parameter no longer exists.
        /// </summary>
        private Dictionary<int, Expression> GetArgumentsByIndex(Method method, ExpressionCollection arguments, int[] paramIndexes, bool isExtensionMethod, bool isRecursiveCall, bool reorderParameters)
        {
            Dictionary<int, Expression> selectedArgs = new Dictionary<int, Expression>();
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression arg = arguments[i];
                int paramIndex = CascadeReplacementManager.GetParameterIndex(method, arg);
                if (paramIndex >= 0)
                {
                    if (Array.IndexOf(paramIndexes, paramIndex) >= 0 || Utils.HasParamArray(method, paramIndexes))
                    {
                        if (arg is ArgumentDirectionExpression)
                            arg = ((ArgumentDirectionExpression)arg).Expression;

                        if (_TargetObjectType == TargetObjectType.Tuple && arg is AttributeVariableInitializer)
                            arg = ((AttributeVariableInitializer)arg).RightSide;

                        if (isRecursiveCall)
                        {
                            string paramName = arg.Name;
                            int index = -1;
                            for (int j = 0; j < method.ParameterCount; j++)
                            {
                                if (method.Parameters[j].Name != paramName) continue;
                                // index is the parameter's position within paramIndexes, not
                                // within the method. GetNewReferenceText needs that position to
                                // choose X/Y, Width/Height or ItemN.
                                index = Array.IndexOf(paramIndexes, j);
                                break;
                            }
                            if (index >= 0)
                            {
                                arg = new SnippetExpression(GetNewReferenceText(paramName, index, reorderParameters));
                            }
                        }
                        selectedArgs.Add(paramIndex, arg);
                    }
                }
            }
            return selectedArgs;
        }


        /// <summary>
        /// Returns copies of the selected arguments in constructor order. Tuple follows
        /// paramIndexes, because Item1, Item2 and so on are positional. The other targets follow
        /// the dictionary's value enumeration and are reversed when ShouldReorderParameters asks
        /// for it.
        /// </summary>
        public ExpressionCollection GetSelectedArguments(Method method, ExpressionCollection arguments, int[] paramIndexes, bool isExtensionMethod, bool isRecursiveCall, bool reorderParameters)
        {
            ExpressionCollection selectedArgs = new ExpressionCollection();
            if (paramIndexes == null || paramIndexes.Length == 0) return selectedArgs;
            Dictionary<int, Expression> paramIndexToArgs = GetArgumentsByIndex(method, arguments, paramIndexes, isExtensionMethod, isRecursiveCall, reorderParameters);
            if (_TargetObjectType == TargetObjectType.Tuple)
            {
                //for tuples we want to keep parameters order
                for (int i = 0; i < paramIndexes.Length; i++)
                {
                    int paramIndex = paramIndexes[i];
                    Expression argument;
                    if (paramIndexToArgs.TryGetValue(paramIndex, out argument))
                    {
                        argument = argument.Clone() as Expression;
                        selectedArgs.Add(argument);
                    }
                }
            }
            else
            {
                foreach (Expression pair in paramIndexToArgs.Values)
                {
                    Expression arg = pair.Clone() as Expression;
                    if (arg != null) selectedArgs.Add(arg);
                }
                if (reorderParameters)
                    ReverseCollection(selectedArgs);
            }
            return selectedArgs;
        }

        /// <summary>
        /// Swaps items from both ends towards the middle; with three items the first and last swap
        /// and the middle one stays.
        /// </summary>
        private void ReverseCollection(ExpressionCollection collection)
        {
            if (collection == null) return;
            for (int i = 0; i < collection.Count / 2; i++)
            {
                int first = i;
                int second = collection.Count - 1 - i;
                Expression temp = collection[i];
                collection[first] = collection[second];
                collection[second] = temp;
            }
        }

        /// <summary>
        /// Builds the object argument for one call site. A Point whose arguments are p.X and p.Y of
        /// one point passes p itself; otherwise it builds a creation expression from the selected
        /// arguments. It also fills argumentToParamTable, mapping each argument to the property it
        /// feeds, for the caller's copy-back assignments.
        /// </summary>
        private Expression GetParamObjectCreationExpression(Method method, LanguageElement methodCall, int[] paramIndexes, bool shouldBeOutParameter, ref string outVarDeclaration, out Dictionary<Expression, string> argumentToParamTable)
        {
            argumentToParamTable = null;
            if (method == null || methodCall == null) return null;
            bool recursive = IsRecursiveOrBaseCall(ref method, methodCall);

            LanguageElementCollection parameters = Utils.GetParameters(method, paramIndexes);
            bool cplusplus = CodeRush.Language.IsCPlusPlus;
			TypeReferenceExpression typeCreation = GetParamObjectCreationType(parameters, methodCall);
			// C++ needs the managed creation form because the parameter object is a managed type.
			ObjectCreationExpression objectCreate = cplusplus ? new ManagedObjectCreationExpression(typeCreation) : new ObjectCreationExpression(typeCreation);
            ExpressionCollection methodCallArguments = GetMethodCallArguments(methodCall);
            bool reorderParameters = ShouldReorderParameters(parameters);
            ExpressionCollection selectedArgs = GetSelectedArguments(method, methodCallArguments, paramIndexes, _IsExtensionMethod, recursive, reorderParameters);
            //hack: we are trying here not to generate new parameter object but we pass the source reference instead.
            Expression sourceReference;
            if (ArgumentsOfTheSameTargetTypePassed(methodCall, selectedArgs, out sourceReference))
                return sourceReference;

            argumentToParamTable = new Dictionary<Expression, string>();
            bool isPoint = _TargetObjectType == TargetObjectType.Point && parameters.Count == 2;
            bool isSize = _TargetObjectType == TargetObjectType.Size && parameters.Count == 2;

            // The table is filled only when every selected parameter received an argument, pairing
            // them by position; otherwise it stays empty and no copy-back is generated.
            if (selectedArgs != null && selectedArgs.Count == parameters.Count)
            {
                for (int j = 0; j < selectedArgs.Count; j++)
                {
                    Expression first = selectedArgs[j];
                    LanguageElement second = parameters[j];
                    if (!argumentToParamTable.ContainsKey(first))
                    {
                        if (isPoint)
                        {
                            argumentToParamTable.Add(first, j == 0 ? "X" : "Y");
                        }
                        else if (isSize)
                        {
                            argumentToParamTable.Add(first, j == 0 ? "Width" : "Height");
                        }
                        else
                        {
                            argumentToParamTable.Add(first, second.Name);
                        }
                    }
                }
            }
            // In out mode each selected argument that names a variable declared without an
            // initializer gets a default-value assignment in the prefix. The variable is now read
            // as a constructor argument, and an unassigned local may not be read.
            if (shouldBeOutParameter)
            {
                foreach (Expression arg in selectedArgs)
                {
                    ElementReferenceExpression paramReference = arg as ElementReferenceExpression;
                    if (paramReference != null)
                    {
                        Variable variable = LanguageElementRestorer.ConvertToLanguageElement(paramReference.GetDeclaration()) as Variable;
                        if (variable != null && variable.MemberTypeReference != null && (!(variable is InitializedVariable)))
                        {
                            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
                            object defaultValue = DefaultValueGenerator.GetDefaultInitializerForType(variable.MemberTypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement);
                            Assignment assignment = builder.BuildAssignment(paramReference.Name, defaultValue);
                            outVarDeclaration += CodeRush.Language.GenerateElement(assignment);
                        }
                    }
                }
            }
            objectCreate.Arguments = selectedArgs;
            return objectCreate;
        }

        /// <summary>
        /// Only the Point target can reuse an existing value: exactly two arguments named X and Y
        /// that pass IsAppropriateReferenceType. Every other case returns false, so the caller
        /// builds a new object.
        /// </summary>
        private bool ArgumentsOfTheSameTargetTypePassed(LanguageElement scope, ExpressionCollection selectedArgs, out Expression sourceArgumentsReference)
        {
            sourceArgumentsReference = null;
            if (_TargetObjectType == TargetObjectType.Point)
            {
                if (selectedArgs.Count == 2 && selectedArgs[0].Name == "X" && selectedArgs[1].Name == "Y")
                {
                    Expression argOffirstRef;
                    string targetTypeFullName = GetTargetPointOverloadType();
                    if (IsAppropriateReferenceType(scope, selectedArgs, targetTypeFullName, out argOffirstRef))
                    {
                        sourceArgumentsReference = argOffirstRef;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the chosen overload to the full name of the point type to look for; any other
        /// overload value yields null.
        /// </summary>
        private string GetTargetPointOverloadType()
        {
            string targetTypeFullName = null;
            switch (_TargetOverloadType)
            {
                case TargetOverloadType.WinFloat:
                    targetTypeFullName = "System.Drawing.PointF";
                    break;
                case TargetOverloadType.WinInteger:
                    targetTypeFullName = "System.Drawing.Point";
                    break;
                case TargetOverloadType.WPF:
                    targetTypeFullName = "System.Windows.Point";
                    break;
            }
            return targetTypeFullName;
        }

        /// <summary>
        /// Succeeds only when both arguments are qualified members whose qualifiers resolve to the
        /// same declaration, and the first qualifier resolves to a type element and matches the
        /// target type name. Example: pt.X and pt.Y with pt a System.Drawing.Point under WinInteger
        /// yields a copy of pt.
        /// </summary>
        private bool IsAppropriateReferenceType(LanguageElement scope, ExpressionCollection selectedArgs, string fullTypeNameToCheck, out Expression sourceReference)
        {
            sourceReference = null;
            if (selectedArgs == null) return false;
            if (selectedArgs.Count != 2) return false;
            Expression firstArg = selectedArgs[0];
            Expression secondArg = selectedArgs[1];
            IHasQualifier firstQualifier = firstArg as IHasQualifier;
            if (firstQualifier == null) return false;
            IHasQualifier secondQualifier = secondArg as IHasQualifier;
            if (secondQualifier == null) return false;
            Expression firstRef = firstQualifier.Qualifier;
            if (firstRef == null) return false;
            Expression secondRef = secondQualifier.Qualifier;
            if (secondRef == null) return false;
            // The arguments were copied and detached from the call, so they are given the call as
            // parent before their qualifiers are resolved.
            firstArg.SetParent(scope);
            secondArg.SetParent(scope);
            IElement element1 = firstRef.GetDeclaration();
            IElement element2 = secondRef.GetDeclaration();
            if (element1 == null || element1 != element2) return false;
            ITypeElement type = ParserServices.SourceTreeResolver.ResolveExpression(firstRef) as ITypeElement;
            if (type == null) return false;
            if (firstRef.Is(fullTypeNameToCheck))
            {
                sourceReference = firstRef.Clone() as Expression;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a two-parameter Size whose second parameter looks like a width is reordered.
        /// Example: (height, width) passes as new Size(width, height), because Size takes width
        /// first.
        /// </summary>
        private bool ShouldReorderParameters(LanguageElementCollection parameters)
        {
            if (parameters == null || parameters.Count != 2) return false;
            if (_TargetObjectType == TargetObjectType.Size)
            {
                string secondParamName = parameters[1].Name;
                return IsWidthParam(secondParamName);
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive suffix test on the parameter name: "width", "Width" and "boxWidth"
        /// match, "widthPx" does not.
        /// </summary>
        private bool IsWidthParam(string paramName)
        {
            if (paramName == null) return false;
            string canonicalName = paramName.ToUpper();
            if (canonicalName == "WIDTH") return true;
            if (canonicalName.EndsWith("WIDTH")) return true;
            return false;
        }

        /// <summary>
        /// Qualifies the type with the target scope's name when a nested Simple type is referenced
        /// from a different scope, for example Outer.DrawArgs; every other case returns an empty
        /// prefix.
        /// </summary>
        private string GetObjectTypeNamePreffix(LanguageElement element)
        {
            if (_IsNestedParamObject && _TargetObjectType == TargetObjectType.Simple)
            {
                if (_TargetScope != null)
                {
                    LanguageElement targetScope = Utils.GetScope(element);
                    if (!IsSameScope(_TargetScope, targetScope))
                    {
                        return _TargetScope.Name + CodeRush.Language.TypeAccessOperator;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Type used where the object is created or declared at a call site: the namespace-stripped
        /// name, tagged for Simple outside preview, with any scope prefix. Tuple gets every
        /// parameter type as a type argument, for example Tuple&lt;int, string&gt;. A generic
        /// Simple type gets the call's explicit type arguments, followed by each type parameter
        /// mapped to a negative value.
        /// </summary>
        private TypeReferenceExpression GetParamObjectCreationType(LanguageElementCollection parameters, LanguageElement methodCall)
        {
            string name = GetParameterObjectVariableType();
            if(!base.ForPreview && _TargetObjectType == TargetObjectType.Simple)
                name = Utils.GenerateMultiLinkTag(name, Propagation.Format, STR_ParameterType);
            name = GetObjectTypeNamePreffix(methodCall) + name;
            TypeReferenceExpression creationType = new TypeReferenceExpression(name);
            if (_TargetObjectType == TargetObjectType.Tuple)
            {
                foreach (Param param in parameters)
                    creationType.TypeArguments.Add(CloneMemberTypeReference(param.MemberTypeReference));
            }
            else if (_TypeParameterCollection != null && _TypeParameterCollection.Count > 0)
            {
                TypeReferenceExpressionCollection methodCallGenericArguments = new TypeReferenceExpressionCollection();
                IGenericExpression genericExpression = methodCall as IGenericExpression;
                if (genericExpression != null)
                    methodCallGenericArguments.AddRange(genericExpression.TypeArguments);
                if (methodCallGenericArguments.Count > 0)
                    creationType.TypeArguments.AddRange(methodCallGenericArguments);
                foreach (TypeParameter typeParameter in _TypeParameterCollection.Keys)
                {
                    if (_TypeParameterCollection[typeParameter] < 0)
                    {
                        TypeReferenceExpression typeParameterReference = new TypeReferenceExpression(typeParameter.Name);
                        creationType.TypeArguments.Add(typeParameterReference);
                    }
                }
            }
            return creationType;
        }

        private string GetParameterObjectVariableType()
        {
            string fullName = _ParameterObjectTypeName;
            return CodeRush.Source.StripNamespace(fullName);
        }

        /// <summary>
        /// Renders the single parameter that replaces the selected ones. It is declared out when
        /// Utils.FirstParametersIsOut holds for the selected parameters, and otherwise in. The type
        /// is the tagged, prefixed generated name, Tuple with the parameter types as arguments, or
        /// the plain Point or Size name.
        /// </summary>
        private string GetNewParameterArgument(Method method, LanguageElementCollection parameters, string parameterObjectName, string typeNamePreffix)
        {
            if (method == null) return string.Empty;
            bool shouldBeOutArgument = Utils.FirstParametersIsOut(parameters);
            string paramName = _ObjectParamName;
            
            if (!base.ForPreview)
                paramName = Utils.GenerateMultiLinkTag(paramName, Propagation.Format, STR_Parameters);
            Param parameterObjectArg = new Param(paramName);
            parameterObjectArg.Direction = shouldBeOutArgument ? ArgumentDirection.Out : ArgumentDirection.In;
            TypeReferenceExpression typeRef = null;
            if (_TargetObjectType == TargetObjectType.Simple)
            {
                string typeName = parameterObjectName;
                if (!base.ForPreview)
                    typeName = Utils.GenerateMultiLinkTag(typeName, Propagation.Format, STR_ParameterType);
                typeName = typeNamePreffix + typeName;
                typeRef = new TypeReferenceExpression(typeName);
            }
            else if (_TargetObjectType == TargetObjectType.Tuple)
            {
                typeRef = new TypeReferenceExpression(parameterObjectName);
                foreach (Param param in parameters)
                {
                    TypeReferenceExpression argType = CloneMemberTypeReference(param.MemberTypeReference);
                    if (argType != null)
                        typeRef.TypeArguments.Add(argType);
                }
            }
            else
            {
				typeRef = new TypeReferenceExpression(parameterObjectName);
            }
            // For C++ the type is wrapped as the qualifier of a managed type reference that
            // prefers the qualifier when rendered.
            if (CodeRush.Language.IsCPlusPlus && typeRef != null)
            {
                TypeReferenceExpression clone = typeRef.Clone() as TypeReferenceExpression;
                typeRef = new TypeReferenceExpression();
                typeRef.Qualifier = clone;
                typeRef.IsManaged = true;
                typeRef.TypeReferenceType = TypeReferenceType.PreferQualifier;
            }
            // Generic Simple, Point and Size types receive every collected type parameter by name,
            // so the signature stays generic over the same parameters.
            if (_TargetObjectType != TargetObjectType.Tuple && _TypeParameterCollection != null)
            {
                foreach (TypeParameter typeParameter in _TypeParameterCollection.Keys)
                    typeRef.TypeArguments.Add(new TypeReferenceExpression(typeParameter.Name));
            }

            parameterObjectArg.MemberTypeReference = typeRef;
            string newParameterCode = CodeRush.Language.GenerateElement(parameterObjectArg);
            return CodeRush.StrUtil.RemoveLastLineTerminator(newParameterCode);
        }

        /// <summary>
        /// Replaces the text covering the selected parameters, as given by
        /// Utils.GetParametersRange, with the one new parameter. Example: with b and c selected,
        /// (int a, int b, int c) becomes (int a, DrawArgs args). An empty range leaves the
        /// signature unchanged.
        /// </summary>
        private void ReplaceMethodSignature(FileChangeCollection changes, Method method, LanguageElementCollection parameters, string parameterObjectName, string typeNamePreffix)
        {
            if (method == null || parameters == null || String.IsNullOrEmpty(parameterObjectName) || method.FileNode == null || String.IsNullOrEmpty(method.FileNode.Name)) return;
            SourceRange parametersRange = Utils.GetParametersRange(parameters);
            if (parametersRange.IsEmpty) return;
            string newParamName = GetNewParameterArgument(method, parameters, parameterObjectName, typeNamePreffix);
            FileChange paramChange = new FileChange(method.FileNode.Name, parametersRange, newParamName);
            changes.Add(paramChange);
            base.AddFormatRange(method.FileNode.Name, parametersRange);
        }

        private string GetPropertyMemberName(string paramName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(paramName)) return string.Empty;
            return CodeRush.Strings.Get("PropertyNameFromLocal", paramName);
        }

        /// <summary>
        /// Text for one former parameter reference, the object's parameter name followed by an
        /// access operator and a member. Point and Size pick X/Y or Width/Height by position,
        /// flipped when reordered. Tuple uses Item plus the position plus one, and the other
        /// targets use the property name. Example: for Size (height, width) with reorder, height at
        /// position 0 gives Height.
        /// </summary>
        private string GetNewReferenceText(string paramName, int paramIndex, bool reorderParameters)
        {
            if (String.IsNullOrEmpty(paramName)) return string.Empty;
            string localName;
            bool firstPropertyIsNeeded = paramIndex == 0;
            if (reorderParameters) firstPropertyIsNeeded = !firstPropertyIsNeeded;
            if (_TargetObjectType == TargetObjectType.Point)
            {
                localName = firstPropertyIsNeeded ? "X" : "Y";
            }
            else if (_TargetObjectType == TargetObjectType.Size)
            {
                localName = firstPropertyIsNeeded ? "Width" : "Height";
            }
            else
                localName = GetPropertyMemberName(paramName);
            if (_TargetObjectType == TargetObjectType.Tuple)
                localName = String.Format("Item{0}", paramIndex + 1);

            paramName = _ObjectParamName;
            if (!base.ForPreview)
                paramName = Utils.GenerateMultiLinkTag(paramName, Propagation.Format, STR_Parameters);
            // In C++ the parameter object is passed as a managed handle, whose members are reached with "->".
            string accessOperator = CodeRush.Language.IsCPlusPlus ? CodeRush.Language.PointerAccessOperator : CodeRush.Language.TypeAccessOperator;
            return string.Format("{0}{1}{2}", paramName, accessOperator, localName);
        }

        /// <summary>
        /// Value for one slot of the initial object. For out parameters and Tuple, if the
        /// parameter's first reference sits in an assignment to that parameter, the assigned
        /// expression's source text is used. Otherwise the value is a default for the parameter's
        /// type.
        /// </summary>
        private string GetParamInitialization(Param param)
        {
            if (param == null) return string.Empty;
            if (param.IsOutParam || _TargetObjectType == TargetObjectType.Tuple)
            {
                ArrayList references = param.References;
                if (references != null && references.Count > 0)
                {
                    Assignment assignment = ((LanguageElement)references[0]).GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignment != null && assignment.LeftSide != null && assignment.Expression != null && assignment.FileNode != null)
                    {
                        if (assignment.LeftSide.Name == param.Name)
                        {
                            DevExpress.ZenmeRix.TextBuffers.ITextBuffer text = CodeRush.TextBuffers.Open(assignment.FileNode.Name);
                            if (text != null)
                                return text.GetText(assignment.Expression.Range);
                        }
                    }
                }
            }
            // The type is looked up by name first; when no full name is known, the default value
            // is generated from the type reference itself.
            string typeByName = CodeRush.Language.GetFullTypeName(param.MemberType);
            string defaultValue;
            if (CodeRush.StrUtil.IsNullOrEmpty(typeByName))
                defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(param.MemberTypeReference);
            else
                defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(typeByName);
            return defaultValue;
        }

        /// <summary>
        /// Copies the type reference and clears IsTypeCharacter so the copy can be used as a type
        /// argument.
        /// </summary>
        private TypeReferenceExpression CloneMemberTypeReference(TypeReferenceExpression memberTypeReference)
        {
            if (memberTypeReference == null) return null;
            TypeReferenceExpression clone = memberTypeReference.Clone() as TypeReferenceExpression;
            clone.IsTypeCharacter = false;
            return clone;
        }

        /// <summary>
        /// Builds the initial value for an out parameter object: Tuple.Create with explicit type
        /// arguments for Tuple, otherwise a creation expression over one value per parameter. The
        /// type name is tagged only outside preview and not for Point.
        /// </summary>
        private Expression GetOutArgumentInitializationExpression(LanguageElementCollection parameters, string parameterObjectName, string typeNamePreffix)
        {
            if (parameters == null || CodeRush.StrUtil.IsNullOrEmpty(parameterObjectName)) return null;
            ExpressionCollection argValues = new ExpressionCollection();
            foreach (Param param in parameters)
            {
                string argValue = GetParamInitialization(param);
                argValues.Add(new SnippetExpression(argValue));
            }
            if (_TargetObjectType == TargetObjectType.Tuple)
            {
                MethodCallExpression expression = this.ElementBuilder.BuildMethodCallExpression(parameterObjectName + CodeRush.Language.TypeAccessOperator + "Create", argValues);
                MethodReferenceExpression methodReference = new MethodReferenceExpression(expression.Name);
                foreach (Param param in parameters)
                    methodReference.TypeArguments.Add(CloneMemberTypeReference(param.MemberTypeReference));
                expression.Qualifier = methodReference;
                return expression;
            } 
            else
            {
                if (base.ForPreview || _TargetObjectType == TargetObjectType.Point)
                    return this.ElementBuilder.BuildObjectCreationExpression(typeNamePreffix + parameterObjectName, argValues);
                else
                    return this.ElementBuilder.BuildObjectCreationExpression(typeNamePreffix + Utils.GenerateMultiLinkTag(parameterObjectName, Propagation.Format, STR_ParameterType), argValues);
            }
        }

        /// <summary>
        /// Produces the assignment of the initial object to the new parameter, for example args =
        /// new DrawArgs(0, 0), always ending with a line terminator so following code stays on its
        /// own line.
        /// </summary>
        private string GetOutArgumentInitialization(LanguageElementCollection parameters, string parameterObjectName, string paramName, string typeNamePreffix)
        {
            if (parameters == null || CodeRush.StrUtil.IsNullOrEmpty(parameterObjectName) || CodeRush.StrUtil.IsNullOrEmpty(paramName)) return string.Empty;
            Expression valueExpression = GetOutArgumentInitializationExpression(parameters, parameterObjectName, typeNamePreffix);
            string localName = paramName;
            if (!base.ForPreview)
                localName = Utils.GenerateMultiLinkTag(localName, Propagation.Format, STR_Parameters);
            Assignment assignment = this.ElementBuilder.BuildAssignment(localName, valueExpression);
            string text = CodeRush.Language.GenerateElement(assignment);
            if (!CodeRush.StrUtil.EndsWithLineTerminator(text)) text += "\r\n";
            return text;
        }

        /// <summary>
        /// Empty insertion range at the method body's first statement. Without statements it uses
        /// the block's code range, and failing that the end of the opening block delimiter.
        /// </summary>
        private SourceRange GetOutArgumentInitializationRange(Method method)
        {
            if (method == null) return SourceRange.Empty;
            if (method.NodeCount > 0)
            {
                SourcePoint point = ((LanguageElement)method.Nodes[0]).Range.Start;
                return new SourceRange(point, point);
            }
            SourceRange range = method.BlockCodeRange;
            if (!range.IsEmpty)
                return new SourceRange(range.Start, range.Start);
            return new SourceRange(method.BlockStart.End, method.BlockStart.End);
        }

        /// <summary>
        /// Reads the target file's current text and adds a leading and/or trailing line terminator
        /// only where the insertion point needs one, so inserted code does not merge with
        /// neighbouring lines.
        /// </summary>
        private static string AddLineTerminatorsIfNeeded(string fileName, SourcePoint pastePoint, string text)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(text)) return text;
            DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer = CodeRush.TextBuffers.Open(fileName);
            if (buffer == null) return text;
            string fileText = buffer.Text;
            if (CodeRush.StrUtil.IsStartLineTerminatorNeeded(fileText, pastePoint) && !text.StartsWith("\r\n"))
                text = "\r\n" + text;
            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(fileText, pastePoint))
                text = CodeRush.StrUtil.AddLineTerminatorIfNecessery(text);
            return text;
        }

        /// <summary>
        /// Inserts the initial assignment for an out parameter object. When leading out assignments
        /// were found, their range is replaced by this single assignment; otherwise it goes at the
        /// body's start.
        /// </summary>
        private void InsertOutArgumentInitialization(FileChangeCollection changes, Method method, LanguageElementCollection parameters, string parameterObjectName, SourceRange initializationRange, string typeNamePreffix)
        {
            if (changes == null || method == null || parameters == null || String.IsNullOrEmpty(parameterObjectName) || method.FileNode == null || String.IsNullOrEmpty(method.FileNode.Name)) return;
            if (initializationRange.IsEmpty) initializationRange = GetOutArgumentInitializationRange(method);
            if (initializationRange.IsEmpty) return;
            string initializationText = GetOutArgumentInitialization(parameters, parameterObjectName, _ObjectParamName, typeNamePreffix);
            if (String.IsNullOrEmpty(initializationText)) return;
            string fileName = method.FileNode.Name;
            initializationText = AddLineTerminatorsIfNeeded(fileName, initializationRange.Start, initializationText);
            FileChange initializationChange = new FileChange(fileName, initializationRange, initializationText);
            changes.Add(initializationChange);
            base.AddFormatRange(fileName, initializationRange);
        }

        /// <summary>
        /// Looks up references per parameter position. Parameters without references have no
        /// dictionary entry, hence TryGetValue.
        /// </summary>
        private void ReplaceParamReferences(FileChangeCollection changes, Method method, LanguageElementCollection parameters, Dictionary<Param, LanguageElementCollection> paramReferences)
        {
            if (method == null || method.FileNode == null || String.IsNullOrEmpty(method.FileNode.Name)) return;
            bool reorderParameters = ShouldReorderParameters(parameters);
            string fileName = method.FileNode.Name;
            for (int i = 0; i < parameters.Count; i++)
            {
                Param param = parameters[i] as Param;
                LanguageElementCollection references;
                if (paramReferences.TryGetValue(param, out references) && references != null && references.Count > 0)
                    ReplaceParamReferences(changes, references, param.Name, i, fileName, reorderParameters);
            }
        }

        /// <summary>
        /// Every reference to one former parameter is replaced by the same access text, for example
        /// args.X, and each replaced range is queued for formatting.
        /// </summary>
        private void ReplaceParamReferences(FileChangeCollection changes, LanguageElementCollection references, string paramName, int paramIndex, string fileName, bool reorderParameters)
        {
            if (references == null || references.Count == 0 || changes == null || String.IsNullOrEmpty(paramName) || String.IsNullOrEmpty(fileName)) return;
            string newText = GetNewReferenceText(paramName, paramIndex, reorderParameters);
            foreach (LanguageElement reference in references)
            {
                SourceRange refRange = reference.Range;
                FileChange refChange = new FileChange(fileName, refRange, newText);
                changes.Add(refChange);
                base.AddFormatRange(fileName, refRange);
            }
        }

        /// <summary>
        /// Walks the body's statements from the top and stops at the first one that is not an
        /// assignment to a selected parameter. Each matched reference is removed from
        /// paramReferences, so ReplaceParamReferences will not also rewrite it. The union of the
        /// matched statements' cut ranges is returned, empty when none match.
        /// </summary>
        private SourceRange GetOutParametersInitializationsRange(Method method, Dictionary<Param, LanguageElementCollection> paramReferences)
        {
            if (method == null || paramReferences == null || paramReferences.Count == 0 || method.FileNode == null)
                return SourceRange.Empty;
            SourceRange range = SourceRange.Empty;
            string fileName = method.FileNode.Name;

            for (int i = 0; i < method.NodeCount; i++)
            {
                LanguageElement node = (LanguageElement)method.Nodes[i];
                Param param = null;
                LanguageElement reference = GetParamInitializationReference(node, paramReferences, out param);
                if (reference == null || param == null)
                    break;
                DeleteNode(fileName, param, reference, paramReferences); 
                range = SourceRange.Union(node.GetFullBlockCutRange(), range);
            }
            return range;
        }

        /// <summary>
        /// Removes one reference from the parameter's list. param must be a key of paramReferences,
        /// as it is when it comes from GetParamInitializationReference.
        /// </summary>
        private void DeleteNode(string fileName, Param param, LanguageElement reference, Dictionary<Param, LanguageElementCollection> paramReferences)
        {
            if (paramReferences == null || String.IsNullOrEmpty(fileName)) return;
            LanguageElementCollection references = paramReferences[param];
            if (references.Contains(reference))
                references.Remove(reference);
        }

        /// <summary>
        /// Accepts only a plain assignment whose left side is an element reference. It then finds
        /// the first recorded parameter reference whose range lies inside that left side, returning
        /// it together with its parameter.
        /// </summary>
        private LanguageElement GetParamInitializationReference(LanguageElement node, Dictionary<Param, LanguageElementCollection> paramReferences, out Param param)
        {
            param = null;
            if (node == null || paramReferences == null || paramReferences.Count == 0) return null;
            Assignment assignment = node as Assignment;
            if (assignment == null) return null;
            ElementReferenceExpression paramReference = assignment.LeftSide as ElementReferenceExpression;
            if (paramReference == null) return null;
            foreach (KeyValuePair<Param, LanguageElementCollection> pair in paramReferences)
            {
                LanguageElementCollection references = pair.Value;
                if (references == null || references.Count == 0) continue;
                foreach (LanguageElement reference in references)
                {
                    if (paramReference.Contains(reference.Range))
                    {
                        param = pair.Key;
                        return reference;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only parameters with at least one reference inside the method get an entry; a method
        /// whose selected parameters are unused yields an empty dictionary.
        /// </summary>
        private Dictionary<Param, LanguageElementCollection> GetParamReferences(LanguageElementCollection parameters, Method method)
        {
            if (method == null || parameters == null) return null;
            Dictionary<Param, LanguageElementCollection> references = new Dictionary<Param, LanguageElementCollection>();
            ReferenceSearcher searcher = new ReferenceSearcher();
            for (int i = 0; i < parameters.Count; i++)
            {
                Param param = parameters[i] as Param;
                LanguageElementCollection paramReferences = searcher.FindReferences(method, param);
                if (paramReferences != null && paramReferences.Count > 0)
                {
                    references.Add(param, paramReferences);
                }
            }
            return references;
        }

        /// <summary>
        /// Adds at most one import per file. The namespace is System.Windows (WPF) or
        /// System.Drawing for Point and Size, and System for Tuple. For Simple it is the scope's
        /// namespace, but only when the scope is a type and the element is in a different
        /// namespace. The file is recorded only once an insertion point is found.
        /// </summary>
        void DeclareNamespaceReferences(FileChangeCollection changes, LanguageElement element, TargetOverloadType overloadType)
        {
            if (element == null || element.FileNode == null || changes == null || String.IsNullOrEmpty(element.FileNode.Name))
                return;
            string fileName = element.FileNode.Name;
            if (_FileReferenceTable.Contains(fileName)) return;
            string namespaceName = null;
            switch (_TargetObjectType)
            {
                case TargetObjectType.Point:
                case TargetObjectType.Size:
                    if (overloadType == TargetOverloadType.WPF)
                        namespaceName = string.Format("System{0}Windows", CodeRush.Language.TypeAccessOperator);
                    else
                        namespaceName = string.Format("System{0}Drawing", CodeRush.Language.TypeAccessOperator);
                    break;
                case TargetObjectType.Tuple:
                    namespaceName = "System";
                    break;
                case TargetObjectType.Simple:
                    Namespace scopeNamespace = _TargetScope is ITypeElement ? _TargetScope.GetParentNamespace() : null;
                    Namespace elementNamespace = element.GetParentNamespace();
                    if (elementNamespace != null && scopeNamespace != null && scopeNamespace.FullName != elementNamespace.FullName)
                    {
                        namespaceName = scopeNamespace.FullName;
                    }
                    break;
            }
            if (String.IsNullOrEmpty(namespaceName)) return;
            string langId = CodeRush.Language.GetLanguageID(element);
            SourcePoint declarationPoint = NamespaceReferenceHelper.GetDeclarationPoint(element.FileNode, element, namespaceName, CodeRush.Language.IsCaseSensitiveLanguage(langId));
            if (declarationPoint.IsEmpty) return;
            _FileReferenceTable.Add(fileName, fileName);
            NamespaceReference newRef = new NamespaceReference(namespaceName);
            string newText = CodeRush.Language.GenerateElement(newRef, CodeRush.Language.GetLanguageID(element));
            changes.Add(new FileChange(fileName, declarationPoint, newText));
        }

        /// <summary>
        /// Inserts the generated type text, with any needed line terminators, at the point from
        /// GetIsertionPoint, and marks that point for formatting. For targets other than Simple the
        /// text is empty.
        /// </summary>
        void InsertParameterObject(FileChangeCollection changes, Method method, LanguageElementCollection parameters)
        {
            SourcePoint insertionPoint = GetIsertionPoint(method);
            if (insertionPoint.IsEmpty || method.FileNode == null || String.IsNullOrEmpty(method.FileNode.Name))
                return;
            string fileName = method.FileNode.Name;
            string newText = AddLineTerminatorsIfNeeded(fileName, insertionPoint, _ParameterObject);
            FileChange change = new FileChange(fileName, insertionPoint, newText);
            changes.Add(change);
            base.AddFormatRange(fileName, new SourceRange(insertionPoint));
        }

        /// <summary>
        /// A nested object goes before the method and so lands inside the method's type. Otherwise,
        /// when the scope is a type declaration, it goes before that type; in any other case before
        /// the method.
        /// </summary>
        private SourcePoint GetIsertionPoint(Method method)
        {
            SourcePoint insertionPoint = SourcePoint.Empty;
            LanguageElement scope = _TargetScope;
            if(scope == null) scope = Utils.GetScope(method);
            if (_IsNestedParamObject)
            {
                insertionPoint = method.GetFullBlockRange().Start;
            }
            else if (scope is TypeDeclaration)
            {
                insertionPoint = scope.GetFullBlockRange().Start;
            }
            else
            {
                insertionPoint = method.GetFullBlockRange().Start;
            }
            return insertionPoint;
        }

        /// <summary>
        /// Only declarations whose container is the target scope receive the type. If either
        /// container is unknown, only the method that started the refactoring does.
        /// </summary>
        private bool CanInsertParameterObject(Method method)
        {
            if (method == null) return false;
            LanguageElement methodContainer = Utils.GetScope(method);
            if (methodContainer == null || _TargetScope == null) return _Method == method;
            return _TargetScope == methodContainer;
        }

        /// <summary>
        /// Builds all edits for one declaration. Parameter references are collected first and
        /// filtered of ranges inside call sites. Leading out assignments are absorbed before the
        /// remaining references are rewritten, because that step removes them from paramReferences.
        /// Then the signature, the namespace import and, when allowed, the new type follow.
        /// </summary>
        FileChangeCollection GetChangesForDeclaration(IMethodElement targetMethod)
        {
            FileChangeCollection changes = new FileChangeCollection();
            
            Method method = targetMethod.ToLanguageElement() as Method;
            if (method == null || method.FileNode == null) return changes;
            LanguageElementCollection parameters = Utils.GetParameters(method, _ParamIndexes);

            Dictionary<Param, LanguageElementCollection> paramReferences = GetParamReferences(parameters, method);
            FilterRecursiveReferences(paramReferences, method);
            string typeNamePreffix = GetObjectTypeNamePreffix(method);
            if (Utils.FirstParametersIsOut(parameters))
            {
                SourceRange initializationRange = GetOutParametersInitializationsRange(method, paramReferences);
                InsertOutArgumentInitialization(changes, method, parameters, _ParameterObjectTypeName, initializationRange, typeNamePreffix);
            }

            ReplaceParamReferences(changes, method, parameters, paramReferences);
            ReplaceMethodSignature(changes, method, parameters, _ParameterObjectTypeName, typeNamePreffix);
            DeclareNamespaceReferences(changes, method, _TargetOverloadType);

            if (CanInsertParameterObject(method))
                InsertParameterObject(changes, method, parameters);

            return changes;
        }

        /// <summary>
        /// Drops parameter references that lie inside or overlap a method call site in the same
        /// file. Those calls are rewritten whole by GetChangesForReference, and a second
        /// overlapping edit would conflict. Iterating backwards keeps RemoveAt from skipping
        /// elements.
        /// </summary>
        private void FilterRecursiveReferences(Dictionary<Param, LanguageElementCollection> paramReferences, Method method)
        {
            if(MethodReferences.Count == 0) return;
            foreach(LanguageElementCollection refColl in paramReferences.Values)
            {
                for(int i = refColl.Count - 1; i >= 0; i--)
                {
                    LanguageElement element = refColl[i];
                    if(element == null) continue;
                    foreach(LanguageElement methodReference in  MethodReferences)
                    {
                        if (methodReference.FileNode != method.FileNode && methodReference.FileNode.Name != method.FileNode.Name)
                            continue;
                        if (!methodReference.Range.Contains(element.Range) && !methodReference.Range.Intersects(element.Range)) 
                            continue;
                        refColl.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void DeleteRange(FileChangeCollection changes, string fileName, SourceRange range)
        {
            if (changes == null || String.IsNullOrEmpty(fileName) || range.IsEmpty) return;
            FileChange deletionChange = new FileChange(fileName, range, String.Empty);
            changes.Add(deletionChange);
        }

        /// <summary>
        /// Builds the edits for one call site: the rewritten call, plus a namespace import in the
        /// caller's file. If the reference fails IsValidMethodReference or the declaration is not a
        /// Method, the result is empty.
        /// </summary>
        FileChangeCollection GetChangesForReference(IMethodElement declaration, IElement reference)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (reference == null || declaration == null || !IsValidMethodReference(reference)) return changes;
            Method method = declaration.ToLanguageElement() as Method;
            if (method == null) return changes;
            LanguageElement methodCall;
            FileChange change = GetFileChangeElementForReference(method, reference, _ParamIndexes, out methodCall);
            if (change != null)
                changes.Add(change);
            DeclareNamespaceReferences(changes, methodCall, _TargetOverloadType);
            return changes;
        }

        /// <summary>
        /// Converted on first use and cached. An empty or missing input becomes an empty
        /// collection, so callers can iterate without null checks.
        /// </summary>
        LanguageElementCollection MethodReferences
        {
            get
            {
                if (_MethodReferences == null)
                {
                    if (_LiteMethodReferences == null || _LiteMethodReferences.Count == 0)
                        _MethodReferences = new LanguageElementCollection();
                    else
                        _MethodReferences = _LiteMethodReferences.ToLanguageElementCollection();
                }
                return _MethodReferences;
            }
        }

        /// <summary>
        /// Entry point per target. A method element is treated as a declaration and anything else
        /// as a call site of the given declaration. Each target's edits are registered under that
        /// target.
        /// </summary>
        public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target)
        {
            FileChangeCollection changes = null;
            if (target is IMethodElement)
                changes = GetChangesForDeclaration((IMethodElement)target);
            else
                changes = GetChangesForReference(declaration as IMethodElement, target);
            list.AddReplacements(target, changes);
            if (IsActiveElement(target))
                list.MakeSilent(target);
        }

        public LanguageElement ActiveMethod
        {
            get { return _Method; }
        }

        /// <summary>
        /// Created on first use from the active language.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if(_ElementBuilder == null)
                {
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                }
                return _ElementBuilder;
            }
        }
    }
}
