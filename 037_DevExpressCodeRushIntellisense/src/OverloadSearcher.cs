using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
	/// <summary>
	/// Finds what a completion entry names at the caret of the workspace state: the members of the expression left of
	/// the member access's dot (a type's static members when that expression names a type, with the extension methods
	/// that apply), else the symbols in scope. An entry's overloads are the methods of its name (a type's constructors
	/// when a creation is completed; a delegate-typed variable, field or property gives its delegate's signature), and
	/// its types are the types that declare the members of its name.
	/// </summary>
	[Export(typeof(IOverloadSearcher))]
	public partial class OverloadSearcher : IOverloadSearcher {
		[Import]
		internal IWorkspaceState WorkspaceState { get; set; }

		IEnumerable<ISymbol> GetCandidates() {
			SemanticModel model = WorkspaceState?.SemanticModel;
			if(model == null)
				return Enumerable.Empty<ISymbol>();
			int position = WorkspaceState.Position;
			SyntaxNode receiver = GetMemberAccessReceiver(model.SyntaxTree.GetRoot(), position);
			if(receiver == null)
				return model.LookupSymbols(position);
			ITypeSymbol namedType = model.GetSymbolInfo(receiver).Symbol as ITypeSymbol;
			if(namedType != null)
				return model.LookupStaticMembers(position, namedType);
			ITypeSymbol type = model.GetTypeInfo(receiver).Type;
			if(type == null || type.TypeKind == TypeKind.Error)
				return Enumerable.Empty<ISymbol>();
			return model.LookupSymbols(position, type, includeReducedExtensionMethods: true).Where(s => !s.IsStatic && s.Kind != SymbolKind.NamedType);
		}
		/// <summary>The expression before the dot that the caret follows, directly or after the name typed so far.</summary>
		static SyntaxNode GetMemberAccessReceiver(SyntaxNode root, int position) {
			if(position <= 0)
				return null;
			SyntaxToken token = root.FindToken(position - 1);
			if(token.Span.End > position)
				return null;
			if(token.Text != ".")
				token = token.GetPreviousToken();
			if(token.Text != "." || token.Parent == null)
				return null;
			SyntaxNode receiver = token.Parent.ChildNodes().FirstOrDefault();
			return receiver != null && receiver.Span.End <= token.SpanStart ? receiver : null;
		}
		public IEnumerable<IMethod> GetOverloads(string name, CompletionType type) {
			if(string.IsNullOrEmpty(name))
				return Enumerable.Empty<IMethod>();
			List<ISymbol> named = GetCandidates().Where(s => s.Name == name).ToList();
			if(type == CompletionType.Create)
				return named.OfType<INamedTypeSymbol>().SelectMany(t => t.InstanceConstructors).Where(c => !c.IsImplicitlyDeclared || c.Parameters.Length == 0).Select(c => (IMethod)new MethodInfo(c, c.ContainingType.Name, c)).ToList();
			var result = new List<IMethod>();
			foreach(ISymbol symbol in named) {
				IMethodSymbol method = symbol as IMethodSymbol;
				if(method != null) {
					result.Add(new MethodInfo(method, method.Name, method));
					continue;
				}
				INamedTypeSymbol delegateType = GetType(symbol) as INamedTypeSymbol;
				if(delegateType != null && delegateType.TypeKind == TypeKind.Delegate && delegateType.DelegateInvokeMethod != null)
					result.Add(new MethodInfo(symbol, symbol.Name, delegateType.DelegateInvokeMethod));
			}
			return result;
		}
		static ITypeSymbol GetType(ISymbol symbol) {
			switch(symbol) {
				case ILocalSymbol local: return local.Type;
				case IParameterSymbol parameter: return parameter.Type;
				case IFieldSymbol field: return field.Type;
				case IPropertySymbol property: return property.Type;
				case IEventSymbol @event: return @event.Type;
			}
			return null;
		}
		public IDictionary<string, IEnumerable<ITypeSymbol>> GetCompletionTypeMap(IEnumerable<string> completions) {
			var result = new Dictionary<string, IEnumerable<ITypeSymbol>>();
			if(completions == null)
				return result;
			ILookup<string, ISymbol> byName = GetCandidates().ToLookup(s => s.Name);
			foreach(string completion in completions.Distinct()) {
				if(completion == null)
					continue;
				ITypeSymbol[] types = byName[completion].Select(s => (ITypeSymbol)s.ContainingType).Where(t => t != null).Distinct().ToArray();
				if(types.Length > 0)
					result[completion] = types;
			}
			return result;
		}

		/// <summary>A method, constructor or delegate-typed symbol as the completion list shows it: its name, its declaring type and the parameters of its signature.</summary>
		class MethodInfo : IMethod {
			readonly IMethodSymbol signature;
			public MethodInfo(ISymbol element, string name, IMethodSymbol signature) {
				Element = element;
				Name = name;
				this.signature = signature;
			}
			public object Element { get; private set; }
			public string Name { get; private set; }
			public string ParentTypeName { get { return ((ISymbol)Element).ContainingType?.Name; } }
			public bool IsExtensionMethod { get { return signature.IsExtensionMethod; } }
			public IEnumerable<IParameter> Parameters { get { return signature.Parameters.Select(p => (IParameter)new ParameterInfo(p)); } }
			public override string ToString() {
				return string.Format("{0}({1})", Name, string.Join(", ", Parameters));
			}
		}
		class ParameterInfo : IParameter {
			readonly IParameterSymbol parameter;
			public ParameterInfo(IParameterSymbol parameter) {
				this.parameter = parameter;
			}
			public string Name { get { return parameter.Name; } }
			public string TypeName { get { return parameter.Type.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat); } }
			public bool IsOut { get { return parameter.RefKind == RefKind.Out; } }
			public bool IsRef { get { return parameter.RefKind == RefKind.Ref; } }
			public bool IsOptional { get { return parameter.IsOptional; } }
			public bool HasDefaultValue { get { return parameter.HasExplicitDefaultValue; } }
			public object DefaultValue { get { return parameter.HasExplicitDefaultValue ? parameter.ExplicitDefaultValue : null; } }
			public override string ToString() {
				return TypeName + " " + Name;
			}
		}
	}
}
