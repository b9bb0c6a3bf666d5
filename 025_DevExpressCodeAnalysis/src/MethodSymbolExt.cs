using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>What a change of a method's signature must know of the method.</summary>
	public static class MethodSymbolExt {
		/// <summary>Whether the method is the compilation's entry point (its Main).</summary>
		public static bool IsEntryPoint(this IMethodSymbol method, Compilation compilation, CancellationToken cancellationToken = default(CancellationToken)) {
			if(method == null || compilation == null)
				return false;
			IMethodSymbol entryPoint = compilation.GetEntryPoint(cancellationToken);
			return entryPoint != null && SymbolEqualityComparer.Default.Equals(entryPoint.OriginalDefinition, method.OriginalDefinition);
		}

		/// <summary>
		/// Whether the method implements a member of an interface: explicitly, or (when implicit is true) as the member
		/// of its type that an implemented interface's member resolves to.
		/// </summary>
		public static bool IsInterfaceImplementor(this IMethodSymbol method, bool includeImplicit) {
			method = method?.OriginalDefinition;
			if(method == null)
				return false;
			if(method.ExplicitInterfaceImplementations.Length > 0)
				return true;
			if(!includeImplicit || method.ContainingType == null)
				return false;
			return method.ContainingType.AllInterfaces.SelectMany(i => i.GetMembers())
				.Any(member => SymbolEqualityComparer.Default.Equals(method.ContainingType.FindImplementationForInterfaceMember(member)?.OriginalDefinition, method));
		}

		/// <summary>
		/// The position of a new argument in a call of the method: an extension method called in its static form takes
		/// its receiver as argument 0, so an argument never goes before it.
		/// </summary>
		public static int CorrectArgumentPosition(this IMethodSymbol method, int position) {
			bool staticFormOfExtension = method != null && method.IsExtensionMethod && method.MethodKind != MethodKind.ReducedExtension && method.IsStatic;
			return AddParameterHelper.CorrectParameterForExtensionMethod(position, staticFormOfExtension);
		}
	}
}
