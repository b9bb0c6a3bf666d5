using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.ParameterSelector {
	/// <summary>Applies the order the user picked: to the declaration (with its callers), else to the one call at the caret.</summary>
	public interface IParameterSelectorApplier {
		/// <summary>Reorders the parameters of the method or property to <paramref name="parameters"/>; false where it can't.</summary>
		bool ApplyForDeclaration(ISymbol symbol, IParameterSymbol[] parameters);
		/// <summary>Reorders the arguments of the call that holds <paramref name="argument"/>: the i-th old argument goes to <paramref name="argumentIndexes"/>[i].</summary>
		bool ApplyForActiveReference(SyntaxNode argument, int[] argumentIndexes);
	}
}
