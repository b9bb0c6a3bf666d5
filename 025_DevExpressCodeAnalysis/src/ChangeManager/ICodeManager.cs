using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.ChangeManager {
	/// <summary>
	/// Which of two changes recorded for the same node is applied.
	/// </summary>
	public enum ApplyChangesOrder {
		/// <summary>The first change recorded for a node is applied.</summary>
		Default,
		/// <summary>The last change recorded for a node is applied (the declarations' changes, recorded after the
		/// calls', win).</summary>
		InverractionToDeclaration
	}

	/// <summary>
	/// Records changes to the syntax of a solution's documents (each against the node of the tree it was read from)
	/// and applies them all at once. Each call returns the manager that holds the change; the one it was called on is
	/// left as it was.
	/// </summary>
	public interface ICodeManager {
		/// <summary>
		/// Whether a change to a node inside a node that another change replaces is carried into the replacement
		/// (where the replacement still holds that node) rather than dropped. Calls that pass no value take this one.
		/// </summary>
		bool CheckParent { get; set; }
		ICodeManager Replace(SyntaxNode oldNode, SyntaxNode newNode, bool? checkParent = null);
		ICodeManager Replace(SyntaxNode oldNode, SyntaxNode newNode, Document document, bool? checkParent = null);
		ICodeManager Replace(SyntaxNode oldNode, IEnumerable<SyntaxNode> newNodes, Document document, bool? checkParent = null);
		ICodeManager Delete(SyntaxNode node, Document document = null);
		ICodeManager InsertBefore(SyntaxNode node, IEnumerable<SyntaxNode> newNodes, Document document = null);
		ICodeManager InsertAfter(SyntaxNode node, SyntaxNode newNode, Document document = null);
		/// <summary>Inserts using directives or Imports statements at the start of the document, each unless the
		/// document already has it.</summary>
		ICodeManager InsertAtStart(IEnumerable<SyntaxNode> imports, Document document);
		Task<Solution> ApplyChanges(RefactoringContext context);
		Task<Solution> ApplyChanges(Solution solution, ApplyChangesOrder order = ApplyChangesOrder.Default, CancellationToken cancellationToken = default(CancellationToken));
	}
}
