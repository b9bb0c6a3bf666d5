/*
 * Extends the Visual Studio expansion client interface with two members: one runs a command by ID,
 * and the other inserts snippet text at a text span.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VSIntelliRush {
	public interface IIntelliRushExpansionClient : IVsExpansionClient {
		int Exec(uint nCmdID);
		bool InsertAnyExpansion(string snippetText, TextSpan tsInsertPos);
	}
}
