/*
 * Adds a "Move To Region" submenu to the member popup menu and moves the member into the region
 * picked there. The popup handler lists the regions of the enclosing type, then favorite region
 * names not found there as "New:" items, then a Configure item. A region item cuts the member with
 * its documentation, attributes and modifiers and moves it to a point set by the target-position
 * setting; a "New:" item wraps the member in a new region instead. The MoveToRegion action asks
 * for the popup items and shows that same submenu as a context menu at the member. Settings load
 * on the first read after InitializePlugIn and reload when the plug-in's options page changes.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using System.Windows.Forms;
using DevExpress.CodeRush.Menus;
using System.Collections;
using System.ComponentModel;

namespace CR_MemberMover {
	public class MemberMoverPlugIn : StandardPlugIn {
		/// <summary>
		/// The arguments are the member name and then the region name; the result becomes the
		/// undo/redo caption in MoveTo.
		/// </summary>
		const String STR_MoveToRegionUndoRedo = "Move {0} to {1} region."; 
		/// <summary>
		/// Used both as the submenu caption and as the text actMoveToRegion_Execute searches for
		/// among the popup items, so the two stay tied to this one value.
		/// </summary>
		const String STR_MoveToRegion = "Move To Region";
		const String STR_Configure = "Configure...";
		/// <summary>
		/// Name of the stored insertion point that MoveTo sets before the move and returns to after
		/// it.
		/// </summary>
		const String STR_MoveToSavePos = "MoveToSavePos";
		/// <summary>
		/// Regions with exactly this name or the next one are left out of the menu by
		/// OKToAddRegion.
		/// </summary>
		const String STR_CodeRushGeneratedCode = "CodeRush generated code";
		const String STR_ComponentDesignerGeneratedCode = "Component Designer generated code";

		private DevExpress.CodeRush.Core.Action actMoveToRegion;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu ctxMemberMenu;

		public MemberMoverPlugIn() {
			InitializeComponent();
		}
		/// <summary>
		/// Holds defaults until the first read of Settings after InitializePlugIn loads the saved
		/// values into this same instance.
		/// </summary>
		Settings _Settings = new Settings();
		bool _NeedLoadSettings;
		public Settings Settings {
			get {
				if(_NeedLoadSettings)
					LoadSettingsIfNeeded();
				return _Settings;
			}
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// Loading is put off until Settings is first read, not done here.
			_NeedLoadSettings = true;
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemberMoverPlugIn));
			this.actMoveToRegion = new DevExpress.CodeRush.Core.Action(this.components);
			this.ctxMemberMenu = new System.Windows.Forms.ContextMenu();
			((System.ComponentModel.ISupportInitialize)(this.actMoveToRegion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actMoveToRegion
			// 
			this.actMoveToRegion.ActionName = "MoveToRegion";
			this.actMoveToRegion.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actMoveToRegion.Description = "Moves the active member to the specified region.";
			this.actMoveToRegion.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actMoveToRegion.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actMoveToRegion_Execute);
			// 
			// ctxMemberMenu
			// 
			this.ctxMemberMenu.Name = "ctxMemberMenu";
			// 
			// MemberMoverPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MemberMoverPlugIn_OptionsChanged);
			this.PopupMemberMenu += new DevExpress.CodeRush.Core.PopupMemberMenuEventHandler(this.MemberMoverPlugIn_PopupMemberMenu);
			((System.ComponentModel.ISupportInitialize)(this.actMoveToRegion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		/// <summary>
		/// The comparison is ordinal and case-sensitive, so a region whose name differs only in
		/// case is still offered.
		/// </summary>
		bool OKToAddRegion(RegionDirective lRegionDirective) {
			if(lRegionDirective.Name == STR_ComponentDesignerGeneratedCode)
				return false;
			if(lRegionDirective.Name == STR_CodeRushGeneratedCode)
				return false;
			return true;
		}

		/// <summary>
		/// Flattens regions depth-first with each parent before its children; for A holding B,
		/// followed by C, the result is A, B, C.
		/// </summary>
		ArrayList CollectRegions(RegionDirectiveCollection regions) {
			ArrayList result = new ArrayList();
			if (regions == null)
				return result;
			foreach (RegionDirective region in regions) {
				result.Add(region);       
				RegionDirectiveCollection subRegions = region.GetSubRegions();
				ArrayList returnedRegions = CollectRegions(subRegions);
				if (returnedRegions != null)
					result.AddRange(returnedRegions);
			}
			return result;
		}

		// Collects the regions inside the parent, removing their names from newRegionsToAdd
		// as they are found.
		RegionDirectiveCollection GetRegionsInRange(SourceFile sourceFile, LanguageElement parent, SourceRange memberRange, ref System.Collections.Specialized.StringCollection newRegionsToAdd) {
			// Any region inside the type removes its name from the favorites list, even one that
			// isn't offered, so no "New:" item repeats an existing region. Regions lying inside
			// the member itself are dropped, but a region enclosing the member is kept.
			SourceRange parentRange = parent.Range;
			RegionDirectiveCollection regionDirectivesInRange = new RegionDirectiveCollection();
			foreach(RegionDirective regionDirective in sourceFile.Regions) {
				SourceRange directiveRange = regionDirective.Range;
				if(parentRange.Contains(directiveRange)) {
					int foundIndex = newRegionsToAdd.IndexOf(regionDirective.Name);
					if(foundIndex >= 0)
						newRegionsToAdd.RemoveAt(foundIndex);
					if(!memberRange.Contains(directiveRange) && OKToAddRegion(regionDirective))
						regionDirectivesInRange.Add(regionDirective);
				}
			}
			return regionDirectivesInRange;
		}

		private void AddConfigureMenuItem(MenuItem parentItem) {
			AddBreakItemIfNeeded(parentItem);
			MenuItem configureItem = new MenuItem(STR_Configure);
			configureItem.Click += new EventHandler(ConfigureItem_Click);
			parentItem.MenuItems.Add(configureItem);
		}

		private RegionDirectiveCollection GetSubRegions(RegionDirective regionDirective) {
			return regionDirective.GetSubRegions();
		}
		private void AddAvailableRegions(MenuItem moveToSubMenu, RegionDirectiveCollection availableRegions, LanguageElement element, Settings settings) {
			AddAvailableRegions(moveToSubMenu, availableRegions, element, "", settings);
		}

		/// <summary>
		/// True if any region holds either endpoint of the range.
		/// </summary>
		private bool RegionsContain(RegionDirectiveCollection regions, SourceRange range) {
			foreach(RegionDirective region in regions) {
				if(RegionContains(region, range))
					return true;
			}
			return false;
		}
		/// <summary>
		/// A partial overlap counts: touching only the start or only the end is enough.
		/// </summary>
		private bool RegionContains(RegionDirective region, SourceRange range) {
			return region.Contains(range.Start) || region.Contains(range.End);
		}

		/// <summary>
		/// Recursive; each nesting level adds two spaces to the prefix, and a region's sub-regions
		/// are listed right below it. A region enclosing the member is offered only if one of its
		/// sub-regions also holds the member, so the member's own innermost region is never
		/// offered. With ShowTopLevelRegionsOnly, subRegions stays null and hasSubItems false, so
		/// there is no recursion and no enclosing region is listed; the &amp;&amp; keeps
		/// RegionsContain from getting that null.
		/// </summary>
		private void AddAvailableRegions(MenuItem moveToSubMenu, RegionDirectiveCollection availableRegions, LanguageElement element, string prefix, Settings settings) {
			SourceRange elementRange = element.Range;
			foreach(RegionDirective regionDirective in availableRegions) {
				bool hasSubItems = false;
				RegionDirectiveCollection subRegions = null;
				if(!settings.ShowTopLevelRegionsOnly && regionDirective.NodeCount > 0) {
					subRegions = GetSubRegions(regionDirective);
					hasSubItems = subRegions.Count > 0;
				}
				bool addRegion;
				if(RegionContains(regionDirective, elementRange))
					addRegion = hasSubItems && RegionsContain(subRegions, elementRange);
				else
					addRegion = true;
				if(addRegion)
					addRegion = !IsMemberOfChild(regionDirective.Range, element.Parent);
				if(addRegion) {
					MemberMenuItem regionItem = new MemberMenuItem(element, prefix, regionDirective);
					regionItem.Click += new EventHandler(MoveToRegion_Click);
					moveToSubMenu.MenuItems.Add(regionItem);
					if(hasSubItems)
						AddAvailableRegions(moveToSubMenu, subRegions, element, prefix + "  ", settings);
				}
			}
		}
		/// <summary>
		/// True when the region range falls wholly inside any child node of the parent; a null
		/// parent yields false.
		/// </summary>
		private bool IsMemberOfChild(SourceRange regionDirectiveRange, LanguageElement parent) {
			if (parent == null)
				return false;
			foreach(LanguageElement memberChild in parent.Nodes) {
				if(memberChild.Range.Contains(regionDirectiveRange))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// A WinForms MenuItem with text "-" draws as a separator; it is skipped on an empty menu
		/// so the menu never opens with a separator.
		/// </summary>
		private void AddBreakItemIfNeeded(MenuItem parentItem) {
			if(parentItem.MenuItems.Count <= 0)
				return;
			MenuItem breakLineItem = new MenuItem("-");
			parentItem.MenuItems.Add(breakLineItem);
		}

		/// <summary>
		/// Gets only the favorite names GetRegionsInRange did not find in the type.
		/// </summary>
		private void AddNewRegionsToCreate(MenuItem moveToItem, System.Collections.Specialized.StringCollection newRegionsToAdd, LanguageElement element) {
			if(newRegionsToAdd.Count <= 0)
				return;
			AddBreakItemIfNeeded(moveToItem);
			foreach(string newRegionName in newRegionsToAdd) {
				MemberMenuItem regionItem = new MemberMenuItem(element, newRegionName);
				regionItem.Click += new EventHandler(MoveToNewRegion_Click);
				moveToItem.MenuItems.Add(regionItem);
			}
		}
		/// <summary>
		/// Builds the submenu in a fixed order: existing regions, a separator and "New:" items,
		/// then a separator and Configure. No submenu is added when there is no enclosing type or
		/// source file.
		/// </summary>
		private void MemberMoverPlugIn_PopupMemberMenu(PopupMemberMenuEventArgs ea) {
			LanguageElement member = ea.Element;
			if(member == null) {
				Log.SendErrorWithStackTrace("PopupMemberMenuEventArgs: ea.Element is null.");
				return;
			}
			LanguageElement classOrInterface = member.GetParentClassInterfaceStructOrModule();
			if(classOrInterface == null)
				return;
			SourceFile sourceFile = member.GetSourceFile();
			if(sourceFile == null)
				return;
			System.Collections.Specialized.StringCollection newRegionsToAdd = new System.Collections.Specialized.StringCollection();
			// Copies the favorites so that removing found names leaves the settings list
			// unchanged.
			foreach(string s in this.Settings.FavoriteRegions)
				newRegionsToAdd.Add(s);
			RegionDirectiveCollection regionCollection = GetRegionsInRange(sourceFile, classOrInterface, member.Range, ref newRegionsToAdd);
			MenuItem moveToItem = new MenuItem(STR_MoveToRegion);
			AddAvailableRegions(moveToItem, regionCollection, member, this.Settings);
			AddNewRegionsToCreate(moveToItem, newRegionsToAdd, member);
			AddConfigureMenuItem(moveToItem);
			ea.MemberItems.Add(moveToItem);
		}
		/// <summary>
		/// Needs the whole range inside a region, unlike RegionContains, which accepts one
		/// endpoint.
		/// </summary>
		bool RegionsContainRange(RegionDirectiveCollection regions, SourceRange range) {
			foreach(RegionDirective region in regions) {
				if(region.Contains(range))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Top returns the line after #region. Alphabetical returns the first element directly in
		/// the region, not in a sub-region and not a SupportElement, whose name sorts after the
		/// member's ignoring case; with Alpha and Delta present, Charlie goes before Delta's
		/// documentation and attributes. If no name sorts later, or for Bottom, the #endregion line
		/// is used.
		/// </summary>
		SourcePoint GetInsertionPoint(LanguageElement member, RegionDirective parentRegion, TextDocument document) {
			MemberTargetPosition targetPosition = Settings.MemberTargetPosition;
			if(targetPosition == MemberTargetPosition.Top)
				return new SourcePoint(parentRegion.StartLine + 1, 1);
			else if(targetPosition == MemberTargetPosition.Alphabetical) {
				RegionDirectiveCollection subRegions = GetSubRegions(parentRegion);
				// Find the member to insert before
				foreach(LanguageElement element in member.Parent.Nodes) {
					if(parentRegion.Contains(element.Range)) {
						if(!RegionsContainRange(subRegions, element.Range) && !(element is SupportElement) && String.Compare(element.Name, member.Name, true) > 0) {
							SourceRange elementRange = element.GetFullBlockRange(BlockElements.XmlDocumentation | BlockElements.Attributes | BlockElements.Modifiers);
							// Back up over a preceding blank line.
							int elementStart = elementRange.Start.Line;
							// Only the single line above is checked, and it counts as blank when
							// only spaces, tabs and line breaks remain.
							if(String.IsNullOrEmpty(document.GetText(elementStart - 1).Trim(new char[] { ' ', '\t', '\r', '\n' })))
								elementStart--;
							return new SourcePoint(elementStart, 1);
						}
					}
				}
			}
			// Insert at the bottom by default
			return new SourcePoint(parentRegion.EndLine, 1);		// Insert before the #endregion
		}

		private void MoveTo(LanguageElement member, RegionDirective parentRegion) {
			if(member == null || parentRegion == null) return;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;

			// Record the insertion as a bookmark.
			SourcePoint insertionPoint = GetInsertionPoint(member, parentRegion, document);
			document.StoreInsertionPoint(STR_MoveToSavePos, insertionPoint);

			BlockElements blockElementsToCut = BlockElements.XmlDocumentation | BlockElements.Attributes | BlockElements.Modifiers | BlockElements.Implementation;
			// Top and Alphabetical take the member's leading blank lines with it, and Bottom its
			// trailing ones; any other value adds neither.
			switch(Settings.MemberTargetPosition) {
				case MemberTargetPosition.Top: 
				case MemberTargetPosition.Alphabetical:
					blockElementsToCut |= BlockElements.LeadingBlankLines;
					break;
				case MemberTargetPosition.Bottom:
					blockElementsToCut |= BlockElements.TrailingBlankLines;
					break;
			}
			
			SourceRange memberRange = member.GetFullBlockCutRange(blockElementsToCut);

			string actionName = String.Format(STR_MoveToRegionUndoRedo, member.Name, parentRegion.Name);
			document.Move(memberRange, insertionPoint, actionName);

			// Restore the insertion point and clear the bookmark.
			document.GotoInsertionPoint(STR_MoveToSavePos, true);
		}

		/// <summary>
		/// Failures are logged rather than thrown into the menu, and the finally reparses so the
		/// parse tree matches the text even after a failed move.
		/// </summary>
		private void MoveToRegion_Click(object sender, EventArgs e) {
			try {
				MemberMenuItem regionItem = (MemberMenuItem)sender; 
				MoveTo(regionItem.Member, regionItem.TargetRegion);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			finally {
				CodeRush.Source.ParseIfTextChanged();
			}
		}

		private void LoadSettingsIfNeeded() {
			OptMemberMove.LoadSettings(_Settings);
			_NeedLoadSettings = false;
		}

		/// <summary>
		/// Reloads only when the changed pages include OptMemberMove; other options pages are
		/// ignored.
		/// </summary>
		private void MemberMoverPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptMemberMove)))
				LoadSettingsIfNeeded();
		}

		/// <summary>
		/// BeginUpdate and EndUpdate group the wrap into one undo step, and the finally closes the
		/// group even if AddHeaderFooter throws.
		/// </summary>
		private void MoveToNewRegion_Click(object sender, EventArgs e) {
			MemberMenuItem regionItem = (MemberMenuItem)sender;
			string regionHeader;
			string regionFooter;
			string regionName = regionItem.NewRegionName;
			CodeRush.Language.GetRegionHeaderAndFooter(regionName, out regionHeader, out regionFooter);
			CodeRush.UndoStack.BeginUpdate(String.Format("Create new region - \"{0}\"", regionName));
			try {
				regionItem.Member.AddHeaderFooter(regionHeader, regionFooter, false);
			}
			finally {
				CodeRush.UndoStack.EndUpdate();
			}
		}

		private void ConfigureItem_Click(object sender, EventArgs e) {
			OptMemberMove.Show();
		}

		/// <summary>
		/// Shows the same items the popup handler builds: it requests the member popup items, takes
		/// the children of the "Move To Region" entry and shows them at the member's start. It does
		/// nothing without an active member or view, or when no such entry has items.
		/// </summary>
		private void actMoveToRegion_Execute(ExecuteEventArgs ea) {
			LanguageElement element = CodeRush.Source.ActiveMember;
			if(element == null) return;
			TextView activeView = CodeRush.TextViews.Active;
			if(activeView == null) return;

			// Clears the items from the previous run before new ones are added.
			ctxMemberMenu.MenuItems.Clear();

			try {
				MenuItemCollection pluginMenu = CodeRush.Menus.GetMemberPopupMenuItems(element);
				if(pluginMenu == null || pluginMenu.Count == 0) return;
				foreach(MenuItem item in pluginMenu) {
					if (item.Text == STR_MoveToRegion) {
						// Copies the items into an array first, so AddRange does not read the
						// source collection while the items are being added elsewhere.
						MenuItem[] subMenu = new MenuItem[item.MenuItems.Count];
						for (int i = 0; i < item.MenuItems.Count; i++) { subMenu[i] = item.MenuItems[i]; }
						ctxMemberMenu.MenuItems.AddRange(subMenu);
						break;
					}
				}
				if(ctxMemberMenu.MenuItems.Count == 0) return;
				// Find the top-left of the member's selection range.

				Point memberPosition;
				// Converts the member's start position into a view point that ShowMenu uses to
				// place the menu.
				activeView.GetPoint(element.Range.Start, out memberPosition);

				// Display and process the resulting context menu.
				if(activeView != null)
					activeView.ShowMenu(ctxMemberMenu, memberPosition.X, memberPosition.Y);
			}
			catch(Exception ex) {
				Log.SendException("Move to Region: ", ex);
			}
		}
	}
}
