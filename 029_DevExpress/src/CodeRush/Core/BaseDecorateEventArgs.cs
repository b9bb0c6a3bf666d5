using System;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Collects the adornments that handlers add while a document (or one of its elements or
	/// issues) is decorated, by the holder (layer) they go to; the decorating service takes the
	/// collected set from Adornments once every handler has run.
	/// </summary>
	public abstract class BaseDecorateEventArgs : EventArgs {
		readonly TextDocument _TextDocument;
		readonly AdornmentFactory _Factory;
		readonly BindingManager _BindingManager;
		readonly AdornmentSet _Adornments = new AdornmentSet();

		protected BaseDecorateEventArgs(TextDocument document, AdornmentFactory factory, BindingManager bindingManager) {
			_TextDocument = document;
			_Factory = factory;
			_BindingManager = bindingManager;
		}

		/// <summary>
		/// Adds the adornment to the named holder; a null adornment or an empty name adds nothing.
		/// </summary>
		public virtual void AddAdornment(string holderName, AdornmentBase adornment) {
			if (adornment == null || string.IsNullOrEmpty(holderName))
				return;
			AdornmentList list = _Adornments[holderName];
			if (list == null) {
				list = new AdornmentList();
				_Adornments.Add(holderName, list);
			}
			list.Add(adornment);
		}
		public void AddAdornment(AdornmentBase adornment) {
			AddAdornment(ZenmeRixAdornmentLayers.Editor, adornment);
		}
		public void AddBackgroundAdornment(AdornmentBase adornment) {
			AddAdornment(ZenmeRixAdornmentLayers.EditorBackground, adornment);
		}
		public void AddForegroundAdornment(AdornmentBase adornment) {
			AddAdornment(ZenmeRixAdornmentLayers.EditorForeground, adornment);
		}
		public void AddOutliningAdornment(AdornmentBase adornment) {
			AddAdornment(ZenmeRixAdornmentLayers.Outlining, adornment);
		}
		public void AddRightBottomCornerAdornment(AdornmentBase adornment) {
			AddAdornment(ZenmeRixAdornmentLayers.RightBottomCorner, adornment);
		}

		public TextDocument TextDocument {
			get { return _TextDocument; }
		}
		/// <summary>
		/// The parsed file of the document.
		/// </summary>
		public StructuralParser.LanguageElement FileNode {
			get { return _TextDocument == null ? null : _TextDocument.FileNode; }
		}
		public AdornmentFactory Factory {
			get { return _Factory; }
		}
		public BindingManager BindingManager {
			get { return _BindingManager; }
		}
		public AdornmentSet Adornments {
			get { return _Adornments; }
		}
	}
}
