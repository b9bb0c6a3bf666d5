/*
 * Extracts a selected expression into a new local variable. It finds a statement before which a
 * declaration initialized with the expression can go, then replaces the expression, or each
 * identical copy in scope, with the new name. Refactor calls GetRefactoringInfo, which picks a
 * scope, gathers the expressions to replace, finds the insertion point and builds the name and
 * declaration text; Apply then edits the document. Apply binds ranges to the document before
 * editing so they track later text changes, adds braces when the insertion point needs a block,
 * and links the replaced occurrences to the declared name. It also writes a back-assignment for
 * value-type indexers, formats the scope, and releases its bindings and locks in a finally block.
 * The shared Options object steers naming, placement and parenthesizing, and
 * GetIntroduceLocalSmartPaste reuses the naming and code building for pasted text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace Refactor_Extractions
{
	public class IntroduceLocal
	{
		/// <summary>
		/// Suffix GetVariableName appends when a suggested name equals the target's own name; for
		/// example, if formatting turns a target named Total into total in a case-insensitive
		/// language, the name becomes totalVariable before it is made unique.
		/// </summary>
		private const string StrVariable = "Variable";

		/// <summary>
		/// Options must be set before any refactoring call, because GetVariableName,
		/// GetInsertionPoint and the code builders read it without a null check.
		/// </summary>
		public IntroduceLocal(IntroduceLocalOptions options)
		{
			_Options = options;
		}

		/// <summary>
		/// Collects the expressions in scope that the collector treats as having the same value as
		/// expression; GetExpressionsToReplace may filter this set further, and Apply rewrites it.
		/// </summary>
		static LanguageElementCollection FindExpressionsIdenticalTo(LanguageElement scope, Expression expression)
		{
			IdenticalExpressionsCollector collector = new IdenticalExpressionsCollector();
			return collector.GetIdenticalValueExpressions(scope, expression);
		}
		/// <summary>
		/// Returns the first linked identifier the editor reports inside variableRange. When there
		/// is none it logs a warning and returns null, which callers treat as "leave unlinked".
		/// </summary>
		private ILinkedIdentifier FindFirst(TextDocument textDocument, SourceRange variableRange)
		{
			ILinkedIdentifier[]	found = CodeRush.LinkedIdentifiers.Find(textDocument, variableRange);
			ILinkedIdentifier	identifierToBind = null;

			if (found == null || found.Length == 0)
				Log.SendWarning("Unable to find linked identifier.");
			else
				identifierToBind = found[0];
			return identifierToBind;
		}
		private static bool IsMethodOrAccessor(LanguageElement element)
		{
			return (element is Method || element is Accessor);
		}
		/// <summary>
		/// A null or empty reference list puts no constraint on the block, so even a null element
		/// passes. Otherwise each reference must lie inside element; a block holding two of three
		/// identical expressions fails.
		/// </summary>
		private bool BlockContainsAllElements(LanguageElement element, LanguageElementCollection references)
		{
			if ((references == null) || (references.Count == 0))
				return true;
			if (element == null)
				return false;
			for (int i = 0; i<references.Count; i++)
				if (!element.Contains(references[i]))
					return false;
			return true;
		}
		/// <summary>
		/// An element that is itself a method or accessor is returned as is. Otherwise the walk
		/// starts at its parent and stops at the first parenting statement, anonymous method,
		/// method or accessor. Calling this again on a block therefore climbs one level higher, and
		/// reaching the root returns null.
		/// </summary>
		private LanguageElement GetParentBlockOrMethodOrAccessor(LanguageElement element)
		{
			if (element == null)
				return null;
			if (IsMethodOrAccessor(element))
				return element;
			LanguageElement parentingStatement = element.Parent;
			while ((parentingStatement != null)
				   && !(parentingStatement is ParentingStatement)
				   && !(parentingStatement is AnonymousMethodExpression))
			{
				if (IsMethodOrAccessor(parentingStatement))
					break;
				parentingStatement = parentingStatement.Parent;
			}
			return parentingStatement;
		}
		/// <summary>
		/// Gives false for null and for elements that aren't delimiter-capable blocks; otherwise
		/// reports whether the block currently has delimiters.
		/// </summary>
		private bool HasBlockDelimiters(LanguageElement element)
		{
			if (element == null)
				return false;
			DelimiterCapableBlock delimiterCapableBlock = element as DelimiterCapableBlock;
			if (delimiterCapableBlock == null)
				return false;
			return delimiterCapableBlock.HasDelimitedBlock;
		}
		/// <summary>
		/// A switch body cannot take a statement directly, and a one-line if or else has room for
		/// only its single statement, so the placement search climbs past these.
		/// </summary>
		private bool CanHoldNewDeclaration(LanguageElement element)
		{// Meaning new declaration statement can be placed within this block.
			Switch			switchElement = element as Switch;
			if (switchElement != null)
				return false;
			If				ifStatement = element as If;
			if ((ifStatement != null) && ifStatement.IsOneLine)
				return false;
			Else			elseStatement = element as Else;
			if ((elseStatement != null) && elseStatement.IsOneLine)
				return false;
			return true;
		}
		/// <summary>
		/// A declaration can't be put directly before a case label, so when the current element is
		/// a case the search moves outward.
		/// </summary>
		private bool NewDeclarationCanBeBefore(LanguageElement element)
		{
			Case			caseStatement = element as Case;
			if (caseStatement != null)
				return false;
			return true;
		}
		/// <summary>
		/// For a variable in a list such as int a = 1, b = 2, the first variable is returned, so
		/// the declaration goes before the whole statement rather than between its parts.
		/// </summary>
		private LanguageElement GetStartVariableIfNeeded(LanguageElement element)
		{
			Variable		variable = element as Variable;
			if ((variable == null) || !variable.IsInDeclarationList)
				return element;
			return DeclarationsHelper.GetFirstVariableFromList(variable);
		}
		private bool CanInsertStatementInLambda(LambdaExpression lambda)
		{// in C# lambda expression can be in form c => c.SomeFunction() for this kind of 
		// lambdas we need some special processing
			if (lambda == null)
				return false;
			// Only C# lambdas qualify. The body must be a single expression whose inferred return
			// type is void or unknown, such as x => Log(x) with a void Log. Such a body can become
			// a statement block without needing a return, and a failed inference rejects the
			// lambda.
			if (CodeRush.Language.IsCSharp == false)
				return false;
			if (lambda.NodeCount != 1)
				return false;
			if (lambda.Nodes[0] is Expression == false)
				return false;
			LambdaInferenceResult result = new LambdaExpressionInference().Resolve(lambda);
			if (result == null)
				return false;
			return ((result.LambdaReturnType == null) || ElementFilters.IsVoidTypeRef(result.LambdaReturnType));
		}
		/// <summary>
		/// Chooses the element the declaration goes before. A qualifying lambda that isn't the
		/// target itself gets the declaration inside it, before its body. Otherwise the search
		/// starts at the statement holding the target and climbs block by block. It keeps climbing
		/// while the block misses a reference, can't hold a declaration, sits above a case, or
		/// holds the element in its details. It stops at a method or accessor.
		/// </summary>
		private CodeInsertionPoint GetBestInsertionPoint(Expression target, LanguageElementCollection references)
		{
			if (target == null)
				return null;
			LambdaExpression lambda = target.GetAnonymousExpression() as LambdaExpression;
			if (lambda != target && CanInsertStatementInLambda(lambda) == true)
				return new CodeInsertionPoint(lambda.Nodes[0] as LanguageElement);
			LanguageElement parentStatement = GetParentStatementOrVariable(target);
			LanguageElement element = (parentStatement ?? target);
			LanguageElement block = GetParentBlockOrMethodOrAccessor(element);
			// Example: for a target inside the one-line if (x) Foo(a + b), the first block is the
			// If. CanHoldNewDeclaration is false there, so element becomes the If and block
			// becomes the If's enclosing block. The declaration then lands before the if.
			while ((block != null) 
				&& (!BlockContainsAllElements(block, references) 
				|| !CanHoldNewDeclaration(block)
				|| !NewDeclarationCanBeBefore(element)
				|| block.HasInDetails(element)))
			{
				element = block;
				block = GetParentBlockOrMethodOrAccessor(element);
				// The climb ends on reaching a method or accessor even if that level fails the
				// checks, leaving element as the outermost statement inside it.
				if (IsMethodOrAccessor(block))
					break;
			}
			// An element flagged CompletesPrevious continues its previous sibling, so inserting
			// before it would split them; the walk moves back through previous code siblings to
			// the one that starts the construct.
			parentStatement = element;
			while ((parentStatement != null)
				&& parentStatement.CompletesPrevious)
				parentStatement = parentStatement.PreviousCodeSibling;
			
			if (parentStatement == null)
				return null;
			// A statement can't be placed directly before an anonymous method, so the point moves
			// to the statement or variable that contains it.
			if (parentStatement is AnonymousMethodExpression)
				parentStatement = parentStatement.GetParentStatementOrVariable();
			return new CodeInsertionPoint(parentStatement);
		}
		/// <summary>
		/// Starts from the first variable of a declaration list. While the result is a QueryIdent,
		/// it moves to the parent's enclosing statement or variable, so the point lands on the
		/// statement that holds the whole query.
		/// </summary>
		private LanguageElement GetParentStatementOrVariable(Expression target)
		{
			LanguageElement element = target.GetParentStatementOrVariable();
			element = GetStartVariableIfNeeded(element);
			while ((element != null) && (element is QueryIdent))
			{
				element = element.Parent;
				if (element == null)
					break;
				element = element.GetParentStatementOrVariable();
			}
			return element;
		}
		/// <summary>
		/// Builds one range per expression. A range is widened to an enclosing
		/// ParenthesizedExpression so that (a + b) is replaced by the bare name. Each range is
		/// bound to the document so it still marks the right text after earlier replacements change
		/// the length.
		/// </summary>
		private ArrayList CalculateRangesToReplace(LanguageElementCollection identical, TextDocument textDocument)
		{
			ArrayList ranges = new ArrayList();
			if (identical == null || textDocument == null)
				return ranges;
			for (int i = 0; i < identical.Count; i++)
			{
				Expression expression = identical[i] as Expression;
				SourceRange range = expression.Range.Clone();
				if (expression.Parent is ParenthesizedExpression)
					range = expression.Parent.Range.Clone();
				range.BindToCode(textDocument);
				ranges.Add(range);
			}
			return ranges;
		}
		/// <summary>
		/// Returns the expression that appears first in the source: a candidate displaces the
		/// current pick when the pick starts after the candidate ends. Null input or an empty
		/// collection gives null.
		/// </summary>
		private Expression GetFirstExpression(LanguageElementCollection expressions)
		{
			Expression firstExpression = null;
			if (expressions == null)
				return firstExpression;
			for (int i = 0; i < expressions.Count; i++)
			{
				Expression tempExpr = (Expression)expressions[i];
				if (firstExpression == null)
					firstExpression = tempExpr;
				else	if (firstExpression.StartsAfter(tempExpr.Range.End))
					firstExpression = tempExpr;
			}
			return firstExpression;
		}
		private string EmbedInParens(string expression)
		{
			return string.Format("({0})", expression);
		}
		/// <summary>
		/// Builds an implicitly typed declaration, used when the value's type involves an anonymous
		/// type and can't be written out. The name is wrapped in caret, link and block-anchor text
		/// commands, which InsertDeclaration's text expansion processes; FindFirst later locates
		/// that link.
		/// </summary>
		private string GetImplicitVariableCodeString(string name, string init)
		{
			string docInitial = TextCommands.Caret +
								TextCommands.Link(name) +
								TextCommands.BlockAnchor;
			if (Options.EmbedInParens)
				init = EmbedInParens(init);
			
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			
			eb.AddImplicitVariable(null, docInitial, init);
			return eb.GenerateCode();
		}
		/// <summary>
		/// Writes an implicit declaration when the code style asks for one. Otherwise it writes the
		/// type: a built-in type by its language simple name, any other type by setting the type
		/// reference on the built variable. Function pointer types are never reduced to a simple
		/// name. Parentheses around the initializer are added only on the explicit-type path.
		/// </summary>
		private string GetVariableCodeString(string name, TypeReferenceExpression typeRef, string init)
		{
			string before = TextCommands.Caret + TextCommands.Link(name) + TextCommands.BlockAnchor;
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			string result;
			if (CodeRush.CodeStyle.UseImplicitVariable == true)
				eb.AddImplicitVariable(null, before, init);
			else
			{
				string type = typeRef.Name;
				string simpleType = "";
				if ((CodeRush.Language.IsBuiltInType(type) == true) 
					&& !(typeRef is FunctionPointerTypeReference))
				{
					simpleType = CodeRush.Language.GetSimpleTypeName(type);
				}
				if (Options.EmbedInParens)
					init = EmbedInParens(init);
				InitializedVariable variable = eb.AddInitializedVariable(null, simpleType, before, init);
				if (simpleType.Length == 0)
					variable.MemberTypeReference = typeRef;
			}
			result = eb.GenerateCode();
			result = CodeRush.StrUtil.AddLineTerminatorIfNecessery(result);
			return result;
		}
		/// <summary>
		/// In Visual Basic, square brackets escape identifiers, so they are stripped: [Type]
		/// becomes Type. Other languages keep the name unchanged, and null gives an empty string.
		/// </summary>
		private string RemoveEscapes(string name)
		{
			if (name == null)
				return string.Empty;
			string result = name;
			if (CodeRush.Language.Active == "Basic")
			{
				result = result.Replace("[", string.Empty);
				result = result.Replace("]", string.Empty);
			}
			return result;
		}
		/// <summary>
		/// Builds the name in stages: a suggestion from the expression when enabled, removal of
		/// bracket escapes, then language formatting. Any stage that leaves an empty string falls
		/// back to Options.DefaultName and records that the default was used. The result is then
		/// made unique at the target's location.
		/// </summary>
		private string GetVariableName(Expression target)
		{
			bool requiredDefaultName = false;
			string name = string.Empty;
			if (Options.TryToSuggestName == true)
			{
				name = NamingHeuristics.SuggestExpressionName(target);
				if (name == string.Empty)
				{
					name = Options.DefaultName;
					requiredDefaultName = true;
				}
			}
			name = RemoveEscapes(name);
			if (name == string.Empty)
			{
				name = Options.DefaultName;
				requiredDefaultName = true;
			}
			bool caseSensitive = CodeRush.Language.IsLanguageCaseSensitive(target);
			name = NamingHeuristics.FormatVariableName(target, name, false);
			if (name == string.Empty)
			{
				name = Options.DefaultName;
				requiredDefaultName = true;
			}
			
			string newVariableName = GetUniqueName(target, name);
			// The Variable suffix applies only to a suggested name, not a default one, whose
			// unique form equals the target's name. The comparison ignores case when the language
			// is case-insensitive.
			if ((Options.TryToSuggestName == true)
				&& (string.Compare(target.Name, newVariableName, !caseSensitive) == 0)
				&& (requiredDefaultName == false)
				)
			{
				name = GetUniqueName(target, name + StrVariable);
			}
			else
				name = newVariableName;
			return name;
		}
		private string GetUniqueName(Expression target, string name)
		{
			return NameCollision.ResolveNameConflicts(target, name, null, true);
		}
		/// <summary>
		/// True when each declaration's nearest enclosing block is exactly block; an empty set of
		/// declarations is trivially true.
		/// </summary>
		private bool BlockContainsAllDeclarations(LanguageElement block, IEnumerable<BaseVariable> declarations)
		{
			foreach (BaseVariable declaration in declarations)
				if (GetParentBlockOrMethodOrAccessor(declaration) != block)
					return false;
			return true;
		}
		/// <summary>
		/// With TopOfCurrentBlock, the declaration goes at the top of a block chosen from the
		/// locals the target reads; if that fails, or with any other position option, the best
		/// insertion point is used. With replaceAll, the search starts from the earliest expression
		/// to replace so the variable is declared before each use.
		/// </summary>
		private CodeInsertionPoint GetInsertionPoint(LanguageElementCollection expressionsToReplace, Expression target, bool replaceAll)
		{
			if (Options.VariablePosition == VariablePosition.TopOfCurrentBlock)
			{
				ElementEnumerable allReferencesInstance = new ElementEnumerable(target, LanguageElementType.SimpleName, true);
				List<BaseVariable> variables = new List<BaseVariable>();
				foreach (object obj in allReferencesInstance)
				{
					ElementReferenceExpression referenceExpression = obj as ElementReferenceExpression;
					if (referenceExpression == null)
						continue;
					BaseVariable vDeclaration = referenceExpression.GetDeclaration() as BaseVariable;
					if ((vDeclaration != null) && vDeclaration.IsLocal)
						variables.Add(vDeclaration);
				}
				LanguageElement parentStatement = GetParentStatementOrVariable(target);
				LanguageElement currentBlock = GetParentBlockOrMethodOrAccessor(parentStatement);
				LanguageElement blockForParsedElements = GetParentBlockOrMethodOrAccessor(currentBlock);
				// The climb continues while each local the target reads is declared directly in
				// the outer block. For example, a target in an inner block using a local from the
				// enclosing block rises to that block and stops there. With no locals the climb
				// reaches method level, where the lookup returns the method itself and ends the
				// loop.
				while ((blockForParsedElements != null) && (blockForParsedElements != currentBlock))
				{
					if (!BlockContainsAllDeclarations(blockForParsedElements, variables))
						break;
					currentBlock = blockForParsedElements;
					blockForParsedElements = GetParentBlockOrMethodOrAccessor(currentBlock);
				}
				LanguageElement topParsedElement;
				if (GetCorrectTopCurrentBlockNode(currentBlock, target, out topParsedElement))
					if (topParsedElement != null)
						return new CodeInsertionPoint(topParsedElement);
			}
			if (replaceAll == true)
				return GetBestInsertionPoint(GetFirstExpression(expressionsToReplace), expressionsToReplace);
			else
				return GetBestInsertionPoint(target, expressionsToReplace);
		}
		/// <summary>
		/// Calls and indexers with arguments are passed to GetCorrectTopForIWithArguments, because
		/// their argument may get its value partway through the block; other targets use the
		/// block's first node. A false result or a null node makes GetInsertionPoint fall back to
		/// the best insertion point.
		/// </summary>
		private bool GetCorrectTopCurrentBlockNode(LanguageElement parentMethod, Expression target, out LanguageElement correctNode)
		{
			correctNode = null;
			if ((parentMethod == null) || (parentMethod.Nodes == null) || (parentMethod.Nodes.Count == 0))
				return false;
			MethodCallExpression methodCall = target as MethodCallExpression;
			if ((methodCall != null) && (methodCall.Arguments != null) && (methodCall.Arguments.Count > 0))
				return GetCorrectTopForIWithArguments(parentMethod, methodCall, out correctNode);
			IndexerExpression indexerExpression = target as IndexerExpression;
			if ((indexerExpression != null) && (indexerExpression.Arguments != null) && (indexerExpression.Arguments.Count > 0))
				return GetCorrectTopForIWithArguments(parentMethod, indexerExpression, out correctNode);
			correctNode = parentMethod.Nodes[0] as LanguageElement;
			return true;
		}
		/// <summary>
		/// Handles targets with exactly one non-primitive argument, whose variable must already
		/// hold its value where the declaration goes. An initialized local with no assignments puts
		/// it after the declaration. A plain local or an out parameter assigned exactly once puts
		/// it after that assignment. Any other parameter that is never assigned puts it at the top
		/// of the block. Anything else returns false, including for and foreach loop variables.
		/// </summary>
		bool GetCorrectTopForIWithArguments(LanguageElement parentMethod, IWithArguments withArgs, out LanguageElement correctNode)
		{
			correctNode = null;
			Expression outParam = null;
			// Example: for Foo(x, 5), 5 is primitive, so the count is 1 and outParam is x; two
			// non-primitive arguments, or none, end here with false.
			if ((GetNotPrimitiveArgsCount(withArgs, out outParam) > 1) || (outParam == null))
				return false;
			LanguageElement outParamDeclaration = outParam.GetDeclaration() as LanguageElement;
			if (outParamDeclaration == null)
				return false;
			if ((outParamDeclaration.Parent is For) || (outParamDeclaration.Parent is ForEach))
				return false;
			ArrayList outParamAssignments = CodeRush.Refactoring.CollectAssignments(outParamDeclaration);
			if (outParamDeclaration is InitializedVariable)
			{
				if (outParamAssignments.Count == 0)
				{
					correctNode = outParamDeclaration.NextCodeSibling;
					return true;
				}
				return false;
			}
			if (outParamDeclaration is Variable)
			{
				if (outParamAssignments.Count == 1)
				{
					correctNode = ((LanguageElement)outParamAssignments[0]).NextCodeSibling;
					return true;
				}
				return false;
			}
			Param param = outParamDeclaration as Param;
			if (param == null)
				return false;//really we shouldn't be here
			if (param.Direction == ArgumentDirection.Out)
			{
				if (outParamAssignments.Count == 1)
				{
					correctNode = ((LanguageElement)(outParamAssignments[0])).NextCodeSibling;
					return true;
				}
				return false;
			}
			if (outParamAssignments.Count == 0)
			{
				correctNode = (LanguageElement)parentMethod.Nodes[0];
				return true;
			}
			return false;
		}
		/// <summary>
		/// Counts the arguments that are not IPrimitiveExpression and returns the last one found
		/// through argument; for Foo(1, x, "s") the result is 1 with argument x. Null input gives 0
		/// and null.
		/// </summary>
		private int GetNotPrimitiveArgsCount(IWithArguments withArgs, out Expression argument)
		{
			int result = 0;
			argument = null;
			if (withArgs == null || withArgs.Args == null)
				return result;
			for (int i = 0; i < withArgs.Args.Count; i++)
			{
				Expression tempArg = withArgs.Args[i] as Expression;
				if (tempArg is IPrimitiveExpression)
					continue;
				result++;
				argument = tempArg;
			}
			return result;
		}
		/// <summary>
		/// Releases the document bindings set up by CalculateRangesToReplace; Apply calls it from
		/// its finally block.
		/// </summary>
		private void RemoveRangesBinding(ArrayList ranges)
		{
			if (ranges == null)
				return;
			for (int i = 0; i < ranges.Count; i++)
				((SourceRange)ranges[i]).RemoveAllBindings();
		}
		/// <summary>
		/// Replaces each bound range with the variable name, after breaking any existing links in
		/// that range so the new text can join list. An XML expression inside an HTML element gets
		/// an embedded &lt;%= name %&gt; block instead of the bare name. Each non-empty new range
		/// is added to list, and an empty variableName leaves the document untouched.
		/// </summary>
		private void ReplaceAllExpressions(TextDocument textDocument, Expression target, ArrayList ranges, string variableName, ILinkedIdentifierList list)
		{
			if (ranges == null || textDocument == null || variableName == string.Empty)
				return;
			for (int i = 0; i < ranges.Count; i++)
			{
				SourceRange SearchRange;
				SourceRange range = (SourceRange)ranges[i];
				SearchRange = range.Clone();
				CodeRush.LinkedIdentifiers.BreakAllLinksInRange(textDocument, SearchRange);
				SourceRange newRange = SourceRange.Empty;
				if (target is XmlExpression && target.Parent is HtmlElement)
				{
					textDocument.SetText(SearchRange, "");
					SourceRange start = textDocument.InsertText(SearchRange.Start, "<%= ");
					newRange = textDocument.InsertText(start.End, variableName);
					textDocument.InsertText(newRange.End, " %>");
				}
				else
					newRange = textDocument.SetText(SearchRange, variableName);
				if (list != null && newRange.IsEmpty == false)
					list.Add(newRange, true);
			}
		}
		/// <summary>
		/// When blockInfo asks for braces, the end tag is inserted first, directly if it starts
		/// with a semicolon and on a new line otherwise. The code is then expanded at the caret,
		/// and finally the start tag goes at BlockStartPoint. The expanded range is bound before
		/// the start tag goes in, so its end still holds afterwards. The result runs from the start
		/// tag, or from point when there is none, to the end of the code.
		/// </summary>
		private SourceRange InsertDeclaration(TextDocument document, CodeInsertionPoint point, BlockInformationArgs blockInfo, string code)
		{
			if (document == null || blockInfo == null)
				return SourceRange.Empty;
			SourceRange declRange = new SourceRange(point.Point, point.Point);
			SourceRange end = new SourceRange(point.Point, point.Point);
			if (!blockInfo.BlockEndPoint.IsEmpty)
			{
				if (blockInfo.BlockEndTag.StartsWith(";"))
					end = document.InsertText(blockInfo.BlockEndPoint, blockInfo.BlockEndTag);
				else
					end = document.InsertText(blockInfo.BlockEndPoint, CodeRush.StrUtil.CreateCRLFPair() + blockInfo.BlockEndTag);
			}
			CodeRush.Caret.MoveTo(point.Point);
			end = CodeRush.TextExpansions.Insert(code);
			end.BindToCode(document);
			if (!blockInfo.BlockStartPoint.IsEmpty)
				declRange = document.InsertText(blockInfo.BlockStartPoint, blockInfo.BlockStartTag + CodeRush.StrUtil.CreateCRLFPair());
			SourceRange result = new SourceRange(declRange.Start, end.End);
			end.RemoveAllBindings();
			return result;
		}
		/// <summary>
		/// The back-assignment goes after the block-level node that holds the last expression in
		/// the collection, searched within the common parent of all of them. A null or empty
		/// collection gives an empty point.
		/// </summary>
		private SourcePoint GetBackAssignInsertionPoint(LanguageElementCollection expressions)
		{
			if (expressions == null || expressions.Count == 0)
				return SourcePoint.Empty;
			int count = expressions.Count;
			Expression topmostExpression = expressions[count-1] as Expression;
			LanguageElement scope = SourceModelUtils.GetCommonParent(expressions);
			return GetStatementInsertionPoint(scope, topmostExpression);
		}
		/// <summary>
		/// Climbs from the expression's parent and returns the node whose parent is scope or a
		/// method or accessor, such as the body statement holding the expression. Running off the
		/// root gives null.
		/// </summary>
		private LanguageElement GetBlockLevelParentNode(LanguageElement scope, Expression expression)
		{
			if (expression == null)
				return null;
			LanguageElement result = expression.Parent;
			while ((result != null) && !IsMethodOrAccessor(result.Parent))
			{
				if (result.Parent == scope)
					break;
				result = result.Parent;
			}
			return result;
		}
		private SourcePoint GetStatementInsertionPoint(LanguageElement scope, Expression expression)
		{
			LanguageElement parentNode = GetBlockLevelParentNode(scope, expression);
			if (parentNode == null)
				return SourcePoint.Empty;
			return parentNode.Range.End;
		}
		/// <summary>
		/// Writes an assignment of the linked name back to target after point and adds that link to
		/// linkList so it renames along with the declaration. Apply uses it for value-type indexer
		/// elements, so changes made to the local copy reach the indexer. An empty point does
		/// nothing.
		/// </summary>
		private void InsertBackAssignment(TextDocument doc, Expression target, SourcePoint point, string variableName, ILinkedIdentifierList linkList)
		{
			if (point.IsEmpty)
				return;
			string text = TextCommands.Link(variableName);
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			eb.AddAssignment(null, target, text);
			string assignmentCode = "\r\n" + eb.GenerateCode();
			CodeRush.Caret.MoveTo(point);
			SourceRange newRange = CodeRush.TextExpansions.Insert(assignmentCode);
			AddLinkToList(doc, newRange, linkList);
		}
		/// <summary>
		/// Takes the first linked identifier in range, remembers its range, breaks the links there,
		/// and adds the remembered range to linkList. This moves the identifier into the
		/// declaration's list.
		/// </summary>
		private void AddLinkToList(TextDocument doc, SourceRange range, ILinkedIdentifierList linkList)
		{
			ILinkedIdentifier identifierToBind = FindFirst(doc, range);
			if (identifierToBind == null)
				return;
			SourceRange newRange = identifierToBind.Range;
			CodeRush.LinkedIdentifiers.BreakAllLinksInRange(doc, range);
			if (linkList != null)
				linkList.Add(newRange);
		}
		/// <summary>
		/// Unwraps any number of parentheses, so ((a[i])) yields a[i]; any other expression gives
		/// null.
		/// </summary>
		private IndexerExpression GetIndexerExpression(Expression target)
		{
			IndexerExpression indexerResult = target as IndexerExpression;
			if (indexerResult != null)
				return indexerResult;
			ParenthesizedExpression parenthesizedResult = target as ParenthesizedExpression;
			if (parenthesizedResult != null)
				return GetIndexerExpression(parenthesizedResult.Expression);
			return null;//target is not allowed here
		}
		/// <summary>
		/// A back-assignment is needed only when the target, after removing parentheses, is an
		/// indexer whose property has a setter and whose resolved type is a value type.
		/// </summary>
		private bool NeedToInsertBackAssignment(Expression target)
		{
			if (target == null)
				return false;
			IndexerExpression indexer = GetIndexerExpression(target);
			if (indexer == null)
				return false;
			return IsValueType(indexer);
		}
		private bool IsValueType(IndexerExpression indexer)
		{
			if (indexer == null)
				return false;
			ITypeElement expressionType = ParserServices.SourceTreeResolver.ResolveExpression(indexer) as ITypeElement;
			if (!IndexerPropertyHasSetter(indexer))
				return false;
			return DefaultValueGenerator.IsValueType(expressionType);
		}
		private bool IndexerPropertyHasSetter(IndexerExpression indexer)
		{
			if (indexer == null)
				return false;
			IPropertyElement indexerProperty = GetIndexerDeclaration(indexer);
			return ((indexerProperty != null) && (indexerProperty.SetMethod != null));
		}
		/// <summary>
		/// Resolves the qualifier's type and returns the first indexed property, in enumeration
		/// order, whose parameter count equals the indexer's argument count. It gives null if the
		/// qualifier or its type can't be resolved.
		/// </summary>
		private IPropertyElement GetIndexerDeclaration(IndexerExpression indexer)
		{
			if (indexer == null)
				return null;
			Expression typeExpression = indexer.Qualifier;
			if (typeExpression == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			ITypeElement elementType = typeExpression.Resolve(resolver) as ITypeElement;
			if (elementType == null)
				return null;
			int argsCount = indexer.Arguments.Count;
			foreach (IElement element in SourceModelUtils.GetElementEnumerator(elementType, ElementFilters.Property))
			{
				IPropertyElement property = element as IPropertyElement;
				if ((property != null) && property.IsIndexed && property.Parameters.Count == argsCount)
					return property;
			}
			return null;
		}
		/// <summary>
		/// When the insertion point is an expression that forms a C# lambda body, that body must
		/// become a braced block. The opening brace goes at the expression's start. If the lambda
		/// is a call argument, the tag semicolon, new line, closing brace goes after the lambda.
		/// Otherwise a closing brace and semicolon go at the end of the enclosing statement or
		/// variable. Any other case returns info with no braces.
		/// </summary>
		private BlockInformationArgs GetBlockInfoForLambaExpression(CodeInsertionPoint point)
		{
			BlockInformationArgs info = new BlockInformationArgs();
			if (CodeRush.Language.IsCSharp == false || point == null)
				return info;
			Expression pointElement = point.Element as Expression;
			if (pointElement == null)
				return info;
			LambdaExpression anonymousExpression = pointElement.Parent as LambdaExpression;
			if (anonymousExpression == null)
				return info;
			LanguageElement blockParentElement = anonymousExpression.GetParentStatementOrVariable();
			if (blockParentElement == null)
				return info;
			bool anonimousExpressionIsMethodCall = anonymousExpression.Parent is MethodCall || anonymousExpression.Parent is MethodCallExpression;
			info.BlockStartPoint = pointElement.Range.Start;
			info.BlockEndPoint = anonimousExpressionIsMethodCall ? anonymousExpression.Range.End : blockParentElement.Range.End;
			info.BlockStartTag = "{";
			info.BlockEndTag = anonimousExpressionIsMethodCall ? ";\r\n}" : "};";
			return info;
		}
		private void Apply(TextDocument textDocument, Expression target, LanguageElement scope, CodeInsertionPoint insertionPoint, LanguageElementCollection expressionsToReplace, string variableName, string code)
		{
			SourcePoint backAssignInsertionPoint = SourcePoint.Empty;
			// The scope range is bound so it still covers the scope after the insertions; it is
			// used for formatting at the end.
			SourceRange scopeSourceRange = scope.Range.Clone();
			scopeSourceRange.BindToCode(textDocument);
			ArrayList ranges = CalculateRangesToReplace(expressionsToReplace, textDocument);
			// Linked-identifier deletion stays locked during the edits and is unlocked in the
			// finally block even if an edit throws.
			CodeRush.LinkedIdentifiers.LockDelete();
			try
			{
				CodeRush.Caret.MoveTo(insertionPoint.Point);
				// The language reports whether the parenting statement at the insertion point
				// needs braces added. In C#, when it needs none, a lambda body is checked next.
				BlockInformationArgs blockInfo = CodeRush.Language.GetBlockNecessityInformation(insertionPoint.ParentParentingStatement);
				if (blockInfo.BlockEndPoint.IsEmpty && blockInfo.BlockStartPoint.IsEmpty && CodeRush.Language.IsCSharp)
					blockInfo = GetBlockInfoForLambaExpression(insertionPoint);
				// The back-assignment need and its point are worked out before any edit, while the
				// parsed tree still matches the text. The point is then bound so it moves with
				// later insertions.
				bool needToInsertBackAssignment = NeedToInsertBackAssignment(target);
				backAssignInsertionPoint = GetBackAssignInsertionPoint(expressionsToReplace);
				if (!backAssignInsertionPoint.IsEmpty)
					backAssignInsertionPoint.BindToCode(textDocument);
				SourceRange declRange = InsertDeclaration(textDocument, insertionPoint, blockInfo, code);
				ILinkedIdentifier firstLinkedIdentifier = FindFirst(textDocument, declRange);
				if (firstLinkedIdentifier == null)
					Log.SendWarning("Introduce Local declaraion linked identifier not found -- declaration and references will not be linked.");
				ILinkedIdentifierList linkedIdentifiers = null;
				if (firstLinkedIdentifier != null)
				{
					linkedIdentifiers = firstLinkedIdentifier.List;
					// AutoDismissAll is turned on while the replacements and the back-assignment
					// are added to the list, and turned off afterwards.
					linkedIdentifiers.Options |= LinkedIdentifierListOptions.AutoDismissAll;
				}
				
				ReplaceAllExpressions(textDocument, target, ranges, variableName, linkedIdentifiers);
				if (needToInsertBackAssignment)
					InsertBackAssignment(textDocument, target, backAssignInsertionPoint, variableName, linkedIdentifiers);
				
				if (linkedIdentifiers != null)
				{
					linkedIdentifiers.Options &= ~(LinkedIdentifierListOptions.AutoDismissAll);
				}
				// Formats the bound scope, then selects the declared name, passing its end before
				// its start.
				textDocument.Format(scopeSourceRange, false);
				if (firstLinkedIdentifier != null)
					textDocument.SelectText(firstLinkedIdentifier.Range.End, firstLinkedIdentifier.Range.Start);
			}
			finally
			{
				if (!backAssignInsertionPoint.IsEmpty)
					backAssignInsertionPoint.RemoveAllBindings();
				scopeSourceRange.RemoveAllBindings();
				RemoveRangesBinding(ranges);
				CodeRush.LinkedIdentifiers.UnlockDelete();
				CodeRush.LinkedIdentifiers.Invalidate(textDocument);
			}
		}
		/// <summary>
		/// Preserves order, drops nulls and keeps only the first occurrence of each element, so [a,
		/// b, a, null] yields [a, b]. Null input gives null.
		/// </summary>
		private static LanguageElementCollection RemoveDuplicateLocals(LanguageElementCollection locals)
		{
			if (locals == null)
				return null;
			Hashtable hash = new Hashtable();
			LanguageElementCollection newLocals = new LanguageElementCollection();
// Add each element if it is not listed in the hash
			for (int i = 0, level = locals.Count; i < level; i++)
			{
				LanguageElement local = locals[i];
				if (local != null && !hash.ContainsKey(local))
				{
					newLocals.Add(local);
					hash.Add(local, null);
				}
			}
			return newLocals;
		}
		private static bool ExpressionIsVerbatimString(Expression expr)
		{
			if (expr == null)
				return false;
			PrimitiveExpression expression = expr as PrimitiveExpression;
			if (expression == null)
				return false;
			return expression.IsVerbatimStringLiteral;
		}
		/// <summary>
		/// Checks the target and each of its sub-expressions. A verbatim string literal anywhere
		/// makes GetRefactoringInfo put an AlignNewLines(false) text command in front of the
		/// generated code.
		/// </summary>
		private static bool ExpressionContainsVerbatimString(Expression target)
		{
			if (target == null)
				return false;
			if (ExpressionIsVerbatimString(target))
				return true;
			foreach (object exprInstance in target.AllExpressions)
			{
				if (ExpressionIsVerbatimString((Expression)exprInstance))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when the qualified expression's start element is a MemberAccessExpression.
		/// GetParentWithStatementForMemberAccess only looks for an enclosing With statement in that
		/// case.
		/// </summary>
		private static bool IsMemberAccessExpression(Expression expression)
		{
			if (expression == null)
				return false;
			LanguageElement startElement = QualifiedExpressionHelper.GetStartElement(expression);
			if (startElement == null)
				return false;
			return (startElement is MemberAccessExpression);
		}
		private static bool IsWithBlockMemberAccess(Expression expression)
		{
			return GetParentWithStatementForMemberAccess(expression) != null;
		}
		private static LanguageElement GetParentWithStatementForMemberAccess(Expression expression)
		{
			if (IsMemberAccessExpression(expression) == false)
				return null;
			return expression.GetParent(LanguageElementType.WithStatement);
		}
		/// <summary>
		/// Two expressions match when their enclosing With statements for member access are the
		/// same element. Two non-member-access expressions both give null and so match; only two
		/// null arguments return false.
		/// </summary>
		private static bool InsideSameWithStatement(Expression first, Expression second)
		{
			if (first == null && second == null)
				return false;
			LanguageElement firstParentWith = GetParentWithStatementForMemberAccess(first);
			LanguageElement secondParentWith = GetParentWithStatementForMemberAccess(second);
			return firstParentWith == secondParentWith;
		}
		/// <summary>
		/// Keeps the target and the candidates that share its With statement. A member access that
		/// looks identical but sits in a different With statement is therefore not replaced.
		/// </summary>
		private static LanguageElementCollection GetExpressionsInsideSameWithStatement(LanguageElementCollection expressions, Expression target)
		{
			LanguageElementCollection newExpressions = new LanguageElementCollection();
			foreach(Expression expression in expressions)
			{
				if (expression == target || InsideSameWithStatement(target, expression))
					newExpressions.Add(expression);
			}
			return newExpressions;
		}
		/// <summary>
		/// Narrows scope to where the target's locals are declared. With no locals the given scope
		/// is kept; with one it is that declaration's parent; with several it is their common
		/// parent. An accessor scope is returned unchanged without looking at locals.
		/// </summary>
		public static LanguageElement GetIntroduceLocalScope(LanguageElement scope, Expression target)
		{
			if (scope is Accessor)
				return scope;
			LanguageElementCollection localDeclarations = DevExpress.Refactor.Core.SourceUtils.GetUsedLocalDeclarations(target);
			localDeclarations = RemoveDuplicateLocals(localDeclarations);
			if (localDeclarations == null || localDeclarations.Count == 0)
				return scope;
			if (localDeclarations.Count == 1)
				return localDeclarations[0].Parent;
			return SourceModelUtils.GetCommonParent(localDeclarations);
		}
		public static LanguageElementCollection GetExpressionsToReplace(LanguageElement scope, Expression target)
		{
			return GetExpressionsToReplace(scope, target, true);
		}
		/// <summary>
		/// If the narrowed scope is a type or namespace, the original scope is used, so the search
		/// stays inside the member. Without replaceAll, only the target is listed.
		/// </summary>
		public static LanguageElementCollection GetExpressionsToReplace(LanguageElement scope, Expression target, bool replaceAll)
		{
			LanguageElementCollection expressionsToReplace = new LanguageElementCollection();
			LanguageElement introduceLocalScope = GetIntroduceLocalScope(scope, target);
			if (ElementFilters.IsTypeOrNamespace(introduceLocalScope))
				introduceLocalScope = scope;
			if (replaceAll == true)
			{
				expressionsToReplace = FindExpressionsIdenticalTo(introduceLocalScope, target);
				if (IsWithBlockMemberAccess(target))
					expressionsToReplace = GetExpressionsInsideSameWithStatement(expressionsToReplace, target);
			}
			else
				expressionsToReplace.Add(target);
			return expressionsToReplace;
		}
		private bool IsNullLiteral(Expression expression)
		{
			if (expression == null)
				return false;
			PrimitiveExpression primitive = expression as PrimitiveExpression;
			if (primitive == null)
				return false;
			return primitive.IsNullLiteral;
		}
		/// <summary>
		/// Scope is the first one found of: the anonymous expression, the method or accessor, the
		/// script scope, then the enclosing statement or variable. Without an insertion point it
		/// logs an error and returns empty name and code, and Refactor stops when the point is null
		/// or empty.
		/// </summary>
		public void GetRefactoringInfo(Expression target, TextDocument textDocument, bool replaceAll, out LanguageElement scope, out LanguageElementCollection identicalExpressions, out CodeInsertionPoint insertionPoint, out string variableName, out string newCode)
		{
			variableName = string.Empty;
			newCode = string.Empty;
			scope = target.GetAnonymousExpression();
			if (scope == null)
				scope = target.GetParentMethodOrAccessor();
			if (scope == null && ScriptScopeModel.IsSuitableUsage(target))
				scope = ScriptScopeModel.GetParentScope(target) as LanguageElement;
			if (scope == null)
				scope = target.GetParentStatementOrVariable();
			identicalExpressions = GetExpressionsToReplace(scope, target, replaceAll);
			insertionPoint = GetInsertionPoint(identicalExpressions, target, replaceAll);
			if (insertionPoint == null || insertionPoint.Point.IsEmpty)
			{
				Log.SendError("Could not get best insertion point.");
				return;
			}
			// For a parenthesized target the initializer is the inner text, so (a + b) gives a +
			// b; parentheses come back only when Options.EmbedInParens is set.
			SourceRange expressionSourceRange = target.Range;
			ParenthesizedExpression parenExpression = target as ParenthesizedExpression;
			if (parenExpression != null)
			{
				if (parenExpression.Expression != null)
					expressionSourceRange = parenExpression.Expression.Range;
			}
			string initExpressionString = textDocument.GetText(expressionSourceRange);
			XmlLiteralExtraction xmlExtraction = target as XmlLiteralExtraction;
			if (xmlExtraction != null)
				initExpressionString = xmlExtraction.QuoteValue(initExpressionString);
			IElement elementForExpression = ParserServices.SourceTreeResolver.ResolveExpression(target);
			// A value whose type involves an anonymous type has no writable type name, so an
			// implicit declaration is produced.
			if (elementForExpression != null && CodeRush.Source.ContainsAnonymousType(elementForExpression))
			{
				variableName = GetVariableName(target);
				newCode = GetImplicitVariableCodeString(variableName, initExpressionString);
			}
			else
			{
				TypeReferenceExpression typeRef = null;
				// The type is tried in order: for a null literal, the type expected by its
				// context; for a Visual Basic array creation, a clone of its base type; then the
				// inferred expression type; and finally object.
				if (IsNullLiteral(target))
				{
					string typeName = CodeRush.Refactoring.GetExpressionTypeFromContext(target);
					if (string.IsNullOrEmpty(typeName) == false)
						typeRef = new TypeReferenceExpression(typeName);
				}
				if (typeRef == null && CodeRush.Language.GetActiveLanguageID(target) == "Basic" && target is ArrayCreateExpression)
					typeRef = ((ArrayCreateExpression)target).BaseType.Clone() as TypeReferenceExpression;
				if (typeRef == null)
					typeRef = DevExpress.Refactor.Core.SourceUtils.GetExpressionTypeReference(target);
				if (typeRef == null)
					typeRef = new TypeReferenceExpression("object");
				variableName = GetVariableName(target);
				newCode = GetVariableCodeString(variableName, typeRef, initExpressionString);
			}
			if (ExpressionContainsVerbatimString(target))
				newCode = "«AlignNewLines(false)»" + newCode;
		}
		/// <summary>
		/// Uses the computed point unless the picker option is on and a picker location exists. In
		/// that case the picker's active element wins, then its top element, then its bottom one.
		/// Nothing is applied without a usable point.
		/// </summary>
		public void Refactor(Expression target, TextDocument textDocument, TargetPickerLocation pickerLocation, bool replaceAll)
		{
			if (target == null || textDocument == null)
				return;

			string			newCode;
			string			variableName;
			CodeInsertionPoint	insertionPoint;
			LanguageElement		scope;
			LanguageElementCollection	identicalExpressions;
			GetRefactoringInfo(
				target, textDocument, replaceAll, 
				out scope, out identicalExpressions, 
				out insertionPoint, out variableName, out newCode);
			if (Options.VariablePosition == VariablePosition.UsePicker && pickerLocation != null)
			{
				if (pickerLocation.ActiveElement != null)
					insertionPoint = new CodeInsertionPoint(pickerLocation.ActiveElement);
				else
				{
					if (pickerLocation.TopElement != null)
						insertionPoint = new CodeInsertionPoint(pickerLocation.TopElement);
					else if (pickerLocation.BottomElement != null)
						insertionPoint = new CodeInsertionPoint(pickerLocation.BottomElement);
				}
			}
			if (insertionPoint == null || insertionPoint.Point.IsEmpty)
				return;
			Apply(textDocument, target, scope, insertionPoint, identicalExpressions, variableName, newCode);
		}

		public string GetIntroduceLocalSmartPaste(Expression target, LanguageElement context, string text)
		{
			return GetIntroduceLocalSmartPaste(target, string.Empty, context, text);
		}
		/// <summary>
		/// Builds declaration text for pasted text. The type is fullTypeName when given, else the
		/// target's inferred type, else object. A null context gives an empty string. The
		/// declaration's final line terminator is removed, then a GotoCutPoint command, a marker
		/// and a link to the variable name are appended.
		/// </summary>
		public string GetIntroduceLocalSmartPaste(Expression target, string fullTypeName, LanguageElement context, string text)
		{
			if(context == null)
				return string.Empty;
				
			if(context.GetParentMethodOrAccessor() == null)
				target.GetAnonymousExpression();
				
			TypeReferenceExpression typeRef = null;
			string fullTypeNameToUse = fullTypeName;
			if(fullTypeNameToUse != null && fullTypeNameToUse.Length > 0)
				typeRef = new TypeReferenceExpression(fullTypeNameToUse);
			else
			{
				// A type-inference exception is logged and swallowed, leaving typeRef null so
				// object is used.
				try
				{
					typeRef = DevExpress.Refactor.Core.SourceUtils.GetExpressionTypeReference(target);
				}
				catch(Exception ex)
				{
					Log.SendException(ex);
				}
			}
			if (typeRef == null)
				typeRef = new TypeReferenceExpression("object");
				
			string variableName = GetVariableName(target);
			string newCode = GetVariableCodeString(variableName, typeRef, text);
			newCode = CodeRush.StrUtil.RemoveLastLineTerminator(newCode);
			string linkPart = CodeRush.TextCommands.Format("Link", variableName);
			string markerPart = CodeRush.TextCommands.Format("Marker");
			linkPart = string.Format("{0}{1}", markerPart, linkPart);
			
			StringBuilder result = new StringBuilder(string.Empty);
			result.Append(newCode);
			result.Append(CodeRush.TextCommands.Format("GotoCutPoint"));
			result.Append(linkPart);
			return result.ToString();
		}
						
		private IntroduceLocalOptions _Options;
		public IntroduceLocalOptions Options
		{
			get
			{
				return _Options;
			}
			set
			{
				_Options = value;
			}
		}
	}
}
