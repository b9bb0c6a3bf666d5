/*
 * Adds two refactorings for markup languages such as XAML and HTML: one lines up an element's
 * attributes in its opening tag, and one breaks the attributes onto separate lines. Each
 * availability check finds the enclosing HtmlElement, requires the caret inside the opening tag or
 * a selection that matches the element, rejects code with parse errors, and records the attribute
 * ranges that would move as preview ranges. Each apply step builds a fresh element with no
 * attributes, copies the attributes into it (sorted by name if the options ask for it), generates
 * its text and replaces the opening tag. The preview objects are shared by availability, preview
 * and apply, and they are dropped after every apply.
 */
using System;

namespace Refactor_BreakApartLineUpAttributes
{
	/// <summary>
	/// The CodeRush PlugIn entry point
	/// </summary>
	public class BreakApartLineUpAttributesPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
	{
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#region Provider code

		/// <summary>
		/// Stays null until Options is first read, and is replaced whenever OptionsChanged fires.
		/// </summary>
		private BreakApartLineUpAttributesOptions _Options;
		/// <summary>
		/// Created by the availability checks and read by the preview handlers; Apply clears it and
		/// sets it to null, so the next check starts fresh.
		/// </summary>
		private PreviewRanges _LineUpPreview;
		private PreviewRanges _BreakApartPreview;

		private BreakApartLineUpAttributesOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = LoadOptions();
				}
				return _Options;
			}
		}

		/// <summary>
		/// Starts from the defaults and overlays the stored values; the storage object is disposed
		/// as soon as loading ends.
		/// </summary>
		private BreakApartLineUpAttributesOptions LoadOptions()
		{
			BreakApartLineUpAttributesOptions options = BreakApartLineUpAttributesOptions.Default;
			using (DevExpress.CodeRush.Core.DecoupledStorage storage = OptBreakApartLineUpAttributes.Storage)
			{
				options.Load(storage);
			}
			return options;
		}

		/// <summary>
		/// Accepts the element itself or one of its attributes and climbs to the owning
		/// HtmlElement. Sorting changes the parsed element's attribute list in place before the
		/// apply methods copy it, so the generated text follows the sorted order; availability
		/// checks pass false and leave the order alone.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.HtmlElement GetActiveHtmlElement(DevExpress.CodeRush.StructuralParser.LanguageElement element, bool sortAttr)
		{
			if (element == null)
			{
				return null;
			}

			DevExpress.CodeRush.StructuralParser.HtmlElement htmlElement = element as DevExpress.CodeRush.StructuralParser.HtmlElement;
			DevExpress.CodeRush.StructuralParser.HtmlAttribute htmlAttribute = element as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
			if (htmlElement == null && htmlAttribute == null)
			{
				return null;
			}

			// Ends with null when no ancestor is an HtmlElement, and then the method returns null.
			while (htmlElement == null && element != null)
			{
				element = element.Parent;
				htmlElement = element as DevExpress.CodeRush.StructuralParser.HtmlElement;
			}
			if (htmlElement == null)
			{
				return null;
			}

			if (sortAttr)
			{
				htmlElement.Attributes.Sort(new AttrSorter());
			}
			return htmlElement;
		}

		/// <summary>
		/// Orders attributes by name with culture-sensitive string.Compare; null entries sort after
		/// non-null ones.
		/// </summary>
		class AttrSorter : System.Collections.IComparer
		{
			/// <summary>
			/// Sorts attributes in ascending order.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				DevExpress.CodeRush.StructuralParser.HtmlAttribute attrX = x as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
				DevExpress.CodeRush.StructuralParser.HtmlAttribute attrY = y as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
				if (x == null)
				{
					return (y == null) ? 0 : 1;
				}

				if (y == null)
				{
					return -1;
				}
				return string.Compare(attrX.Name, attrY.Name);
			}
		}

		/// <summary>
		/// Replaces the empty texts that InitializeComponent assigns, so the constructor must call
		/// it after InitializeComponent.
		/// </summary>
		private void LoadUserInterfaceText()
		{
			rpLineUpAttributes.DisplayName = DevExpress.Refactor.Core.UI.LineUpAttributes.Name;
			rpLineUpAttributes.Description = DevExpress.Refactor.Core.UI.LineUpAttributes.Description;
			rpLineUpAttributes.ActionHintText = DevExpress.Refactor.Core.UI.LineUpAttributes.Name;

			rpBreakAttributes.DisplayName = DevExpress.Refactor.Core.UI.BreakApartAttributes.Name;
			rpBreakAttributes.Description = DevExpress.Refactor.Core.UI.BreakApartAttributes.Description;
			rpBreakAttributes.ActionHintText = DevExpress.Refactor.Core.UI.BreakApartAttributes.ActionHintText;
		}

		/// <summary>
		/// Builds count tab characters; zero or a negative count gives an empty string.
		/// </summary>
		private string GetTabs(int count)
		{
			string tab = string.Empty;
			for (int i = 0; i < count; i++)
			{
				tab += "\t";
			}
			return tab;
		}

		/// <summary>
		/// Measures the leading whitespace of the element's first line and rewrites it as tabs
		/// followed by spaces. For example, with tabSize 4 the prefix space, space, tab, space
		/// measures 1+1+4+1 = 7, which becomes one tab and three spaces. Returns empty when the
		/// active document isn't a TextDocument.
		/// </summary>
		private string GetFirstSpaces(DevExpress.CodeRush.StructuralParser.HtmlElement element, int tabSize)
		{
			DevExpress.CodeRush.Core.TextDocument document = DevExpress.CodeRush.Core.CodeRush.Documents.Active as DevExpress.CodeRush.Core.TextDocument;
			if (document == null)
			{
				return string.Empty;
			}
			string elementLine = document.GetText(element.StartLine);
			int i = 0;
			while (elementLine[i] == ' ' || elementLine[i] == '\t')
			{
				i++;
			}

			elementLine = elementLine.Substring(0, i);
			int length = GetTabbedLength(elementLine, tabSize);
			return new string('\t', length / tabSize) + new string(' ', length % tabSize);
		}

		/// <summary>
		/// Counts every tab as a full tabSize, not up to the next tab stop: "\t  " with tabSize 4
		/// gives 6.
		/// </summary>
		private int GetTabbedLength(string addedTabs, int tabSize)
		{
			int length = 0;
			foreach (char ch in addedTabs)
			{
				length += ch == '\t' ? tabSize : 1;
			}
			return length;
		}

		/// <summary>
		/// Builds the indentation that ApplyBreakApart puts before each attribute it moves. When
		/// the first attribute stays on the base line, the extra width is the distance from the tag
		/// start to the end of the element name plus one. For example, 7 + 1 = 8 at tab size 4
		/// prepends two tabs, and 10 gives two tabs plus two trailing spaces. Otherwise the
		/// attributes get the base indentation plus one tab. If the editor is set to insert spaces
		/// instead of tabs, the result is untabified.
		/// </summary>
		private string GetTabsBefore(DevExpress.CodeRush.StructuralParser.HtmlElement element, bool keepFirstOnBaseLine)
		{
			DevExpress.CodeRush.Core.TextEditorLanguageSettings languageSettings = DevExpress.CodeRush.Core.CodeRush.VSSettings.TextEditor[DevExpress.CodeRush.Core.CodeRush.Language.Active];
			if (languageSettings == null)
			{
				return string.Empty;
			}
			short tabsize = languageSettings.TabSize;
			int columnStartPos = element.StartOffset;

			string tabText = GetFirstSpaces(element, tabsize);
			if (keepFirstOnBaseLine)
			{
				int addedSpace = element.NameRange.End.Offset - columnStartPos + 1;
				tabText = GetTabs(addedSpace / tabsize) + tabText;
				tabText += new string(' ', addedSpace % tabsize);
			}
			else
			{
				tabText += "\t";
			}

			if (!languageSettings.InsertTabs)
			{
				tabText = DevExpress.CodeRush.Core.CodeRush.StrUtil.UntabifyLine(tabText, tabsize);
			}
			return tabText;
		}

		/// <summary>
		/// For elements with a close tag (other than ASP directives), the range stops where the
		/// inner content begins, so only the opening tag is replaced and the children and close tag
		/// stay untouched.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.SourceRange GetInsertionRange(DevExpress.CodeRush.StructuralParser.HtmlElement element)
		{
			if (element == null)
			{
				return DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
			}

			DevExpress.CodeRush.StructuralParser.SourcePoint start = element.Range.Start;
			DevExpress.CodeRush.StructuralParser.SourcePoint end = element.Range.End;
			if (element.HasCloseTag && !(element is DevExpress.CodeRush.StructuralParser.AspDirective))
			{
				end = element.InnerRange.Start;
			}

			return new DevExpress.CodeRush.StructuralParser.SourceRange(start, end);
		}

		/// <summary>
		/// Creates an empty copy with the same name, kind and empty-tag flag but no attributes;
		/// HasCloseTag is false so the generated text covers only the part replaced by
		/// GetInsertionRange.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.HtmlElement GetNewElement(DevExpress.CodeRush.StructuralParser.HtmlElement original)
		{
			if (original == null)
			{
				return null;
			}

			DevExpress.CodeRush.StructuralParser.HtmlElement newElement = new DevExpress.CodeRush.StructuralParser.HtmlElement();
			if (original is DevExpress.CodeRush.StructuralParser.AspDirective)
			{
				newElement = new DevExpress.CodeRush.StructuralParser.AspDirective();
			}

			newElement.Name = original.Name;
			newElement.HasCloseTag = false;
			newElement.IsEmptyTag = original.IsEmptyTag;
			return newElement;
		}

		private bool IsSupportLanguage(string languageID)
		{
			return (languageID == "XAML"
				|| languageID == "HTML/XML"
				|| languageID == "XML"
				|| languageID == "HTML"
				|| languageID == "HTMLX");
		}

		/// <summary>
		/// With no selection the caret check in GetAvailability decides. Otherwise the selection
		/// must match the whole element or its opening-tag range exactly; the second condition in
		/// each test accepts a selection made backwards, whose start and end are swapped.
		/// </summary>
		private bool IsValidSelection(DevExpress.CodeRush.StructuralParser.LanguageElement element, DevExpress.CodeRush.Core.TextViewSelection selection, DevExpress.CodeRush.StructuralParser.SourceRange signatureRange)
		{
			if ((element == null) || selection == null)
			{
				return false;
			}

			if (!selection.Exists)
			{
				return true;
			}

			if (element.Range.Equals(selection.Range) ||
				(element.Range.Start.Equals(selection.Range.End) && element.Range.End.Equals(selection.Range.Start)))
			{
				return true;
			}

			if (signatureRange.Equals(selection.Range) ||
				(signatureRange.Start.Equals(selection.Range.End) && signatureRange.End.Equals(selection.Range.Start)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The refactoring is offered only when at least one attribute starts on a different line
		/// from the element; each such attribute becomes a preview range. While a preview is
		/// already shown, the method returns true without rebuilding the ranges, so the ranges on
		/// screen stay stable.
		/// </summary>
		private bool GetLineUpAvailability(DevExpress.CodeRush.StructuralParser.HtmlElement element, DevExpress.CodeRush.Core.TextView view)
		{
			if (element == null || !element.HasAttributes || element.Attributes.Count == 0)
			{
				return false;
			}
			if (_LineUpPreview == null)
			{
				_LineUpPreview = new PreviewRanges();
			}
			if (_LineUpPreview.PreviewShown)
			{
				return true;
			}

			_LineUpPreview.Clear(view);
			bool multipleLines = false;

			int firstLine = element.StartLine;
			foreach (DevExpress.CodeRush.StructuralParser.HtmlAttribute attr in element.Attributes)
			{
				if (attr.StartLine != firstLine)
				{
					_LineUpPreview.Add(attr.Range, true);
					multipleLines = true;
				}
			}
			return multipleLines;
		}

		/// <summary>
		/// With KeepFirstAttribute set, a first attribute that sits below the base line is marked
		/// to move up, and every later attribute on the base line is marked to move down. For
		/// example, with &lt;A x="1" y="2" z="3"&gt; on one line, y and z are marked; without the
		/// option, x, y and z are all marked. The method returns false when nothing would move.
		/// </summary>
		private bool GetBreakApartAvailability(DevExpress.CodeRush.StructuralParser.HtmlElement element, bool keepFirstOnBaseLine, DevExpress.CodeRush.Core.TextView view)
		{
			if (element == null || !element.HasAttributes || element.Attributes.Count == 1)
			{
				return false;
			}
			if (_BreakApartPreview == null)
			{
				_BreakApartPreview = new PreviewRanges();
			}
			if (_BreakApartPreview.PreviewShown)
			{
				return true;
			}

			_BreakApartPreview.Clear(view);
			int baseLine = element.StartLine;
			int startIndex = 0;
			bool bChanged = false;

			if (keepFirstOnBaseLine)
			{
				if (baseLine != element.Attributes[0].StartLine)
				{
					_BreakApartPreview.Add(element.Attributes[0].Range, true);
					bChanged = true;

				}
				startIndex = 1;
			}

			for (int i = startIndex; i < element.Attributes.Count; i++)
			{
				DevExpress.CodeRush.StructuralParser.HtmlAttribute attr = element.Attributes[i];
				if (attr.StartLine == baseLine)
				{
					_BreakApartPreview.Add(attr.Range, false);
					bChanged = true;
				}
			}
			return bChanged;
		}

		/// <summary>
		/// The opening-tag range is computed here the same way GetInsertionRange computes it. The
		/// caret must lie inside that range only when nothing is selected.
		/// </summary>
		private bool GetAvailability(DevExpress.CodeRush.StructuralParser.LanguageElement element, DevExpress.CodeRush.Core.TextViewSelection selection, bool lineUp, DevExpress.CodeRush.Core.TextView view)
		{
			DevExpress.CodeRush.StructuralParser.HtmlElement active = GetActiveHtmlElement(element, false);
			if (active == null || !active.HasAttributes)
			{
				return false;
			}

			DevExpress.CodeRush.StructuralParser.SourcePoint start = active.Range.Start;
			DevExpress.CodeRush.StructuralParser.SourcePoint end = active.Range.End;
			if (active.HasCloseTag && !(active is DevExpress.CodeRush.StructuralParser.AspDirective))
			{
				end = active.InnerRange.Start;
			}
			DevExpress.CodeRush.StructuralParser.SourceRange signatureRange = new DevExpress.CodeRush.StructuralParser.SourceRange(start, end);

			if ((selection == null || !selection.Exists) && !signatureRange.Contains(DevExpress.CodeRush.Core.CodeRush.Caret.SourcePoint))
			{
				return false;
			}

			if (selection != null && selection.Exists && !IsValidSelection(active, selection, signatureRange))
			{
				return false;
			}

			// Parse errors in the element, any ancestor or any descendant block the refactoring,
			// because the tree it would rebuild from may be unreliable.
			if (element.HasErrors || HasErrorsInParent(element) || HasErrorsInChildren(element))
			{
				return false;
			}

			return lineUp ? GetLineUpAvailability(active, view) : GetBreakApartAvailability(active, Options.KeepFirstAttribute, view);
		}

		private bool HasErrorsInParent(DevExpress.CodeRush.StructuralParser.LanguageElement element)
		{
			for (DevExpress.CodeRush.StructuralParser.LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				if (parent.HasErrors)
				{
					return true;
				}
			}
			return false;
		}

		private bool HasErrorsInChildren(DevExpress.CodeRush.StructuralParser.LanguageElement element)
		{
			foreach (DevExpress.CodeRush.StructuralParser.LanguageElement localElement in new DevExpress.CodeRush.StructuralParser.ElementEnumerable(element))
			{
				if (localElement.HasErrors)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies every attribute with its plain name, value and quote style, so each attribute is
		/// written by the generator without any added break or indentation.
		/// </summary>
		private void ApplyLineUp(DevExpress.CodeRush.StructuralParser.HtmlElement element)
		{
			if (element == null)
			{
				return;
			}

			DevExpress.CodeRush.StructuralParser.HtmlElement newElement = GetNewElement(element);
			foreach (DevExpress.CodeRush.StructuralParser.HtmlAttribute attr in element.Attributes)
			{
				newElement.AddAttribute(attr.Name, attr.Value, attr.AttributeQuoteType);
			}

			Apply(rpLineUpAttributes.DisplayName, element, newElement);
		}

		/// <summary>
		/// Line breaks are written by putting CRLF plus indentation in front of each attribute
		/// name, so the generator emits them before the name. With KeepFirstAttribute, the first
		/// attribute gets no prefix and stays next to the element name.
		/// </summary>
		private void ApplyBreakApart(DevExpress.CodeRush.StructuralParser.HtmlElement element, bool keepFirstOnBaseLine)
		{
			if (element == null || element.Attributes == null || element.Attributes.Count == 0)
			{
				return;
			}

			DevExpress.CodeRush.StructuralParser.HtmlElement newElement = GetNewElement(element);
			string newTab = GetTabsBefore(element, keepFirstOnBaseLine);
			for (int i = 0; i < element.Attributes.Count; i++)
			{
				DevExpress.CodeRush.StructuralParser.HtmlAttribute attr = element.Attributes[i];
				if (keepFirstOnBaseLine && i == 0)
				{
					newElement.AddAttribute(attr.Name, attr.Value, attr.AttributeQuoteType);
				}
				else
				{
					newElement.AddAttribute(string.Format("\r\n{0}{1}", newTab, attr.Name), attr.Value, attr.AttributeQuoteType);
				}
			}
			Apply(rpBreakAttributes.DisplayName, element, newElement);
		}

		/// <summary>
		/// Replaces the opening tag inside a single compound action named after the refactoring.
		/// Any exception is logged, not rethrown. The finally block drops both previews, closes the
		/// linked-identifier group and the action, and unbinds the range, even when the change
		/// fails.
		/// </summary>
		private void Apply(string displayName, DevExpress.CodeRush.StructuralParser.HtmlElement original, DevExpress.CodeRush.StructuralParser.HtmlElement newElement)
		{
			if (string.IsNullOrEmpty(displayName) || original == null || newElement == null)
			{
				return;
			}

			// Taken before the edit, so the caret can be placed again. For example, a tag starting
			// at offset 4 with its name ending at 11 gives 7, and the caret lands seven columns
			// past the start of the replaced range, just after the name.
			int caretOffset = original.NameRange.End.Offset - original.StartOffset;

			DevExpress.CodeRush.StructuralParser.SourceRange range = GetInsertionRange(original);
			string newText = DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(newElement);
			// Dropping the trailing line terminator keeps any text that followed the opening tag
			// on the same line.
			newText = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(newText);

			// Binding makes the range follow the document while the change is applied, so
			// range.Start is valid for the caret move afterwards.
			range.BindToCode(DevExpress.CodeRush.Core.CodeRush.Documents.Active as DevExpress.CodeRush.Core.TextDocument);
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = DevExpress.CodeRush.Core.CodeRush.TextBuffers.NewMultiFileCompoundAction(displayName, true);
			DevExpress.CodeRush.Core.IMultiLidContainerGroup multiLidContainer = DevExpress.CodeRush.Core.CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try
			{
				DevExpress.CodeRush.Core.Replacement.FileChangeCollection fileChanges = new DevExpress.CodeRush.Core.Replacement.FileChangeCollection();
				fileChanges.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(original.FileNode.Name, range, newText));
				DevExpress.CodeRush.Core.CodeRush.File.ApplyChanges(fileChanges, false, true);

				DevExpress.CodeRush.Core.CodeRush.Caret.MoveTo(range.Start.Line, range.Start.Offset + caretOffset);
			}
			catch (Exception ex)
			{
				DevExpress.CodeRush.Diagnostics.Core.Log.SendException(displayName, ex);
			}
			finally
			{
				if (_LineUpPreview != null)
				{
					_LineUpPreview.Clear();
					_LineUpPreview = null;
				}
				if (_BreakApartPreview != null)
				{
					_BreakApartPreview.Clear();
					_BreakApartPreview = null;
				}
				multiLidContainer.Close();
				compoundAction.Close();
				range.RemoveAllBindings();
			}
		}

		private void rpBreakAttributes_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
		{
			ea.Handled = IsSupportLanguage(ea.LanguageID);
		}

		/// <summary>
		/// Passing false selects the break-apart check; the line-up handler passes true.
		/// </summary>
		private void rpBreakAttributes_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = GetAvailability(ea.Element, ea.Selection, false, ea.TextView);
		}

		private void rpBreakAttributes_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
		{
			// Sorting happens only here at apply time, while the availability check judged the
			// unsorted order.
			ApplyBreakApart(GetActiveHtmlElement(ea.Element, Options.Sort), Options.KeepFirstAttribute);
		}

		private void rpLineUpAttributes_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
		{
			ea.Handled = IsSupportLanguage(ea.LanguageID);
		}

		private void rpLineUpAttributes_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = GetAvailability(ea.Element, ea.Selection, true, ea.TextView);
		}

		private void rpLineUpAttributes_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
		{
			ApplyLineUp(GetActiveHtmlElement(ea.Element, Options.Sort));
		}

		/// <summary>
		/// Reloads the options so that the next check and apply use the new Sort and
		/// KeepFirstAttribute settings.
		/// </summary>
		private void BreakLineUpAttributesPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
		{
			_Options = LoadOptions();
		}

		/// <summary>
		/// Does nothing until an availability check has created the preview object.
		/// </summary>
		private void rpLineUpAttributes_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			if (_LineUpPreview == null)
			{
				return;
			}

			_LineUpPreview.ShowPreview(ea);
		}

		private void rpLineUpAttributes_HidePreview(object sender, DevExpress.CodeRush.Core.HideContentPreviewEventArgs ea)
		{
			if (_LineUpPreview == null)
			{
				return;
			}
			_LineUpPreview.HidePreview(ea);
		}

		private void rpBreakAttributes_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			if (_BreakApartPreview == null)
			{
				return;
			}

			_BreakApartPreview.ShowPreview(ea);
		}

		private void rpBreakAttributes_HidePreview(object sender, DevExpress.CodeRush.Core.HideContentPreviewEventArgs ea)
		{
			if (_BreakApartPreview == null)
			{
				return;
			}
			_BreakApartPreview.HidePreview(ea);
		}

		#endregion Provider code

		#region Component Designer code
		/// <summary>
		/// InitializeComponent must run first, because it creates the providers that
		/// LoadUserInterfaceText writes to.
		/// </summary>
		public BreakApartLineUpAttributesPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// The providers are created inside components, so disposing the container disposes them as
		/// well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Creates both providers inside the components container, sets their options and connects
		/// each provider event to its handler in this class. The ISupportInitialize BeginInit and
		/// EndInit calls bracket all of these settings.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpBreakAttributes = new DevExpress.Refactor.Core.RefactoringProvider(components);
			rpLineUpAttributes = new DevExpress.Refactor.Core.RefactoringProvider(components);

			((System.ComponentModel.ISupportInitialize)(rpBreakAttributes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(rpLineUpAttributes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			rpBreakAttributes.ActionHintText = "";
			rpBreakAttributes.AutoActivate = true;
			rpBreakAttributes.AutoUndo = false;
			rpBreakAttributes.Description = "";
			rpBreakAttributes.NeedsSelection = false;
			rpBreakAttributes.ProviderName = "Break Attributes";
			rpBreakAttributes.Register = true;
			rpBreakAttributes.SupportsAsyncMode = false;
			rpBreakAttributes.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(rpBreakAttributes_LanguageSupported);
			rpBreakAttributes.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpBreakAttributes_Apply);
			rpBreakAttributes.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(rpBreakAttributes_HidePreview);
			rpBreakAttributes.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpBreakAttributes_CheckAvailability);
			rpBreakAttributes.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpBreakAttributes_PreparePreview);

			rpLineUpAttributes.ActionHintText = "";
			rpLineUpAttributes.AutoActivate = true;
			rpLineUpAttributes.AutoUndo = false;
			rpLineUpAttributes.Description = "";
			rpLineUpAttributes.NeedsSelection = false;
			rpLineUpAttributes.ProviderName = "Line Up Attributes";
			rpLineUpAttributes.Register = true;
			rpLineUpAttributes.SupportsAsyncMode = false;
			rpLineUpAttributes.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(rpLineUpAttributes_LanguageSupported);
			rpLineUpAttributes.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpLineUpAttributes_Apply);
			rpLineUpAttributes.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(rpLineUpAttributes_HidePreview);
			rpLineUpAttributes.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpLineUpAttributes_CheckAvailability);
			rpLineUpAttributes.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpLineUpAttributes_PreparePreview);
			OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(BreakLineUpAttributesPlugIn_OptionsChanged);

			((System.ComponentModel.ISupportInitialize)(rpBreakAttributes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(rpLineUpAttributes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Created in InitializeComponent and disposed together with components.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpBreakAttributes;
		private DevExpress.Refactor.Core.RefactoringProvider rpLineUpAttributes;
		#endregion Component Designer code
	}
}
