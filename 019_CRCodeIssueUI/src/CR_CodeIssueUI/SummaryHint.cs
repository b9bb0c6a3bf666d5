using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Generates a solution codeissues summary.
	/// </summary>
	public class SummaryHint : ICodeIssueHint
	{
		/// <summary>
		/// The state is static, so every SummaryHint shares one form, one message and one progress
		/// value.
		/// </summary>
		private static int _ProcessPercent;
		private static string _IssueMessage;
		private static FrmSolutionProcessHint _Hint;

		///<summary>
		/// Create an instance of SummaryHint.
		///</summary>
		public SummaryHint()
		{
		}

		///<summary>
		/// Update process percent value.
		///</summary>
		public static void UpdateProgress(UpdateProgressInfo info)
		{
			if (info == null)
				return;
			// The percent is stored even while the hint is hidden, so the next ShowHint picks it
			// up.
			_ProcessPercent = info.Percent;
			if (_Hint == null || !CodeRush.Hints.IsSolutionProcessHintVisible(_Hint))
				return;
			// The hint is known to exist here, so the property does not create a new form.
			Hint.UpdateProgress(_ProcessPercent);
		}
		///<summary>
		/// Update issue message.
		///</summary>
		public static void UpdateIssueMessage(TextDocument textDocument)
		{
			// A null document leaves "No Message."; a document not yet checked gives
			// "Checking...".
			_IssueMessage = "No Message.";
			if (textDocument == null)
				return;
			if (!ErrorHighlightingPlugIn.HasIssuesChecked(textDocument))
			{
				_IssueMessage = "Checking...";
				return;
			}
			// DeadCode is passed as the threshold; whatever is not an error, warning, hint or code
			// smell is reported as no issues.
			switch (CodeRush.Issues.GetWorst(textDocument, CodeIssueType.DeadCode))
			{
				case CodeIssueType.Error:
					_IssueMessage = "This document contains errors";
					break;
				case CodeIssueType.Warning:
					_IssueMessage = "This document contains warnings";
					break;
				case CodeIssueType.Hint:
				// Code smells are reported with the same text as hints.
				case CodeIssueType.CodeSmell:
					_IssueMessage = "This document contains hints";
					break;
				default:
					_IssueMessage = "No issues found in this document";
					break;
			}
		}

		/// <summary>
		/// Displays an tooltip about solution view processing state.
		/// </summary>
		/// <param name="view">The <see cref="TextView"/> object.</param>
		public void ShowHint(TextView view)
		{
			ShowHint(view, false, false);
		}

		/// <summary>
		/// Displays an tooltip about solution view processing state.
		/// </summary>
		/// <param name="view">The <see cref="TextView"/> object.</param>
		/// <param name="manageOurself">Indicates, who is manage.</param>
		/// <param name="hasCodeIssiesWindowButton">Indicates, does Code Issue Window button show.</param>
		public void ShowHint(TextView view, bool manageOurself, bool hasCodeIssiesWindowButton)
		{
			ShowHint(view, false, manageOurself, hasCodeIssiesWindowButton);
		}
		/// <summary>
		/// Displays an tooltip about solution view processing state.
		/// </summary>
		/// <param name="view">The <see cref="TextView"/> object.</param>
		/// <param name="locateAtViewTop">Indicates, if float window display near caret position.</param>
		/// <param name="manageOurself">Indicates, who is manage.</param>
		/// <param name="hasCodeIssiesWindowButton">Indicates, does Code Issue Window button show.</param>
		public void ShowHint(TextView view, bool locateAtViewTop, bool manageOurself, bool hasCodeIssiesWindowButton)
		{
			// An already visible hint is left alone, so its content is not refreshed.
			if (IsActive)
				return;
			bool isWide = CodeIssueUIOptionsImpl.Instance.IsSolutionWide;
			Hint.UpdateContentInfo(_IssueMessage, isWide, _ProcessPercent, hasCodeIssiesWindowButton);
			// Unless the caller manages the hint itself, fading is turned off and DisplayTime is
			// set to zero.
			if (!manageOurself)
			{
				Hint.FadeIn = false;
				Hint.FadeOut = false;
				Hint.DisplayTime = 0;
			}
			CodeRush.Hints.ShowSolutionProcessHint(view, _Hint, locateAtViewTop);
		}

		///<summary>
		/// Closes an instance of SummaryHint.
		///</summary>
		public void Close()
		{
			// Dropping the shared form makes the Hint property create a new one on the next show.
			if (_Hint == null)
				return;
			CodeRush.Hints.HideSolutionProcessHint(_Hint);
			_Hint = null;
		}

		/// <summary>
		/// Creates the shared form lazily; every caller except Close goes through this.
		/// </summary>
		static FrmSolutionProcessHint Hint
		{
			get
			{
				if (_Hint == null)
					_Hint = new FrmSolutionProcessHint();
				return _Hint;
			}
		}
		///<summary>
		/// Gets value that indicates who is active is active.
		///</summary>
		public bool IsActive
		{
			get { return _Hint != null && CodeRush.Hints.IsSolutionProcessHintVisible(_Hint); }
		}

		/// <summary>
		/// Gets the rectangle that represents the bounds of hint window.
		/// </summary>		
		public Rectangle Bounds
		{
			get
			{
				if (!IsActive)
					return Rectangle.Empty;
				return Hint.Bounds;
			}
		}

		/// <summary>
		/// Gets or sets the opacity level of the current hint.
		/// </summary>
		/// <value>
		/// A double representing the current opacity value.
		/// </value>
		public double Opacity
		{
			get
			{
				if (!IsActive)
					return 0.0;
				return Hint.Opacity;
			}
			set
			{
				if (!IsActive)
					return;
				Hint.Opacity = value;
			}
		}
	}
}
