/*
 * Spell-checks comments, strings, XML doc text, HTML and member names in CodeRush editors, shows
 * the errors as adornments and applies corrections. EventNexus_DecorateLanguageElement picks each
 * supported element, records it in the shared static CheckedItems and queues it on the background
 * worker. The worker raises Checked with ErrorMarkers, which are stored in CheckedItems while the
 * editor refreshes adornments on the UI thread through the SynchronizationContext captured in
 * InitializePlugIn. The context menu, the code provider and the ISpellCheckerService members find
 * the marker under the caret or visit all markers, then turn a chosen suggestion into FileChanges.
 * Every read or write of CheckedItems happens under lock(this), and AfterParse discards a file's
 * markers unless that file was just edited through Apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_SpellChecker
{
	public partial class SpellCheckerPlugIn : StandardPlugIn, ISpellCheckerService
	{
		#region Fields

		/// <summary>
		/// Created lazily by SpellCheckerWithWindow; the same instance serves the dialog and the
		/// background worker.
		/// </summary>
		private SpellChecker _SpellChecker;
		private SpellCheckerOptions _Options;
		private EditorContextMenuExtension _Menu;
		private SpellcheckerBackgroundWorker _BackgroundChecker;
		private SynchronizationContext _Context;
		/// <summary>
		/// Static, so one marker store is shared by every caller of CheckedItems and of the
		/// internal static Service.
		/// </summary>
		private static ErrorMarkers _CheckedItems;
		private static ISpellCheckerService _Service;
		/// <summary>
		/// File whose next AfterParse must keep its remaining markers; Apply and ShowInCode set it
		/// and EventNexus_AfterParse clears it.
		/// </summary>
		private string _LastFileToApply;

		#endregion

		#region Const

		private const string STR_SpellCheckerName = "Spell Checker";
		public const string STR_RepeatedWord = "Repeated word";
		public const string STR_DeleteRepeatedWord = "Delete repeated word";
		private const string STR_More = "More...";
		public const string STR_AddToDictionary = "Add to dictionary";
		/// <summary>
		/// Caps how many suggestions FillContextMenuItems lists before falling back to the More...
		/// item.
		/// </summary>
		private const int INT_MaxSuggestionsInContextMenu = 5;

		#endregion

		public SpellCheckerPlugIn()
		{
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			SubscribeEvents();
			StartSpellCheckerSubMenu();
			cpSpellchecker.DisplayName = STR_SpellCheckerName;
			// Captured on the thread that initializes the plug-in; BackgroundChecker_Checked posts
			// adornment refreshes through it, so it must be set before any background result
			// arrives.
			_Context = SynchronizationContext.Current;
			// Publishes this instance through the static Service property until FinalizePlugIn
			// resets it to null.
			_Service = this;
		}

		public override void FinalizePlugIn()
		{
			StopSpellCheckerSubMenu();
			UnsubscribeEvents();

			// The worker is stopped before its reference is dropped so that no queued check runs
			// against cleared fields.
			if (_BackgroundChecker != null)
				_BackgroundChecker.Stop();

			_SpellChecker = null;
			_Options = null;
			_Menu = null;
			_CheckedItems = null;
			_BackgroundChecker = null;
			_Context = null;
			_Service = null;

			base.FinalizePlugIn();
		}

		#region Subscribe/Unsubscribe

		private void SubscribeEvents()
		{
			EventNexus.DecorateLanguageElement += EventNexus_DecorateLanguageElement;
			EventNexus.AfterParse += EventNexus_AfterParse;
			EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
		}

		private void UnsubscribeEvents()
		{
			EventNexus.DecorateLanguageElement -= EventNexus_DecorateLanguageElement;
			EventNexus.AfterParse -= EventNexus_AfterParse;
			EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;

			// The checker's handlers are attached only when SpellCheckerWithWindow first builds
			// it, so there is nothing to detach while it is still null.
			if (_SpellChecker != null)
			{
				_SpellChecker.AfterCheck -= spellChecker_AfterCheck;
				_SpellChecker.CheckCompleteFormShowing -= SpellChecker_CheckCompleteFormShowing;
			}
		}

		#endregion

		#region Help methods

		private TextDocument GetActiveTextDocument()
		{
			if (CodeRush.Documents == null)
				return null;
			return CodeRush.Documents.ActiveTextDocument;
		}

		/// <summary>
		/// Rereads the options from storage and pushes them into the checker.
		/// </summary>
		private void UpdateWhenOptionsChanged(bool innerRequest)
		{
			_Options = LoadOptions();
			UpdateOptions();
		}

		private string CheckWithWindow(string text)
		{
			return SpellCheckerWithWindow.Check(text);
		}

		/// <summary>
		/// True only when the whole element lies between the two lines, both ends included.
		/// </summary>
		private bool IsVisibleElement(LanguageElement element, int topLine, int bottomLine)
		{
			return element.Range.Start.Line >= topLine && element.Range.End.Line <= bottomLine;
		}

		/// <summary>
		/// Member names are accepted first, whatever the enabled element types are; HTML attributes
		/// whose value is an inline expression are rejected because they hold code rather than
		/// text.
		/// </summary>
		private bool IsSupportedElement(LanguageElement element)
		{
			if (Options.SpellcheckContext.HasFlag(SpellCheckContexts.MemberName) && MemberCheckHelper.IsMemberForCheck(element))
				return true;

			if (!GetSupportTypes().Contains(element.ElementType))
				return false;

			DevExpress.CodeRush.StructuralParser.HtmlAttribute htmlAttribute = element as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
			if (htmlAttribute != null && htmlAttribute.InlineExpression != null)
				return false;

			return true;
		}

		/// <summary>
		/// Scans the error adornments attached to the view and returns the marker of the first one
		/// whose range contains the point, or null when any link in the host, holder and adornment
		/// chain is missing.
		/// </summary>
		private ErrorMarker GetMarkerRangeByPoint(SourcePoint point, TextDocument doc, TextView activeView)
		{
			if (doc == null || activeView == null)
				return null;

			var adornmentHost = activeView.GetAdornmentsHost();
			if (adornmentHost == null)
				return null;

			var adornDispatcher = adornmentHost.FindHolder(ErrorHightlightAdornment.STR_Holder);
			if (adornDispatcher == null)
				return null;

			var adornments = adornDispatcher.GetAdornments(ErrorHightlightAdornment.STR_Key);
			if (adornments == null)
				return null;

			foreach (var item in adornments)
			{
				ErrorHightlightAdornment adorn = item as ErrorHightlightAdornment;
				if (adorn != null)
				{
					if (adorn.Marker.Range.Contains(point))
						return adorn.Marker;
				}
			}
			return null;
		}

		/// <summary>
		/// Same test as IsSupportedElement, except that HTML attributes with inline expressions are
		/// still accepted.
		/// </summary>
		private bool IsSupportedType(LanguageElement element)
		{
			if (Options.SpellcheckContext.HasFlag(SpellCheckContexts.MemberName) && MemberCheckHelper.IsMemberForCheck(element))
				return true;

			foreach (var type in GetSupportTypes())
			{
				if (element.ElementType == type)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Compares position by position, so the same two dictionaries in swapped order count as
		/// different and cause a reload. Paths are compared case-insensitively; custom dictionaries
		/// must also agree on culture and encoding names.
		/// </summary>
		private bool DictionariesMatches(DictionaryCollection newDictionaries, DictionaryCollection oldDictionaries)
		{
			if (newDictionaries == null && oldDictionaries == null)
				return true;

			if (newDictionaries == null || oldDictionaries == null)
				return false;

			if (newDictionaries.Count != oldDictionaries.Count)
				return false;

			for (int i = 0; i < newDictionaries.Count; i++)
			{
				var newDict = newDictionaries[i];
				var oldDict = oldDictionaries[i];

				if (newDict == null || oldDict == null)
					return false;

				if (string.Compare(newDict.DictionaryPath, oldDict.DictionaryPath, true) != 0)
					return false;

				if (newDict.CaseSensitive != oldDict.CaseSensitive)
					return false;

				SpellCheckerCustomDictionary newCustomDict = newDictionaries[i] as SpellCheckerCustomDictionary;
				SpellCheckerCustomDictionary olCustomDict = oldDictionaries[i] as SpellCheckerCustomDictionary;

				if (newCustomDict != null && olCustomDict != null)
				{
					if (newCustomDict.Culture.DisplayName != olCustomDict.Culture.DisplayName)
						return false;
					if (newCustomDict.Encoding.EncodingName != olCustomDict.Encoding.EncodingName)
						return false;
				}
			}
			return true;
		}

		private void LoadDictionariesForChecker(SpellCheckerBase checker)
		{
			if (checker == null)
				return;

			var dictionaries = Options.Dictionaries.ToDictionaryCollection();

			// Skips the clear-and-reload when the configured dictionaries equal the ones already
			// loaded, which keeps repeated option updates cheap.
			if (DictionariesMatches(dictionaries, checker.Dictionaries))
				return;

			checker.Dictionaries.Clear();
			checker.Dictionaries.AddRange(dictionaries);

			foreach (SpellCheckerDictionaryBase dict in checker.Dictionaries)
			{
				// A dictionary that fails to load is ignored, so the others still load.
				try
				{
					if (dict is SpellCheckerOpenOfficeDictionary)
						(dict as SpellCheckerOpenOfficeDictionary).Load();
					else
						dict.Load();
				}
				catch
				{
				}
			}
		}

		private SpellCheckerOptions LoadOptions()
		{
			SpellCheckerOptions options = new SpellCheckerOptions();
			options.Load(OptSpellChecker.Storage);
			return options;
		}

		/// <summary>
		/// Builds a fresh list from the context flags on each call. For example, Comments plus
		/// Strings yields the Comment and String types.
		/// </summary>
		private List<LanguageElementType> GetSupportTypes()
		{
			List<LanguageElementType> list = new List<LanguageElementType>();

			if ((Options.SpellcheckContext & SpellCheckContexts.Comments) != 0)
				list.Add(LanguageElementType.Comment);

			if ((Options.SpellcheckContext & SpellCheckContexts.Strings) != 0)
				list.Add(LanguageElementType.String);

			if ((Options.SpellcheckContext & SpellCheckContexts.XMLDocComments) != 0)
				list.Add(LanguageElementType.XmlDocCommentText);

			if ((Options.SpellcheckContext & SpellCheckContexts.HtmlAttribute) != 0)
				list.Add(LanguageElementType.HtmlAttribute);

			if ((Options.SpellcheckContext & SpellCheckContexts.HtmlText) != 0)
				list.Add(LanguageElementType.HTMLText);

			return list;
		}

		/// <summary>
		/// Dictionaries are loaded only while checking is enabled, but spelling options and culture
		/// are always copied so the dialog matches the saved settings.
		/// </summary>
		private void UpdateOptions()
		{
			if (Options.Enabled)
				LoadDictionariesForChecker(SpellCheckerWithWindow);
			SpellCheckerWithWindow.OptionsSpelling.Assign(Options.SpellingOptions);
			SpellCheckerWithWindow.Culture = Options.Culture;
		}

		/// <summary>
		/// Removes only the first adornment whose range equals the marker's range.
		/// </summary>
		private void RemoveAdornmentFromDocument(ErrorMarker marker)
		{
			if (marker == null)
				return;
			var doc = CodeRush.Documents.GetTextDocument(marker.File);

			if (doc == null)
				return;

			var adornmentHost = doc.GetAdornmentsHost();
			if (adornmentHost == null)
				return;

			var adornDispatcher = adornmentHost.FindHolder(ErrorHightlightAdornment.STR_Holder);
			if (adornDispatcher == null)
				return;

			var adornments = adornDispatcher.GetAdornments(ErrorHightlightAdornment.STR_Key);
			if (adornments == null)
				return;
			foreach (ErrorHightlightDocumentAdornment adorn in adornments)
			{
				if (adorn.Range == marker.Range)
				{
					doc.RemoveAdornment(adorn);
					return;
				}
			}
		}

		/// <summary>
		/// Adds the word to the first custom dictionary not stored in a file named keywords.dic. It
		/// returns true when that dictionary exists, even if the word was already in it, and false
		/// when there is none, in which case callers keep the marker.
		/// </summary>
		private bool AddToDictionaryInternal(ErrorMarker marker)
		{
			foreach (ISpellCheckerDictionary dict in SpellCheckerWithWindow.Dictionaries)
			{
				SpellCheckerCustomDictionary customDict = dict as SpellCheckerCustomDictionary;
				if (customDict == null || Path.GetFileName(customDict.DictionaryPath) == "keywords.dic")
					continue;

				if (!customDict.FindWord(marker.Text))
					customDict.AddWord(marker.Text);
				return true;
			}
			return false;
		}

		private void ApplyOnce(string suggestion, ErrorMarker marker)
		{
			FileChangeCollection changes = Apply(suggestion, marker);
			if (changes == null || changes.Count == 0)
				return;

			CodeRush.File.ApplyChanges(changes, STR_SpellCheckerName, true);
		}

		/// <summary>
		/// Plain text replaces just the marker range. Member names are rebuilt in full and written
		/// to the declaration and to every reference, so the rename stays consistent across files.
		/// </summary>
		private FileChangeCollection ApplyForReferences(ErrorMarker marker, string replaceText)
		{
			var changes = new FileChangeCollection();

			if (!marker.IsMemberName)
			{
				var range = marker.Range;
				// For a deletion, such as a repeated word, the range grows one character to the
				// left so the separating space goes too, but only when the start offset is above
				// 1.
				if (string.IsNullOrEmpty(replaceText))
				{
					if (range.Start.Offset > 1)
						range = new SourceRange(range.Start.Line, range.Start.Offset - 1, range.End.Line, range.End.Offset);
				}
				changes.Add(new FileChange(marker.File, range, replaceText));
				return changes;
			}

			var file = CodeRush.Source.ActiveSolution.FindSourceFile(marker.File);
			if (file == null)
				return changes;

			var element = file.GetNodeAt(marker.Range.Start);
			if (element == null)
				return changes;

			var name = element.Name;
			// The misspelled part is spliced into the whole name. For name GetVlaue with marker
			// Vlaue at begin 3 and length 5, replacement Value gives Get + Value + empty suffix (3
			// + 5 - 1 = 7 < 8, Substring(8) is empty), that is GetValue.
			var begin = marker.Range.Start.Offset - element.NameRange.Start.Offset;
			var length = marker.Text.Length;
			var nameReplace = begin > 0 ? name.Remove(begin) : string.Empty;
			nameReplace += replaceText;
			nameReplace += begin + length - 1 < name.Length ? name.Substring(begin + length) : string.Empty;

			changes.Add(new FileChange(marker.File, element.NameRange, nameReplace));

			var references = element.FindAllReferences();
			if (references != null)
			{
				foreach (IElement item in references)
					changes.Add(new FileChange(item.FirstFile.Name, item.FirstNameRange.ToSourceRange(), nameReplace));
			}

			// Renaming a type also renames its constructors, destructors and any method carrying
			// the type's name, since those names must match the type.
			var typeDeclaration = element as TypeDeclaration;
			if (typeDeclaration != null)
			{
				foreach (var item in typeDeclaration.AllMembers)
				{
					var method = item as Method;
					if (method != null)
					{
						if (method.IsConstructor || method.IsDestructor || method.Name == name)
							changes.Add(new FileChange(method.FileNode.FilePath, method.NameRange, nameReplace));
					}
				}
			}
			return changes;
		}

		/// <summary>
		/// Turns a menu choice into changes. More... opens the checker dialog, Add to dictionary
		/// updates the dictionary and returns null, and an empty suggestion or Delete repeated word
		/// deletes the text.
		/// </summary>
		private FileChangeCollection Apply(string suggestion, ErrorMarker marker)
		{
			if (suggestion == null ||
				marker == null ||
				marker.Range.IsEmpty)
				return null;

			// The adornment is removed before the empty-text check, so the highlight disappears
			// even when no change is produced.
			RemoveAdornmentFromDocument(marker);

			if (string.IsNullOrEmpty(marker.Text))
				return null;

			if (suggestion == STR_More)
			{
				var corrected = CheckWithWindow(marker.Text);
				return ApplyForReferences(marker, corrected);
			}

			if (suggestion == STR_AddToDictionary)
			{
				AddToDictionary(marker);
				return null;
			}
			// Later markers on the same line are dropped as well, because the edit shifts their
			// offsets. Remembering the file lets the following AfterParse keep the file's other
			// markers.
			lock (this)
			{
				List<ErrorMarker> list = new List<ErrorMarker>();
				list.Add(marker);
				foreach (var item in CheckedItems[marker.File])
				{
					if (item != marker)
					{
						if (marker.Range.Start.Line == item.Range.Start.Line && item.Range.Start.Offset > marker.Range.Start.Offset)
							list.Add(item);
					}
				}
				foreach (var item in list)
					CheckedItems.RemoveMarker(item);
				_LastFileToApply = marker.File;
			}

			if (suggestion == STR_DeleteRepeatedWord || string.IsNullOrEmpty(suggestion))
				return ApplyForReferences(marker, string.Empty);
			else
				return ApplyForReferences(marker, suggestion);
		}

		#endregion

		#region Menu

		private void StartSpellCheckerSubMenu()
		{
			// The extension is reused if it already exists; the handler is attached on each start.
			if (_Menu == null)
				_Menu = new EditorContextMenuExtension(STR_SpellCheckerName);

			_Menu.GetEditorContextMenuItems += ehGetEditorContextMenuItems;
			_Menu.Start();
		}

		private void StopSpellCheckerSubMenu()
		{
			if (_Menu == null)
				return;
			_Menu.Dispose();
			_Menu = null;
		}

		private EditorContextMenuItem GetContextMenuItem(string itemName, bool isBeginGroup)
		{
			EditorContextMenuItem item = new EditorContextMenuItem(itemName, itemName);
			item.Tag = itemName;
			item.BeginGroup = isBeginGroup;
			item.ItemClick += ehItemClick;
			return item;
		}

		/// <summary>
		/// Fills either the editor menu or the code provider, whichever is non-null. Seven
		/// suggestions give five items plus More...; none gives only More...; Add to dictionary
		/// appears only when a custom dictionary is configured.
		/// </summary>
		private void FillContextMenuItems(List<string> suggestions, EditorContextMenuItemCollection context, CheckContentAvailabilityEventArgs provider)
		{
			if (suggestions == null)
				return;

			//show 5 suggestions
			for (int i = 0; i < suggestions.Count && i < INT_MaxSuggestionsInContextMenu; i++)
			{
				var name = suggestions[i];
				if (context != null)
					context.Add(GetContextMenuItem(name, false));

				if (provider != null)
					provider.AddSubMenuItem(name);
			}

			//show more
			if (suggestions.Count > INT_MaxSuggestionsInContextMenu || suggestions.Count == 0)
			{
				if (context != null)
					context.Add(GetContextMenuItem(STR_More, true));
				if (provider != null)
					provider.AddSubMenuItem(STR_More);
			}

			//show add to dictionary
			if (HasCustomDictionary)
			{
				if (context != null)
					context.Add(GetContextMenuItem(STR_AddToDictionary, true));
				if (provider != null)
					provider.AddSubMenuItem(STR_AddToDictionary);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Built once on first use. The en-US culture set here is replaced right away by
		/// UpdateOptions with the culture from the options.
		/// </summary>
		private SpellChecker SpellCheckerWithWindow
		{
			get
			{
				if (_SpellChecker != null)
					return _SpellChecker;
				_SpellChecker = new SpellChecker();
				_SpellChecker.Culture = new System.Globalization.CultureInfo("en-US");
				_SpellChecker.ParentContainer = null;
				_SpellChecker.SpellingFormType = SpellingFormType.Word;
				_SpellChecker.UseSharedDictionaries = false;
				// The handlers save options changed in the dialog and suppress its completion
				// form.
				_SpellChecker.AfterCheck += spellChecker_AfterCheck;
				_SpellChecker.CheckCompleteFormShowing += SpellChecker_CheckCompleteFormShowing;
				UpdateOptions();
				return _SpellChecker;
			}
		}

		internal static ErrorMarkers CheckedItems
		{
			get
			{
				if (_CheckedItems == null)
					_CheckedItems = new ErrorMarkers();
				return _CheckedItems;
			}
		}

		/// <summary>
		/// The first dictionary of Custom type in the options, or null when there is none.
		/// </summary>
		public SpellDictionary CustomDictionary
		{
			get
			{
				if (Options.Dictionaries == null)
					return null;
				foreach (SpellDictionary dict in Options.Dictionaries)
				{
					if (dict.Type == SpellDictionaryType.Custom)
						return dict;
				}
				return null;
			}
		}

		public bool HasCustomDictionary
		{
			get
			{
				return CustomDictionary != null;
			}
		}

		public SpellCheckerOptions Options
		{
			get
			{
				if (_Options == null)
					_Options = LoadOptions();
				return _Options;
			}
		}

		/// <summary>
		/// The worker is built around the same SpellChecker, so dictionary and option updates
		/// affect background checks too.
		/// </summary>
		public SpellcheckerBackgroundWorker BackgroundChecker
		{
			get
			{
				if (_BackgroundChecker == null)
				{
					_BackgroundChecker = new SpellcheckerBackgroundWorker(SpellCheckerWithWindow);
					_BackgroundChecker.Checked += BackgroundChecker_Checked;
				}
				return _BackgroundChecker;
			}
		}

		/// <summary>
		/// Null before InitializePlugIn runs and after FinalizePlugIn.
		/// </summary>
		internal static ISpellCheckerService Service
		{
			get
			{
				return _Service;
			}
		}

		#endregion

		#region EventNexus

		/// <summary>
		/// Designer and non-compiled files are skipped unless the options allow them.
		/// </summary>
		private void EventNexus_DecorateLanguageElement(object sender, DecorateLanguageElementEventArgs args)
		{
			if (!Options.Enabled)
				return;

			SourceFile file = args.FileNode as SourceFile;
			if (file != null)
			{
				if (SourceModelUtils.IsDesignerFile(file) && !Options.CheckDesigner)
					return;
				if (file.LoadBuildAction != SourceFileBuildAction.Compile && !Options.CheckResource)
					return;
			}
			var element = args.LanguageElement;
			if (!IsSupportedElement(element))
				return;

			// The marked range is narrowed to the name for members and to the value for HTML
			// attributes, so adornments are looked up only inside the checked text.
			var range = element.Range;
			if (MemberCheckHelper.IsMemberForCheck(element))
				range = element.NameRange;

			DevExpress.CodeRush.StructuralParser.HtmlAttribute htmlAttribute = element as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
			if (htmlAttribute != null)
				range = htmlAttribute.ValueRange;

			lock (this)
			{
				// An element already checked gets its cached adornments again. A new element is
				// only queued, and its errors appear after BackgroundChecker_Checked stores
				// markers and refreshes the document.
				bool isChecked = CheckedItems.IsChecked(args.TextDocument.FullName, element);
				if (isChecked)
				{
					var items = CheckedItems.GetItem(args.TextDocument.FullName, range);
					foreach (var item in items)
						args.AddAdornment(item.Adornment);
					return;
				}
				CheckedItems.AddChecked(args.TextDocument.FullName, element);
				BackgroundChecker.AddSpellItem(args.TextDocument.FullName, element);
			}
		}

		/// <summary>
		/// A reparse can move offsets, so the file's markers and pending background items are
		/// discarded.
		/// </summary>
		private void EventNexus_AfterParse(AfterParseEventArgs ea)
		{
			if (!Options.Enabled)
				return;

			if (ea.TextDocument == null)
				return;

			lock (this)
			{
				// After an Apply or ShowInCode in this file the markers are kept once, since Apply
				// already pruned the affected ones; clearing the flag means the next parse
				// discards markers as usual.
				if (!string.IsNullOrEmpty(_LastFileToApply) && string.Compare(_LastFileToApply, ea.TextDocument.FullName, true) == 0)
					_LastFileToApply = string.Empty;
				else
					CheckedItems.Remove(ea.TextDocument.FullName);
				BackgroundChecker.ClearForDocument(ea.TextDocument.FullName);
			}
		}

		/// <summary>
		/// Marks the check-complete form as handled so the checker does not show it.
		/// </summary>
		private void SpellChecker_CheckCompleteFormShowing(object sender, FormShowingEventArgs e)
		{
			e.Handled = true;
		}

		#endregion

		#region Events

		/// <summary>
		/// Reacts only when the spell checker's own options page changed. Every file that has
		/// markers is then cleared, has its adornments refreshed and is rechecked if checking is
		/// still enabled.
		/// </summary>
		private void SpellCheckerPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (!ea.OptionsPages.Contains(typeof(OptSpellChecker)))
				return;
			UpdateWhenOptionsChanged(false);

			lock (this)
			{
				var files = CheckedItems.Files;
				foreach (var file in files)
				{
					CheckedItems.Remove(file);
					BackgroundChecker.ClearForDocument(file);
					var doc = CodeRush.Documents.GetTextDocument(file);
					if (doc != null)
						doc.UpdateAdornments();

					if (Options.Enabled)
						Check(file);
				}
			}
		}

		private void cpSpellchecker_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Stays unavailable unless a marker lies under the caret.
			ea.Available = false;
			LanguageElement langElement = ea.Element;
			if (langElement == null || !IsSupportedType(langElement))
				return;

			var doc = ea.TextDocument;
			if (doc == null)
				return;

			var marker = GetMarkerRangeByPoint(ea.Caret, doc, ea.TextView);
			if (marker == null)
				return;
			// A repeated word has only the delete action; other errors list their suggestions.
			if (marker.IsRepeat)
				ea.AddSubMenuItem(STR_DeleteRepeatedWord);
			else
				FillContextMenuItems(marker.Suggestions, null, ea);

			ea.Available = true;
		}

		private void cpSpellchecker_Apply(object sender, ApplyContentEventArgs ea)
		{
			if (ea.SelectedSubMenuItem == null)
				return;

			var marker = GetMarkerRangeByPoint(ea.Caret, ea.TextDocument, ea.TextView);
			// The selected submenu item's name is the suggestion text or one of the fixed
			// commands, which Apply tells apart.
			ApplyOnce(ea.SelectedSubMenuItem.Name, marker);
		}

		private void ehGetEditorContextMenuItems(object sender, GetEditorContextMenuItemsEventArgs ea)
		{
			LanguageElement element = CodeRush.Source.Active;
			if (element == null || !IsSupportedType(element))
				return;

			var doc = GetActiveTextDocument();
			if (doc == null || doc.FirstView == null)
				return;

			// The caret position comes from the first view while the adornments are searched in
			// the active view.
			var marker = GetMarkerRangeByPoint(doc.FirstView.Caret.SourcePoint, doc, doc.ActiveView);
			if (marker == null)
				return;

			if (marker.IsRepeat)
			{
				ea.Items.Add(GetContextMenuItem(STR_DeleteRepeatedWord, false));
				return;
			}

			FillContextMenuItems(marker.Suggestions, ea.Items, null);
		}

		private void ehItemClick(object sender, EditorContextMenuItemClickEventArgs ea)
		{
			var doc = GetActiveTextDocument();
			if (doc == null)
				return;

			var marker = GetMarkerRangeByPoint(CodeRush.Caret.SourcePoint, doc, doc.ActiveView);
			// The item name, which GetContextMenuItem sets to the caption, is passed as the
			// suggestion.
			ApplyOnce(ea.Item.Name, marker);
		}

		/// <summary>
		/// Copies any spelling options or culture changed in the dialog back into the options and
		/// saves them.
		/// </summary>
		private void spellChecker_AfterCheck(object sender, EventArgs e)
		{
			Options.SpellingOptions.Assign(SpellCheckerWithWindow.OptionsSpelling);
			Options.Culture = SpellCheckerWithWindow.Culture;
			Options.Save(OptSpellChecker.Storage);
		}

		private void actToggleSpellChecker_BeforeQueryStatus(QueryStatusEventArgs ea)
		{
			ea.Action.Latched = Options.Enabled;
		}

		private void actToggleSpellChecker_Execute(ExecuteEventArgs ea)
		{
			// Saves the toggled state, reapplies the options, repaints all adornments and reloads
			// the options page so it shows the new state.
			Options.Enabled = !Options.Enabled;
			Options.Save(OptSpellChecker.Storage);
			UpdateWhenOptionsChanged(true);
			CodeRush.Adornments.RefreshAll();
			CodeRush.Options.Reload(typeof(OptSpellChecker));
		}

		/// <summary>
		/// Each marker is added under the lock. Send blocks the worker until the UI thread has
		/// refreshed the file's adornments, and any exception there is logged, not rethrown.
		/// </summary>
		private void BackgroundChecker_Checked(ErrorMarkers markers)
		{
			var files = markers.Files;
			foreach (var file in files)
			{
				var allMarkers = markers[file];
				foreach (var marker in allMarkers)
				{
					lock (this)
					{
						CheckedItems.Add(marker);
					}
				}

				_Context.Send((state) =>
					{
						try
						{
							var doc = CodeRush.Documents.GetTextDocument(file);
							if (doc != null)
								doc.UpdateAdornments();
						}
						catch (Exception exc)
						{
							DevExpress.CodeRush.Diagnostics.General.Log.SendExceptionSync(exc);
						}
					}, null);
			}
		}

		private void EventNexus_AfterSolutionClosing()
		{
			lock (this)
			{
				CheckedItems.Clear();
			}
		}

		#endregion

		#region ISpellCheckerService

		/// <summary>
		/// A null suggestion becomes empty, which Apply treats as deleting the marked text.
		/// </summary>
		public void Fix(string suggestion, ErrorMarker marker)
		{
			if (marker == null)
				return;

			if (suggestion == null)
				suggestion = string.Empty;
			ApplyOnce(suggestion, marker);
		}

		/// <summary>
		/// Collects changes for every marker whose text matches case-insensitively and whose
		/// repeated flag matches. With a non-empty suggestion, only markers listing that suggestion
		/// (case-insensitively) change, and each uses its own spelling of it. All changes are
		/// applied in one call in finally.
		/// </summary>
		public void FixAll(string suggestion, ErrorMarker marker)
		{
			FileChangeCollection changes = new FileChangeCollection();

			try
			{
				VisitMarkers((AllMarkerVisitor)((item) =>
				{
					if (string.Compare(marker.Text, item.Text, true) != 0 || marker.IsRepeat != item.IsRepeat)
						return;

					FileChangeCollection colllection = null;

					if (string.IsNullOrEmpty(suggestion))
						colllection = Apply(suggestion, item);
					else
					{
						foreach (var sugg in item.Suggestions)
						{
							if (string.Compare(sugg, suggestion, true) == 0)
							{
								colllection = Apply(sugg, item);
								break;
							}
						}
					}
					if (colllection != null)
						changes.AddRange(colllection);
				}));
			}
			finally
			{
				CodeRush.File.ApplyChanges(changes, STR_SpellCheckerName, true);
			}
		}

		/// <summary>
		/// Skips generated files and, per the options, designer and non-compiled files. Every
		/// supported element not yet checked is recorded and queued, all under the lock.
		/// </summary>
		public void Check(SourceFile file)
		{
			if (file == null)
				return;

			lock (this)
			{
				if (file.IsGenerated ||
					(SourceModelUtils.IsDesignerFile(file) && !Options.CheckDesigner) ||
					(file.LoadBuildAction != SourceFileBuildAction.Compile && !Options.CheckResource))
					return;

				foreach (LanguageElement element in new ElementEnumerable(file, true))
				{
					if (IsSupportedType(element))
					{
						if (!CheckedItems.IsChecked(file.Name, element))
						{
							CheckedItems.AddChecked(file.Name, element);
							BackgroundChecker.AddSpellItem(file.Name, element);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks the path up project by project and checks only the first match.
		/// </summary>
		public void Check(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return;

			var solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;

			foreach (ProjectElement item in solution.AllProjects)
			{
				var file = item.FindDiskFile(fileName);
				if (file != null)
				{
					Check(file);
					return;
				}
			}
		}

		/// <summary>
		/// Every marker whose text matches exactly, case included, is added to the dictionary and
		/// then removed with its adornment. When there is no custom dictionary the markers stay.
		/// </summary>
		public void AddToDictionary(ErrorMarker marker)
		{
			if (marker == null)
				return;

			VisitMarkers((MarkerVisitor)((item) =>
				{
					if (item.Text == marker.Text)
					{
						if (AddToDictionaryInternal(item))
							return MarkerVisitResult.NeedRemove;
					}
					return MarkerVisitResult.Success;
				}));
		}

		/// <summary>
		/// Wraps a visitor with no result so that every marker is visited and none is removed.
		/// </summary>
		public void VisitMarkers(AllMarkerVisitor visitor)
		{
			if (visitor == null)
				return;

			VisitMarkers((MarkerVisitor)((item) =>
			{
				visitor(item);
				return MarkerVisitResult.Success;
			}));
		}

		/// <summary>
		/// Stop ends the walk and NeedRemove drops the marker and its adornment. An exception from
		/// one marker is logged and the walk goes on.
		/// </summary>
		public void VisitMarkers(MarkerVisitor visitor)
		{
			if (visitor == null)
				return;

			lock (this)
			{
				//copy to new list, because visitor can remove some markers
				var bufferList = new List<ErrorMarker>(CheckedItems.BindingMarkers);

				foreach (var item in bufferList)
				{
					try
					{
						MarkerVisitResult res = visitor(item);
						if (res == MarkerVisitResult.Stop)
							return;
						if (res == MarkerVisitResult.NeedRemove)
						{
							CheckedItems.RemoveMarker(item);
							RemoveAdornmentFromDocument(item);
						}
					}
					catch (Exception exc)
					{
						DevExpress.CodeRush.Diagnostics.General.Log.SendExceptionSync(exc);
					}
				}
			}
		}

		/// <summary>
		/// Reloads only when the configured dictionaries differ from those already loaded.
		/// </summary>
		public void ReloadDicitionaries()
		{
			LoadDictionariesForChecker(SpellCheckerWithWindow);
		}

		/// <summary>
		/// Opens or activates the marker's file, then puts the caret at the marker start.
		/// </summary>
		public void ShowInCode(ErrorMarker marker)
		{
			if (marker == null)
				return;

			TextDocument doc = CodeRush.Documents.GetTextDocument(marker.File);
			if (doc == null)
			{
				// Set before opening or activating so the file's next AfterParse keeps its markers
				// instead of clearing them.
				_LastFileToApply = marker.File;
				doc = CodeRush.File.Activate(marker.File) as TextDocument;
			}
			else if (TextDocument.Active != doc)
			{
				_LastFileToApply = marker.File;
				doc.Activate();
			}

			if (doc == null)
				return;

			TextView textView = doc.ActiveView;
			if (textView == null)
				return;
			textView.Caret.MoveTo(marker.Range.Start);
		}
		#endregion
	}
}
