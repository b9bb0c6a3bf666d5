/*
 * Defines callbacks for an asynchronous reference search: its start with a declaration, each found
 * reference, its end with the collected references, or an abort.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	public interface IAsyncFarListener {
		void OnStart(ISynchronizeInvoke sync, IElement declaration);
		void OnReferenceFound(ISynchronizeInvoke sync, IElement reference);
		void OnStop(ISynchronizeInvoke sync, IElementCollection references);
		void OnAbort(ISynchronizeInvoke sync);
	}
}
