/*
 * Resizes a completion presenter to fit its items by reading non-public members of the Visual
 * Studio session, presenter and helper types through reflection, and can put back the first width
 * it saw. GuessSessionWidth saves the presenter width once, before any change.
 * RestorePresenterWidthIfNeeded does nothing until a width has been saved. When any reflected
 * member or value is missing, the guess stops without touching the width.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public class SessionSizeHandler : ISessionSizeHandler {
		/// <summary>
		/// A value of -1 means that no width has been saved yet.
		/// </summary>
		const double DBL_OriginalWidthDefault = -1;
		double originalWidth = DBL_OriginalWidthDefault;
		/// <summary>
		/// Only the first call stores a width, so later guesses never overwrite the original.
		/// </summary>
		void SavePresenterWidthIfNeeded(double width) {
			if(originalWidth != DBL_OriginalWidthDefault)
				return;
			originalWidth = width;
		}
		Control GetPresenter(ICompletionSession session) {
			if(session == null)
				return null;
			// Returns null when the session's runtime type has no field with this name.
			FieldInfo presenterField = session.GetType().GetField("presenter", BindingFlags.Instance | BindingFlags.NonPublic);
			if(presenterField == null)
				return null;
			return presenterField.GetValue(session) as Control;
		}
		public void RestorePresenterWidthIfNeeded(ICompletionSession session) {
			if(originalWidth == DBL_OriginalWidthDefault)
				return;
			Control presenter = GetPresenter(session);
			if(presenter == null)
				return;
			presenter.Width = originalWidth;
		}
		public void GuessSessionWidth(INamingSuggestionsCompletionSet completionSet, ICompletionSession session) {
			if(completionSet == null || session == null)
				return;
			Control presenter = GetPresenter(session);
			if(presenter == null)
				return;
			SavePresenterWidthIfNeeded(presenter.Width);
			FieldInfo componentContextField = presenter.GetType().GetField("_componentContext", BindingFlags.Instance | BindingFlags.NonPublic);
			if(componentContextField == null)
				return;
			object componentContext = componentContextField.GetValue(presenter);
			if(componentContext == null)
				return;
			MethodInfo styleMethodInfo = componentContext.GetType().GetMethod("GetMergedPresenterStyle", BindingFlags.Instance | BindingFlags.NonPublic);
			if(styleMethodInfo == null)
				return;
			// The merged style supplies the text run properties used to measure the completion
			// text.
			CompletionPresenterStyle style = styleMethodInfo.Invoke(componentContext, new object[] { session }) as CompletionPresenterStyle;
			if(style == null)
				return;
			// The helper type is looked up in the assembly that defines the session's runtime
			// type.
			Type type = session.GetType().Assembly.GetType("Microsoft.VisualStudio.Language.Intellisense.Implementation.Helpers");
			if(type == null)
				return;
			MethodInfo maxWidthMethodInfo = type.GetMethod("GuessMaxWidth", BindingFlags.Static | BindingFlags.NonPublic);
			if(maxWidthMethodInfo == null)
				return;
			double guessedMaxWidth = (double)maxWidthMethodInfo.Invoke(null, new object[] { completionSet.Completions, style.CompletionTextRunProperties });
			// A zero or negative guess leaves the presenter at its current width.
			if(guessedMaxWidth <= 0)
				return;
			presenter.Width = guessedMaxWidth;
		}
	}
}
