/*
 * Decides whether a chosen set of a method's parameters can be merged into one object: a plain
 * class, a tuple, a point or a size. The code visiting a method's declarations and references
 * calls AnalyzeTarget for each one. A method declaration is recorded and run through a chain of
 * checks: member attributes, kind of method, total parameter count, then rules for the selected
 * parameters that depend on the target kind. Any other target is stored as a method reference.
 * While checking, selected parameters passed as out arguments are collected, and
 * IsParamReferencesValid later discards those that lie inside a stored reference, so it only gives
 * a full answer after every target has been analyzed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
    public class AnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction {
        /// <summary>
        /// Applies to the method's whole parameter list, not to the selection, and is checked by
        /// MethodHasValidParameters.
        /// </summary>
        private const int INT_MinimalParametersCount = 2;
        /// <summary>
        /// Zero-based positions into the method's parameter list; GetParameters drops positions at
        /// or past the list's end.
        /// </summary>
        private int[] _ParamIndexes;
        /// <summary>
        /// Filled by AnalyzeTarget with every target that is not a method declaration;
        /// IsParamReferencesValid searches inside these.
        /// </summary>
        private IElementCollection _MethodReferences = new IElementCollection();
        /// <summary>
        /// Parameter references passed as out arguments, added while validating references and
        /// pruned by IsParamReferencesValid.
        /// </summary>
        private IElementCollection _InvalidParamReferences = new IElementCollection();
        /// <summary>
        /// Holds the declaration argument of each AnalyzeTarget call whose target is a method.
        /// </summary>
        private IElementCollection _MethodDeclarations = new IElementCollection();
        private TargetObjectType _TargetObjectType;
        /// <summary>
        /// Set only when a Point or Size check succeeds; for other target kinds it keeps its
        /// default value.
        /// </summary>
        private TargetOverloadType _TargetOverloadType;

        public AnalyzeInstruction(int[] paramIndexes, TargetObjectType targetObjectType) {
            _ParamIndexes = paramIndexes;
            _TargetObjectType = targetObjectType;
            ProcessInterfaceQualifiers = true;
            ProcessReferences = true;
        }

        /// <summary>
        /// Null is rejected; class operators and extern methods cannot take the merged parameter.
        /// </summary>
        bool AreValidMemberAttributes(IMethodElement method) {
            if(method == null) return false;
            if(method.IsClassOperator) return false;//not usable for class operators
            if(method.IsExtern) return false;
            return true;
        }
        bool IsEventHandler(IMethodElement method) {
            return StructuralParserServicesHolder.IsEventHandler(method);
        }
        bool HasDllImportAttribute(IMethodElement method) {
            return StructuralParserServicesHolder.HasDllImportAttribute(method);
        }
        /// <summary>
        /// Rejects null, methods with a DllImport attribute, the program's main procedure and event
        /// handlers.
        /// </summary>
        bool IsValidMethod(IMethodElement method) {
            if(method == null) return false;
            if(HasDllImportAttribute(method)) return false;
            if(method.IsMainProcedure()) return false;
            if(IsEventHandler(method)) return false;
            return true;
        }
        /// <summary>
        /// Counts all parameters of the method, so a method with fewer than two is rejected even
        /// before the selection is looked at.
        /// </summary>
        bool MethodHasValidParameters(IMethodElement method) {
            if(method == null)
                return false;
            if(method.Parameters == null)
                return false;
            if(method.Parameters.Count < INT_MinimalParametersCount)
                return false;
            return true;
        }
        /// <summary>
        /// False for a null or empty collection; otherwise true only when the first parameter is
        /// out.
        /// </summary>
        bool FirstParametersIsOut(IElementCollection parameters) {
            if(parameters == null || parameters.Count < 1)
                return false;
            return (parameters[0] as IParameterElement).Direction == ArgumentDirection.Out;
        }
        /// <summary>
        /// Every parameter must match the first one on being out or not, and none may be ref
        /// (InOut). For example, (out a, out b) passes, (out a, b) fails at b, and (a, ref b) fails
        /// at b.
        /// </summary>
        bool AreValidParametersDirection(IElementCollection parameters) {
            if(parameters == null)
                return false;
            bool firstIsOut = FirstParametersIsOut(parameters);
            foreach(IParameterElement param in parameters) {
                if(firstIsOut != (param.Direction == ArgumentDirection.Out))
                    return false;
                if(param.Direction == ArgumentDirection.InOut)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Searches the nearest enclosing method, then constructor, then accessor, for assignments
        /// to the element. If there is no such parent, the result is an empty list.
        /// </summary>
        List<IElement> CollectAssignments(IElement local) {
            if(local == null)
                return new List<IElement>();
            List<IElement> result = new List<IElement>();
            IElement parent = local.GetParent(LanguageElementType.Method);
            if(parent == null)
                parent = local.GetParent(LanguageElementType.Constructor);
            if(parent == null)
                parent = local.GetParent(LanguageElementType.Accessor);
            if(parent != null)
                result.AddRange(CollectAssignments(parent, local, null));
            return result;
        }
        /// <summary>
        /// Recursive walk in which the hashtable marks visited elements, so each element is
        /// searched once. The first call creates the table, and later calls share it.
        /// </summary>
        List<IElement> CollectAssignments(IElement current, IElement local, Hashtable hashtable) {
            List<IElement> result = new List<IElement>();
            if(current == null || local == null)
                return result;
            if(hashtable == null)
                hashtable = HashtableUtils.CreateHashtable(false);
            if(hashtable.Contains(current))
                return result;
            hashtable.Add(current, current);
            IVariableDeclarationStatement varDeclaration = current as IVariableDeclarationStatement;
            if(varDeclaration != null)
                result.AddRange(CollectAssignmentsInNodes(varDeclaration.Children, local, hashtable));
            else
                result.AddRange(CollectAssignmentsInNodes(current.CodeChildren, local, hashtable));
            return result;
        }
        /// <summary>
        /// A node counts when it is an assignment statement or expression whose left side is an
        /// unqualified element reference with the same name as the element. For parameter x, x = 5
        /// counts but this.x = 5 does not. Every node is searched again further down whether it
        /// matched or not, so assignments nested in blocks or expressions are found too.
        /// </summary>
        List<IElement> CollectAssignmentsInNodes(IEnumerable<IElement> nodes, IElement local, Hashtable hashtable) {
            List<IElement> result = new List<IElement>();
            if(local == null || nodes == null)
                return result;
            foreach(IElement node in nodes) {
                IElement leftSide = null;
                if(node is IAssignmentStatement)
                    leftSide = (node as IAssignmentStatement).LeftSide;
                else if(node is IAssignmentExpression)
                    leftSide = (node as IAssignmentExpression).LeftSide;
                if(leftSide != null && leftSide is IElementReferenceExpression) {
                    IHasQualifier hasQualifier = leftSide as IHasQualifier;
                    if(hasQualifier == null || hasQualifier.Qualifier == null) {
                        if(LiteModelUtils.NamesMatch(leftSide, local)) {
                            result.Add(node);
                        }
                    }
                }
                result.AddRange(CollectAssignments(node, local, hashtable));
            }
            return result;
        }
        /// <summary>
        /// Returns true as soon as any parameter is assigned somewhere in its enclosing member. An
        /// entry that is not a parameter ends the check with false.
        /// </summary>
        bool HasInitialization(IMethodElement method, IElementCollection parameters) {
            if((method == null) || (parameters == null))
                return false;
            int paramCount = parameters.Count;
            for(int i = 0; i < paramCount; i++) {
                IParameterElement param = parameters[i] as IParameterElement;
                if(param == null)
                    return false;
                List<IElement> paramAssign = CollectAssignments(param);
                if(paramAssign != null && paramAssign.Count > 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Each parameter must have exactly one assignment. Those assignments, matched by
        /// FirstRange, must then be the first non-comment top-level statements of the method. For
        /// parameters a and b, a body starting a = 1; b = 2; Foo(); passes, but a = 1; Foo(); b =
        /// 2; fails at Foo. An assignment nested in a block never matches a top-level statement.
        /// </summary>
        bool HasFollowedInitialization(IMethodElement method, IElementCollection parameters) {
            if((method == null) || (parameters == null))
                return false;
            int paramCount = parameters.Count;
            IElementCollection foundAssignments = new IElementCollection();
            for(int i = 0; i < paramCount; i++) {
                IParameterElement param = parameters[i] as IParameterElement;
                if(param == null)
                    return false;
                List<IElement> paramAssign = CollectAssignments(param);
                if(paramAssign == null || paramAssign.Count != 1)
                    return false;
                foundAssignments.Add(paramAssign[0]);
            }
            if(foundAssignments.Count != paramCount)
                return false;
            int assignedCount = 0;
            //the param assign elements must directly follow one another
            foreach(IElement current in method.CodeChildren) {
                if(!(current is IComments)) {
                    bool currentIsAssignment = false;
                    foreach(IElement assignment in foundAssignments) {
                        if(assignment.FirstRange == current.FirstRange) {
                            currentIsAssignment = true;
                            break;
                        }
                    }
                    if(!currentIsAssignment)
                        return false;
                    assignedCount++;
                    if(assignedCount == foundAssignments.Count)
                        break;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks each reference to each selected parameter. Passing it as ref rejects the
        /// selection at once; passing it as out only records it for IsParamReferencesValid. Using
        /// it in the right side of an assignment whose target is a selected out parameter also
        /// rejects the selection. For example, with out a and out b both selected, b = a; fails.
        /// </summary>
        bool AreValidParametersReferencesDirectionAndUsage(IMethodElement method, IElementCollection parameters) {
            if(method == null || parameters == null) return false;
            foreach(IParameterElement param in parameters) {
                IElementCollection references = CodeRush.Refactoring.FindAllReferences(method, param);
                if(references != null && references.Count > 0) {
                    foreach(IElement reference in references) {
                        if(reference.Parent is IArgumentDirectionExpression) {
                            ArgumentDirection argumentDirection = (reference.Parent as IArgumentDirectionExpression).Direction;
                            if(argumentDirection == ArgumentDirection.InOut)
                                return false;
                            if(argumentDirection == ArgumentDirection.Out)
                                _InvalidParamReferences.Add(reference);
                        }
                        IAssignmentStatement assignStat = reference.GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
                        // IsParentedBy against the Expression keeps only references on the
                        // right-hand side, so the assigned parameter's own occurrence on the left
                        // is not counted.
                        if(assignStat != null && reference.IsParentedBy(assignStat.Expression)) {
                            IParameterElement assignedParam = assignStat.LeftSide.GetDeclaration(false) as IParameterElement;
                            if(assignedParam != null && assignedParam.Direction == ArgumentDirection.Out)
                                if(ParticipatingInNewObject(parameters, assignedParam))
                                    return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Matches by name only, so any parameter in the selection with the same name counts.
        /// </summary>
        bool ParticipatingInNewObject(IElementCollection parameters, IParameterElement assignedParam) {
            if(parameters == null || parameters.Count == 0 || assignedParam == null)
                return false;
            foreach(IParameterElement param in parameters)
                if(param.Name == assignedParam.Name)
                    return true;
            return false;
        }

        bool IsValueTypeParameter(ITypeElement paramType) {
            if(paramType == null) return false;
            return DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(paramType);
        }
        /// <summary>
        /// A true result means the selection is rejected.
        /// </summary>
        bool AreStructParametersPropertiesChanged(IMethodElement method, IElementCollection parameters) {
            if(method == null || parameters == null) return false;
            foreach(IParameterElement param in parameters) {
                ITypeElement paramType = Utils.GetParamType(param);
                if(paramType is IDelegateElement && _TargetObjectType != TargetObjectType.Simple)  // delegate types may have named parameters
                    return true;
                // For value types, a reference counts as a change when it sits in an assignment
                // statement, does not come after the left side, and is the Source of its parent.
                // For struct pt, pt.X = 5; counts because pt is the source of the member access on
                // the left. y = pt.X; does not count, since the left side y ends before pt starts.
                if(IsValueTypeParameter(paramType)) {
                    IElementCollection references = CodeRush.Refactoring.FindAllReferences(method, param);
                    if(references != null && references.Count > 0) {
                        foreach(IElement reference in references) {
                            IAssignmentStatement assignStat = reference.GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
                            if(assignStat != null && assignStat.LeftSide != null) {
                                // True when the reference lies within or before the left side, not
                                // after it.
                                if(!(assignStat.LeftSide.FirstNameRange.ToSourceRange().End < reference.FirstNameRange.ToSourceRange().Start)) {
                                    IWithSource withSource = reference.Parent as IWithSource;
                                    if(withSource != null && withSource.Source == reference)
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
        /// Requires exactly two parameters resolving to the same type. Integer types give
        /// WinInteger and Single or Double give WinFloat, but a WPF project always gets Wpf. For
        /// example, (int x, int y) outside WPF gives WinInteger, (double x, double y) in WPF gives
        /// Wpf, and (long a, long b) is rejected.
        /// </summary>
        bool CanBeCombinedToPoint(IElementCollection parameters, out TargetOverloadType pointType) {
            pointType = TargetOverloadType.WinInteger;
            if(parameters == null || parameters.Count != 2)
                return false;
            IElement paramType;
            if(!AreValidParameterTypes(parameters, out paramType))
                return false;
            string typeName = paramType.FullName;
            if(IsIntegerType(typeName)) {
                pointType = IsWpfProject ? TargetOverloadType.Wpf : TargetOverloadType.WinInteger;
                return true;
            }
            if(typeName == "System.Single" || typeName == "System.Double") {
                pointType = IsWpfProject ? TargetOverloadType.Wpf : TargetOverloadType.WinFloat;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares full type names; Int64, UInt64 and SByte are not in this list, so those types
        /// fail the integer test.
        /// </summary>
        static bool IsIntegerType(string typeFullName) {
            return typeFullName == "System.Byte" || typeFullName == "System.UInt16" || typeFullName == "System.UInt32" ||
               typeFullName == "System.Int16" || typeFullName == "System.Int32";
        }
        /// <summary>
        /// Like the point check, but both names must look like a height or width. Double is not
        /// accepted here. For example, (int width, int height) gives WinInteger outside WPF, while
        /// (double w, double h) fails on the names.
        /// </summary>
        bool CanBeCombinedToSize(IElementCollection parameters, out TargetOverloadType sizeType) {
            sizeType = TargetOverloadType.WinInteger;
            if(parameters == null || parameters.Count != 2)
                return false;
            string firstParamName = parameters[0].Name;
            string secondParamName = parameters[1].Name;
            if(!IsHeightOrWidth(firstParamName) || !IsHeightOrWidth(secondParamName))
                return false;
            IElement paramType;
            if(!AreValidParameterTypes(parameters, out paramType))
                return false;
            string typeName = paramType.FullName;
            if(IsIntegerType(typeName)) {
                sizeType = IsWpfProject ? TargetOverloadType.Wpf : TargetOverloadType.WinInteger;
                return true;
            }
            if(typeName == "System.Single") {
                sizeType = IsWpfProject ? TargetOverloadType.Wpf : TargetOverloadType.WinFloat;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The upper-cased comparison ignores case, and EndsWith also covers the exact names. So
        /// maxHeight and Width match, while heightMax does not.
        /// </summary>
        bool IsHeightOrWidth(string paramName) {
            if(paramName == null) return false;
            string uppParamName = paramName.ToUpper();
            if(uppParamName == "HEIGHT" || uppParamName == "WIDTH") return true;
            return uppParamName.EndsWith("HEIGHT") || uppParamName.EndsWith("WIDTH");
        }
        /// <summary>
        /// Reads entries 0 and 1 with no count check; both callers check for exactly two parameters
        /// first. Both declared types are resolved, and the result is true only when the resolved
        /// types are equal.
        /// </summary>
        static bool AreValidParameterTypes(IElementCollection parameters, out IElement paramType) {
            paramType = null;
            IParameterElement firstParam = parameters[0] as IParameterElement;
            IParameterElement secondParam = parameters[1] as IParameterElement;
            if(firstParam == null || secondParam == null)
                return false;
            DevExpress.CodeRush.StructuralParser.ISourceTreeResolver resolver = new SourceTreeResolver();
            IElement typeDeclaration;
            DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.ResolveTypes(resolver, firstParam.Type, secondParam.Type, out paramType, out typeDeclaration);
            if(paramType == null || typeDeclaration == null)
                return false;
            return DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(resolver, paramType, typeDeclaration);
        }
        /// <summary>
        /// Runs the target-specific count rules first: Simple needs at least two parameters, Tuple
        /// needs two to eight with none reassigned, and Point and Size need exactly two through
        /// their helpers. Then it applies the shared direction, reference and struct-mutation
        /// checks in that order. Out-argument references are recorded only when the earlier checks
        /// pass.
        /// </summary>
        bool AreValidSelectedParameters(IMethodElement method, TargetObjectType targetObjectType, IElementCollection selectedParameters) {
            if(method == null || selectedParameters == null) return false;
            int count = selectedParameters.Count;
            switch(targetObjectType) {
                case TargetObjectType.Simple:
                    if(count < 2)
                        return false;
                    break;
                case TargetObjectType.Tuple:
                    if(count < 2) return false;
                    if(count > 8) return false;
                    if(HasInitialization(method, selectedParameters)) return false;
                    break;
                case TargetObjectType.Point:
                    TargetOverloadType pointType;
                    if(!CanBeCombinedToPoint(selectedParameters, out pointType))
                        return false;
                    _TargetOverloadType = pointType;
                    break;
                case TargetObjectType.Size:
                    TargetOverloadType sizeType;
                    if(!CanBeCombinedToSize(selectedParameters, out sizeType))
                        return false;
                    _TargetOverloadType = sizeType;
                    break;
            }
            if(!AreValidParametersDirection(selectedParameters))
                return false;
            if(!AreValidParametersReferencesDirectionAndUsage(method, selectedParameters))
                return false;
            if(AreStructParametersPropertiesChanged(method, selectedParameters))
                return false;
            return true;
        }
        /// <summary>
        /// Method-level checks run before the more costly reference searches done for the selected
        /// parameters.
        /// </summary>
        bool IsValidDeclaration(IMethodElement method, IElementCollection selectedParameters, TargetObjectType targetObjectType) {
            if(!AreValidMemberAttributes(method)) return false;
            if(!IsValidMethod(method)) return false;
            if(!MethodHasValidParameters(method)) return false;
            if(!AreValidSelectedParameters(method, targetObjectType, selectedParameters)) return false;
            return true;
        }
        /// <summary>
        /// Keeps the order of the indexes and silently drops those past the end. On (a, b, c), {0,
        /// 2} gives [a, c] and {0, 5} gives [a]. A repeated index adds the same parameter twice.
        /// </summary>
        IElementCollection GetParameters(IMethodElement method, int[] paramIndexes) {
            IElementCollection result = new IElementCollection();
            if((method == null) || (paramIndexes == null) || (paramIndexes.Length == 0))
                return result;
            for(int i = 0; i < paramIndexes.Length; i++) {
                int index = paramIndexes[i];
                if(index < method.Parameters.Count)
                    result.Add(method.Parameters[index]);
            }
            return result;
        }
        /// <summary>
        /// A selection with no parameters left after index filtering makes the refactoring
        /// unavailable.
        /// </summary>
        bool GetAvailabilityForDeclaration(IMethodElement method) {
            IElementCollection foundParameters = GetParameters(method, _ParamIndexes);
            if((foundParameters == null) || (foundParameters.Count == 0))
                return false;
            return IsValidDeclaration(method, foundParameters, _TargetObjectType);
        }
        /// <summary>
        /// A method declaration is recorded and its result comes from the full validation. Any
        /// other target is stored as a reference and never blocks availability.
        /// </summary>
        public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target) {
            if(target is IMethodElement) {
                _MethodDeclarations.Add(declaration);
                return GetAvailabilityForDeclaration(target as IMethodElement);
            } else {
                _MethodReferences.Add(target);
            }
            return true;
        }
        /// <summary>
        /// With no out-argument references the result is valid. With some but no stored method
        /// references it is invalid. Otherwise each out-argument reference that lies inside a
        /// stored reference is removed, along with null entries, and the result is valid only if
        /// none remain. The loop runs backward so RemoveAt does not skip entries.
        /// </summary>
        public bool IsParamReferencesValid() {
            if(_InvalidParamReferences == null || _InvalidParamReferences.Count == 0)
                return true;
            if(_MethodReferences == null || _MethodReferences.Count == 0)
                return false;
            foreach(IElement method in _MethodReferences) {
                for(int i = _InvalidParamReferences.Count - 1; i >= 0; i--) {
                    IElement arg = _InvalidParamReferences[i];
                    if(arg == null) {
                        _InvalidParamReferences.RemoveAt(i);
                    } else {
                        if(arg.IsParentedBy(method))
                            _InvalidParamReferences.RemoveAt(i);
                    }
                }
            }
            return _InvalidParamReferences.Count == 0;
        }
        bool IsWpfProject {
            // Reads the active project on every access, so the result follows the project that is
            // active when a Point or Size check runs.
            get { return CodeRush.Source.ActiveProject.IsWpfProject; }
        }
        public int[] ParamIndexes {
            get { return _ParamIndexes; }
        }
        public IElementCollection MethodReferences {
            get { return _MethodReferences; }
        }
        public IElementCollection MethodDeclarations {
            get { return _MethodDeclarations; }
        }
        public TargetOverloadType TargetOverloadType {
            get { return _TargetOverloadType; }
        }
    }
}
