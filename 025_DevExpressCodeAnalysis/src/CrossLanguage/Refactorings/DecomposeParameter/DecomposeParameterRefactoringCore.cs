/*
 * Splits one method parameter into several new parameters, rewriting the method, every definition
 * found by the method's reference search, and every call site. Collect resolves the parameter
 * under the span to its source definition and finds its method. It then gathers each related
 * definition, sorting the parameter's usages into arguments passed on and member accesses, and
 * gathers each call. IsAvailable runs Collect and checks parameter, call and declaration rules;
 * Apply runs Collect again and queues usage, argument and parameter edits in that order before
 * applying them. Language-specific work goes through a helper picked by the node's language, and
 * an unknown language makes most steps return null or false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.ChangeManager;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeRush.Platform.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using static DevExpress.CodeAnalysis.Refactorings.SelectionAnnotations;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
	/// <summary>
	/// Holds one request's span, node, solution and token; each public call rebuilds its context
	/// from these rather than caching it.
	/// </summary>
	internal class DecomposeParameterRefactoringCore {
		[System.Diagnostics.DebuggerStepThrough]
		static bool IsKnownLanguage(string language) => HelperFor(language) != null;

		[System.Diagnostics.DebuggerStepThrough]
		static DecomposeParameterHelper HelperFor(SyntaxNode node) => HelperFor(node.Language);

		[System.Diagnostics.DebuggerStepThrough]
		static DecomposeParameterHelper HelperFor(string language) => DecomposeParameterHelper.ForKnownLanguage(language);

		[System.Diagnostics.DebuggerStepThrough]
		Task<SemanticModel> GetSemanticModelAsync(SyntaxNode node) {
			var helpr = HelperFor(node);
			if (helpr == null)
				return Task.FromResult<SemanticModel>(null);

			return helpr.GetSemanticModelAsync(node, Solution, CancellationToken);
		}

		/// <summary>
		/// Tries the referenced symbol first and falls back to the declared symbol, so a
		/// declaration node such as a method declaration still resolves; a symbol of another kind
		/// comes back null through the as cast.
		/// </summary>
		async Task<T> GetSymbolAsync<T>(SyntaxNode node) where T : class, ISymbol {
			if (node == null)
				return null;

			if (!IsKnownLanguage(node.Language))
				return null;

			var semantic = await GetSemanticModelAsync(node).ConfigureAwait(false);

			var symbol = semantic.GetSymbolInfo(node, CancellationToken).Symbol;
			if (symbol == null)
				symbol = semantic.GetDeclaredSymbol(node, CancellationToken);

			if (symbol == null)
				return null;

			return symbol as T;
		}

		/// <summary>
		/// Finding the parameter under the span is left to the language helper; a null node or
		/// unknown language gives a completed null task.
		/// </summary>
		Task<IParameterSymbol> FindParameterSymbolAsync(TextSpan span, SyntaxNode node) {
			if (node == null)
				return Task.FromResult<IParameterSymbol>(null);

			var helpr = HelperFor(node);
			if (helpr == null)
				return Task.FromResult<IParameterSymbol>(null);

			return helpr.GetParameterSymbol(span, node, Solution, CancellationToken);
		}

		Task<SyntaxNode> GetSyntaxAsync(ISymbol symbol) {
			if (symbol == null)
				return Task.FromResult<SyntaxNode>(null);

			if (!IsKnownLanguage(symbol.Language))
				return Task.FromResult<SyntaxNode>(null);

			// Only the first declaring reference is used, so a symbol declared in several places
			// yields just one of them, and a symbol with no source declaration yields null.
			var syntaxRef = symbol.DeclaringSyntaxReferences.FirstOrDefault();
			if (syntaxRef == null)
				return Task.FromResult<SyntaxNode>(null);

			return syntaxRef.GetSyntaxAsync(CancellationToken);
		}

		public DecomposeParameterRefactoringCore(TextSpan span, SyntaxNode node, Solution solution, CancellationToken cancellationToken) {
			Span = span;
			Node = node;
			Solution = solution;
			CancellationToken = cancellationToken;
		}

		TextSpan Span { get; }
		SyntaxNode Node { get; }
		Solution Solution { get; }
		CancellationToken CancellationToken { get; }

		/// <summary>
		/// Exposed as a delegate so loops can call it like a method; each call reads the stored
		/// token at that moment.
		/// </summary>
		Action ThrowIfCancellationRequested => () => CancellationToken.ThrowIfCancellationRequested();

		/// <summary>
		/// Takes the parameter at the given position in this definition and returns every source
		/// location referring to it, flattened across reference groups. The position comes from the
		/// original method, so each related definition is expected to list the parameter at the
		/// same index.
		/// </summary>
		async Task<IEnumerable<Location>> FindParameterLocationsAsync(int parameterIndex, IMethodSymbol scopeSymbol) {
			var targetParameterSymbol = scopeSymbol.Parameters[parameterIndex];
			if (targetParameterSymbol == null)
				return null;

			var parameterReferenceSymbols = await SymbolFinder.FindReferencesAsync(targetParameterSymbol, Solution, CancellationToken).ConfigureAwait(false);

			return parameterReferenceSymbols.SelectMany(x => x.Locations).Select(x => x.Location);
		}

		/// <summary>
		/// Any step that can't resolve returns null for the whole context, and callers treat null
		/// as "not applicable".
		/// </summary>
		async Task<Context> Collect() {
			if (Node == null)
				return null;

			if (!IsKnownLanguage(Node.Language))
				return null;

			var targetParameterSymbol = await FindParameterSymbolAsync(Span, Node).ConfigureAwait(false);
			if (targetParameterSymbol == null)
				return null;

			// The symbol under the span may not be the source definition; mapping it there gives a
			// parameter whose declaring syntax can be edited, and a parameter with no source
			// definition stops here.
			var sourceParameterSymbol = await SymbolFinder.FindSourceDefinitionAsync(targetParameterSymbol, Solution, CancellationToken).ConfigureAwait(false);
			targetParameterSymbol = sourceParameterSymbol as IParameterSymbol;
			if (targetParameterSymbol == null)
				return null;

			var parameterSyntax = await GetSyntaxAsync(targetParameterSymbol).ConfigureAwait(false);
			if (parameterSyntax == null)
				return null;
			var methodDeclarationNode = HelperFor(parameterSyntax).GetMethodDeclarationNode(parameterSyntax);
			if (methodDeclarationNode == null)
				return null;
			var methodSymbol = await GetSymbolAsync<IMethodSymbol>(methodDeclarationNode).ConfigureAwait(false);

			var targetMethodSymbol = methodSymbol;
			if (targetMethodSymbol == null)
				return null;
			// IndexOf returns -1 when the parameter isn't in the resolved method's list, and that
			// case ends the search.
			var targetParameterIndex = targetMethodSymbol.Parameters.IndexOf(targetParameterSymbol);
			if (targetParameterIndex < 0 || targetParameterIndex >= targetMethodSymbol.Parameters.Length)
				return null;

			// Each returned group has a Definition (the method itself or a related one such as an
			// override) and its reference locations; with no groups there is nothing to rewrite.
			var references = await SymbolFinder.FindReferencesAsync(targetMethodSymbol, Solution, CancellationToken).ConfigureAwait(false);
			if (!references.Any())
				return null;

			List<Declaration> declarations = new List<Declaration>();
			foreach (var reference in references) {
				ThrowIfCancellationRequested();

				// Every definition must be a method in a known language with syntax, a document
				// and a semantic model; one failure abandons the whole refactoring instead of
				// editing only part of the set.
				var declarationSymbol = reference.Definition as IMethodSymbol;
				if (declarationSymbol == null || !IsKnownLanguage(declarationSymbol.Language))
					return null;
				var declarationSyntax = await GetSyntaxAsync(declarationSymbol).ConfigureAwait(false);
				if (declarationSyntax == null)
					return null;
				var declarationDocument = Solution.GetDocument(declarationSyntax.SyntaxTree);
				if (declarationDocument == null)
					return null;

				var declarationSemantic = await GetSemanticModelAsync(declarationSyntax).ConfigureAwait(false);
				if (declarationSemantic == null)
					return null;
				var helpr = HelperFor(declarationSyntax);

				var declaration = new Declaration(declarationSymbol, declarationSyntax, declarationDocument, declarationSemantic);
				var declarationParameterLocations = await FindParameterLocationsAsync(targetParameterIndex, declarationSymbol).ConfigureAwait(false);
				foreach (var parameterLocation in declarationParameterLocations) {
					ThrowIfCancellationRequested();

					var parameterNode = await parameterLocation.ToNode(CancellationToken).ConfigureAwait(false);
					// Usages that are arguments to some call become Argument entries; any other
					// usage must reduce to a member access, and one the helper can't turn into an
					// accessor rejects the parameter.
					if (helpr.IsArgumentSyntax(parameterNode)) {
						declaration.Entries.Add(new Argument(parameterNode));
					}
					else {
						var accessor = helpr.AccessorOf(parameterNode, declarationSemantic);
						if (accessor == null)
							return null;

						// The accessor's path, tail and conditional flags are copied so later
						// steps can rebuild the access on top of a new parameter.
						declaration.Entries.Add(new Expression(parameterNode) {
							Symbol = accessor.Symbol,
							Node = accessor.Node,
							Full = accessor.Full,
							Path = accessor.Path,
							Tail = accessor.Tail,
							IsConditional = accessor.IsConditional,
							FirstIsConditionalAccess = accessor.FirstIsConditionalAccess
						});
					}
				}
				declarations.Add(declaration);
			}

			// A second pass over the same groups maps each reference location to its invocation
			// node; implements clauses name the method without calling it, so they are skipped.
			var invocations = new List<Invocation>();
			foreach (var reference in references) {
				ThrowIfCancellationRequested();

				foreach (var referenceLocation in reference.Locations) {
					ThrowIfCancellationRequested();

					var invocationSyntax = await referenceLocation.Location.ToNode(CancellationToken).ConfigureAwait(false);
					if (invocationSyntax == null)
						return null;

					var helpr = HelperFor(invocationSyntax);
					if (helpr == null)
						return null;

					if (helpr.IsImplementsClause(invocationSyntax))
						continue;

					invocationSyntax = helpr.GetInvocationSyntax(invocationSyntax);
					if (invocationSyntax == null)
						return null;

					var invocationDocument = Solution.GetDocument(invocationSyntax.SyntaxTree);
					if (invocationDocument == null)
						return null;
					var invocationSemantic = await GetSemanticModelAsync(invocationSyntax).ConfigureAwait(false);
					if (invocationSemantic == null)
						return null;

					invocations.Add(new Invocation(reference.Definition as IMethodSymbol, invocationSyntax, invocationDocument, invocationSemantic));
				}
			}

			return new Context() {
				ParameterSymbol = targetParameterSymbol,
				ParameterIndex = targetParameterIndex,
				MethodSymbol = targetMethodSymbol,
				Declarations = declarations,
				Invocations = invocations
			};
		}

		/// <summary>
		/// Every call must pass an argument the helper can find for the parameter. A creation
		/// expression as that argument also needs room for a new local, because the rewrite moves
		/// it into a variable declared before the call.
		/// </summary>
		bool IsAvailableForInvocations(Context context) {
			foreach (var invocation in context.Invocations) {
				ThrowIfCancellationRequested();

				var helpr = HelperFor(invocation.Syntax);
				if (helpr == null)
					return false;

				if (!helpr.TryGetArgumentSyntax(context.ParameterIndex, context.ParameterSymbol, invocation.Syntax, out SyntaxNode argument, out SyntaxNode expression))
					return false;

				if (helpr.IsCreationSyntax(expression) && !helpr.CanIntroduceLocal(invocation.Syntax))
					return false;
			}
			return true;
		}

		/// <summary>
		/// result starts false and turns true only after a member-access entry passes, so a
		/// parameter with no such usage in any definition is rejected, even one only passed on
		/// recursively.
		/// </summary>
		bool IsAvailableForDeclarations(Context context) {
			bool result = false;

			foreach (var declaration in context.Declarations) {
				ThrowIfCancellationRequested();

				var methodSymbol = declaration.Symbol;
				// Definitions from metadata or marked extern have no body that could be edited.
				if (methodSymbol.IsDeclaredInMetadata())
					return false;
				if (methodSymbol.IsExtern)
					return false;

				// Index 0 of an extension method is its this parameter, which can't be split.
				if (context.ParameterIndex == 0 && methodSymbol.IsExtensionMethod)
					return false;

				var parameterSymbol = methodSymbol.Parameters[context.ParameterIndex];
				if (parameterSymbol.HasUnsupportedMetadata)
					return false;

				// Attributes, an explicit default value or an event-handler signature all reject
				// the parameter.
				if (parameterSymbol.GetAttributes().Any())
					return false;

				if (parameterSymbol.HasExplicitDefaultValue)
					return false;

				if (declaration.IsEventHandler())
					return false;

				foreach (var entry in declaration.Entries) {
					ThrowIfCancellationRequested();

					var helpr = HelperFor(entry.OriginalNode);
					if (helpr == null)
						return false;

					// A usage passed as an argument is allowed only when
					// context.IsRecursiveInvocation accepts the called method, where the rewrite
					// can forward the new parameters; passing it to any other method rejects.
					if (entry is Argument) {
						var declarationInvocationSyntax = helpr.GetInvocationSyntax(entry.OriginalNode);
						if (declarationInvocationSyntax == null)
							return false;

						if (!declaration.Semantic.IsInTree(declarationInvocationSyntax))
							return false;

						var declarationInvocationMethodSymbol = declaration.Semantic.GetSymbolInfo(declarationInvocationSyntax).Symbol as IMethodSymbol;
						if (declarationInvocationMethodSymbol == null)
							return false;
						// Mapped to the source definition so it can be compared with the collected
						// method symbols.
						declarationInvocationMethodSymbol = SymbolFinder.FindSourceDefinitionAsync(declarationInvocationMethodSymbol, Solution, CancellationToken).Result as IMethodSymbol;
						if (declarationInvocationMethodSymbol == null)
							return false;

						if (context.IsRecursiveInvocation(declarationInvocationMethodSymbol))
							continue;

						return false;
					}
					else if (entry is Expression) {
						var expression = entry as Expression;
						// For a member access, the first name to the right of the parameter is
						// resolved. It must be a property or field and must not be the left side
						// of an assignment.
						var expressionSymbolSyntax = helpr.GetFirstRightSyntaxOrDefault(expression.OriginalNode.Parent);
						if (expressionSymbolSyntax == null)
							return false;

						if (!declaration.Semantic.IsInTree(expressionSymbolSyntax))
							return false;
						var expressionSymbol = declaration.Semantic.GetSymbolInfo(expressionSymbolSyntax).Symbol;
						if (expressionSymbol == null)
							return false;

						if (helpr.IsAssignmentSyntax(expression.Full.Parent) && helpr.IsLeftPartOfAssignmentSyntax(expression.Full.Parent, expressionSymbolSyntax))
							return false;

						if (expressionSymbol.Kind != SymbolKind.Property && expressionSymbol.Kind != SymbolKind.Field)
							return false;
					}
					result = true;
				}
			}
			return result;
		}

		async Task<bool> IsAvailableCore() {
			var context = await Collect().ConfigureAwait(false);
			if (context == null)
				return false;

			// params arrays and ref, out or in parameters are rejected before the costlier call
			// and declaration checks.
			if (context.ParameterSymbol.IsParams)
				return false;

			if (context.ParameterSymbol.RefKind != RefKind.None)
				return false;

			if (context.ParameterIndex == 0 && context.MethodSymbol.IsExtensionMethod)
				return false;

			bool result = true;
			// Call sites are checked first, and a failure skips the declaration checks entirely.
			result &= IsAvailableForInvocations(context);
			if (!result)
				return false;

			result &= IsAvailableForDeclarations(context);
			return result;
		}

		/// <summary>
		/// Splits an access's source text on dots, dropping empty pieces, so "a.b.c" gives a, b and
		/// c; used to keep the segments after a creation that becomes a local.
		/// </summary>
		static IEnumerable<string> Stringify(SyntaxNode accessNode) => accessNode.ToString().Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		async Task<ICodeManager> ReplaceArgumentsAsync(ICodeManager codeManager, Context context) {
			if (context == null || codeManager == null)
				return null;

			// Calls are visited by start position, and the set of names already given to new
			// locals resets whenever the enclosing method changes, so two creations in one method
			// get different names.
			SyntaxNode previousScopeSyntax = null;
			var namesUsagedInScope = ImmutableHashSet<string>.Empty;

			foreach (var invocation in context.Invocations.OrderBy(x => x.Syntax.SpanStart)) {
				ThrowIfCancellationRequested();

				var helpr = HelperFor(invocation.Syntax);
				var currentScopeSyntax = helpr.GetMethodDeclarationNode(invocation.Syntax);
				if (previousScopeSyntax != currentScopeSyntax)
					namesUsagedInScope = ImmutableHashSet<string>.Empty;
				previousScopeSyntax = currentScopeSyntax;

				if (!helpr.TryGetArgumentSyntax(context.ParameterIndex, context.ParameterSymbol, invocation.Syntax, out SyntaxNode argument, out SyntaxNode expression))
					return null;

				// A call made inside one of the decomposed methods forwards the new parameters
				// directly, unless its argument is a creation expression, which still goes through
				// a local.
				var invocationMethodSymbol = await GetSymbolAsync<IMethodSymbol>(currentScopeSyntax).ConfigureAwait(false);
				var isRecursiveInvocation = context.IsRecursiveInvocation(invocationMethodSymbol);
				var replaceWithParameterUsage = isRecursiveInvocation && !helpr.IsCreationSyntax(expression);

				var creationSyntaxWasInsertedIfCreation = false;
				string expressionName = expression.ToString();
				if (!isRecursiveInvocation || helpr.IsCreationSyntax(expression)) {
					// A creation argument, or an access whose first child is a creation, is
					// hoisted into a local declared before the statement that holds the call.
					if (helpr.IsCreationSyntax(expression) || helpr.IsAccessSyntax(expression)) {
						var creationSyntax = expression;
						if (helpr.IsAccessSyntax(creationSyntax))
							creationSyntax = creationSyntax.ChildNodes().First();

						if (helpr.IsCreationSyntax(creationSyntax)) {
							var declarationSpan = helpr.GetMethodDeclarationSpan(invocation.Syntax);
							var position = creationSyntax.SpanStart;

							// The local's name comes from the created symbol's containing type
							// name in camel case, falling back to the parameter's metadata name,
							// then is made unique at that position in the method.
							string namePart = invocation.Semantic.GetSymbolInfo(creationSyntax).Symbol?.ContainingType?.Name?.ToCamelCase() ?? context.ParameterSymbol.MetadataName;
							expressionName = invocation.Semantic.GetUniqueLocalName(declarationSpan, position, namePart, namesUsagedInScope);
							namesUsagedInScope = namesUsagedInScope.Add(expressionName);

							var statement = helpr.CreateDeclarationSyntax(expressionName, creationSyntax,
								SelectionAnnotation,
								LinksAnnotation.CreateLinkAnnotation(expressionName));

							codeManager = codeManager.InsertBefore(helpr.GetStatement(invocation.Syntax.Parent), new SyntaxNode[] { statement },
								invocation.Document);
							creationSyntaxWasInsertedIfCreation = true;

							// The argument then becomes the new local, or the local followed by
							// the access segments after the creation.
							if (!helpr.IsAccessSyntax(expression))
								expression = helpr.CreateIdentifierSyntax(expressionName).WithAdditionalAnnotations(LinksAnnotation.CreateLinkAnnotation(expressionName));
							else
								expression = helpr.CreateAccessSyntax(helpr.CreateIdentifierSyntax(expressionName).WithAdditionalAnnotations(LinksAnnotation.CreateLinkAnnotation(expressionName)), Stringify(expression).Skip(1), false);
						}
					}
				}

				// Recursive calls take the new parameter set of the enclosing method; other calls
				// take that of the definition they call.
				var parameters = isRecursiveInvocation ? context.Parameters[invocationMethodSymbol] : context.Parameters[invocation.Symbol];
				// If the original argument was named, each new argument is named after its
				// parameter.
				bool isNamedArgument = helpr.IsNamedArgumentSyntax(argument);
				IEnumerable<SyntaxNode> arguments = parameters.Select(x => x.Value).Select(x => {
					string name = isNamedArgument ? x.Name : null;

					SyntaxNode expr = null;
					if (replaceWithParameterUsage)
						expr = helpr.CreateIdentifierSyntax(x.Name).WithAdditionalAnnotations(LinksAnnotation.CreateLinkAnnotation(x.Name));
					else
						expr = helpr.CreateAccessSyntax(expression, x.Expression.Path, !creationSyntaxWasInsertedIfCreation && x.Expression.IsConditional);

					return helpr.CreateArgumentSyntax(expr, name);
				});
				// One argument is replaced by the whole sequence of new arguments.
				codeManager = codeManager.Replace(argument, arguments, invocation.Document, true);
			}
			return codeManager;
		}

		async Task<ICodeManager> ReplaceParametersAsync(ICodeManager codeManager, Context context) {
			if (context == null || codeManager == null)
				return null;

			// Makes only the first new parameter produced across all definitions carry the caret
			// annotation.
			bool first = true;
			foreach (var declaration in context.Declarations) {
				ThrowIfCancellationRequested();

				var helpr = HelperFor(declaration.Syntax);
				var parameters = context.Parameters[declaration.Symbol];

				var node = await GetSyntaxAsync(declaration.Symbol.Parameters[context.ParameterIndex]).ConfigureAwait(false);
				if (node == null)
					return null;

				// Each new parameter gets an identifier with selection and link annotations and a
				// type built from its type name.
				var parameterSyntaxes = parameters.Select(x => x.Value).Select(x => {
					var identifierSyntax =
						helpr.CreateIdentifier(x.Name)
							.WithAdditionalAnnotations(SelectionAnnotation)
							.WithAdditionalAnnotations(LinksAnnotation.CreateLinkAnnotation(x.Name));

					if (first) {
						identifierSyntax = identifierSyntax.WithAdditionalAnnotations(CaretAnnotation);
						first = false;
					}

					var typeSyntax = helpr.CreateTypeSyntax(x.TypeName);

					return helpr.CreateParameterSyntax(identifierSyntax, typeSyntax);
				});

				// The old parameter node in each definition is replaced by the new parameter list.
				codeManager = codeManager.Replace(node, parameterSyntaxes, declaration.Document, true);
			}

			return codeManager;
		}
		/// <summary>
		/// Runs synchronously despite its name. Each member-access usage in a definition body is
		/// replaced by the new parameter looked up under the accessed member's metadata name in
		/// camel case, so a member Width is looked up as "width".
		/// </summary>
		ICodeManager ReplaceUsagesAsync(ICodeManager codeManager, Context context) {
			if (context == null || codeManager == null)
				return null;

			foreach (var declaration in context.Declarations) {
				ThrowIfCancellationRequested();

				var parameters =  context.Parameters[declaration.Symbol];

				foreach (var entry in declaration.Entries.OfType<Expression>()) {
					var helpr = HelperFor(entry.Full);
					var parameterName = entry.Symbol.MetadataName.ToCamelCase();
					SyntaxNode parameterNode = helpr.CreateIdentifierSyntax(parameters[parameterName].Name).WithAdditionalAnnotations(LinksAnnotation.CreateLinkAnnotation(parameters[parameterName].Name));

					// When the usage goes deeper than the first member, its tail is kept after the
					// new parameter; the conditional form stays only for a reference-typed
					// parameter whose first access was conditional.
					if (!string.IsNullOrWhiteSpace(entry.Tail)) {
						var isConditional = false;
						if(parameters[parameterName].Type.IsReferenceType)
							isConditional = entry.FirstIsConditionalAccess;

						parameterNode = helpr.CreateAccessSyntax(parameterNode, new[] { entry.Tail }, isConditional);
					}

					codeManager = codeManager.Replace(entry.Full, parameterNode, declaration.Document, true);
				}
			}

			return codeManager;
		}

		/// <summary>
		/// The context is collected afresh and each stage hands its code manager to the next; a
		/// null from any stage makes the later stages return null, and nothing is applied.
		/// </summary>
		async Task<RefactoringResult> ApplyCore(ICodeManager codeManager) {
			var context = await Collect().ConfigureAwait(false);
			codeManager = ReplaceUsagesAsync(codeManager, context);
			codeManager = await ReplaceArgumentsAsync(codeManager, context).ConfigureAwait(false);
			codeManager = await ReplaceParametersAsync(codeManager, context).ConfigureAwait(false);
			if (codeManager == null)
				return null;
			return await codeManager.ApplyChanges(Solution, ApplyChangesOrder.InverractionToDeclaration, CancellationToken).ConfigureAwait(false);
		}

		public async Task<bool> IsAvailable() {
			try {
				return await IsAvailableCore().ConfigureAwait(false);
			}
			finally {
				// Clean runs in finally, so it happens after success, failure or cancellation
				// alike.
				DecomposeParameterHelper.Clean();
			}
		}

		public async Task<RefactoringResult> Apply(ICodeManager codeManager) {
			try {
				return await ApplyCore(codeManager).ConfigureAwait(false);
			}
			finally {
				// Same cleanup as IsAvailable, again whatever way ApplyCore ends.
				DecomposeParameterHelper.Clean();
			}
		}
	}
}
