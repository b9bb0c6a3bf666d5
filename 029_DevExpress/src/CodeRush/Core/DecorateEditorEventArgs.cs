/*
 * Editor decoration arguments that stamp each editor adornment with the holder name it is added
 * under, then hand it to the base class.
 */
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core {
	public class DecorateEditorEventArgs : BaseDecorateEventArgs {
		public DecorateEditorEventArgs(TextDocument document, AdornmentFactory factory, BindingManager bindingManager) : base(document, factory, bindingManager) { }
		public override void AddAdornment(string holderName, AdornmentBase adornment) {
			// A null or empty holder name leaves the adornment's existing Holder untouched, and
			// non-editor adornments pass through unchanged.
			if (adornment is EditorAdornment && !string.IsNullOrEmpty(holderName))
				((EditorAdornment)adornment).Holder = holderName;
			base.AddAdornment(holderName, adornment);
		}

	}
}
