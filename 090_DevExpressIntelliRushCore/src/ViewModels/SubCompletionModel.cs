using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.Mvvm;

namespace DevExpress.IntelliRush.Core {
	/// <summary>
	/// One overload in the submenu of a completion entry. Committing it expands the call with this
	/// overload's argument list.
	/// </summary>
	public class SubCompletionModel : ItemViewModel {
		public SubCompletionModel(CompletionModel parent, IMethod methodElement)
			: base(parent) {
			MethodElement = methodElement;
			CommitCommand = new DelegateCommand(OnCommit);
		}
		public IMethod MethodElement { get; private set; }
		public CompletionModel ParentCompletion { get { return ParentViewModel as CompletionModel; } }
		public ICommand CommitCommand { get; private set; }
		/// <summary>
		/// The name with its parameter types, "Method(int, string)".
		/// </summary>
		public string DisplayText {
			get {
				if(MethodElement == null)
					return string.Empty;
				return string.Format("{0}({1})", MethodElement.Name, string.Join(", ", MethodElement.Parameters.Select(p => p == null ? string.Empty : p.TypeName).ToArray()));
			}
		}
		void OnCommit() {
			try {
				Commit(null);
			} catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
		public void Commit(string typedString) {
			Context.Intellisense.CommitSubCompletion(new CommitExpansionArgs { Model = this, Method = MethodElement, TypedString = typedString });
		}
		protected override IEnumerable<Inline> GetDescriptionItems() {
			if(TextPartsService != null && MethodElement != null)
				return TextPartsService.GetTooltipHeaderItems(MethodElement);
			return new Run[] { new Run { Text = DisplayText } };
		}
		public override bool HasDescription { get { return MethodElement != null; } }
		public CallHintDescriptor CallHintDescriptor {
			get {
				if(TextPartsService == null || MethodElement == null)
					return null;
				return TextPartsService.GetCallHintDescriptor(MethodElement);
			}
		}
	}
}
