/*
 * Shows the references found for the code element under the editor caret as a tree, and keeps the
 * fonts, row heights and event hooks that the tree and its code preview depend on. ShowReferences
 * calls UpdateViews, which checks the editor state and passes the active element to
 * DisplayReferencesForElement; LoadReferences rebuilds the tree from an element collection and
 * previews its first reference. Every font and row height is built lazily from the family, size
 * and scale settings and cached in a field. InvalidateDisplayElements drops those caches so the
 * next read rebuilds them. Parser and solution events are hooked when the window is shown and
 * unhooked when it is hidden; live sync adds editor activation and idle events on top.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.CodeRush.Diagnostics.General;
using Log = DevExpress.CodeRush.Diagnostics.General.Log;

namespace CR_References
{
	public partial class ReferencesWindow : ToolWindowPlugIn
	{
		/// <summary>
		/// Rebuilds the tree from scratch: nodes are added between BeginUnboundLoad and
		/// EndUnboundLoad under a wait cursor, then the tree is fully expanded and the first
		/// reference node is focused and previewed.
		/// </summary>
		private void LoadReferences(IElementCollection references)
		{
            // Clearing comes before the null check, so passing null leaves an empty tree rather
            // than the old results.
            ClearBeforeDisplay();

            if (references == null)
                return;


            // Saved here and restored in the finally block, so the wait cursor is undone even if
            // DisplayReferences throws.
            System.Windows.Forms.Cursor currentCursor = System.Windows.Forms.Cursor.Current;

            tlReferences.BeginUnboundLoad();
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Emptied before DisplayReferences builds the new nodes, so entries from the
                // previous tree are not carried into the new one.
                NodeCache.Clear();

                DisplayReferences(references);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = currentCursor;

                // EndUnboundLoad runs in the finally block so the tree leaves its batch-loading
                // state even when loading fails.
                tlReferences.EndUnboundLoad();
                tlReferences.ExpandAll();
            }

            TreeListNode firstNode = tlReferences.Nodes.FirstNode;
            // An empty tree gives no reference node, and the null check below then skips focusing
            // and previewing.
            TreeListNode firstChild = GetReferenceNode(firstNode);

            if (firstChild != null)
            {
                tlReferences.FocusedNode = firstChild;
                ShowReferenceInCodeView(firstChild);
            }
		}

		/// <summary>
		/// Decides whether a newly activated declaration is the one whose references are already
		/// shown. Identical objects, including two nulls, match at once, even if code changed since
		/// the last lookup; otherwise a code change, a member against a non-member, a differing
		/// signature, root namespace or first range all make it a mismatch.
		/// </summary>
		private bool MatchesLastDeclaration(IElement newDeclaration)
		{
			if (newDeclaration == _LastDeclaration)
				return true;

            if (newDeclaration == null || _LastDeclaration == null)
                return false;

            // Only reached for two distinct non-null objects; any edit since the last lookup
            // forces a fresh search.
            if (_CodeWasChangedSinceLastLookup)
                return false;

			IMemberElement newMemberDeclaration;
			IMemberElement lastMemberDeclaration;
			newMemberDeclaration = newDeclaration as IMemberElement;
			lastMemberDeclaration = _LastDeclaration as IMemberElement;

			// Exactly one of the two being a member element is a mismatch.
			if ((newMemberDeclaration == null && lastMemberDeclaration != null) ||
				(newMemberDeclaration != null && lastMemberDeclaration == null))
			{
				return false;
			}

			bool signaturesMatch;
			// Non-member declarations have no signature, so they are compared by root namespace
			// and first range alone.
			if (newMemberDeclaration == null)
				signaturesMatch = true;
			else
			{
				string lastSignature = DevExpress.CodeRush.StructuralParser.SignatureBuilder.GetSignature(lastMemberDeclaration);
				string newSignature = DevExpress.CodeRush.StructuralParser.SignatureBuilder.GetSignature(newMemberDeclaration);

				signaturesMatch = lastSignature == newSignature;
			}

			return 
				signaturesMatch &&
				newDeclaration.RootNamespaceFullName == _LastDeclaration.RootNamespaceFullName &&
				newDeclaration.FirstRange == _LastDeclaration.FirstRange; // They must also be physically located in the same file since sig will be the same for overloads.
		}

		/// <summary>
		/// Zero when no reference collection is held, so callers need not check _References for
		/// null.
		/// </summary>
		public int ReferenceCount
		{
			get { return _References == null ? 0 : _References.Count; }
		}

		private bool ReferencesExist
		{
			get { return ReferenceCount > 0; }
		}

		/// <summary>
		/// Acts on the UpdateViews result: on success the tree takes focus only for a
		/// command-driven search and the snapshot button is enabled; a NoChange result falls to the
		/// default case and leaves the window untouched.
		/// </summary>
		public void ShowReferences()
		{
			switch (UpdateViews())
			{
				case ShowReferencesResult.Success:
					if (_ShowingReferencesByCommand)
						tlReferences.Focus();

					btnSnapshot.Enabled = true;
					break;

				case ShowReferencesResult.Failure:
					NoReferences(true);
					break;

				case ShowReferencesResult.NoReferences:
					NoReferences(false);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// When the caret sits on a generic modifier, the modifier's parent is returned so that
		/// references are looked up for the element that carries it.
		/// </summary>
		private LanguageElement GetParentGenericIfNeeded(LanguageElement active)
		{
			if (active == null)
				return null;

			if (active is GenericModifier)
				return active.Parent;

			return active;
		}

		/// <summary>
		/// Runs its checks in order: an active text view, an active code element, and a valid
		/// selection unless a reference was just selected in the editor. After that, a non-command
		/// update while the editor lacks focus returns NoChange, except once after window options
		/// changed. Any exception from the lookup is logged and reported as Failure.
		/// </summary>
		private ShowReferencesResult UpdateViews()
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return ShowReferencesResult.Failure;

			LanguageElement active = CodeRush.Source.CodeActive;
			if (active == null)
				return ShowReferencesResult.Failure;

			if (!SelectionValid(textView, active) && !_JustSelectedReferenceInEditor)
				return ShowReferencesResult.Failure;

			// Reset only after the selection check, so the bypass covers a single update; an
			// earlier return leaves the flag set.
			_JustSelectedReferenceInEditor = false;

			if (!_ShowingReferencesByCommand && !CodeRush.Editor.HasFocus)
			{
				// The options flag is consumed here, so one refresh goes through after an options
				// change and later unfocused updates return NoChange again.
				if (!_WindowOptionsChanged)
					return ShowReferencesResult.NoChange;
				else
					_WindowOptionsChanged = false;
			}

			active = GetParentGenericIfNeeded(active);

			try
			{
                return DisplayReferencesForElement(active);
			}
			catch (Exception ex)
			{
				Log.SendException("Exception thrown in call to DisplayReferencesForElement.", ex);
				return ShowReferencesResult.Failure;
			}
		}

		private void btnFontDecrease_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			// The FontScale setter clamps the result to INT_MinFontScale..INT_MaxFontScale, so
			// repeated clicks stop at the bounds. For example, 1.21 becomes about 1.1 and then
			// about 1.0.
			FontScale /= 1.1f;

			// The cached fonts and heights must be dropped, otherwise they keep the size of the
			// old scale.
			InvalidateDisplayElements();
			SaveSettings();
		}

		private void btnFontIncrease_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			// Each click grows the scale by 10 percent, e.g. 1 to 1.1 to 1.21, until the upper
			// bound stops it.
			FontScale *= 1.1f;

			InvalidateDisplayElements();
			SaveSettings();
		}

		/// <summary>
		/// A null or empty family name is replaced by "Arial" and stored on first read. The setter
		/// invalidates cached fonts only when the value really changes.
		/// </summary>
		public string CategoryFontFamilyName
		{
			get
			{
				if (_CategoryFontFamilyName == null || _CategoryFontFamilyName =="")
					_CategoryFontFamilyName = "Arial";

				return _CategoryFontFamilyName;
			}
			set
			{
				if (_CategoryFontFamilyName == value)
					return;

				_CategoryFontFamilyName = value;

				InvalidateDisplayElements();
			}
		}

		/// <summary>
		/// Tries the requested style, then Bold, Regular and Italic in turn, because the Font
		/// constructor throws for a style the family does not support. If every attempt throws, the
		/// exception from the Italic attempt propagates to the caller.
		/// </summary>
		private Font CreateFont(string familyName, float fontSize, FontStyle idealFontStyle)
		{
			try
			{
				return new Font(familyName, fontSize, idealFontStyle);
			}
			catch
			{
                try
                {
                    return new Font(familyName, fontSize, FontStyle.Bold);
                }
                catch
                {
                    try
                    {
                        return new Font(familyName, fontSize, FontStyle.Regular);
                    }
                    catch
                    {
                        return new Font(familyName, fontSize, FontStyle.Italic);
                    }
                }
            }
		}

		private void events_EditorFontChanged(EventArgs ea)
		{
			// Overrides that now equal the editor's settings are reset first, so the fonts rebuilt
			// afterwards follow the new editor font.
			UseEditorFontSizeIfNecessary();
			UseEditorFontNameIfNecessary();

			InvalidateDisplayElements();
			ColorsChanged();
		}

		/// <summary>
		/// Built once and cached: first the configured family at the scaled size, then the editor's
		/// own name and unscaled size, both bold; the last fallback is the editor font itself,
		/// which need not be bold.
		/// </summary>
		public Font EditorBoldFont
		{
			get
			{
				if (_EditorBoldFont == null)
				{
                    try
                    {
                        _EditorBoldFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Bold);
                    }
                    catch
                    {
                        try
                        {
                            _EditorBoldFont = new Font(CodeRush.VSSettings.FontName, CodeRush.VSSettings.FontSize, FontStyle.Bold);
                        }
                        catch
                        {
                            _EditorBoldFont = CodeRush.VSSettings.Font;
                        }
                    }
				}

				return _EditorBoldFont;
			}
		}

		/// <summary>
		/// Cached regular font at the scaled size; if it cannot be created, the editor's font
		/// object is used unchanged.
		/// </summary>
		public Font EditorFont
		{
			get
			{
				if (_EditorFont == null)
				{
					try
					{
						_EditorFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Regular);
					}
					catch
					{
						_EditorFont = CodeRush.VSSettings.Font;
					}
				}

				return _EditorFont;
			}
		}

		/// <summary>
		/// Category family at 80 percent of the scaled size; if every attempt inside CreateFont
		/// fails, the editor font is shared instead.
		/// </summary>
		public Font PositionFont
		{
			get
			{
				if (_PositionFont == null)
				{
					try
					{
						_PositionFont = CreateFont(CategoryFontFamilyName, ScaledPositionFontSize, FontStyle.Regular);
					}
					catch
					{
						_PositionFont = EditorFont;
					}
				}

				return _PositionFont;
			}
		}

		/// <summary>
		/// The getter repairs a zero or negative scale to 1 and clamps it on every read. The setter
		/// clamps and updates the code view's font flag, but does not drop cached fonts; the button
		/// handlers call InvalidateDisplayElements for that.
		/// </summary>
		public float FontScale
		{
			get
			{
				if (_FontScale <= 0)
					_FontScale = 1;

				KeepFontScaleInBounds();

				return _FontScale;
			}
			set
			{
				_FontScale = value;

				KeepFontScaleInBounds();

				SetCodeViewFont();
			}
		}

		/// <summary>
		/// An empty or null stored name means "follow the editor font", so the getter returns the
		/// editor's current font name.
		/// </summary>
		public string FontFamilyName
		{
			get
			{
				if (_FontFamilyName == null || _FontFamilyName == "")
					return CodeRush.VSSettings.FontName;
				else
					return _FontFamilyName;
			}
			set
			{
				if (_FontFamilyName == value)
					return;

				_FontFamilyName = value;

				// A value equal to the editor's font name is stored back as empty, so the window
				// keeps following the editor if the editor's font later changes.
				UseEditorFontNameIfNecessary();

				SetCodeViewFont();
				InvalidateDisplayElements();
			}
		}

		/// <summary>
		/// A stored size of 0 means "follow the editor size". Any other value below 1, including a
		/// negative one, is raised to 1 on read.
		/// </summary>
		public float FontSize
		{
			get
			{
				if (_FontSize == 0)
					return CodeRush.VSSettings.FontSize;
				else
				{
					if (_FontSize < 1)
						_FontSize = 1;

					return _FontSize;
				}
			}
			set
			{
				if (_FontSize == value)
					return;

				_FontSize = value;

				// A size equal to the editor's is stored as 0, so it keeps tracking the editor
				// size.
				UseEditorFontSizeIfNecessary();

				SetCodeViewFont();
				InvalidateDisplayElements();
			}
		}

		private void KeepFontScaleInBounds()
		{
			if (_FontScale > INT_MaxFontScale)
				_FontScale = INT_MaxFontScale;

			if (_FontScale < INT_MinFontScale)
				_FontScale = INT_MinFontScale;
		}

		/// <summary>
		/// Category family at 90 percent of the scaled size; e.g. a 10 pt editor font at scale 1.21
		/// gives 12.1 pt scaled and about 10.9 pt here.
		/// </summary>
		public Font MemberFont
		{
			get
			{
				if (_MemberFont == null)
				{
					float memberIdealSize = ScaledFontSize * 0.9f;
					_MemberFont = CreateFont(CategoryFontFamilyName, memberIdealSize, FontStyle.Regular);
				}
				return _MemberFont;
			}
		}

		public Font NamespaceFont
		{
			get
			{
				if (_NamespaceFont == null)
				{
					float namespaceIdealSize = ScaledFontSize * 0.9f;
					_NamespaceFont = CreateFont(CategoryFontFamilyName, namespaceIdealSize, FontStyle.Regular);
				}
				return _NamespaceFont;
			}
		}

		public Font ProjectFont
		{
			get
			{
				if (_ProjectFont == null)
				{
					float projectNodeIdealSize = ScaledFontSize * 0.9f;
					_ProjectFont = CreateFont(CategoryFontFamilyName, projectNodeIdealSize, FontStyle.Regular);
				}
				return _ProjectFont;
			}
		}

		/// <summary>
		/// Product of scale and size; with a stored size of 0 it is based on the editor's font
		/// size.
		/// </summary>
		public float ScaledFontSize
		{
			get { return FontScale * FontSize; }
		}

		public float ScaledPositionFontSize
		{
			get { return ScaledFontSize * 0.8f; }
		}

		/// <summary>
		/// The code view uses the editor font only when family, size and scale all equal the
		/// editor's defaults.
		/// </summary>
		private void SetCodeViewFont()
		{
			codeView1.UseEditorFont = ShouldUseEditorFont;
		}

		private bool ShouldUseEditorFont
		{
			// Compares exact values, so the scale must be exactly 1 for the editor font to be
			// used.
			get { return FontFamilyName == CodeRush.VSSettings.FontName && FontSize == CodeRush.VSSettings.FontSize && FontScale == 1; }
		}

		public Font SourceFileFont
		{
			get
			{
				if (_SourceFileFont == null)
				{
					float sourceFileIdealSize = ScaledFontSize * 0.9f;
					_SourceFileFont = CreateFont(CategoryFontFamilyName, sourceFileIdealSize, FontStyle.Regular);
				}
				return _SourceFileFont;
			}
		}

		/// <summary>
		/// 80 percent of the scaled size, smaller than the 90 percent used for the category nodes.
		/// </summary>
		public Font SummaryFont
		{
			get
			{
				if (_SummaryFont == null)
				{
					float sourceFileIdealSize = ScaledFontSize * 0.8f;
					_SummaryFont = CreateFont(CategoryFontFamilyName, sourceFileIdealSize, FontStyle.Regular);
				}
				return _SummaryFont;
			}
		}

		public Font TypeFont
		{
			get
			{
				if (_TypeFont == null)
				{
					float typeIdealSize = ScaledFontSize * 0.9f;
					_TypeFont = CreateFont(CategoryFontFamilyName, typeIdealSize, FontStyle.Regular);
				}
				return _TypeFont;
			}
		}

		/// <summary>
		/// Normalizes an explicit name that matches the editor's name into the empty "follow
		/// editor" value.
		/// </summary>
		private void UseEditorFontNameIfNecessary()
		{
			if (_FontFamilyName == CodeRush.VSSettings.FontName)
				_FontFamilyName = "";
		}

		/// <summary>
		/// Normalizes an explicit size that matches the editor's size into the 0 "follow editor"
		/// value.
		/// </summary>
		private void UseEditorFontSizeIfNecessary()
		{
			if (_FontSize == CodeRush.VSSettings.FontSize)
				_FontSize = 0;
		}

		/// <summary>
		/// Each toggle button copies its pressed state into the matching setter, which may rebuild
		/// the tree, and then persists the settings.
		/// </summary>
		private void btnShowClasses_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ShowClasses = btnShowClasses.Down;

			SaveSettings();
		}

		private void btnShowFiles_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ShowFiles = btnShowFiles.Down;

			SaveSettings();
		}

		private void btnShowMembers_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ShowMembers = btnShowMembers.Down;

			SaveSettings();
		}

		private void btnShowNamespaces_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ShowNamespaceNodes = btnShowNamespaces.Down;

			SaveSettings();
		}

		private void btnShowProjectNodes_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ShowProjectNodes = btnShowProjectNodes.Down;

			SaveSettings();
		}

		/// <summary>
		/// A changed grouping rebuilds the tree from the references already held, without a new
		/// search.
		/// </summary>
		public GroupingOption GroupingOption
		{
			get
			{
				return _GroupingOption;
			}
			set
			{
				if (_GroupingOption == value)
					return;

				_GroupingOption = value;

                tlReferences.ClearNodes();
                LoadReferences(_References);
			}
		}

		/// <summary>
		/// Like the other Show* setters, ignores unchanged values and otherwise lets
		/// UpdateGroupingView decide whether the tree is rebuilt.
		/// </summary>
		public bool ShowClasses
		{
			get { return _ShowClasses; }
			set
			{
				if (_ShowClasses == value)
					return;

				_ShowClasses = value;
				UpdateGroupingView();
			}
		}

		public bool ShowFiles
		{
			get { return _ShowFiles; }
			set
			{
				if (_ShowFiles == value)
					return;

				_ShowFiles = value;
				UpdateGroupingView();
			}
		}

		public bool ShowMembers
		{
			get { return _ShowMembers; }
			set
			{
				if (_ShowMembers == value)
					return;

				_ShowMembers = value;
				UpdateGroupingView();
			}
		}

		public bool ShowNamespaceNodes
		{
			get { return _ShowNamespaceNodes; }
			set
			{
				if (_ShowNamespaceNodes == value)
					return;

				_ShowNamespaceNodes = value;
				UpdateGroupingView();
			}
		}

		public bool ShowProjectNodes
		{
			get { return _ShowProjectNodes; }
			set
			{
				if (_ShowProjectNodes == value)
					return;

				_ShowProjectNodes = value;
				UpdateGroupingView();
			}
		}

        /// <summary>
        /// Does nothing while settings are being loaded, so restoring the Show* flags only sets
        /// fields. Only the location grouping depends on these flags, so only that grouping is
        /// reloaded and then re-sorted.
        /// </summary>
        private void UpdateGroupingView()
        {
            if (_LoadingSettings)
				return;

            if (_GroupingOption == GroupingOption.ByLocation)
            {
                tlReferences.ClearNodes();
                LoadReferences(_References);

                SortResults();
            }
        }

		/// <summary>
		/// The parser's Started event may already have fired before this subscription, so a parse
		/// that is already running is reported at once through AsyncBackgroundParseStarted.
		/// </summary>
		private void HookIfActive()
		{
			if (_LiveSyncActive)
				HookLiveSyncEvents();

			ParseWorkerThread.Instance.Started += ParserInstance_Started;
            ParseWorkerThread.Instance.Finished += ParserInstance_Finished;

			if (ParseWorkerThread.Instance.IsParsing)
				AsyncBackgroundParseStarted();

            events.SolutionOpened += events_SolutionOpened;
		}

		private void HookLiveSyncEvents()
		{
			EventNexus.LanguageElementActivated += events_LanguageElementActivated;
			EventNexus.EditorIdle += events_EditorIdle;
		}

		private void InitializeGroupByCombo()
		{
			// Cleared first so a second initialization does not add the two entries twice.
			repositoryItemComboBox1.Items.Clear();
			repositoryItemComboBox1.Items.AddRange(new object[] {
                                                                               STR_GroupByUsage,
                                                                               STR_GroupByLocation});
		}

		/// <summary>
		/// Builds an identity color matrix except for the alpha row, which halves each pixel's
		/// opacity; an alpha of 255 becomes about 128 for bitmaps drawn with these attributes.
		/// </summary>
		private void InitializeTransparentImageAttributes()
		{
			_TransparentImageAttributes = new ImageAttributes();

			float[][] ptsArray ={ new float[] {1, 0, 0, 0, 0},
												new float[] {0, 1, 0, 0, 0},
                                                new float[] {0, 0, 1, 0, 0},
                                                new float[] {0, 0, 0, 0.5f, 0}, //// this controls the alpha level for the image transformation
												new float[] {0, 0, 0, 0, 1}};
			ColorMatrix clrMatrix = new ColorMatrix(ptsArray);

			_TransparentImageAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
		}


		private void UnhookIfActive()
		{
			if (_LiveSyncActive)
				UnhookLiveSyncEvents();

            ParseWorkerThread.Instance.Started -= ParserInstance_Started;
            ParseWorkerThread.Instance.Finished -= ParserInstance_Finished;
            events.SolutionOpened -= events_SolutionOpened;
		}

		private void UnhookLiveSyncEvents()
		{
			EventNexus.LanguageElementActivated -= events_LanguageElementActivated;
			EventNexus.EditorIdle -= events_EditorIdle;
		}

		/// <summary>
		/// Settings are loaded before the shortcut hints are built and the splitter is positioned,
		/// since both steps come after LoadSettings. The empty-results display is skipped while a
		/// background parse is awaited.
		/// </summary>
		private void ReferencesWindow_Load(object sender, EventArgs e)
		{
			InitializeTransparentImageAttributes();

			if (!_WaitingForBackgroundParse)
				NoReferences();

			LoadSettings();
			RebuildShortcutHints();

			SplitterPercentage = _LastSplitterPercentage;

			InitializeGroupByCombo();
		}

		/// <summary>
		/// Stops idle searches and detaches every handler that HookIfActive attached; results are
		/// cleared only in live sync mode, because ClearAll is called without force.
		/// </summary>
		private void ReferencesWindow_WindowHide(object sender, EventArgs e)
		{
			_Visible = false;

			_SearchOnIdle = false;

			UnhookIfActive();
			ClearAll(false);
		}

		/// <summary>
		/// Mirrors the hide handler: it re-enables idle searching and hooks the events before the
		/// UI is refreshed.
		/// </summary>
		private void ReferencesWindow_WindowShow(object sender, EventArgs e)
		{
			_Visible = true;

			_SearchOnIdle = true;

			HookIfActive();
			UpdateUI();
		}

		/// <summary>
		/// Without force, results found on command survive hiding; with live sync or force, the
		/// tree is emptied and the status shows either searching or no references.
		/// </summary>
		private void ClearAll(bool force)
		{
			if (!force && !_LiveSyncActive)
				return;

			tlReferences.ClearNodes();

			if (_ShowingReferencesByCommand)
				Searching();
			else
				NoReferences();

			UpdateUI();
		}

		/// <summary>
		/// Forgets the last previewed node along with the nodes and file list helpers, so nothing
		/// refers to a node that no longer exists.
		/// </summary>
		private void ClearBeforeDisplay()
		{
            _LastNodePreviewed = null;
			tlReferences.ClearNodes();
			_FileListHelpers.Clear();
		}

		/// <summary>
		/// Empties the preview text and resets the stored start point, code, language and parent
		/// label that describe what the preview last showed.
		/// </summary>
		private void ClearCodeView()
		{
			codeView1.Text = "";
			_LastTextStart = SourcePoint.Empty;
			_LastPreviewCode = "";
			_LastLanguageID = "";
			
			lblParentName.Text = "";
			_ParentIconIndex = -1;
		}

		/// <summary>
		/// With _LastDeclaration null, MatchesLastDeclaration returns false for any non-null
		/// declaration, so the next lookup always searches again.
		/// </summary>
		private void ClearReferenceFields()
		{
			_LastDeclaration = null;
			_References = null;
			_SelectionRect = Rectangle.Empty;
		}

		private void ClearSupportControls()
		{
			ClearSupportControls(true);
		}

		/// <summary>
		/// Passing false blanks the preview, status text and title but keeps the last declaration
		/// and references.
		/// </summary>
		private void ClearSupportControls(bool clearFields)
		{
			if (clearFields)
				ClearReferenceFields();

			ClearCodeView();
			SetStatusBarText("");
			Title = STR_ReferencesOptionsPage;
		}

		/// <summary>
		/// Repaints the reference node's first cell, grown by 3 pixels on each side, so the focus
		/// frame drawn around it is also erased.
		/// </summary>
		private void InvalidateChildNode(TreeListNode node)
		{
			if (node == null)
				return;

			Rectangle focusInvalidationRectangle = GetCellRect(GetReferenceNode(node), 0);
			focusInvalidationRectangle.Inflate(3, 3);
			tlReferences.Invalidate(focusInvalidationRectangle);
		}

		/// <summary>
		/// Zeroed heights and nulled fonts are rebuilt by their getters on the next read, since
		/// those getters treat zero or null as "not computed".
		/// </summary>
		private void InvalidateDisplayElements()
		{
			_ReferenceLineHeight = 0;
			_NamespaceLineHeight = 0;
			_TypeLineHeight = 0;
			_SourceFileHeight = 0;
			_ProjectNodeHeight = 0;
			_MemberHeight = 0;

			_MemberFont = null;
			_SourceFileFont = null;
			_NamespaceFont = null;
			_ProjectFont = null;
			_TypeFont = null;
			_SummaryFont = null;
			_SpaceWidth = 0;
			_EditorFont = null;
			_EditorBoldFont = null;
			_PositionFont = null;

			_SelectionRect = Rectangle.Empty;

			// While settings are loading, only the caches are reset and the controls are left
			// alone.
			if (_LoadingSettings)
			{
				return;
			}

			tlReferences.ViewInfo.BriefCalcRowsInfo();
			tlReferences.Refresh();

			// From here the code view uses EditorFont explicitly, even when ShouldUseEditorFont
			// would be true, until SetCodeViewFont runs again.
			codeView1.UseEditorFont = false;
			codeView1.Font = EditorFont;

			if (pnlCodePreview.Visible)
				codeView1.Invalidate();

            NeedToCalculateColumnWidth = true;
		}

		/// <summary>
		/// Fills the phrase with the action's key bindings; with no binding it returns the
		/// no-binding text naming the action instead.
		/// </summary>
		private string GetKeyPhrase(string phraseWithFormatStr, string actionName)
		{
			string strKeyBinding = GetValidKeys(actionName);
			string strKeyPhrase;
			if (strKeyBinding.Length == 0)
				strKeyPhrase = string.Format(STR_NoKeyBinding, actionName);
			else
				strKeyPhrase = string.Format(phraseWithFormatStr, strKeyBinding);

			return strKeyPhrase;
		}

		/// <summary>
		/// Joins all key names pairwise with STR_Key1OrKey2; keys A, B, C become Format(Format(A,
		/// B), C). No keys, or a null array, give an empty string.
		/// </summary>
		private string GetValidKeys(string actionName)
		{
			string[] keys = CodeRush.Key.ActionToKeyNames(actionName);
			string strKeyBinding;
			if (keys == null || keys.Length == 0)
				strKeyBinding = string.Empty;
			else
			{
				strKeyBinding = keys[0];
				for (int i = 1; i < keys.Length; i++)
					strKeyBinding = string.Format(STR_Key1OrKey2, strKeyBinding, keys[i]);
			}

			return strKeyBinding;
		}

		/// <summary>
		/// Return opens the focused node's file and Space toggles expansion; both keys are marked
		/// handled even on a leaf node, where Space does nothing. Any other key is passed on.
		/// </summary>
		private void ProcessKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			TreeListNode node = tlReferences.FocusedNode;
			if (node == null)
				return;

			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Return:
					OpenFileForFocusedNode();
					e.Handled = true;
					break;

				case System.Windows.Forms.Keys.Space:
					if (node.HasChildren)
						node.Expanded = !node.Expanded;
					e.Handled = true;
					break;
			}
		}


		private void tlReferences_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ProcessKeyDown(e);
		}

		private void btnLiveSyncToggle_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ToggleLiveSync();
		}

		private void btnRefresh_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			ForceShowReferences();
		}

		/// <summary>
		/// The hand cursor signals that the status label can be clicked to start a search.
		/// </summary>
		public bool ClickToSeeReferences
		{
			get { return _ClickToSeeReferences; }
			set
			{
				_ClickToSeeReferences = value;

				if (value)
					lblMainStatus.Cursor = System.Windows.Forms.Cursors.Hand;
				else
					lblMainStatus.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// The flag is static and set only for the duration of the call; the finally block resets
		/// it even if ShowReferences throws.
		/// </summary>
		private void ForceShowReferences()
		{
			_ShowingReferencesByCommand = true;

			try
			{
				ShowReferences();
			}
			finally
			{
				_ShowingReferencesByCommand = false;
			}
		}

        private void lblMainStatus_Click(object sender, EventArgs e)
		{
			if (!ClickToSeeReferences)
				return;

			// Cleared before searching, so further clicks on the status label are ignored until
			// the property is set again.
			ClickToSeeReferences = false;
			ForceShowReferences();
		}

		/// <summary>
		/// Turning live sync on hides the refresh button, hooks the editor events and searches at
		/// once. Turning it off also stops the update timer so no pending refresh fires.
		/// </summary>
		private bool LiveSyncActive
		{
			get { return _LiveSyncActive; }
			set
			{
				if (_LiveSyncActive == value)
					return;

				_LiveSyncActive = value;

				if (_LiveSyncActive)
				{
					btnRefresh.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
					btnLiveSyncToggle.ImageIndex = INT_GreenLightGo;
					btnLiveSyncToggle.Caption = "Live Sync";
					HookLiveSyncEvents();
					ShowReferences();
				}
				else
				{
					btnRefresh.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Always;
					tmrUpdateView.Enabled = false;
					btnLiveSyncToggle.ImageIndex = INT_RedLightStop;
					btnLiveSyncToggle.Caption = "On Command";
					UnhookLiveSyncEvents();
				}
			}
		}

		/// <summary>
		/// Static, so the value is shared by every window instance.
		/// </summary>
		public static bool ShowingReferencesByCommand
		{
			get { return _ShowingReferencesByCommand; }
			set { _ShowingReferencesByCommand = value; }
		}

		public void ToggleLiveSync()
		{
			LiveSyncActive = !LiveSyncActive;

			SaveSettings();
		}

		/// <summary>
		/// References are checked first, and types before members, so an element matching several
		/// interfaces is measured by the earlier branch. Any other element, such as a namespace,
		/// measures as 0.
		/// </summary>
		private int GetCellWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			if (nodeInfo.IsReference)
				return GetReferenceWidth(graphics, nodeInfo);
			else if (nodeInfo.Element is ITypeElement)
				return GetTypeWidth(graphics, nodeInfo);
			else if (nodeInfo.Element is ISourceFile)
				return GetSourceFileWidth(graphics, nodeInfo);
			else if (nodeInfo.Element is IMemberElement)
				return GetMemberWidth(graphics, nodeInfo);
			else if (nodeInfo.Element is IProjectElement)
				return GetProjectNodeWidth(graphics, nodeInfo);

			return 0;
		}

		/// <summary>
		/// Returns an empty rectangle when the row has no view info or the index is out of range.
		/// Otherwise it widens the cell 18 pixels to the left to cover the indent: X 40 and width
		/// 100 become X 22 and width 118.
		/// </summary>
		private Rectangle GetCellRect(TreeListNode node, int cellIndex)
		{
			RowInfo rowInfo = tlReferences.ViewInfo.RowsInfo[node];

			if (rowInfo == null || rowInfo.Cells == null || cellIndex > rowInfo.Cells.Count - 1 || cellIndex < 0)
				return Rectangle.Empty;

			CellInfo cellInfo = (CellInfo)rowInfo.Cells[cellIndex];

			if (cellInfo == null)
				return Rectangle.Empty;

			Rectangle cellBounds = cellInfo.Bounds;

			int cellIndentOffset = 18;

			return new Rectangle(cellBounds.X - cellIndentOffset, cellBounds.Y, cellBounds.Width + cellIndentOffset, cellBounds.Height);

		}

		private int GetMemberWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			return GetTextWidth(graphics, nodeInfo.Text, MemberFont);
		}

		private int GetProjectNodeWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			return GetTextWidth(graphics, nodeInfo.Text, ProjectFont);
		}

		/// <summary>
		/// The code text is measured in the editor font with tab formatting, plus the position text
		/// in the smaller position font; the sum is truncated to whole pixels.
		/// </summary>
		private int GetReferenceWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			double requiredWidth = DevExpress.CodeRush.UserControls.SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, EditorFont, DevExpress.CodeRush.UserControls.SyntaxPainter.TabbedFormat);

			string positionText = GetPositionText(nodeInfo);
			if (!string.IsNullOrEmpty(positionText))
			{
				SizeF positionWidthInfo = graphics.MeasureString(positionText, PositionFont, int.MaxValue, DevExpress.CodeRush.UserControls.SyntaxPainter.TabbedFormat);
				requiredWidth += positionWidthInfo.Width;
			}

			return (int)requiredWidth;
		}

		private int GetSourceFileWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			// Only the file name is measured, so a full path such as a folder path ending in
			// Foo.cs is sized as "Foo.cs".
			return GetTextWidth(graphics, System.IO.Path.GetFileName(nodeInfo.Text), SourceFileFont);
		}

		private int GetTextWidth(Graphics graphics, string text, Font font)
		{
			// Rounded up so the measured text is never cut off by a pixel.
			return (int)Math.Ceiling(graphics.MeasureString(text, font).Width);
		}

		private int GetTypeWidth(Graphics graphics, NodeInfo nodeInfo)
		{
			return GetTextWidth(graphics, nodeInfo.Text, TypeFont);
		}

		/// <summary>
		/// Font height times _LineHeightScale, rounded and cached until InvalidateDisplayElements
		/// resets it to 0; e.g. a 16-pixel font at scale 1.25 gives 20.
		/// </summary>
		public int MemberHeight
		{
			get
			{
				if (_MemberHeight <= 0)
					_MemberHeight = (int)Math.Round(MemberFont.Height * _LineHeightScale);

				return _MemberHeight;
			}
		}

		public int NamespaceLineHeight
		{
			get
			{
				if (_NamespaceLineHeight <= 0)
					_NamespaceLineHeight = (int)Math.Round(NamespaceFont.Height * _LineHeightScale);

				return _NamespaceLineHeight;
			}
		}

		public int ProjectNodeHeight
		{
			get
			{
				if (_ProjectNodeHeight <= 0)
					_ProjectNodeHeight = (int)Math.Round(ProjectFont.Height * _LineHeightScale);

				return _ProjectNodeHeight;
			}
		}

		public int ReferenceLineHeight
		{
			get
			{
				if (_ReferenceLineHeight <= 0)
					_ReferenceLineHeight = (int)Math.Round(EditorFont.Height * _LineHeightScale);

				return _ReferenceLineHeight;
			}
		}

		public int SourceFileHeight
		{
			get
			{
				if (_SourceFileHeight <= 0)
					_SourceFileHeight = (int)Math.Round(SourceFileFont.Height * _LineHeightScale);

				return _SourceFileHeight;
			}
		}

		public int TypeLineHeight
		{
			get
			{
				if (_TypeLineHeight <= 0)
					_TypeLineHeight = (int)Math.Round(TypeFont.Height * _LineHeightScale);

				return _TypeLineHeight;
			}
		}
	}

}
