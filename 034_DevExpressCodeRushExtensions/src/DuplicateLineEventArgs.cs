/*
 * Carries one line of source text to handlers and collects their answer in Result, Found,
 * ActionHintText and Description. The constructors take that line from a selection, from a line
 * number in the active document or from a given string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.CodeRush.Core;
using EditPoint = EnvDTE.EditPoint;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace DevExpress.CodeRush.Extensions
{
	public class DuplicateLineEventArgs
	{
		private string _Statement;
		private string _Result;
		private bool _Found;
		private string _ActionHintText;

		[Obsolete("Use DuplicateLineEventArgs(DevExpress.CodeRush.Core.TextViewSelection textSelection) instead.")]
		public DuplicateLineEventArgs(DevExpress.CodeRush.Core.TextSelection textSelection)
		{
			// Both edit points start at the selection's top and then move to the start and end of
			// that line. The statement is therefore the whole first line of the selection, however
			// far the selection reaches.
			EditPoint first = textSelection.TopPoint.CreateEditPoint();
			EditPoint last = textSelection.TopPoint.CreateEditPoint();
			first.StartOfLine();
			last.EndOfLine();
			_Statement = first.GetText(last);
		}
		public DuplicateLineEventArgs(TextViewSelection textSelection)
		{
			_Statement = textSelection.TextDocument.GetText(textSelection.LogicalRange.Start.Line);
		}
		public DuplicateLineEventArgs(int line)
		{
			// With no active text document, Statement stays null.
			TextDocument document = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
			if (document != null)
				_Statement = document.GetLine(line);
		}
		public DuplicateLineEventArgs(string statement)
		{
			_Statement = statement;
		}



		public string Statement
		{
			get { return _Statement; }
		}
		public string Result
		{
			get { return _Result; }
			set { _Result = value; }
		}
		public bool Found
		{
			get { return _Found; }
			set { _Found = value; }
		}
		public string ActionHintText
		{
			get { return _ActionHintText; }
			set { _ActionHintText = value; }
		}
		string _Description;
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
	}
}
