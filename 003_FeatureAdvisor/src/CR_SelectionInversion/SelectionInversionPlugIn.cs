/*
 * Wires a CodeRush plug-in that rewrites selected lines with user-defined regex rules, plus a
 * boolean-flipping string provider and a Delphi-to-C# command. The rules for the active language
 * are loaded into _Inversions at start-up and reloaded on a language switch or when their options
 * page changes. The command and the code provider both run GetInversionArgs, which asks every
 * extension registered under SelectionInversion to handle the document. This plug-in's own
 * extension tries each rule and keeps the one that handles the most lines. ApplySelectionInvert
 * then replaces the selected whole lines with the result text as one compound action.
 */
using System;
using System.ComponentModel;
using System.Resources; 
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Drawing;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Extensions;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_SelectionInversion
{
	/// <summary>
	/// Describes one inversion to CodeRush's feature gate: the name gets a "Selection Inversion: "
	/// prefix, the scope is fixed, and Controls always reads null and ignores writes.
	/// </summary>
	public class SelectionInversionFeature : IFeatureWithScope
	{
		private string _Name;
		private string _OptionPage;
		private string _Description;

		public SelectionInversionFeature(string name, string description, string optionPage)
		{
			_Name = string.Format("Selection Inversion: {0}", name);
			_OptionPage = optionPage;
			_Description = description;
		}
		#region IFeatureWithScope Members

		public string Scope
		{
			get
			{
				return "Selection Inversion";
			}
		}

		#endregion

		#region IFeature Members

		public DevExpress.CodeRush.Core.IActionControls Controls
		{
			get
			{
				return null;
			}
			set
			{
			
			}
		}

		public string Description
		{
			get
			{
				return _Description;
			}
		}

		public DevExpress.CodeRush.Core.FeatureProduct FeatureProduct
		{
			get
			{
				return FeatureProduct.NonEditor;
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
		}

		public string OptionsPage
		{
			get
			{
				return _OptionPage;
			}
		}

		#endregion
	}

	[PlugInName("Selection Inversions"),
	 PlugInDescription("Code Selection Utilities")]
	public class SelectionInversionPlugIn : StandardPlugIn
	{
		private DevExpress.CodeRush.Core.Action cmdSelectionInvert;
		private DevExpress.CodeRush.Core.Action cmdSelectionDelphiToCS;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntSelectionInversion;
		private DevExpress.CodeRush.Extensions.StringProvider strInvertBoolean;
		private DevExpress.CodeRush.Extensions.SelectionInversionExtension extSelectionInversion;
        private IContainer components; 
		private DevExpress.CodeRush.Extensions.ContextProvider ctxSelectionInversionAvailable;
		private DevExpress.CodeRush.Core.CodeProvider cpInvertSelection;

		/// <summary>
		/// Rules for the current language, kept sorted by Order and replaced wholesale by
		/// LoadInversions.
		/// </summary>
		private SelectionInversionCollection _Inversions = new SelectionInversionCollection();
		
		public SelectionInversionPlugIn()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			DevExpress.CodeRush.Core.Parameter lparameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionInversionPlugIn));
			this.extSelectionInversion = new DevExpress.CodeRush.Extensions.SelectionInversionExtension();
			this.cmdSelectionInvert = new DevExpress.CodeRush.Core.Action();
			this.cmdSelectionDelphiToCS = new DevExpress.CodeRush.Core.Action();
			this.actHntSelectionInversion = new DevExpress.CodeRush.PlugInCore.ActionHint();
			this.strInvertBoolean = new DevExpress.CodeRush.Extensions.StringProvider();
			this.ctxSelectionInversionAvailable = new DevExpress.CodeRush.Extensions.ContextProvider();
			this.cpInvertSelection = new DevExpress.CodeRush.Core.CodeProvider();
			((System.ComponentModel.ISupportInitialize)(this.extSelectionInversion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionInvert)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionDelphiToCS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSelectionInversion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strInvertBoolean)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionInversionAvailable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpInvertSelection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// extSelectionInversion
			// 
			this.extSelectionInversion.Description = "";
			this.extSelectionInversion.ExtensionName = "RegEx Inversions";
			this.extSelectionInversion.Register = true;
			this.extSelectionInversion.InvertSelection += new DevExpress.CodeRush.Extensions.SelectionInversionEventHandler(this.extSelectionInversion_InvertSelection);
			// 
			// cmdSelectionInvert
			// 
			this.cmdSelectionInvert.ActionName = "SelectionInvert";
			this.cmdSelectionInvert.ButtonText = "Invert Selection";
			this.cmdSelectionInvert.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Refactor;
			this.cmdSelectionInvert.Description = resources.GetString("cmdSelectionInvert.Description");
			this.cmdSelectionInvert.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdSelectionInvert.ToolbarItem.ButtonIsPressed = false;
			this.cmdSelectionInvert.ToolbarItem.Image = null;
			this.cmdSelectionInvert.UseFeatureUI = false;
			this.cmdSelectionInvert.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSelectionInvert_Execute);
			this.cmdSelectionInvert.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.cmdSelectionInvert_CheckAvailability);
			// 
			// cmdSelectionDelphiToCS
			// 
			this.cmdSelectionDelphiToCS.ActionName = "TranslateSelectionFromDelphiToCS";
			this.cmdSelectionDelphiToCS.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Refactor;
			this.cmdSelectionDelphiToCS.Description = "Translate the selection from Delphi to C# syntax";
			this.cmdSelectionDelphiToCS.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdSelectionDelphiToCS.RegisterInCR = false;
			this.cmdSelectionDelphiToCS.ToolbarItem.ButtonIsPressed = false;
			this.cmdSelectionDelphiToCS.ToolbarItem.Image = null;
			this.cmdSelectionDelphiToCS.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdFlipDelphiSelectionCS_Execute);
			// 
			// actHntSelectionInversion
			// 
			this.actHntSelectionInversion.Color = System.Drawing.Color.Black;
			this.actHntSelectionInversion.Distance = 80;
			this.actHntSelectionInversion.Feature = "Refactoring";
			this.actHntSelectionInversion.OptionsPath = null;
			this.actHntSelectionInversion.ResetDisplayCountOnStartup = false;
			this.actHntSelectionInversion.Text = "Selection Inversion";
			// 
			// strInvertBoolean
			// 
			this.strInvertBoolean.Description = "Returns the logical opposite of the specified boolean constant (passed as a para" +
				"meter to this StringProvider). So \"true\" becomes \"false\", and \"False\" become" +
				"s \"True\".";
			lparameter.DefaultValue = "";
			lparameter.Description = "The boolean value to invert. One of \"true\", \"True\", \"false\", or \"False\".";
			lparameter.Name = "BooleanText";
			lparameter.Optional = false;
			this.strInvertBoolean.Parameters.Add(lparameter);
			this.strInvertBoolean.ProviderName = "InvertBoolean";
			this.strInvertBoolean.Register = true;
			this.strInvertBoolean.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strInvertBoolean_GetString);
			// 
			// ctxSelectionInversionAvailable
			// 
			this.ctxSelectionInversionAvailable.Description = "";
			this.ctxSelectionInversionAvailable.ProviderName = "System\\Selection Inversion Available";
			this.ctxSelectionInversionAvailable.Register = true;
			this.ctxSelectionInversionAvailable.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSelectionInversionAvailable_ContextSatisfied);
			// 
			// cpInvertSelection
			// 
			this.cpInvertSelection.ActionHintText = "Invert Selection";
			this.cpInvertSelection.ApplicationSphere.CodeMoving = false;
			this.cpInvertSelection.ApplicationSphere.CodeSimplification = false;
			this.cpInvertSelection.ApplicationSphere.MemberSignature = false;
			this.cpInvertSelection.AutoActivate = true;
			this.cpInvertSelection.AutoUndo = false;
			this.cpInvertSelection.CodeIssueMessage = null;
			this.cpInvertSelection.Description = resources.GetString("cpInvertSelection.Description");
			this.cpInvertSelection.Image = null;
			this.cpInvertSelection.NeedsSelection = false;
			this.cpInvertSelection.ParentMenu = null;
			this.cpInvertSelection.ProviderName = "Invert Selection";
			this.cpInvertSelection.Register = true;
			this.cpInvertSelection.RequiresSubMenuChoice = false;
			this.cpInvertSelection.SupportsAsyncMode = false;
			this.cpInvertSelection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpInvertSelection_CheckAvailability);
			this.cpInvertSelection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpInvertSelection_Apply);
			// 
			// SelectionInversionPlugIn
			// 
			this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.SelectionHandlingPlugIn_DocumentLanguageChanged);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SelectionHandlingPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.extSelectionInversion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionInvert)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionDelphiToCS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSelectionInversion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strInvertBoolean)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionInversionAvailable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpInvertSelection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}


		/// <summary>
		/// Loads the rules for the active language once the base plug-in is initialized.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			LoadInversions(CodeRush.Language.Active);
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		private SelectionInversionEventArgs GetInversionArgs(TextDocument document)
		{
			if (document == null)
				return null;

			PlugInExtension[] extensions = CodeRush.PlugInExtensions["SelectionInversion"];
			if (extensions == null || extensions.Length == 0)
				return null;

			// Each extension gets fresh args so results never mix. Only a strictly larger
			// HandledCount replaces the best, so the first of tied extensions wins and null comes
			// back when none handles a line. Example: counts 0, 3, 3 pick the second extension.
			SelectionInversionEventArgs result = null;
			int maxHandledCount = 0;
			for (int i=0; i<extensions.Length; i++)
			{
				SelectionInversionEventArgs ea = new SelectionInversionEventArgs(document);
                ((SelectionInversionExtension)(object)extensions[i]).OnInvertSelectionEvent(ea);
				int currentHandledCount = ea.Result.HandledCount;
				if (currentHandledCount > maxHandledCount)
				{
					maxHandledCount = currentHandledCount;
					result = ea;
				}
			}
			return result;
		}

		private bool IsSelectionInversionAvailable()
		{
            return GetInversionArgs(CodeRush.Documents.ActiveTextDocument) != null;
		}

		private TextViewSelection InvertSelectionIfInverted(TextViewSelection selection)
		{
			if (selection == null)
				return null;

            SourceRange selectionRange = selection.Range;
			// Only line numbers are compared, so a backwards selection within one line is not
			// swapped. The active view's selection is returned either way, so it reflects any
			// reselect.
			if (selectionRange.Start.Line > selectionRange.End.Line)
				CodeRush.TextViews.Active.Select(
					selection.Range.End.Line, 
					selection.Range.End.Offset,
					selection.Range.Start.Line,
					selection.Range.Start.Offset);

			return CodeRush.TextViews.Active.Selection;
		}


		private void cmdFlipDelphiSelectionCS_Execute(ExecuteEventArgs e)
		{
            DelphiToCSHandler handler = new DelphiToCSHandler();
			handler.HandleDelphiToCS();
		}

		private void cmdSelectionInvert_Execute(ExecuteEventArgs e)
		{
			ApplySelectionInvert(false);
		}

		private void extSelectionInversion_InvertSelection(object sender, SelectionInversionEventArgs e)
		{
			// bestResult starts as a copy of the incoming result, so a rule must handle more lines
			// than that to win, and each rule works on its own copy. Ties go to the earlier rule,
			// which has the lower Order. Example: rules handling 2, 4, 4 lines pick the second,
			// whose Name is reported.
			SelectionInversionResultCollection bestResult = e.Result.Clone();
			for (int i=0; i<_Inversions.Count; i++) 
			{
				SelectionInversionResultCollection currentResult = e.Result.Clone();
				GetInversionResult(_Inversions[i], currentResult);
				if (currentResult.HandledCount > bestResult.HandledCount)
				{
					bestResult = currentResult;
					e.Name = _Inversions[i].Name;
				}
			}
			// When no rule handles any line, e.Result is left as it came in.
			if (bestResult.HandledCount > 0)
				e.Result = bestResult;

		}

		private void SelectionHandlingPlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			LoadInversions(ea.NewLanguage);
		}

		private void SelectionHandlingPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Reload only when the inversion options page is among the changed pages.
			if (ea.OptionsPages.Contains(typeof(OptSelectionInversion)))
				LoadInversions(CodeRush.Language.Active);
		}

		private void strInvertBoolean_GetString(GetStringEventArgs e)
		{
			string booleanText = e.Parameters["BooleanText"].ValueAsStr;
			// Only these four exact spellings flip; anything else, such as "TRUE", is returned as
			// given.
			switch(booleanText)
			{
				case "true": e.Value = "false"; break;
				case "false": e.Value = "true"; break;
				case "True": e.Value = "False"; break;
				case "False": e.Value = "True"; break;
				default:
					e.Value = booleanText;
					break;
			}
		}

		private void ApplySelectionInvert(bool applyFromCodeProvider)
		{
			TextDocument lTextDoc;
			TextViewSelection lSelection;
			SelectionInversionEventArgs lArgs;

			if (!IsSelectionValid(out lTextDoc, out lSelection, out lArgs))
				return;

			// Only the command path consults CanExecuteFeature; its options path joins the page's
			// full name and the winning rule's name with a comma.
			if (!applyFromCodeProvider)
			{
				SelectionInversionFeature lFeature = new SelectionInversionFeature(lArgs.Name, cmdSelectionInvert.Description, CodeRush.Options.GetFullName(typeof (OptSelectionInversion)) + "," + lArgs.Name);
				if (!CodeRush.Feature.CanExecuteFeature(lFeature))
					return;
			}

			// Every edit below joins one compound action, which the finally block closes even if
			// an edit throws.
			ICompoundAction lAction = lTextDoc.NewCompoundAction("Selection Invertion", true);
			try
			{
				StringBuilder lSelectedText = new StringBuilder();

				// Result lines are joined in order with CRLF and no trailing break, whether or not
				// each one is marked handled.
				for (int i = 0; i < lArgs.Result.Count; i++)
				{
					string line = lArgs.Result[i].Line;
					lSelectedText.Append(line);
					if (i < lArgs.Result.Count - 1)
					{
						lSelectedText.Append("\r\n");
					}
				}

				// The selection is widened to whole lines before Delete, so the inserted block
				// replaces complete lines.
				ExtendToWholeLines(lSelection);
				lSelection.Delete();
				SourceRange lRange = CodeRush.TextExpansions.Insert(lSelectedText.ToString(), CodeRush.CodeStyle.FormatSelectionInversion);
				lTextDoc.SelectText(lRange);

				if (!applyFromCodeProvider)
					actHntSelectionInversion.PointToCaret();
			}
			finally
			{
				lAction.Close();
			}
		}

		private void ExtendToWholeLines(TextViewSelection selection)
		{
			selection.SetStart(selection.StartLine, 1);
			if (selection.EndViewColumn != 1)
			{
				int linenum = selection.EndLine;
				int lengthofline = selection.TextDocument.GetLastCharacterOffset(linenum);
				selection.SetEnd(linenum, lengthofline);
			}
			else
			{
				int linenum = selection.EndLine - 1;
				int lengthofline = selection.TextDocument.GetLastCharacterOffset(linenum);
				selection.SetEnd(linenum, lengthofline);
			}
		}

		/// <summary>
		/// Runs the checks in order and stops at the first failure; every out value is assigned
		/// before any return, and lArgs is non-null only when true is returned.
		/// </summary>
		private bool IsSelectionValid(out TextDocument lTextDoc, out TextViewSelection lSelection, out SelectionInversionEventArgs lArgs)
		{
			lSelection = null;
			lArgs = null;

			lTextDoc = CodeRush.Documents.ActiveTextDocument;
			if (lTextDoc == null)
				return false;

			lSelection = lTextDoc.ActiveView.Selection;
			if (lSelection == null)
				return false;

			lSelection = InvertSelectionIfInverted(lSelection);
			if (lSelection == null)
				return false;

			lArgs = GetInversionArgs(lTextDoc);
			if (lArgs == null)
				return false;
			

			return true;
		}

		private void LoadInversions(string language)
		{
			// The storage is scoped to the given language and disposed after the collection has
			// loaded from it.
			using(DecoupledStorage storage = OptSelectionInversion.Storage)
			{
				storage.LanguageID = language;
				_Inversions.Load(storage);
			}
		}

		private static string PreProcessRegEx(string regex)
		{
			// The capture group makes Split keep each space as its own element, and each single
			// space becomes an alias token numbered by its position. Example: "a b" splits into
			// "a", " ", "b" and becomes "a%ws‡1%b".
			string[] parsed = Regex.Split(regex, "( )");
			StringBuilder builder = new StringBuilder();
			for (int x=0; x<parsed.Length; x++)
			{
				if (parsed[x] == " ") 
				{
					builder.Append(string.Format("%ws‡{0}%", x));
				}
				else
				{
					builder.Append(parsed[x]);
				}
			}

			return builder.ToString();
		}

		private static string PreProcessMatch(string match)
		{
			return CodeRush.RegEx.ReplaceRegexAliases(PreProcessRegEx(match));
		}

		private static string PreProcessReplace(string replace)
		{
			return CodeRush.RegEx.ReplaceRegexReplacement(PreProcessRegEx(replace));
		}

		internal static void GetInversionResult(SelectionInversion inversion, SelectionInversionResultCollection results)
		{
			// The anchors make a rule match only whole lines. A malformed pattern makes the Regex
			// constructor throw ArgumentException.
			string matchWith = "^" + PreProcessMatch(inversion.MatchWith) + "$";
			string replaceWith = PreProcessReplace(inversion.ReplaceWith);

			Regex regex = new Regex(matchWith);
			for (int i=0; i<results.Count; i++)
			{
				// Lines already marked handled are left alone, so a line is rewritten at most once
				// per result collection.
				if (results[i].Handled)
					continue;

				string currentLine = results[i].Line;

				if(regex.Match(currentLine).Success)
				{
					results[i].Line = regex.Replace(currentLine, replaceWith);
					// Any ${CRInternalws<digits>} text left in the rewritten line is turned into a
					// single space.
					results[i].Line = Regex.Replace(results[i].Line, @"\${CRInternalws(\d*)}", " ");
					results[i].Handled = true;
				}
			}
		}

		private void ctxSelectionInversionAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = IsSelectionInversionAvailable();
		}

		private void cpInvertSelection_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			TextView textView = CodeRush.TextViews.Active;

			if (textView == null || textView.Selection == null)
				return;

			// A point selection never offers the provider; Available is left as it was rather than
			// set to false.
			if (textView.Selection.Range.IsPoint)
				return;

			if (IsSelectionInversionAvailable())
				ea.Available = true;
		}

		private void cpInvertSelection_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
		{
			ApplySelectionInvert(true); 
		}

		private void cmdSelectionInvert_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			TextDocument lTextDoc;
			TextViewSelection lSelection;
			SelectionInversionEventArgs lArgs;

			// The command uses the full selection check, which, unlike the code provider's check,
			// does not reject a point selection.
			ea.Available = IsSelectionValid(out lTextDoc, out lSelection, out lArgs);
		}
	}
}
