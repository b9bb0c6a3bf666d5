/*
 * Builds the HTML body of the template hint page from a ReportArgs object: CreateTemplatePage
 * stores the args, calls GetContent and passes the markup to the inherited CreatePage. GetContent
 * either lists all template groups, or combines a template section with provider and shortcut
 * blocks, falling back to default content when nothing was produced. The template section holds an
 * expansion block, a loading notice, a table of templates matching the typed text, or the group
 * list. The args field is the shared state that the content methods read, directly or through
 * Args, Info and HasSelection, so it must be set before GetContent runs. The template table passes
 * the previous row's part collection by reference from row to row so that matching dynamic parts
 * can take the grouping styles.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace CR_TrainingWindow
{
	class TemplateReport : DefaultReport
	{
		/// <summary>
		/// Set by CreateTemplatePage through SetReportArgs before content is built; while it is
		/// null, Info is null, HasSelection is false and IsLoading is false.
		/// </summary>
		private ReportArgs _Args;
		#region Content
		/// <summary>
		/// Joins the blocks of each enabled provider, placing &lt;br/&gt; only between non-empty
		/// blocks, then appends the shortcuts section when the setting asks for it. Example: three
		/// enabled providers whose middle one has no items give block1&lt;br/&gt;block3.
		/// </summary>
		private string GetProvidersBlock()
		{
			StringBuilder block = new StringBuilder();
			ProviderInfoList infoList = null;
			if(Args != null)
				infoList = Args.ProviderInfoList;
			// Stays true until the first provider block is written; the shortcuts section also
			// reads it to decide whether it needs a leading <br/>.
			bool noNeedSeparator = true;
			if(infoList != null)
			{
				ProfilingHelper.Enter();
				foreach(ProviderInfo providerInfo in infoList)
				{
					if(providerInfo.Enabled)
					{
						string infoBlock = GetProvidersBlock(providerInfo);
						if(!string.IsNullOrEmpty(infoBlock))
						{
							if(noNeedSeparator)
								noNeedSeparator = false;
							else
								block.Append("<br/>");
							block.Append(infoBlock);
						}
					}
				}
			}
			if(Settings.ShowShortcutsBlock)
			{
				// A ready-made ShortcutsBlock from the args takes precedence and is appended as it
				// is, with no separator; the list of bindings is rendered only when that block is
				// absent.
				if(Args != null && Args.ShortcutsBlock != null)
					block.Append(Args.ShortcutsBlock);
				else
				{
					var shortcuts = Args != null ? Args.ShorctcutBindings : null;
					// Rows whose command or key name is empty are dropped by GetShortcutRow, but
					// the Shortcuts caption is still written whenever the list has any entries.
					if(shortcuts != null && shortcuts.Count != 0)
					{
						if(!noNeedSeparator)
							block.Append("<br/>");
						block.Append(FileReport.GetDivBlock("Shortcuts", "ShortcutsBlockCaptionStyle"));
						foreach(var shortcut in shortcuts)
						{
							string range = GetShortcutRow(shortcut);
							if(!string.IsNullOrEmpty(range))
								block.Append(range);
						}
					}
				}
			}
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Renders one provider as a caption div followed by one block per named item; a provider
		/// without items yields null, so the caller adds no separator for it.
		/// </summary>
		private string GetProvidersBlock(ProviderInfo providerInfo)
		{
			if(providerInfo == null)
				return null;
			ProviderInfoItemList items = providerInfo.Items;
			if(items == null || items.Count == 0)
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append(FileReport.GetDivBlock(providerInfo.Caption, providerInfo.CaptionStyle));
			foreach(ProviderInfoItem providerInfoItem in items)
			{
				string name = providerInfoItem.Name;
				if(!string.IsNullOrEmpty(name))
					block.Append(GetProviderItemBlock(name, providerInfoItem.Binding, providerInfo.BlockStyle));
			}
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Emits the item name div, then the non-null bindings joined in a FeatureShortcut div,
		/// then an empty ClearFloatLeft div once anything has been written.
		/// </summary>
		private string GetProviderItemBlock(string name, StringCollection binding, string styleName)
		{
			if(string.IsNullOrEmpty(name))
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append(FileReport.GetDivBlock(name, styleName));
			if(binding != null)
			{
				string bindingBlock = GetBindingsBlock(binding);
				if(!string.IsNullOrEmpty(bindingBlock))
					block.Append(bindingBlock);
			}
			if(block.Length != 0)
				block.Append(FileReport.GetDivBlock("", "ClearFloatLeft"));
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// A shortcut row needs both a display command and a key name; when either is empty the
		/// whole row is skipped rather than shown half filled.
		/// </summary>
		private string GetShortcutRow(ICommandKeyBinding binding)
		{
			if(binding == null)
				return null;
			string command = binding.DisplayCommand;
			if(string.IsNullOrEmpty(command))
				return null;
			string shortcut = binding.KeyName;
			if(string.IsNullOrEmpty(shortcut))
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append(FileReport.GetDivBlock(command, "ShortcutsBlockStyle"));
			block.Append(FileReport.GetDivBlock(shortcut, "FeatureShortcut"));
			block.Append(FileReport.GetDivBlock("", "ClearFloatLeft"));
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Each non-null binding is prefixed with a space, so "Ctrl+A" and "Tab" give " Ctrl+A
		/// Tab"; an empty collection or one holding only nulls yields null instead of an empty div.
		/// </summary>
		private string GetBindingsBlock(StringCollection bindings)
		{
			if(bindings == null)
				return null;
			StringBuilder bindingsStr = new StringBuilder();
			for(int i = 0; i < bindings.Count; i++)
			{
				string binding = bindings[i];
				if(binding != null)
				{
					bindingsStr.Append(" ");
					bindingsStr.Append(binding);
				}
			}
			string bindingsText = bindingsStr.ToString();
			if(bindingsText == string.Empty)
				return null;
			return FileReport.GetDivBlock(bindingsText, "FeatureShortcut");
		}
		/// <summary>
		/// Formats a name with its caption in parentheses, so "Tab" and "Expand" give
		/// "Tab(Expand)"; either part missing yields null.
		/// </summary>
		private string GetBindingName(string bindingName, string caption)
		{
			if(string.IsNullOrEmpty(bindingName) || string.IsNullOrEmpty(caption))
				return null;
			return bindingName + "(" + caption + ")";
		}
		/// <summary>
		/// With ShowOnlyGroups the page holds only the group tables. Otherwise the template section
		/// is included only when nothing is selected, the providers follow after a &lt;br/&gt; if
		/// something precedes them, and GetDefaultContent fills a page that would otherwise be
		/// empty.
		/// </summary>
		protected override string GetContent()
		{
			StringBuilder content = new StringBuilder();
			if(_Args != null && _Args.ShowOnlyGroups)
			{
				ProfilingHelper.Enter();
				ProfilingHelper.LogConditions("_Args != null && _Args.ShowOnlyGroups");
				string block = GetTemplateCategoriesPage();
				if(!string.IsNullOrEmpty(block))
					content.Append(block);
				ProfilingHelper.Exit();
				return content.ToString();
			}
			ProfilingHelper.Enter();
			if(!HasSelection)
			{
					string templateBlock = GetTemplateContent();
					if(!string.IsNullOrEmpty(templateBlock))
					{
						content.Append(templateBlock);
					}
			}
			string providersBlock = GetProvidersBlock();
			if(!string.IsNullOrEmpty(providersBlock))
			{
				if(content.Length != 0)
					content.Append("<br/>");
				content.Append(providersBlock);
			}
			if(content.Length == 0)
			{
					content.Append(GetDefaultContent());
			}
			ProfilingHelper.Exit();
			return content.ToString();
		}
		#endregion
		#region GetTemplateGroupTable
		/// <summary>
		/// Renders one group as a CategoryStyle caption and a two-column table of item names and
		/// descriptions. An ampersand marks the next character as highlighted: "&amp;Expand
		/// &amp;all" splits into "", "Expand " and "all". The empty first part is skipped, then "E"
		/// goes into a SelectedLetterStyle div and "xpand " into a DescriptionStyle div with its
		/// space turned into &amp;nbsp;, and likewise "a" and "ll".
		/// </summary>
		private string GetTemplateGroupTable(Group group)
		{
			
			if(group == null)
				return string.Empty;
			var items = group.Items;
			if(items == null)
				return string.Empty;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append(FileReport.GetDivBlock(group.Name, "CategoryStyle"));
			block.Append("<table cellpadding=\"0\">");
			foreach(TemplateItem item in items)
			{
				if(item != null)
				{
					block.Append("<tr><td>");
					string itemStr = string.Format("&nbsp;&nbsp;&nbsp;{0}&nbsp;&nbsp", item.Name);
					block.Append(FileReport.GetDivBlock(itemStr, "ItemStyle"));
					block.Append("</td><td>");
					string description = item.Description;
					var descriptionParts = description.Split('&');
					if(descriptionParts != null)
					{
						// A description without any ampersand is appended raw, so its spaces are
						// not replaced and no style div wraps it.
						if(descriptionParts.Length == 1)
							block.Append(description);
						else
						{
							for(int i = 0; i < descriptionParts.Length; i++)
							{
								string part = descriptionParts[i];
								if(!string.IsNullOrEmpty(part))
								{
									if(i != 0)
									{
										block.Append(FileReport.GetDivBlock(part[0].ToString(), "SelectedLetterStyle"));
										part = part.Remove(0, 1);
									}
									part = part.Replace(" ", "&nbsp;");
									block.Append(FileReport.GetDivBlock(part, "DescriptionStyle"));
								}
							}
						}
						block.Append("</td></tr>");
					}
				}
			}
			block.Append("</table>");
			ProfilingHelper.Exit();
			return block.ToString();
		}
		#endregion
		/// <summary>
		/// Concatenates the tables of every group in Args.Groups with no separators; GetContent
		/// calls it in ShowOnlyGroups mode and GetTemplateContent calls it when there is no
		/// expansion block.
		/// </summary>
		private string GetTemplateCategoriesPage()
		{
			#region
			var groups = Args.Groups;
			if(groups == null)
				return string.Empty;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			foreach(Group group in groups)
			{
				block.Append(GetTemplateGroupTable(group));
			}
			ProfilingHelper.Exit();
			return block.ToString();
			#endregion
		}
		public TemplateReport(FilesManager filesManager) : base(filesManager) {}
		/// <summary>
		/// Counts the continuations of this template name for the current mnemonics; a positive
		/// count becomes text such as "(+3 more)", and anything else yields null. GetTemplateRow
		/// also uses a null result to decide whether the previous part collection is kept.
		/// </summary>
		private string GetContinuationText(TemplateResultByName templateResult)
		{
			if(templateResult == null)
				return null;
			ProfilingHelper.Enter();
			string name = templateResult.Name;
			var continuations = TemplatesViewInfo.GetContinuations(templateResult.Templates, name, Info.Mnemonics);
			if(continuations == null)
			{
				ProfilingHelper.Exit();
				return null;
			}
			int count = continuations.Count;
			if(count <= 0)
			{
				ProfilingHelper.Exit();
				return null;
			}
			ProfilingHelper.Exit();
			return string.Format("(+{0} more)", count);
		}
		/// <summary>
		/// Renders the type name of a dynamic part letter by letter in runs of divs. Letters
		/// matching the next unused mnemonic character, compared case-insensitively, go into
		/// MnemonicLetter divs and the rest into DynamicTypeLetter divs. Example: mnemonic "sb"
		/// with type name "StringBuilder" gives the runs S, tring, B and uilder. Comparing
		/// blocks.Length with header.Length tells whether a letter div has been opened yet, so no
		/// closing tag comes before the first one.
		/// </summary>
		private string GetMnemonicDescription(TemplatePart part, TemplatePart prevPart)
		{
			if(!part.IsDynamic)
				return null;
			if(part == null)
				return string.Empty;
			var mnemonic = part.Mnemonic;
			if(mnemonic == null)
				return string.Empty;
			ProfilingHelper.Enter();
			string typeName = CodeRush.Language.GetSimpleTypeName(mnemonic.TypeName);
			if(string.IsNullOrEmpty(typeName))
			{
				ProfilingHelper.Exit();
				return null;
			}
			StringBuilder blocks = new StringBuilder();
			string mnemonicStr = mnemonic.Mnemonic;
			string header = string.Empty;
			string commentTemplateStyle = "CommentTemplate";
			string mnemonicLetterStyle = "MnemonicLetter";
			string dynamicTypeLetterStyle = "DynamicTypeLetter";
			// When grouping colours are on and this part has the same mnemonic and type name as
			// prevPart, all three styles switch to their Opt variants.
			if(Settings.ShowGroupingTypesColor && IsEqualParts(part, prevPart))
			{
				commentTemplateStyle = "OptDynamicTypeLetter";
				mnemonicLetterStyle = "OptMnemonicLetter";
				dynamicTypeLetterStyle = "OptDynamicTypeLetter";
			}
			if(Settings.ShowMnemonicsForTypes)
			{
				// Produces a header such as "i&nbsp;-&nbsp;", since {1} is used on both sides of
				// the dash.
				header = FileReport.GetDivBlock(string.Format("{0}{1}-{1}", mnemonicStr, TemplateExpansion.nbsp), commentTemplateStyle);
				blocks.Append(header);
			}
			bool blockIsOpened = false;
			foreach(char typeLetter in typeName)
			{
				bool isMnemonicLetter = false;
				if(!string.IsNullOrEmpty(mnemonicStr))
					isMnemonicLetter = char.ToLower(typeLetter) == char.ToLower(mnemonicStr[0]);
				if(isMnemonicLetter)
				{
					mnemonicStr = mnemonicStr.Remove(0, 1);
					if(!blockIsOpened)
					{
						if(blocks.Length != header.Length)
							blocks.Append("</div>");
						blocks.Append("<div class=" + mnemonicLetterStyle + ">");
					}
					blockIsOpened = true;
				}
				else
				{
					if(blockIsOpened || blocks.Length == header.Length)
					{
						if(blocks.Length != header.Length)
							blocks.Append("</div>");
						blocks.Append("<div class=" + dynamicTypeLetterStyle + ">");
					}
					blockIsOpened = false;
				}
				blocks.Append(typeLetter);
			}
			if(blocks.Length > 0)
				blocks.Append("</div>");
			ProfilingHelper.Exit();
			return blocks.ToString();
		}
		/// <summary>
		/// Appends one button for each non-empty shortcut and puts a spacer div before every
		/// written button whose list index is not 0.
		/// </summary>
		private void AddButtons(StringBuilder result, List<string> shortcuts)
		{
			if(shortcuts == null)
				return;
			ProfilingHelper.Enter();
			for(int i = 0; i < shortcuts.Count; i++)
			{
				string shortcut = shortcuts[i];
				if(!string.IsNullOrEmpty(shortcut))
				{
					string button = GetButton(shortcut);
					if(!string.IsNullOrEmpty(button))
					{
						if(i != 0)
							result.Append(FileReport.GetDivBlock("&nbsp;&nbsp;", "CommentTemplate"));
						result.Append(button);
					}
				}
			}
			ProfilingHelper.Exit();
		}
		/// <summary>
		/// Primary shortcuts are shown alone only when there are at least two of them and no
		/// secondary ones. When secondary shortcuts exist they are shown, preceded by any primary
		/// ones and a spacer. Example: one primary and no secondary shortcut shows no buttons,
		/// while one of each shows both with a spacer between them.
		/// </summary>
		private string GetShortcutsButtons(Template template)
		{
			if(template == null)
				return string.Empty;
			ProfilingHelper.Enter();
			List<string> primaryShortcuts = null;
			List<string> secondaryShortcuts = null;
			if(_Args != null)
			{
				if(template.IsPrimaryTriggered && _Args.PrimaryTriggerExpansionShortcuts != null)
					primaryShortcuts = new List<string>(_Args.PrimaryTriggerExpansionShortcuts);
				if(template.IsSecondaryTriggered && _Args.SecondaryTriggerExpansionShortcuts != null)
					secondaryShortcuts = new List<string>(_Args.SecondaryTriggerExpansionShortcuts);
			}
			var block = new StringBuilder();
			if(primaryShortcuts != null && primaryShortcuts.Count > 1)
			{
				if(secondaryShortcuts == null || secondaryShortcuts.Count == 0)
					AddButtons(block, primaryShortcuts);
			}
			if(secondaryShortcuts != null && secondaryShortcuts.Count > 0)
			{
				if(primaryShortcuts != null && primaryShortcuts.Count != 0)
				{
					AddButtons(block, primaryShortcuts);
					block.Append(FileReport.GetDivBlock("&nbsp;&nbsp;", "CommentTemplate"));
				}
				AddButtons(block, secondaryShortcuts);
			}
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// A button is three divs: ShortcutButtonLeft and ShortcutButtonRight divs each holding a
		/// non-breaking space, around a ShortcutButtonCenter div holding the text.
		/// </summary>
		private string GetButton(string text)
		{
			if(string.IsNullOrEmpty(text))
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append(FileReport.GetDivBlock(TemplateExpansion.nbsp, "ShortcutButtonLeft"));
			block.Append(FileReport.GetDivBlock(text, "ShortcutButtonCenter"));
			block.Append(FileReport.GetDivBlock(TemplateExpansion.nbsp, "ShortcutButtonRight"));
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Two parts count as equal only when both are dynamic, both have mnemonics, and the
		/// mnemonic strings and type names match; any missing piece gives false.
		/// </summary>
		private bool IsEqualParts(TemplatePart part1, TemplatePart part2)
		{
			if(part1 == null || part2 == null || !part1.IsDynamic || !part2.IsDynamic)
				return false;
			MnemonicContainer mnemonic1 = part1.Mnemonic;
			MnemonicContainer mnemonic2 = part2.Mnemonic;
			if(mnemonic1 == null || mnemonic2 == null)
				return false;
			return mnemonic1.Mnemonic == mnemonic2.Mnemonic && mnemonic1.TypeName == mnemonic2.TypeName;
		}
		/// <summary>
		/// Builds the first three cells of a row from the first filled template: the name parts,
		/// the mnemonic descriptions of dynamic parts, and the shortcut buttons. On success
		/// prevTemplatePartColl becomes this row's parts for the next row to compare against; on an
		/// empty result it is left unchanged.
		/// </summary>
		private string GetEndedTemplate(string typedPart, TemplateResultByName templateResult, ref TemplatePartColl prevTemplatePartColl, TemplateResultByName nextTemplate)
		{
			ProfilingHelper.Enter();
			TemplateResult template = templateResult.GetEndedTemplate();
			if(template == null)
			{
				ProfilingHelper.Exit();
				return string.Empty;
			}
			StringBuilder name = new StringBuilder("<td>");
			StringBuilder mnemonics = new StringBuilder();
			TemplatePartColl templatePartColl = template.GetFirstFilledTemplate();
			if(templatePartColl == null)
			{
				ProfilingHelper.Exit();
				return string.Empty;
			}
			TemplatePartColl prevColl = null;
			for(int i = 0; i < templatePartColl.Count; i++)
			{
				TemplatePart part = templatePartColl[i];
				List<string> styles = new List<string>();
				string partName = part.Name;
				if(string.IsNullOrEmpty(partName))
					continue;
				// The typed text is consumed part by part to split the name into typed and untyped
				// text. Example: typed "fo" over parts "f" and "or" styles "f" as start, then
				// splits "or" into start "o" and tail "r". After a split typedPart becomes null,
				// so every later part is tail.
				if(string.IsNullOrEmpty(typedPart))
				{
					styles.Add("TailTemplateName");
				}
				else
				{
					int partLength = partName.Length;
					if(typedPart.Length < partLength)
					{
						StringBuilder newPartName = new StringBuilder(FileReport.GetDivBlock(partName.Substring(0, typedPart.Length), "StartTemplateName"));
						string temp = partName.Substring(typedPart.Length);
						newPartName.Append(FileReport.GetDivBlock(temp, "TailTemplateName"));
						partName = newPartName.ToString();
						typedPart = null;
					}
					else
					{
						typedPart = typedPart.Remove(0, partLength);
						styles.Add("StartTemplateName");
					}
				}
				if(part.IsDynamic)
				{
					// When no collection was passed in, the next template's parts are fetched once
					// and used for comparison, so the first row can still be grouped with the row
					// below it.
					if(prevColl == null && nextTemplate != null && prevTemplatePartColl == null)
					{
						var nextTemplateResult = nextTemplate.GetEndedTemplate();
						if(nextTemplateResult != null)
							prevColl = nextTemplateResult.GetFirstFilledTemplate();
					}
					mnemonics.Append(FileReport.GetDivBlock("&nbsp;&nbsp;", "AlignLeft"));
					TemplatePart prevPart = null;
					if(Settings.ShowGroupingTypesColor)
					{
						// The comparison part is taken at the same index i, so only parts in the
						// same position are compared; a shorter comparison row gives no prevPart.
						if(prevTemplatePartColl == null && prevColl != null && prevColl.Count > i)
							prevPart = prevColl[i];
						else if(prevTemplatePartColl != null && prevTemplatePartColl.Count > i)
							prevPart = prevTemplatePartColl[i];
					}
					mnemonics.Append(GetMnemonicDescription(part, prevPart));
					if(Settings.ShowUnderlineMnemonics)
						styles.Add("SelectMnemonic");
					else
						styles.Add("TransparentBorder");
				}
				else 
					styles.Add("TransparentBorder");
				// A split part already holds its own start and tail divs in partName, and this
				// wrapper adds only its border style.
				name.Append(FileReport.GetDivBlock(partName, styles.ToArray()));
			}
			name.Append("</td><td>");
			name.Append(mnemonics.ToString());
			string shortcuts = GetShortcutsButtons(template.Template);
			name.Append("</td><td>");
			if(!string.IsNullOrEmpty(shortcuts))
				name.Append(shortcuts);
			name.Append("</td>");
			prevTemplatePartColl = templatePartColl;
			ProfilingHelper.Exit();
			return name.ToString();
		}
		/// <summary>
		/// A row needs a non-empty typed prefix and template name. When the row has no continuation
		/// text, the previous part collection is restored after GetEndedTemplate, so such a row
		/// becomes the comparison row only when there was no earlier collection.
		/// </summary>
		private string GetTemplateRow(string typedPart, TemplateResultByName templateResult, ref TemplatePartColl prevTemplatePartColl, TemplateResultByName nextTemplate)
		{
			if(templateResult == null)
				return null;
			string name = templateResult.Name;
			if(string.IsNullOrEmpty(typedPart) || string.IsNullOrEmpty(name))
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			block.Append("<tr>");
			string continuationText = GetContinuationText(templateResult);
			var oldTemplatePartColl = prevTemplatePartColl;
			string endedTemplate = GetEndedTemplate(typedPart, templateResult, ref prevTemplatePartColl, nextTemplate);
			// oldTemplatePartColl was saved before the by-reference call, which is what lets the
			// earlier collection be put back here.
			if(string.IsNullOrEmpty(continuationText) && oldTemplatePartColl != null)
				prevTemplatePartColl = oldTemplatePartColl;
			if(!string.IsNullOrEmpty(endedTemplate))
				block.Append(endedTemplate);
			else
			{
				// Without an ended template the row shows the typed prefix, the rest of the name
				// and an ellipsis, then two empty cells so the continuation stays in the fourth
				// cell. Example: typed "pr" and name "prop" give "pr" as start and "op" as tail.
				block.Append("<td>");
				string tail = null;
				if(typedPart.Length < name.Length)
					tail = name.Substring(typedPart.Length);
				block.Append(FileReport.GetDivBlock(typedPart, "StartTemplateName"));
				if(!string.IsNullOrEmpty(tail))
					block.Append(FileReport.GetDivBlock(tail, "TailTemplateName"));
				block.Append(FileReport.GetDivBlock("...&nbsp;&nbsp;", "CommentTemplate"));
				block.Append("</td><td></td><td></td>");
			}
			block.Append("<td>");
			if(!string.IsNullOrEmpty(continuationText))
				block.Append(FileReport.GetDivBlock(continuationText, "CommentTemplate"));
			block.Append("</td>");
			block.Append("</tr>");
			ProfilingHelper.Exit();
			return block.ToString();
		}
		private string GetExpansionBlock()
		{
			TemplateExpansion templateExpansion = new TemplateExpansion();
			return templateExpansion.GetExpansionBlock(Args);
		}
		/// <summary>
		/// With a caption the block is titled Loading Templates; otherwise a &lt;br/&gt; separates
		/// it from the block before it. The Loading.gif image is added only when CssStyles returns
		/// a path.
		/// </summary>
		private string GetLoadingTemplatesBlock(bool needLoadingCaption)
		{
			StringBuilder block = new StringBuilder();
			ProfilingHelper.Enter();
			if(needLoadingCaption)
				block.Append(FileReport.GetDivBlock("Loading Templates", "TitleStyle"));
			else
				block.Append("<br/>");
			string imagePath = CssStyles.GetImagePath("Loading.gif");
			if(!string.IsNullOrEmpty(imagePath))
			{
				block.Append("<img src = ");
				block.Append(imagePath);
				block.Append(">");
			}
			block.Append("<br/>");
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Sorts the list in place, so the caller's list is reordered, then writes one row per
		/// non-null entry. The following template is passed for lookahead only while prevColl is
		/// still null, which stops once a row has set it.
		/// </summary>
		private string GetTemplatesTable(List<TemplateResultByName> templates, bool needTemplatesCaption)
		{
			if(templates == null || templates.Count == 0)
				return null;
			ProfilingHelper.Enter();
			templates.Sort();
			StringBuilder block = new StringBuilder();
			if(needTemplatesCaption)
				block.Append(FileReport.GetDivBlock("Templates", "TitleStyle"));
			else
				block.Append("<br/>");
			block.Append("<table cellpadding=\"0\">");
			TemplatePartColl prevColl = null;
			for(int i = 0; i < templates.Count; i++)
			{
				TemplateResultByName template = templates[i];
				if(template != null)
				{
					TemplateResultByName nextTemplate = null;
					if(prevColl == null && templates.Count > i + 1)
						nextTemplate = templates[i + 1];
					string templateRow = GetTemplateRow(Info.TypedPart, template, ref prevColl, nextTemplate);
					if(!string.IsNullOrEmpty(templateRow))
						block.Append(templateRow);
				}
			}
			block.Append("</table>");
			ProfilingHelper.Exit();
			return block.ToString();
		}
		/// <summary>
		/// Composes the template section: an expansion block comes first and, when present,
		/// replaces the Templates caption with a &lt;br/&gt;. While loading, the group list is
		/// shown without an expansion block and a loading notice with one. When templates are
		/// offered the match table follows; otherwise the group list appears only without an
		/// expansion block.
		/// </summary>
		private string GetTemplateContent()
		{
			if(Info == null)
				return null;
			ProfilingHelper.Enter();
			StringBuilder block = new StringBuilder();
			string expansionBlock = GetExpansionBlock();
			bool needTemplatesCaption = !string.IsNullOrEmpty(expansionBlock);
			if(needTemplatesCaption)
				block.Append(expansionBlock);
			if(Info.IsLoading)
			{
				if(!needTemplatesCaption)
				{
					string templatesBlock = GetTemplateCategoriesPage();
					if(!string.IsNullOrEmpty(templatesBlock))
						block.Append(templatesBlock);
				}
				else
					block.Append(GetLoadingTemplatesBlock(!needTemplatesCaption));
			}
			else if(Info.HasOfferTemplates)
			{
				string templateListBlock = GetTemplatesTable(Info.Results, !needTemplatesCaption);
				if(!string.IsNullOrEmpty(templateListBlock))
					block.Append(templateListBlock);
			}
			else if(!needTemplatesCaption)
			{
				string templatesBlock = GetTemplateCategoriesPage();
				if(!string.IsNullOrEmpty(templatesBlock))
					block.Append(templatesBlock);
			}
			ProfilingHelper.Exit();
			return block.ToString();
		}
		protected void SetReportArgs(ReportArgs args) { _Args = args; }
		/// <summary>
		/// Stores the args, where an object that is not a ReportArgs becomes null, then builds the
		/// content and writes the page. Exceptions go to Log.SendException instead of propagating,
		/// except thread aborts, which are rethrown.
		/// </summary>
		public void CreateTemplatePage(object reportArgs)
		{
			try
			{
				ProfilingHelper.Enter();
				ReportArgs args = reportArgs as ReportArgs;
				SetReportArgs(args);
				string content = GetContent();
				CreatePage(content);
				ProfilingHelper.Exit();
			}
			catch(System.Exception ex)
			{
				if(ex is System.Threading.ThreadAbortException)
					throw ex;
				Log.SendException(ex);
			}
		}
		public override string Name { get { return "Template.html"; } }
		/// <summary>
		/// Calls Args.GetInfo() again on each access instead of caching the result.
		/// </summary>
		TemplatesViewInfo Info
		{
			get
			{
				if(Args == null)
					return null;
				return Args.GetInfo();
			}
		}
		public ReportArgs Args { get { return _Args; } }
		public bool HasSelection { get { return Args != null && Args.HasSelection; } }
		/// <summary>
		/// True whenever there is no view info, including when no args are set.
		/// </summary>
		public bool WaitStatus { get { return Info == null; } }
		/// <summary>
		/// A selection takes priority and makes this false, matching GetContent, which skips the
		/// template section when something is selected.
		/// </summary>
		public override bool IsLoading
		{
			get
			{
				if(HasSelection)
					return false;
				if(Info == null)
					return false;
				return Info.IsLoading;
			}
		}
	}
}
