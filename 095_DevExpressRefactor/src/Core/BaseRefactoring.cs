/*
 * Provides the shared base for refactorings: subclasses supply Apply, IsAvailable and the naming
 * properties, and callers go through the public wrappers instead. Each wrapper calls the matching
 * protected member inside a try/catch, logs any exception together with Name, and turns a failure
 * into a neutral result: NotAvailable, false, or no paint preview. The two protected preview
 * helpers turn the SetTextChange entries of a ChangeCollection into either code previews or
 * strikethrough marks on the preview event args.
 */
using System;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.Refactor.Diagnostics;

namespace DevExpress.Refactor.Core {
    public abstract class BaseRefactoring {
        protected abstract void Apply(RefactoringContext context);
        protected abstract bool IsAvailable(RefactoringContext context);
        public abstract string Caption { get; }
        public abstract string Description { get; }
        public abstract string Name { get; }
        protected void AddCodePreviewWindows(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, 
            ChangeCollection changes) {
            if(changes == null || changes.Count == 0)
                return;
            for(int i = 0; i < changes.Count; i++) {
                SetTextChange change = changes[i] as SetTextChange;
                if(change == null)
                    continue;
                string text = change.NewText.Trim();
                if(string.IsNullOrEmpty(text) || text == "{" || text == "}")
                    continue;
                ea.AddCodePreview(change.Range.Start, text, true);
            }
        }
        protected void AddPreviewItems(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, 
            ChangeCollection changes) {
            if(ea == null || changes == null || changes.Count == 0)
                return;
            for(int i = 0; i < changes.Count; i++) {
                SetTextChange change = changes[i] as SetTextChange;
                if(change == null)
                    continue;
                // A change with a real span whose new text trims to empty is a deletion, so it is
                // marked with a strikethrough; a change with empty new text at a single point
                // removes nothing and is skipped.
                if(!change.Range.IsEmpty && !change.Range.IsPoint) {
                   string text = change.NewText.Trim();
                    if(string.IsNullOrEmpty(text))
                        ea.AddStrikethrough(change.Range);
                }
            }
        }
		/// <summary>
		/// The default shows no preview; overrides that paint must set wantPaintPreview to true.
		/// </summary>
		protected virtual void PrepareForPreview(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) {
			wantPaintPreview = false;
		}
		protected virtual void HidePreview(DevExpress.CodeRush.Core.HideContentPreviewEventArgs ea) {
		}
		protected virtual void PaintPreview(DevExpress.CodeRush.Core.EditorPaintEventArgs ea) {
		}
		public virtual bool LanguageSupported(string languageID) {
			return true;
		}
		public void DoPaintPreview(DevExpress.CodeRush.Core.EditorPaintEventArgs ea) {
			try {
				PaintPreview(ea);
			}
			catch(Exception ex) {
				Log.SendException(string.Format("Exception occurred while painting preview for \"{0}\" refactoring.", Name), ex);
			}
		}
		public void DoPrepareForPreview(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, out bool wantsPaintPreview) {
			try {
				PrepareForPreview(ea, out wantsPaintPreview);
			}
			catch(Exception ex) {
				// The out parameter must be assigned here because the exception may have been
				// thrown before PrepareForPreview assigned it.
				wantsPaintPreview = false;
				Log.SendException(string.Format("Exception occurred while showing preview for \"{0}\" refactoring.", Name), ex);
			}
		}
		public void DoHidePreview(DevExpress.CodeRush.Core.HideContentPreviewEventArgs ea) {
			try {
				HidePreview(ea);
			}
			catch(Exception ex) {
				Log.SendException(string.Format("Exception occurred while hiding preview for \"{0}\" refactoring.", Name), ex);
			}
		}
		public DevExpress.CodeRush.Core.RefactoringAvailability CheckAvailability(RefactoringContext context) {
			try {
				if(IsAvailable(context)) {
					return DevExpress.CodeRush.Core.RefactoringAvailability.Available;
				}
				else {
					return DevExpress.CodeRush.Core.RefactoringAvailability.NotAvailable;
				}
			}
			catch(Exception ex) {
				Log.SendException(string.Format("Exception occurred while checking availability for \"{0}\" refactoring.", Name), ex);
				return DevExpress.CodeRush.Core.RefactoringAvailability.NotAvailable;
			}
		}
		public bool Execute(RefactoringContext context) {
			return Execute(context, true);
		}
		/// <summary>
		/// Passing false for checkAvailability runs Apply without consulting IsAvailable. Log.Enter
		/// is paired with Log.Exit in the finally block, so the log scope closes on success, on an
		/// unavailable refactoring and on an exception.
		/// </summary>
		public bool Execute(RefactoringContext context, bool checkAvailability) {
			Log.Enter("\"{0}\" refactoring", Name);
			try {
				if(checkAvailability && !IsAvailable(context)) {
					Log.SendError("\"{0}\" refactoring is not available", Name);
					return false;
				}
				Apply(context);
				return true;
			}
			catch(Exception ex) {
				Log.SendException(string.Format("Exception occurred while executing \"{0}\" refactoring.", Name), ex);
				return false;
			}
			finally {
				Log.Exit();
			}
		}
	}
}
