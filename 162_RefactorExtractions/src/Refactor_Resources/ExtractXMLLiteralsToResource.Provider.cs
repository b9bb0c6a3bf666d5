/*
 * These methods implement the refactoring provider's availability check, preview and apply
 * handlers for moving an XML literal into a .resx string resource. A literal qualifies when it is
 * found by GetActiveXMLExpresion, matches the selection or caret, and contains no code embedding.
 * Apply saves and closes the open resource file and adds the literal's text as a string resource.
 * It then runs the custom tool, replaces the literal with an XElement.Parse call on the generated
 * member, and links the new name across files. All of this runs inside one multi-file compound
 * action, and the shared _ResourceInfo is reset afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Linq;

namespace Refactor_Resources {
	using EnvDTE;
	using DevExpress.CodeRush.Core;
	using DevExpress.ZenmeRix.Constants;
	using DevExpress.ZenmeRix.TextBuffers;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.Refactor.Core;
	using static DevExpress.Refactor.Core.UI;
	using DevExpress.Refactor.Diagnostics;
	using TextDocument = DevExpress.CodeRush.Core.TextDocument;
	using Property = EnvDTE.Property;

	partial class ExtactXMLLiteralsToResourcePlugIn {
		#region RefactoringInfo
		/// <summary>
		/// This is set after a successful extraction to the resource project item, and it is held
		/// weakly so it does not keep that item alive.
		/// </summary>
		private WeakReference _ProjectItemRef;
		/// <summary>
		/// This backs ResourceInfo and is set to null in ApplyRefactoring's finally block, so each
		/// apply starts with a new instance.
		/// </summary>
		private ResourceInfo _ResourceInfo;
		#endregion
		/// <summary>
		/// Returns true if the element is an AspCodeEmbedding or one appears anywhere under its
		/// child or detail nodes; a null element gives false.
		/// </summary>
		private bool CodeEmbeddingsExist(LanguageElement element) {
			if (element == null)
				return false;
			if (element is AspCodeEmbedding)
				return true;
			if (CodeEmbeddingsExistInNodes(((BaseElement)element).Nodes))
				return true;
			if (CodeEmbeddingsExistInNodes(((BaseElement)element).DetailNodes))
				return true;
			return false;
		}
		/// <summary>
		/// The search is depth-first and stops at the first embedding found; a null list gives
		/// false.
		/// </summary>
		private bool CodeEmbeddingsExistInNodes(NodeList nodes) {
			if (nodes == null) {
				return false;
			}
			for (int index = 0; index < nodes.Count; index++) {
				LanguageElement node = (LanguageElement)nodes[index];

				if (node is AspCodeEmbedding) {
					return true;
				}

				if (CodeEmbeddingsExistInNodes(((BaseElement)node).Nodes)) {
					return true;
				}

				if (CodeEmbeddingsExistInNodes(((BaseElement)node).DetailNodes)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// With a selection, the selection must cover exactly the expression's range. Without one,
		/// the caret may be inside the expression or, when the expression's parent is a variable,
		/// on that variable's name, as with the caret on doc in Dim doc = &lt;root/&gt;.
		/// </summary>
		private bool IsValidSelection(LanguageElement xmlExpresion, TextViewSelection selection, SourcePoint caret) {
			if (xmlExpresion == null || selection == null) {
				return false;
			}

			if (selection.Exists) {
				return (xmlExpresion.Range == selection.LogicalRange);
			} else {
				if (xmlExpresion.Range.Contains(caret))
					return true;

				if (xmlExpresion.Parent is BaseVariable) {
					var variable = (BaseVariable)xmlExpresion.Parent;
					return variable.NameRange.Contains(caret);
				}

			}
			return false;
		}
		/// <summary>
		/// The checks run in order, and the first one that fails returns NotAvailable.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.NotAvailable;
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
				return RefactoringAvailability.NotAvailable;
			LanguageElement xmlExpression = GetActiveXMLExpresion(ea.Element);
			if (xmlExpression == null)
				return RefactoringAvailability.NotAvailable;
			if (!IsValidSelection(xmlExpression, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.NotAvailable;

			// An HtmlElement qualifies only when it sits somewhere inside an XmlLiteralExpression.
			if ((xmlExpression is HtmlElement) && (xmlExpression.GetParent(LanguageElementType.XmlLiteralExpression) == null))
				return RefactoringAvailability.NotAvailable;

			if (CodeEmbeddingsExist(xmlExpression))
				return RefactoringAvailability.NotAvailable;

			MenuHelper.SetupDisplayName(ea, null);
			return RefactoringAvailability.FullyAvailable;
		}
		/// <summary>
		/// Generates source text for the element in the named language, optionally dropping the
		/// final line terminator.
		/// </summary>
		private string GetElementCode(LanguageElement element, string language, bool removeLineTerminator) {
			string code = CodeRush.Language.GenerateElement(element, language);
			if (removeLineTerminator) {
				code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
			}
			return code;
		}
		private string GetResourceDescription(string resName) {
			return String.Format("{0} description", resName);
		}
		/// <summary>
		/// Returns an empty string if any input is missing. For Strings.resx, a C# namespace MyApp
		/// and the name Greeting, the result is XElement.Parse(MyApp.Strings.Greeting). Basic omits
		/// the file name because GetResourceNamespace already appends it under My.Resources.
		/// </summary>
		private string GetResourceGetStringCall(ProjectItem resItem, LanguageElement xmlExpression, string resName) {
			if ((ResourceInfo == null) || (resItem == null) || (xmlExpression == null) || CodeRush.StrUtil.IsNullOrEmpty(resName))
				return string.Empty;
			// The name is wrapped in caret and block-anchor text commands, which the
			// text-expansion insert in ModifyCallingCode turns into caret and anchor positions
			// around the name.
			resName = TextCommands.Caret + resName + TextCommands.BlockAnchor;
			string resNamespace = GetResourceNamespace(resItem);
			string resName2 = Path.GetFileNameWithoutExtension(ResourceInfo.ResourceFilePath);
			string accessOperator = CodeRush.Language.TypeAccessOperator;
			string languageSpecificGetStringCall = CodeRush.Language.IsBasic
				? String.Format("{0}{1}{2}", resNamespace, accessOperator, resName) :
				String.Format("{0}{1}{2}{1}{3}", resNamespace, accessOperator, resName2, resName);
			string getStringCall = String.Format("XElement{0}Parse({1})", accessOperator, languageSpecificGetStringCall);
			// A literal nested directly in another HTML element is replaced by a generated code
			// embedding whose code is "= " followed by the call, rather than by the bare call.
			if (xmlExpression is HtmlElement && xmlExpression.Parent is HtmlElement) {
				AspCodeEmbedding codeEmbedding = new AspCodeEmbedding();
				codeEmbedding.Code = "= " + getStringCall;
				getStringCall = TextCommands.Caret + GetElementCode(codeEmbedding, "HTML/XML", true);
			}
			return getStringCall;
		}
		/// <summary>
		/// The result is the CustomToolNamespace property if it is set, otherwise the resource file
		/// name. For Strings.resx with My.Resources the result is My.Resources.Strings, while
		/// Resources.resx stays My.Resources. An empty namespace falls back to the file name.
		/// </summary>
		private string GetResourceNamespace(ProjectItem resItem) {
			string resName = Path.GetFileNameWithoutExtension(ResourceInfo.ResourceFilePath);
			string result = resName;
			if (resItem == null)
				return result;
			Property customToolNamespace = resItem.Properties.Item("CustomToolNamespace");
			if (customToolNamespace != null) {
				result = customToolNamespace.Value.ToString();
			}
			if (result == "My.Resources" && resName != "Resources") {
				result = "My.Resources." + resName;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(result)) {
				result = resName;
			}
			return result;
		}
		/// <summary>
		/// This reads the literal's text straight from the document, so its original formatting
		/// goes into the resource value unchanged.
		/// </summary>
		private string GetXmlLiteralsCode(TextDocument document, LanguageElement xmlExpresion) {
			if ((document == null) || (xmlExpresion == null))
				return string.Empty;
			return document.GetText(xmlExpresion.Range);
		}
		/// <summary>
		/// Detaches the node through the parent list it belongs to, either detail nodes or ordinary
		/// nodes.
		/// </summary>
		private void RemoveCodeEmbeddingFromNode(LanguageElement node) {
			if (node == null)
				return;
			LanguageElement owner = node.Parent;
			if (owner == null)
				return;
			if (node.IsDetailNode) {
				owner.RemoveDetailNode(node);
			} else {
				owner.RemoveNode(node);
			}
		}
		private void RemoveCodeEmbeddings(LanguageElement element) {
			RemoveCodeEmbeddingsFromNodes(((BaseElement)element).Nodes);
			RemoveCodeEmbeddingsFromNodes(((BaseElement)element).DetailNodes);
		}
		private void RemoveCodeEmbeddingsFromNodes(NodeList nodes) {
			if (nodes == null) {
				return;
			}
			for (int index = 0; index < nodes.Count; index++) {
				LanguageElement node = (LanguageElement)nodes[index];

				if (node is AspCodeEmbedding) {
					RemoveCodeEmbeddingFromNode(node);
				}

				RemoveCodeEmbeddings(node);
			}
		}
		private ResourceInfo ResourceInfo {
			get {
				if (_ResourceInfo == null)
					_ResourceInfo = new ResourceInfo();
				return _ResourceInfo;
			}
		}
		/// <summary>
		/// The range is cloned and the replacement text built before the deletion, so both use the
		/// literal as it was before the edit. TextExpansions.Insert is used so the caret and anchor
		/// commands in the text are processed.
		/// </summary>
		private void ModifyCallingCode(ProjectItem resItem, TextDocument document, LanguageElement xmlExpression, string resName) {
			if ((resItem == null) || (document == null) || (xmlExpression == null) || CodeRush.StrUtil.IsNullOrEmpty(resName))
				return;
			SourceRange range = xmlExpression.Range.Clone();
			string sourceCode = GetResourceGetStringCall(resItem, xmlExpression, resName);
			document.DeleteText(range);
			CodeRush.TextExpansions.Insert(document, range.Start, sourceCode, false, true);
		}
		/// <summary>
		/// Returns null, with resName empty, if the resource source file or its XML cannot be
		/// obtained. After the resource is added, the custom tool regenerates the designer code and
		/// the calling code is rewritten. The designer disk file is then invalidated so it is read
		/// again. ranges receives the locations of the added resource entry for linking.
		/// </summary>
		private ProjectItem ExtractXMLLiterals(TextDocument document, LanguageElement xmlExpresion, string filePath, ref FileSourceRangeCollection ranges, out string resName) {
			ProjectElement ProjElem = CodeRush.Source.Active.Project as ProjectElement;

			ProjectItem resProjectItem = EnvDTEHelper.GetResourceProjectItem(ResourceInfo, null, filePath);
			string fileName = EnvDTEHelper.GetResourceProjectItemFilePath(resProjectItem);
			// An open editor for the resource file is saved and closed first, so the XML loaded
			// below reflects the file on disk.
			var doc = CodeRush.Documents[fileName];
			if (doc != null) {
				doc.Save();
				doc.Close(vsSaveChanges.vsSaveChangesYes);
			}

			resName = String.Empty;
			SourceFile resSourceFile = EnvDTEHelper.GetResourceSourceFile(ResourceInfo);
			if (resSourceFile == null) {
				Log.SendErrorWithStackTrace("Can't find resource file.");
				return null;
			}

			XmlDocument resXmlDocument = ResXHelper.LoadResourceXmlDocument(ResourceInfo.ResourceFilePath);
			if (resXmlDocument == null) {
				Log.SendErrorWithStackTrace("Can't obtain XmlDocument for resource file.");
				return null;
			}

			resName = ResXHelper.GetResourceName(resXmlDocument, xmlExpresion);
			// The resource name is wrapped as a multi-link so its occurrences can later become
			// linked identifiers.
			string resFullName = TextCommands.MultiLink(resName);
			string resValue = GetXmlLiteralsCode(document, xmlExpresion);
			string resDescription = GetResourceDescription(resFullName);
			ranges = ResXHelper.AddStringResource(resProjectItem, resSourceFile, resXmlDocument, resFullName, resValue, resDescription);

			EnvDTEHelper.RunCustomTool(resProjectItem);
			ModifyCallingCode(resProjectItem, document, xmlExpresion, resName);
			_ProjectItemRef = new WeakReference(resProjectItem);
			// run custom tool
			EnvDTEHelper.RunCustomTool(resProjectItem);

			var diskFile = ProjElem.FindDiskFile(EnvDTEHelper.GetDesignerFilePath(ResourceInfo.ResourceFilePath));
			if(diskFile != null) {
				diskFile.Invalidate();
			}

			return resProjectItem;
		}
		private void ExtractXMLLiteralsToResource(TextDocument document, LanguageElement active, string filePath) {
			string resName = string.Empty;
			FileSourceRangeCollection ranges = null;
			ProjectItem resProjectItem = ExtractXMLLiterals(document, active, filePath, ref ranges, out resName);
			SetUpLinkedIdentifiers(resProjectItem, ranges, resName);
		}
		/// <summary>
		/// Does nothing if extraction failed or produced no name or ranges. It combines the
		/// resource entry ranges with the designer property ranges when these are found, then links
		/// them and selects the active one.
		/// </summary>
		private void SetUpLinkedIdentifiers(ProjectItem resProjectItem, FileSourceRangeCollection ranges, string resName) {
			if (resProjectItem == null || ranges == null || string.IsNullOrEmpty(resName))
				return;
			FileSourceRangeCollection propertyRanges = SetLIDsInDesigner(resName);
			if (propertyRanges != null) {
				ranges.AddRange(propertyRanges);
			}
			ResXHelper.SetupLinkedIdentifiers(ranges);
			ResXHelper.SelectActiveLinkedIdentifier();
		}

		/// <summary>
		/// Reparses so the active element reflects the regenerated designer code. It returns the
		/// ranges of the resource property, the name expression within it and the active element,
		/// or null if any of them cannot be found.
		/// </summary>
		private FileSourceRangeCollection SetLIDsInDesigner(string resName) {
			CodeRush.Source.ParseIfTextChanged(); // Parse source document if needed.
			LanguageElement active = CodeRush.Source.Active;
			IPropertyElement resProperty = ResXHelper.GetResProperty(active);
			if (resProperty == null) {
				return null;
			}
			IElement resValueExpression = ResXHelper.GetResNameExpression(resProperty, resName);
			if (resValueExpression == null) {
				return null;
			}
			FileSourceRange propertyFileSourceRange = ResXHelper.GetFileSourceRange(resProperty);
			FileSourceRange resFileSourceRange = ResXHelper.GetFileSourceRange(resValueExpression, true);
			FileSourceRange classFileSourceRange = ResXHelper.GetFileSourceRange(active);
			if (resFileSourceRange == null || classFileSourceRange == null || propertyFileSourceRange == null) {
				return null;
			} else {
				return new FileSourceRangeCollection() { propertyFileSourceRange, resFileSourceRange, classFileSourceRange };
			}
		}

		/// <summary>
		/// The whole extraction runs in one multi-file compound action and one linked-identifier
		/// group. The finally block closes both and clears the cached ResourceInfo even if
		/// extraction throws.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, LanguageElement xmlExpresion, string filePath) {
			if (document == null) {
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (xmlExpresion == null) {
				Log.SendErrorWithStackTrace("Active XmlExpression is null.");
				return;
			}
			ICompoundAction compoundActionOfTotalRefactor = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExractXML.DisplayName, true);
			IMultiLidContainerGroup lidGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				ExtractXMLLiteralsToResource(document, xmlExpresion, filePath);
			} finally {
				lidGroup.Close();
				compoundActionOfTotalRefactor.Close();
				_ResourceInfo = null;
			}
		}
		private void rpExractXML_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea);
		}
		/// <summary>
		/// The target resource file comes from the submenu item the user picked.
		/// </summary>
		private void rpExractXML_Apply(object sender, ApplyRefactoringEventArgs ea) {
			string filePath = MenuHelper.GetTargetResourceFilePath(ea.SelectedSubMenuItem);
			LanguageElement xmlExpresion = GetActiveXMLExpresion(ea.Element);
			ApplyRefactoring(ea.TextDocument, xmlExpresion, filePath);
		}
		/// <summary>
		/// The preview marks an insertion point at the top of the literal and strikes the literal
		/// through; it shows nothing if no XML expression is active.
		/// </summary>
		private void rpExractXML_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			LanguageElement original = GetActiveXMLExpresion(ea.Element);
			if (original == null) {
				return;
			}
			SourceRange activeRange = original.Range.Clone();
			ea.AddInsertSymbol(activeRange.Top);
			ea.AddStrikethrough(activeRange);
		}
	}
}
