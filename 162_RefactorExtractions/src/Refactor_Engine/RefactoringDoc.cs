/*
 * Builds HTML text about refactorings with the Html helpers and a shared string builder. One
 * method makes a table of every loaded RefactoringProvider, with links to its page. The other
 * makes one refactoring's page: title, description, disabled note and a shortcut-options link.
 * Both methods restore the mouse cursor in finally blocks.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.Refactor.Core;

namespace Refactor_Engine {
	public class RefactoringDoc {
		private const string STR_GradientLineImg = "LightBlueGradientLine.gif";

		public RefactoringDoc() { }

		public string GenerateRefactoringsList() {
			RefactoringProviderBase[] refactorings = CodeRush.Refactoring.Providers;

			// A null provider array yields an empty string.
			if (refactorings == null) return string.Empty;

			Cursor current = Cursor.Current;
			try {
				SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();

				sb.Append(Html.TableStart());
				sb.Append(Html.HeaderRow("Refactoring", "Description"));
				int counter = 0;
				foreach (RefactoringProviderBase item in refactorings) {
					RefactoringProvider provider = item as RefactoringProvider;
					// Only RefactoringProvider instances get a row; other RefactoringProviderBase
					// types are skipped.
					if (provider == null) continue;
					string description = Html.GetDescription(provider.Description);
					// The name becomes a command link to RefactoringDoc.htm that carries the
					// provider name.
					string name = Html.CommandLink(provider.DisplayName, "RefactoringDoc.htm", provider.ProviderName);
					// The counter is passed by reference, so its value carries over from row to
					// row.
					sb.Append(Html.Row(ref counter, Html.Bold(name), description));
				}
				sb.Append(Html.TableEnd());

				return sb.ToString();
			}
			catch (Exception ex) { Log.SendException(ex); }
			finally { Cursor.Current = current; }
			// Reached only when an exception was logged, so a failure yields an empty string.
			return string.Empty;
		}

		public string GenerateRefactoringDoc(string command) {
			// A null or empty command yields an empty string.
			if (CodeRush.StrUtil.IsNullOrEmpty(command)) return string.Empty;

			Cursor current = Cursor.Current;
			try {
				Cursor.Current = Cursors.WaitCursor;
				SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();

				RefactoringProvider refactoring = CodeRush.Refactoring.Get(command) as RefactoringProvider;

				// An unknown name, or one that is not a RefactoringProvider, gives a heading with
				// the name plus a red not-loaded note.
				if (refactoring == null) {
					sb.Append(Html.h3(command));
					sb.Append(Html.RedText("Refactoring is not yet loaded in the environment"));
					return sb.ToString();
				}

				sb.Append(Html.GetTitleTable("Refactoring.bmp", refactoring.ProviderName));

				string description = Html.GetDescription(refactoring.Description);
				sb.Append(Html.p(description));

				if (!refactoring.Enabled) {
					sb.Append(Html.p("This refactoring is disabled."));
				}

				// Gradient Line
				sb.Append(Html.br());
				sb.Append(Html.img(STR_GradientLineImg) + Html.br());

				// Options
				string shortCutOptionsCommand = string.Format("!~Options(IDE\\Shortcuts,Refactor({0}))", refactoring.ProviderName);
				// For a provider named Rename the command is
				// !~Options(IDE\Shortcuts,Refactor(Rename)), since the escaped double backslash
				// yields one.
				sb.Append(Html.Link(shortCutOptionsCommand, "Edit shortcut"));
				return sb.ToString();
			}
			finally { Cursor.Current = current; }
		}
	}
}
