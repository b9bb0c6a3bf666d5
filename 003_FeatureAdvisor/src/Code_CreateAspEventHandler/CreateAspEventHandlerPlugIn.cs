/*
 * Adds a code provider that, with the caret on an event attribute of an ASP.NET server control
 * such as OnClick="Button1_Click", declares a matching handler method in the page's code-behind
 * file. The availability check goes from the attribute to its control and resolves the control's
 * type through the project's tag-prefix table. It then finds the event on that type or its base
 * types and gets the event's delegate. It also requires a code-behind file and a handler name not
 * yet declared in the page or the code-behind. Apply repeats the resolution and builds the method
 * text from the delegate's signature. It then inserts the method into a class with no children at
 * once, or starts a target picker so the user chooses where it goes; the page, attribute and text
 * wait in fields until the picker reports a location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;

namespace Code_CreateAspEventHandler
{
	public class CreateAspEventHandlerPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Namespace mapped to the "asp" tag prefix when the page's prefix table has no entry for
		/// it.
		/// </summary>
		private const string STR_SystemWebUIWebControls = "System.Web.UI.WebControls";

		#region Constructor, Dispose and InitializeComponent

		public CreateAspEventHandlerPlugIn()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		// IMPORTANT: StandardPlugIn.Dispose executes when the Plug-In is disabled or closed.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		///Required method for Designer support - do not modify 
		///the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.cpCreateAspEventHandler = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.tpCreateAspEventHandler = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.keyHintCreateAspEventHandler = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpCreateAspEventHandler)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateAspEventHandler)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpCreateAspEventHandler
			// 
			this.cpCreateAspEventHandler.ActionHintText = "CreateAspEventHandler";
			this.cpCreateAspEventHandler.AutoActivate = true;
			this.cpCreateAspEventHandler.AutoUndo = false;
			this.cpCreateAspEventHandler.Description = "Creates a handler in the codebehind page for a given event.";
			this.cpCreateAspEventHandler.DisplayName = "Declare Event Handler";
			this.cpCreateAspEventHandler.ProviderName = "Declare Event Handler";
			this.cpCreateAspEventHandler.EarlyExperience = true;
			this.cpCreateAspEventHandler.Register = true;
			this.cpCreateAspEventHandler.SupportsAsyncMode = false;
			this.cpCreateAspEventHandler.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateAspEventHandler_Apply);
			this.cpCreateAspEventHandler.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateAspEventHandler_CheckAvailability);
			// 
			// tpCreateAspEventHandler
			// 
			this.tpCreateAspEventHandler.BigHint = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = ((short)(30));
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = ((short)(200));
			this.tpCreateAspEventHandler.InsertionPoint = insertionPoint1;
			this.tpCreateAspEventHandler.IsModalMode = false;
			this.tpCreateAspEventHandler.ShortcutsHint = this.keyHintCreateAspEventHandler;
			this.tpCreateAspEventHandler.ShowHint = true;
			this.tpCreateAspEventHandler.Canceled += new System.EventHandler(this.tpCreateAspEventHandler_Canceled);
			this.tpCreateAspEventHandler.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpCreateAspEventHandler_TargetSelected);
			// 
			// keyHintCreateAspEventHandler
			// 
			this.keyHintCreateAspEventHandler.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Fastest;
			this.keyHintCreateAspEventHandler.Behavior = "Behavior";
			this.keyHintCreateAspEventHandler.FeatureDetail = null;
			this.keyHintCreateAspEventHandler.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare the new property</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			this.keyHintCreateAspEventHandler.Shortcuts.Add(shortcutsHintRow1);
			this.keyHintCreateAspEventHandler.Shortcuts.Add(shortcutsHintRow2);
			this.keyHintCreateAspEventHandler.Shortcuts.Add(shortcutsHintRow3);
			this.keyHintCreateAspEventHandler.Shortcuts.Add(shortcutsHintRow4);
			this.keyHintCreateAspEventHandler.Title = "Create Event Handler - Targeting";
			this.keyHintCreateAspEventHandler.UserGuidePage = null;
			((System.ComponentModel.ISupportInitialize)(this.cpCreateAspEventHandler)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateAspEventHandler)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#endregion

		#region Member Data
		/// <summary>
		/// State carried from cpCreateAspEventHandler_Apply to
		/// tpCreateAspEventHandler_TargetSelected, since the non-modal picker reports its location
		/// later; CleanUpFields resets all three after each insertion.
		/// </summary>
		private SourceFile _FileNode;
		private HtmlAttribute _Attribute;
		private string _MethodText;

		private IContainer components;

		private CodeProvider cpCreateAspEventHandler;
		private TargetPicker tpCreateAspEventHandler;
		private ShortcutsHint keyHintCreateAspEventHandler;
		#endregion

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn()
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Core Logic
		/// <summary>
		/// The attribute itself is returned when the active element is one; otherwise the nearest
		/// enclosing HtmlAttribute is returned, so an element nested inside the attribute also
		/// resolves to it.
		/// </summary>
		private HtmlAttribute GetActiveAttribute(LanguageElement codeActive)
		{
			if (codeActive == null)
				return null;
			if (codeActive is HtmlAttribute)
				return codeActive as HtmlAttribute;
			return codeActive.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
		}
		/// <summary>
		/// Reads the page directive's CodeBehind attribute; an empty string, meaning no
		/// code-behind, comes back when the file, the directive or the attribute is missing.
		/// </summary>
		private string GetCodeBehindFileName(SourceFile mainFile)
		{
			if (mainFile == null)
				return string.Empty;
			PageDirective pageDirective = mainFile.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;

			if (pageDirective == null)
				return string.Empty;

			HtmlAttribute codeBehindAttribute = pageDirective.Attributes["codebehind"];
			if (codeBehindAttribute == null)
				return string.Empty;

			// The CodeBehind value is relative to the page's folder, so "Default.aspx.cs" for a
			// page at C:\Web\Default.aspx becomes C:\Web\Default.aspx.cs.
			return Path.Combine(Path.GetDirectoryName(mainFile.Name), codeBehindAttribute.Value);
		}
		private SourceFile GetCodeBehindFile(SourceFile mainFile)
		{
			if (mainFile == null)
				return null;

			string codeBehindFileName = GetCodeBehindFileName(mainFile);

			if (String.IsNullOrEmpty(codeBehindFileName))
				return null;

			SourceFile codeBehindFile = null;
			// Linear scan over the project's files: the first name match wins, and null is
			// returned when none matches.
			for (int i = 0; i < mainFile.Project.AllFilesCount; i++)
			{
				SourceFile file = mainFile.Project.AllFiles[i] as SourceFile;
				if (file == null)
					continue;
				// Case-insensitive comparison with the full name built above.
				if (!string.Equals(file.Name, codeBehindFileName, StringComparison.OrdinalIgnoreCase))
					continue;
				// The project's file is its disk-file proxy, which holds no elements: its parsed tree is searched.
				codeBehindFile = file.ParsedTree;
				break;
			}
			return codeBehindFile;
		}

		/// <summary>
		/// Searches each file's descendants (the true argument) and returns the first Method with
		/// that name, in list order.
		/// </summary>
		private Method FindHandlerInFiles(List<SourceFile> files, string handlerName)
		{
			Method handler = null;
			if(files == null)
				return handler;

			foreach (SourceFile file in files)
			{
				handler = file.FindChildByName(handlerName, true) as Method;
				if (handler != null)
					return handler;
			}
			return handler;
		}
		/// <summary>
		/// A method with the handler's name found in either the page or its code-behind makes the
		/// provider unavailable.
		/// </summary>
		private bool HandlerAlreadyPresented(SourceFile mainFile, SourceFile codeBehind, string handlerName)
		{
			if(mainFile == null)
				return false;
			List<SourceFile> files = new List<SourceFile>();
			files.Add(mainFile);
			files.Add(codeBehind);
			return FindHandlerInFiles(files, handlerName) != null;
		}

		private ITypeElement GetControlType(ServerControlElement control)
		{
			if (control == null)
				return null;
			ITypeElement controlType = null;
			ProjectElement project = control.Project as ProjectElement;
			if (project == null)
				return controlType;
			ProjectSourceModelCache cache = project.SourceModel;
			if (cache == null)
				return controlType;
			Hashtable hash = cache.GetAspxTagPrefixHash(control.FileNode);
			if (hash == null)
				return controlType;
			// Standard controls use the "asp" prefix, which a page need not register. This adds it
			// to the cached table when the prefix is not found there.
			if (!hash.Contains("asp"))
				hash.Add("asp", STR_SystemWebUIWebControls);
			// The cache maps the control's tag to a type name, which is then resolved in the
			// control's context; a name that resolves to no type element gives null.
			string type = cache.GetAspxServerControlType(control, hash);
			controlType = ParserServices.SourceTreeResolver.ResolveType(control, type) as ITypeElement;
			return controlType;
		}
		/// <summary>
		/// Adds each base type reachable from controlType, depth-first. The Contains check keeps a
		/// type reached along two paths from being added or searched twice, which also ends the
		/// recursion.
		/// </summary>
		private void SearchBaseTypes(List<ITypeElement> types, ITypeElement controlType)
		{
			if (types == null || controlType == null)
				return;
			ITypeElement[] baseTypes = controlType.GetBaseTypes();

			if (baseTypes.Length == 0)
				return;
			foreach (ITypeElement baseType in baseTypes)
			{
				if (!types.Contains(baseType))
				{
					types.Add(baseType);
					SearchBaseTypes(types, baseType);
				}
			}
		}
		private IEventElement GetActiveEvent(ITypeElement controlType, string eventName)
		{
			if (controlType == null)
				return null;

			List<ITypeElement> types = new List<ITypeElement>();
			types.Add(controlType);
			SearchBaseTypes(types, controlType);

			if (types == null || types.Count <= 0)
				return null;
			
			foreach (ITypeElement type in types)
			{
				foreach (IMemberElement member in type.Members)
				{
					// The attribute must be "On" followed by the event name, so "OnClick" finds
					// event "Click". The first match wins, searching the control type first and
					// then its base types depth-first.
					if (member is IEventElement && string.Equals(eventName, "On" + member.Name, StringComparison.OrdinalIgnoreCase))
					{
						return member as IEventElement;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// The event's declared type must be a type reference whose declaration is a delegate;
		/// otherwise the result is null.
		/// </summary>
		private IDelegateElement GetEventDelegate(IEventElement activeEvent)
		{
			if (activeEvent == null)
				return null;

			IDelegateElement delegateType = null;

			ITypeReferenceExpression iTypeReferenceExpression = activeEvent.Type as ITypeReferenceExpression;

			if (iTypeReferenceExpression == null)
				return delegateType;
			delegateType = iTypeReferenceExpression.GetDeclaration() as IDelegateElement;
			return delegateType;
		}

		/// <summary>
		/// Copies the delegate's signature. For example, a void delegate with parameters (object
		/// sender, EventArgs e) yields a protected void method named after the attribute value,
		/// with those two parameters.
		/// </summary>
		private Method GetMethod(IDelegateElement handler, string handlerName)
		{
			string returnedTypeName = handler.Type.Name;
			Method method = new Method(returnedTypeName, handlerName);
			// Compared by full name: only "System.Void" gives a void method, and any other return
			// type gives a function.
			if(returnedTypeName == "System.Void")
				method.MethodType = MethodTypeEnum.Void;
			else
				method.MethodType = MethodTypeEnum.Function;

			// Handlers are declared protected, since the class ASP.NET makes of the page derives from
			// the code-behind class and binds the handler; parameter types are written in the
			// code-behind language's short form.
			method.Visibility = MemberVisibility.Protected;
			foreach (IParameterElement param in handler.Parameters)
			{
				Param p = new Param(CodeRush.Language.GetSimpleTypeName(param.Type.Name, CodeBehindLanguageID), param.Name);
				method.Parameters.Add(p);
			}
			return method;
		}
		/// <summary>
		/// Generates the method in the code-behind's language and embeds a caret marker so the
		/// caret lands in the empty body. For C#, the marker goes at the index of the first "{"
		/// plus 3, past the brace and a two-character line break; the last line terminator is then
		/// removed. For Visual Basic, it goes just before the last "End Sub".
		/// </summary>
		private string GetMethodText(IDelegateElement handler, string handlerName)
		{
			Method method = GetMethod(handler, handlerName);
			string generatedMethod = CodeRush.Language.GenerateElement(method, CodeBehindLanguageID);
			string generatedMethodText = string.Empty;

			if (CodeBehindLanguageID == "CSharp")
			{
				generatedMethodText = generatedMethod.Insert(generatedMethod.IndexOf("{") + 3, TextCommands.Caret + "\r\n");
				generatedMethodText = CodeRush.StrUtil.RemoveLastLineTerminator(generatedMethodText);
			}
			else
			{
				generatedMethodText = generatedMethod.Insert(generatedMethod.LastIndexOf("End Sub"), TextCommands.Caret + "\r\n");
			}
			return generatedMethodText;
		}

		/// <summary>
		/// Returns the Inherits value of the page directive, or an empty string when the directive
		/// or the attribute is absent.
		/// </summary>
		private string GetInheritsValue(SourceFile fileNode)
		{
			PageDirective pageDirective = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
			if (pageDirective == null)
				return string.Empty;

			HtmlAttribute codeBehindAttribute = pageDirective.Attributes["inherits"];
			if (codeBehindAttribute == null)
				return string.Empty;

			return codeBehindAttribute.Value;
		}

		private Class GetCodeBehindClass(SourceFile fileNode, SourceFile codeBehindFile)
		{
			if (fileNode == null || codeBehindFile == null)
				return null;
			string className = GetInheritsValue(fileNode);
			if (CodeRush.StrUtil.IsNullOrEmpty(className))
				return null;
			// Only the part after the last dot is searched, so "Site.Pages.Default" looks for a
			// class named Default; with no dot, LastIndexOf gives -1 and the whole name is used.
			return codeBehindFile.FindChildByName(className.Substring(className.LastIndexOf('.') + 1), true) as Class;
		}
		#endregion

		#region Core Logic : Implementation
		/// <summary>
		/// Computed on each read from the currently active document's code-behind name: ".cs" gives
		/// "CSharp", ".vb" gives "Basic", and anything else gives an empty string. It therefore
		/// depends on which file is active when it is read.
		/// </summary>
		private string CodeBehindLanguageID 
		{
			get
			{
				string codeBehindName = GetCodeBehindFileName(CodeRush.Source.Active.FileNode);
				if (codeBehindName.EndsWith(".cs"))
					return "CSharp";
				if (codeBehindName.EndsWith(".vb"))
					return "Basic";
				return string.Empty;
			}
		}
		/// <summary>
		/// Activates the code-behind in the editor before fetching its TextDocument; null when the
		/// page has no code-behind.
		/// </summary>
		private TextDocument GetCodeBehindDoc(SourceFile fileNode)
		{
			if(fileNode == null)
				return null;
			SourceFile codeBehindFile = GetCodeBehindFile(fileNode);
			if (codeBehindFile == null)
				return null;
			CodeRush.File.Activate(codeBehindFile.Name);
			return CodeRush.Documents.GetTextDocument(codeBehindFile.Name);
		}

		private void CleanUpFields()
		{
			_Attribute = null;
			_FileNode = null;
			_MethodText = null;
		}
		/// <summary>
		/// Target-picker path: AdjustExpansion adapts the text to the chosen location before the
		/// shared insertion below.
		/// </summary>
		private void Apply(SourceFile fileNode, string methodText, HtmlAttribute attribute, TargetPickerLocation location)
		{
			methodText = location.AdjustExpansion(methodText);
			Apply(fileNode, methodText, attribute, location.InsertionPoint, true);
		}
		/// <summary>
		/// Groups the edits in one multi-file compound action. The finally block closes it, clears
		/// the fields and deactivates the provider on every exit, including the early return when
		/// no document is found.
		/// </summary>
		private void Apply(SourceFile fileNode, string methodText, HtmlAttribute attribute, SourcePoint insertionPoint, bool initiatedFromTargetPicker)
		{
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(cpCreateAspEventHandler.DisplayName, true);
			try
			{
				if (initiatedFromTargetPicker)
					CodeRush.Hints.HideShortcutsHint();

				TextDocument codeBehindDoc = GetCodeBehindDoc(fileNode);
				if (codeBehindDoc == null)
					return;
				CodeRush.TextExpansions.Insert(codeBehindDoc, insertionPoint, methodText, false, true);
				// Drops a marker in the page at the start of the attribute's value.
				CodeRush.Markers.Drop(fileNode.Document as TextDocument, attribute.ValueRange.Start, MarkerStyle.Shared | MarkerStyle.TrackLine, 0, false, true);
			}
			finally
			{
				compoundAction.Close();
				CleanUpFields();
				cpCreateAspEventHandler.Deactivate();
			}
		}
		/// <summary>
		/// Starts the picker in the code-behind's first text view, positioned on the class's first
		/// child, or on the class itself when it has none.
		/// </summary>
		private void ShowTargetPicker(Class firstClassElement, SourceFile codeBehind)
		{
			CodeRush.File.Activate(codeBehind.Name);
			TextDocument doc = CodeRush.Documents.GetTextDocument(codeBehind.Name);
			if (doc == null)
				return;
			TextView textView = CodeRush.TextViews.Get(doc)[0];
			LanguageElement firstChidClass = firstClassElement.FirstChild as LanguageElement;
			if (firstChidClass == null)
				tpCreateAspEventHandler.Start(textView, firstClassElement);
			else
				tpCreateAspEventHandler.Start(textView, firstChidClass);
		}

		private ServerControlElement GetControl(HtmlAttribute attribute)
		{
			return attribute.GetParent(LanguageElementType.ServerControlElement) as ServerControlElement;
		}
		/// <summary>
		/// With no selection the caret alone decides; an existing selection must lie wholly inside
		/// the attribute's range.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, HtmlAttribute attribute)
		{
			if (selection == null || !selection.Exists)
				return true;
			if (selection.Range.LogicalRange.Start < attribute.Range.LogicalRange.Start ||
				selection.Range.LogicalRange.End > attribute.Range.LogicalRange.End)
				return false;
			return true;
		}
		#endregion

		#region CheckAvailability
		/// <summary>
		/// Resolves the same chain as the availability check and stores what the picker path needs
		/// later in the fields.
		/// </summary>
		private void cpCreateAspEventHandler_Apply(object sender, ApplyContentEventArgs ea)
		{
			_Attribute = GetActiveAttribute(ea.CodeActive);
			if (_Attribute == null)
				return;

			string handlerName = _Attribute.Value;
			string attributeName = _Attribute.Name;

			ServerControlElement control = GetControl(_Attribute);
			ITypeElement controlType = GetControlType(control);
			IEventElement activeEvent = GetActiveEvent(controlType, attributeName);
			IDelegateElement eventDelegate = GetEventDelegate(activeEvent);

			_MethodText = GetMethodText(eventDelegate, handlerName);

			SourceFile codeBehind = GetCodeBehindFile(_Attribute.FileNode);
			// The provider stays active while the picker runs. Apply and the picker's Canceled
			// handler deactivate it, and so does the else branch below when the Inherits class is
			// not found.
			cpCreateAspEventHandler.Activate();

			Class firstClass = GetCodeBehindClass(_Attribute.FileNode, codeBehind);

			_FileNode = _Attribute.FileNode;

			if (firstClass != null)
			{
				// A class with no child nodes gives the picker nothing to move among, so the
				// method goes straight into the class body.
				if (firstClass.NodeCount == 0)
				{
					// A Visual Basic class's block starts on the header's line; its code starts on
					// the line after the header, its Inherits and its Implements statements.
					SourcePoint start = firstClass.BlockCodeRange.Start;
					if (CodeBehindLanguageID == "Basic")
					{
						CodeRush.File.Activate(codeBehind.Name);
						start = CodeRush.Language.GetCodeBlockStart(firstClass);
					}
					Apply(_FileNode, _MethodText, _Attribute, start, false);
				}
				else
				{
					ShowTargetPicker(firstClass, codeBehind);
				}
			}
			else
				cpCreateAspEventHandler.Deactivate();
		}

		/// <summary>
		/// Each failed step returns without setting Available. The provider is offered only when
		/// all of these hold: a non-empty attribute name and value, a selection inside it, a
		/// code-behind file, no existing method of that name, a resolvable control type, a matching
		/// event and that event's delegate.
		/// </summary>
		private void cpCreateAspEventHandler_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			HtmlAttribute attribute = GetActiveAttribute(ea.CodeActive);
			if (attribute == null)
				return;

			if (!IsValidSelection(ea.TextView.Selection, attribute))
				return;

			string handlerName = attribute.Value;
			string attributeName = attribute.Name;

			if (string.IsNullOrEmpty(handlerName) ||
				string.IsNullOrEmpty(attributeName))
				return;

			SourceFile codeBehindFile = GetCodeBehindFile(attribute.FileNode);
			if (codeBehindFile == null)
				return;
			if (HandlerAlreadyPresented(attribute.FileNode, codeBehindFile, handlerName))
				return;

			
			ServerControlElement control = GetControl(attribute);
			if (control == null)
				return;

			ITypeElement controlType = GetControlType(control);
			if (controlType == null)
				return;
			IEventElement activeEvent = GetActiveEvent(controlType, attributeName);
			if(activeEvent == null)
				return;

			if (GetEventDelegate(activeEvent) == null)
				return;
			ea.Available = true;
		}
		#endregion
		
		#region TargetPicker Event Handlers
		/// <summary>
		/// Uses the fields stored by cpCreateAspEventHandler_Apply with the location the user
		/// picked.
		/// </summary>
		private void tpCreateAspEventHandler_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			Apply(_FileNode, _MethodText, _Attribute, ea.Location);
		}

		/// <summary>
		/// Only deactivates: the fields stay set until the next Apply overwrites them.
		/// </summary>
		private void tpCreateAspEventHandler_Canceled(object sender, EventArgs e)
		{
			cpCreateAspEventHandler.Deactivate();
		}
		#endregion
	}
}
