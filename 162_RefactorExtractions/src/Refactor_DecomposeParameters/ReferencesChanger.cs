/*
 * Rewrites every call site of a method so that the argument given for one parameter becomes a list
 * of member accesses on that argument, one per ParamWrapper. CollectReplacements finds references
 * within a scope chosen by the method's visibility and locates the matching argument by position
 * or by name. When that argument is more than a literal or a plain reference, it is first hoisted
 * into a new local, or into a let clause inside a query, placed before the enclosing statement,
 * with braces added where the language needs them. Edits are only gathered as FileChange entries,
 * not applied. The current parent member and a declaration counter are passed by ref so that
 * temporaries in one member get numbered names.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Common;
using DevExpress.Refactor.Core;
using System.Collections;
namespace Refactor_DecomposeParameters {
	public class ReferencesChanger {
		/// <summary>
		/// Created lazily by the Builder property and reused afterwards.
		/// </summary>
		ElementBuilder _Builder;
		public ReferencesChanger() {
		}
		/// <summary>
		/// Picks the smallest region where calls can occur: the containing type for private
		/// non-prototype methods, the project for internal ones, and otherwise the solution when
		/// there is one, falling back to the project.
		/// </summary>
		LanguageElement GetScope(Method method) {
			if(method.Visibility == MemberVisibility.Private && !(method is MethodPrototype))
				return method.GetParentClassInterfaceStructOrModule();
			if(method.Visibility == MemberVisibility.Internal)
				return method.Project as LanguageElement;
			if(method.Solution != null)
				return method.Solution as LanguageElement;
			return method.Project as LanguageElement;
		}
		ExpressionCollection GetArgumentList(LanguageElement e) {
			if(e is IHasArguments)
				return ((IHasArguments)e).Arguments;
			return null;
		}
		/// <summary>
		/// Looks only at named arguments (AttributeVariableInitializer) and skips positional ones.
		/// Names are compared ignoring case when the active language is not case sensitive. Returns
		/// null when nothing matches.
		/// </summary>
		Expression GetArgumentByName(ExpressionCollection arguments, string name) {
			for(int i = 0; i < arguments.Count; i++) {
				AttributeVariableInitializer avi = arguments[i] as AttributeVariableInitializer;
				if(avi != null) {
					if(string.Compare(avi.Name, name, !CodeRush.Language.IsCaseSensitive) == 0)
						return avi;
				}
			}
			return null;
		}
		/// <summary>
		/// Tries the positional slot first and falls back to a name lookup when the index is past
		/// the end or that slot holds a named argument. For example, in f(a, count: x) with index
		/// 1, slot 1 is named, so "count" is searched for.
		/// </summary>
		Expression GetArgument(ExpressionCollection arguments, int index, string name) {
			if(index < 0)
				return null;
			if(index >= arguments.Count)
				return GetArgumentByName(arguments, name);
			Expression arg = arguments[index];
			if(arg is IAttributeVariableInitializer)
				return GetArgumentByName(arguments, name);
			return arg;
		}
		Expression GetArgument(LanguageElement e, int paramIndex, string paramName) {
			ExpressionCollection arguments = GetArgumentList(e);
			if(arguments == null)
				return null;
			return GetArgument(arguments, paramIndex, paramName);
		}
		/// <summary>
		/// Unwraps a named argument to its value and reports through isNamed that the call used
		/// named form, so the expansion can keep that form.
		/// </summary>
		Expression GetArgumentExpression(Expression argument, out bool isNamed) {
			isNamed = false;
			if(argument == null)
				return null;
			if(argument is AttributeVariableInitializer) {
				isNamed = true;
				return ((AttributeVariableInitializer)argument).RightSide;
			}
			return argument;
		}
		/// <summary>
		/// Literals and plain references are repeated as the qualifier of each new member access.
		/// Any other expression, such as a call or an object creation, gets a temporary instead, so
		/// its text is not duplicated once per wrapper.
		/// </summary>
		bool GetDeclarationNecessity(Expression expr) {
			return !(expr is PrimitiveExpression) && !(expr is ReferenceExpressionBase);
		}
		/// <summary>
		/// A null expression gives null, and an empty name leaves the expression positional.
		/// </summary>
		Expression BuildNamedArgument(string name, Expression expr) {
			if(expr == null)
				return null;
			if(CodeRush.StrUtil.IsNullOrEmpty(name))
				return expr;
			Token t = new Token(0, 0, 0, 0, 0, ":=");
			return new AttributeVariableInitializer(new ElementReferenceExpression(name), t, expr);
		}
		bool IsPointer(Expression expr) {
			IElement elem = CodeRush.Refactoring.GetExpressionType(expr);
			return elem is ITypeReferenceExpression && ((ITypeReferenceExpression)elem).TypeReferenceType == TypeReferenceType.Pointer;
		}
		TypeReferenceExpression TransformToPointer(TypeReferenceExpression typeRef, bool projectIsNative) {
			typeRef = new TypeReferenceExpression(typeRef);
			typeRef.TypeReferenceType = TypeReferenceType.Pointer;
			typeRef.IsManaged = !projectIsNative;
			return typeRef;
		}
		/// <summary>
		/// Falls back to object when the expression's type cannot be resolved. The type is parented
		/// to the expression so it is placed in the expression's context.
		/// </summary>
		TypeReferenceExpression GetDeclarationType(Expression expr) {
			IElement tr = CodeRush.Refactoring.GetExpressionType(expr);
			if(tr == null)
				tr = new TypeReferenceExpression("object");
			TypeReferenceExpression declType = SourceModelUtils.CreateTypeReferenceExpression(tr);
			declType.SetParent(expr);
			return declType;
		}
		/// <summary>
		/// Inserts the declaration text at a zero-length range at insPoint. Inside a query a let
		/// clause is generated instead of a typed local, and both use clones of the expression.
		/// </summary>
		void AddDeclarationChange(FileChangeCollection changes, SourceFile file, SourcePoint insPoint, bool declareAsLet, string name, Expression expr) {
			TypeReferenceExpression tre = GetDeclarationType(expr);
			if(file != null)
				tre = SourceModelUtils.SimplifyTypeReference(file, tre);
			InitializedVariable initVar = Builder.BuildInitializedVariable(tre, name, expr.Clone() as Expression);
			string str = CodeRush.Language.GenerateElement(initVar);
			if(declareAsLet) {
				LetExpression le = new LetExpression();
				QueryIdent qi = new QueryIdent(name);
				qi.Expression = expr.Clone() as Expression;
				le.AddDeclaration(qi);
				str = CodeRush.Language.GenerateElement(le);
			}
			FileChange change = new FileChange(file.FilePath, new SourceRange(insPoint, insPoint), str);
			changes.Add(change);
		}
		/// <summary>
		/// If the position lies outside the nearest parenting statement's child nodes, the next
		/// outer parenting statement is used instead.
		/// </summary>
		ParentingStatement GetParentingStatement(LanguageElement scope, SourcePoint pos) {
			if(scope == null || pos.IsEmpty)
				return null;
			ParentingStatement ps = scope.GetNearestParentingStatement(pos);
			if(ps == null)
				return null;
			if(!ps.PointInNodes(pos))
				ps = ps.GetParentParentingStatement();
			return ps;
		}
		/// <summary>
		/// Asks the language whether the statement receiving the new declaration needs braces, for
		/// example a single-statement body, and inserts the start and end tags around it. The
		/// hashtable makes each statement get braces only once, even when several temporaries land
		/// inside it.
		/// </summary>
		void AddBlockChanges(FileChangeCollection changes, SourceFile file, LanguageElement scope, SourcePoint pos, Hashtable statementsWithBlock) {
			if(file == null)
				return;
			ParentingStatement ps = GetParentingStatement(scope, pos);
			if(ps == null)
				return;
			BlockInformationArgs info = CodeRush.Language.GetBlockNecessityInformation(ps);
			if(info.BlockStartPoint.IsEmpty && info.BlockEndPoint.IsEmpty)
				return;
			if(statementsWithBlock != null) {
				if(statementsWithBlock.ContainsKey(ps))
					return;
				statementsWithBlock.Add(ps, ps);
			}
			Utils.GetText(file.FilePath);
			if(!info.BlockStartPoint.IsEmpty) {
				FileChange startChange = new FileChange(file.FilePath, new SourceRange(info.BlockStartPoint, info.BlockStartPoint), info.BlockStartTag + "\r\n");
				changes.Add(startChange);
			}
			if(!info.BlockEndPoint.IsEmpty) {
				FileChange endChange = new FileChange(file.FilePath, new SourceRange(info.BlockEndPoint, info.BlockEndPoint), "\r\n" + info.BlockEndTag);
				changes.Add(endChange);
			}
		}
		/// <summary>
		/// Uses arrow access for pointers and for object creation expressions, and plain member
		/// access otherwise.
		/// </summary>
		MemberAccesOperatorType GetAccessType(Expression expr) {
			bool pointer = IsPointer(expr);
			MemberAccesOperatorType ot = pointer || expr is ObjectCreationExpression ? MemberAccesOperatorType.Arrow : MemberAccesOperatorType.Access;
			return ot;
		}
		/// <summary>
		/// Builds one entry per wrapper, joined by ", ". With qualifier "p" and wrappers X and Y
		/// this gives "p.X, p.Y". For a null literal argument each wrapper's default value is used
		/// instead, because members of null cannot be read. In named form each entry is wrapped
		/// with its parameter name.
		/// </summary>
		string GetNewArgumentExpansion(string qualifier, List<ParamWrapper> paramWrappers, bool isNamed, bool isNullArgument, MemberAccesOperatorType accessType) {
			string str = string.Empty;
			int cnt = paramWrappers.Count;
			for(int i = 0; i < cnt; i++) {
				ParamWrapper wrapper = paramWrappers[i];
				Expression expr = null;
				if(!isNullArgument)
					expr = Builder.BuildMemberAccessReference(qualifier, wrapper.PropertyOrFieldLocation, accessType);
				else
					expr = wrapper.DefaultValue;
				if(isNamed)
					expr = BuildNamedArgument(wrapper.ParamName, expr);
				str += CodeRush.Language.GenerateElement(expr);
				if(i < cnt - 1)
					str += ", ";
			}
			return str;
		}
		/// <summary>
		/// Replaces the whole argument range, including the name of a named argument. When
		/// replaceArgument is false the qualifier is kept in front, giving for example "p, p.X,
		/// p.Y".
		/// </summary>
		void CollectChanges(FileChangeCollection changes, Expression argument, string qualifier, List<ParamWrapper> paramWrappers, bool isNamed, bool replaceArgument) {
			if(argument == null || paramWrappers.Count == 0)
				return;
			MemberAccesOperatorType ot = GetAccessType(argument);
			bool isNullArgument = false;
			if(argument is PrimitiveExpression) {
				PrimitiveExpression pe = (PrimitiveExpression)argument;
				isNullArgument = pe.PrimitiveType == PrimitiveType.Object && pe.PrimitiveValue == null;
			}
			string newArgumentExpansion = GetNewArgumentExpansion(qualifier, paramWrappers, isNamed, isNullArgument, ot);
			string argumentFilePath = argument.FileNode.FilePath;
			SourceRange argumentRange = argument.Range;
			if(!replaceArgument)
				newArgumentExpansion = qualifier + ", " + newArgumentExpansion;
			FileChange change = new FileChange(argumentFilePath, argumentRange, newArgumentExpansion);
			changes.Add(change);
		}
		/// <summary>
		/// Returns the qualifier text: the original expression text when no temporary is needed or
		/// the expression is outside a method or accessor, otherwise the new local's name.
		/// </summary>
		string ExtractDeclaration(FileChangeCollection changes, SourcePoint declarationPos, bool declareAsLet, string declarationName, Expression argExpression, Hashtable statementsWithBlock, FileChangeCollection formatRanges, ref LanguageElement parentMember, ref int declarationCnt) {
			bool declarationNecessity = GetDeclarationNecessity(argExpression);
			string text = Utils.GetText(argExpression);
			if(!declarationNecessity)
				return text;
			LanguageElement pm = argExpression.GetParentMethodOrAccessor();
			if(pm == null)
				return text;
			// Entering a different member resets the counter and records that member's range in
			// formatRanges. Later temporaries in the same member raise the counter, so names run
			// base, base1, base2.
			if(parentMember == null || parentMember != pm) {
				parentMember = pm;
				declarationCnt = 0;
				FileChange formatChange = new FileChange(parentMember.FileNode.FilePath, parentMember.Range, string.Empty);
				formatRanges.Add(formatChange);
			}
			else
				declarationCnt++;
			SourceFile file = argExpression.FileNode;
			if(!declareAsLet)
				AddBlockChanges(changes, file, pm, declarationPos, statementsWithBlock);
			if(declarationCnt > 0)
				declarationName = string.Format("{0}{1}", declarationName, declarationCnt);
			// Adjusts the name further so it does not clash with names already visible in the
			// member.
			declarationName = NameCollision.GetUniqueNameInsideScope(pm, declarationName, CodeRush.Language.IsCaseSensitive);
			AddDeclarationChange(changes, file, declarationPos, declareAsLet, declarationName, argExpression);
			text = declarationName;
			return text;
		}
		LanguageElement GetParentDeclaration(LanguageElement element) {
			if(element == null)
				return null;
			LanguageElement parent = element.Parent;
			while(parent != null) {
				if((parent is Statement || parent is Variable) && !(parent is QueryIdent))
					return parent;
				else if(parent is Method || parent is Property || parent is Accessor || parent is TypeDeclaration)
					break;
				parent = parent.Parent;
			}
			return null;
		}
		/// <summary>
		/// The temporary goes before the enclosing statement or variable, or at the reference
		/// itself when there is none.
		/// </summary>
		SourcePoint GetDeclarationPos(LanguageElement element, out bool declareAsLet) {
			declareAsLet = false;
			LanguageElement statementOrVariable = element.GetParentStatementOrVariable();
			if(statementOrVariable == null)
				return element.Range.Start;
			// For an initialized variable the first variable of the declaration is used, so the
			// temporary precedes the whole declaration.
			if(statementOrVariable is InitializedVariable)
				statementOrVariable = ((Variable)((InitializedVariable)statementOrVariable).FirstVariable);
			// A statement that completes a previous one, such as an else part, is moved to its
			// previous sibling. A detail node is moved to its parent, and a LetExpression parent
			// selects the let form.
			if(statementOrVariable.CompletesPrevious)
				statementOrVariable = statementOrVariable.PreviousSibling;
			if(statementOrVariable.IsDetailNode) {
				statementOrVariable = statementOrVariable.Parent;
				declareAsLet = statementOrVariable is LetExpression;
			}
			return statementOrVariable.Range.Start;
		}
		/// <summary>
		/// Returns without adding changes when any required argument is null, the index is
		/// negative, the scope is missing or no references are found.
		/// </summary>
		public void CollectReplacements(FileChangeCollection changes, Method method, int parameterIndex, List<ParamWrapper> paramWrappers, bool replaceArgument, FileChangeCollection formatRanges) {
			if(changes == null || method == null || paramWrappers == null || parameterIndex < 0)
				return;
			LanguageElement scope = GetScope(method);
			if(scope == null)
				return;
			ReferenceSearcher search = new ReferenceSearcher();
			LanguageElementCollection refs = search.FindReferences(scope, method);
			if(refs == null || refs.Count == 0)
				return;
			// The base name for temporaries comes from the "FormatLocalName" string resource
			// filled with the parameter's name.
			string paramOwnerName = ((Param)method.Parameters[parameterIndex]).Name;
			string format = CodeRush.Strings.Get("FormatLocalName", paramOwnerName);
			int declarationCnt = 0;
			LanguageElement parentMember = null;
			// Created for each call, so braces added in one run never suppress braces in another.
			Hashtable statementsWithBlock = new Hashtable();
			for(int i = 0; i < refs.Count; i++) {
				LanguageElement referenceElement = refs[i];
				Expression argument = GetArgument(referenceElement, parameterIndex, paramOwnerName);
				if(argument != null) {
					bool isNamed;
					Expression argExpression = GetArgumentExpression(argument, out isNamed);
					bool declareAsLet;
					SourcePoint declarationPos = GetDeclarationPos(referenceElement, out declareAsLet);
					string newQualifier = ExtractDeclaration(changes, declarationPos, declareAsLet, format, argExpression, statementsWithBlock, formatRanges, ref parentMember, ref declarationCnt);
					CollectChanges(changes, argument, newQualifier, paramWrappers, isNamed, replaceArgument);
				}
			}
		}
		/// <summary>
		/// Gets the active language's element builder on first use and keeps it for this instance.
		/// </summary>
		ElementBuilder Builder {
			get {
				if(_Builder == null)
					_Builder = CodeRush.Language.GetActiveElementBuilder();
				return _Builder;
			}
		}
	}
}
