using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The IDE's change-signature refactoring, as the engine drives it (052's ChangeSignatureService over Roslyn's
	/// features): a member's parameters replaced by a new list (or by an instruction's), with its callers updated, and the
	/// changes of a new solution or of one replaced node applied to the active workspace.
	/// </summary>
	public interface IChangeSignatureService {
		bool CanChangeSignature(ISymbol symbol);
		Solution GetSolutionWithNewSignature(ISymbol symbol, ChangeParameterInstruction instruction);
		Solution GetSolutionWithNewSignature(ISymbol symbol, IList<IParameterSymbol> newParametersList);
		void ChangeSignature(ISymbol symbol, ChangeParameterInstruction instruction);
		bool ChangeSignature(ISymbol symbol, IList<IParameterSymbol> newParametersList);
		bool ApplySolutionChanges(Solution newSolution);
		bool ApplyNodeChanges(SyntaxNode oldNode, SyntaxNode newNode);
	}

	/// <summary>A change of a member's parameter list: Apply gives the new list from the old one.</summary>
	public abstract class ChangeParameterInstruction {
		public abstract IList<IParameterSymbol> Apply(IList<IParameterSymbol> parameters);
	}
}
