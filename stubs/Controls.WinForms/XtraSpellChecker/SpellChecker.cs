// Stand-in for the control suite's spell-checker component (not served by any registry): only the members the parts
// call. The suite's spelling form (where the user picks a replacement) is not rebuilt: Check takes, for each wrong
// word, its first suggestion and drops a repeated word, as the form's Change and Delete do, then reports the check done.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	public enum SpellingFormType { Outlook, Word }

	/// <summary>Raised before the form telling that the check is complete shows; Handled keeps it hidden.</summary>
	public class FormShowingEventArgs : EventArgs {
		public bool Handled { get; set; }
	}
	public delegate void FormShowingEventHandler(object sender, FormShowingEventArgs e);

	public class SpellChecker : SpellCheckerBase {
		public Control ParentContainer { get; set; }
		public SpellingFormType SpellingFormType { get; set; }
		public bool UseSharedDictionaries { get; set; }

		public event EventHandler AfterCheck;
		public event FormShowingEventHandler CheckCompleteFormShowing;

		/// <summary>The text with its wrong words changed (repeated words deleted).</summary>
		public string Check(string text) {
			List<WrongWordRecord> wrong = CheckText(text);
			for (int i = wrong.Count - 1; i >= 0; i--) {
				WrongWordRecord record = wrong[i];
				int position = ((IntPosition)record.Position).ActualIntPosition;
				if (record.IsRepeatedWord) {
					int start = position;
					while (start > 0 && char.IsWhiteSpace(text[start - 1]))
						start--;
					text = text.Remove(start, position + record.Word.Length - start);
				}
				else if (record.Suggestions.Count > 0)
					text = text.Remove(position, record.Word.Length).Insert(position, record.Suggestions[0]);
			}
			if (AfterCheck != null)
				AfterCheck(this, EventArgs.Empty);
			if (CheckCompleteFormShowing != null)
				CheckCompleteFormShowing(this, new FormShowingEventArgs());
			return text;
		}
	}
}
