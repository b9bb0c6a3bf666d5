/*
 * A refactoring plug-in that offers to turn the method at the caret into a property, or to fold it
 * into a property that already exists. CheckAvailability first checks that the caret or selection
 * sits on the method's name, visibility or type range, then runs a cascade analysis of the method.
 * The result of that analysis is cached in two fields and reused by PreparePreview and Apply. The
 * cache is cleared at the start of each availability check, after each apply and after every
 * parse, so a stale analysis never outlives the source tree it was built from.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Common;

namespace Refactor_MethodToProperty {
     public class MethodToPropertyPlugIn : StandardPlugIn {
          /// <summary>
          /// Methods that the host reports as having these characteristics are rejected by
          /// AnalyzeDeclaration before any analysis runs.
          /// </summary>
          private const MethodCharacteristics UnsupportedMethodCharacteristics = (MethodCharacteristics)199280;

          /// <summary>
          /// Cached analysis shared by the availability, preview and apply handlers; null means
          /// "not analyzed yet", and VerifyAnalyzer then analyzes again.
          /// </summary>
          private MethodAnalyzeInstruction _AnalyzeInstruction;
          /// <summary>
          /// Only meaningful while _AnalyzeInstruction is non-null, because VerifyAnalyzer checks
          /// that field first.
          /// </summary>
          private bool _CanMakeTransformation;
          private DevExpress.Refactor.Core.RefactoringProvider rpMethodToProperty;
          private DevExpress.CodeRush.PlugInCore.ActionHint ahntMethodToProperty;
          private System.ComponentModel.IContainer components;

          #region Component Designer generated code
          /// <summary>
          /// Required method for Designer support 
          /// </summary>
          private void InitializeComponent() {
               this.components = new System.ComponentModel.Container();
               System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MethodToPropertyPlugIn));
               this.rpMethodToProperty = new DevExpress.Refactor.Core.RefactoringProvider(components);
               this.ahntMethodToProperty = new DevExpress.CodeRush.PlugInCore.ActionHint(components);
               ((System.ComponentModel.ISupportInitialize)(this.rpMethodToProperty)).BeginInit();
               ((System.ComponentModel.ISupportInitialize)(this.ahntMethodToProperty)).BeginInit();
               ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
               // 
               // rpMethodToProperty
               // 
               this.rpMethodToProperty.ActionHintText = "";
               this.rpMethodToProperty.AutoActivate = true;
               this.rpMethodToProperty.AutoUndo = false;
               this.rpMethodToProperty.ApplicationSphere.MemberSignature = true;
               this.rpMethodToProperty.CodeIssueMessage = null;
               this.rpMethodToProperty.Description = "$Transforms current method to property";
               this.rpMethodToProperty.NeedsSelection = false;
               this.rpMethodToProperty.ParentMenu = null;
               this.rpMethodToProperty.ProviderName = "Method to Property";
               this.rpMethodToProperty.Register = true;
               this.rpMethodToProperty.RequiresSubMenuChoice = false;
               this.rpMethodToProperty.SupportsAsyncMode = true;
               this.rpMethodToProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMethodToProperty_CheckAvailability);
               this.rpMethodToProperty.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMethodToProperty_LanguageSupported);
               this.rpMethodToProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMethodToProperty_Execute);
               this.rpMethodToProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMethodToProperty_PreparePreview);
               // 
               // ahntMethodToProperty
               // 
               this.ahntMethodToProperty.Color = System.Drawing.Color.Red;
               this.ahntMethodToProperty.Feature = null;
               this.ahntMethodToProperty.OptionsPath = null;
               this.ahntMethodToProperty.ResetDisplayCountOnStartup = false;
               this.ahntMethodToProperty.Text = "$Method to Property";
               // 
               // plugIn
               // 
               this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.MethodToPropertyPlugIn_AfterParse);
               ((System.ComponentModel.ISupportInitialize)(this.rpMethodToProperty)).EndInit();
               ((System.ComponentModel.ISupportInitialize)(this.ahntMethodToProperty)).EndInit();
               ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
          }
          #endregion

          /// <summary>
          /// LoadUserInterfaceText must run after InitializeComponent, because it writes to the
          /// provider and hint objects that InitializeComponent creates and replaces the
          /// placeholder "$" texts set there.
          /// </summary>
          public MethodToPropertyPlugIn() {
               //
               // Required for Windows.Forms Class Composition Designer support
               //
               InitializeComponent();
               LoadUserInterfaceText();
          }

          public void LoadUserInterfaceText() {
               rpMethodToProperty.Description = DevExpress.Refactor.Core.UI.MethodToProperty.Description;
               rpMethodToProperty.DisplayName = DevExpress.Refactor.Core.UI.MethodToProperty.Name;
               ahntMethodToProperty.Feature = SharedText.Refactoring;
               ahntMethodToProperty.Text = DevExpress.Refactor.Core.UI.MethodToProperty.Name;
          }

          // This method is called when your plug-in is loaded.
          public override void InitializePlugIn() {
               base.InitializePlugIn();
          }

          // This method is called when your plug-in is unloaded.
          public override void FinalizePlugIn() {
               base.FinalizePlugIn();
          }

          private void SelectPropertyName(SourceRange range) {
               CodeRush.Source.ParseIfTextChanged();
               LanguageElement source = CodeRush.Source.ActiveFileNode;
               if (source is IAspSourceFile) {
                    IAspSourceFile AspSourceFile = (IAspSourceFile)source;
                    if (AspSourceFile.Code != null)
                         source = AspSourceFile.Code;
               }

               LanguageElement[] elementsAffected = SourceModelUtils.GetNodesAffectedByRange(source, range);
               if (elementsAffected == null)
                    return;
               for (int i = 0; i < elementsAffected.Length; ++i) {
                    LanguageElement element = elementsAffected[i];
                    if (!(element is Property))
                         continue;
                    if (range.Contains(element.NameRange)) {
                         Property propDeclaration = (Property)element;
                         return;
                    }
               }
          }

          /// <summary>
          /// Collects the caret targets that make the refactoring available: the method or
          /// method-reference name, plus the owning method's visibility and return-type ranges,
          /// skipping empty ranges. A null element yields an empty collection, not null.
          /// </summary>
          private SourceRangeCollection GetAvailabilityRanges(LanguageElement element) {
               SourceRangeCollection resultRanges = new SourceRangeCollection(null);
               if (element == null)
                    return resultRanges;
               
          
               // A qualified reference such as a.Foo() is climbed to its parent, so the name test
               // below sees the element that carries the method name.
               if (element is QualifiedElementReference)
                    element = element.Parent;
               if (element == null) return resultRanges;

               if (element is IMethodElement || element is IMethodReferenceExpression) {
                    if (!element.NameRange.IsEmpty)
                         resultRanges.Add(element.NameRange);
               }

               // This runs even when the element is not a method, so a caret on the visibility or
               // type of an enclosing method can still qualify.
               Method method = Utils.GetMethod(element);

               if (method != null) {
                    if (!method.VisibilityRange.IsEmpty)
                         resultRanges.Add(method.VisibilityRange);
                    if (!method.TypeRange.IsEmpty)
                         resultRanges.Add(method.TypeRange);
               }

               return resultRanges;
          }

          /// <summary>
          /// With no selection, the caret only has to fall inside one of the ranges. With a real
          /// selection, the selection must equal a range exactly: selecting just the method name
          /// qualifies, while selecting the name plus its parameter list does not.
          /// </summary>
          private bool CaretIsValid(LanguageElement element, SourcePoint caret, SourceRange selection) {
               if(element == null || caret.IsEmpty) return false;
               SourceRangeCollection ranges = GetAvailabilityRanges(element);
               if (ranges == null || ranges.Count == 0) return false;

               for (int i = 0; i < ranges.Count; i++) {
                    if (selection.IsPoint) {
                         if(ranges[i].Contains(caret))
                              return true;
                    }
                    else {
                         if(ranges[i] == selection)
                              return true;
                    }
               }
               return false;
          }

          /// <summary>
          /// Each early return leaves _AnalyzeInstruction as it was, which is null after the
          /// handler reset, so VerifyAnalyzer reports the method as unavailable.
          /// </summary>
          private void AnalyzeDeclaration(CascadeReplacementManager manager, Method method) {
               if (manager == null || method == null)
                    return;

               if (method.HasCharacteristics(UnsupportedMethodCharacteristics))
                    return;

               if (method.HasDllImportAttribute)
                    return;

               _AnalyzeInstruction = new MethodAnalyzeInstruction(method);
               // The manager decides whether the whole cascade (the declaration and whatever it
               // reaches) can be transformed; its verdict is cached with the instruction.
               _CanMakeTransformation = manager.ApplyAnalyzeInstruction(method, _AnalyzeInstruction);
          }

          private void AnalyzeReference(CascadeReplacementManager manager, LanguageElement reference) {
               if(reference == null) return;
               // Resolves a call site back to its declaration; if that declaration is not a
               // Method, AnalyzeDeclaration receives null and does nothing.
               IElement declaration = CascadeReplacementManager.GetNearestDeclaration(reference);

               if (declaration == null)
                    return;
               Method method = declaration.ToLanguageElement() as Method;
               AnalyzeDeclaration(manager, method);
          }

          private void AnalyzeElement(CascadeReplacementManager manager, LanguageElement element) {
               if (element == null)
                    return;
               // An active method reference takes priority over the enclosing method, so a caret
               // on a call analyzes the called method rather than the method that contains the
               // call.
               LanguageElement reference = CascadeReplacementManager.GetActiveMethodReference(element);

               if (reference != null) {
                    AnalyzeReference(manager, reference);
                    return;
               }

               Method method = CascadeReplacementManager.GetActiveMethod(element);
               if (method != null) {
                    AnalyzeDeclaration(manager, method);
               }
          }

          /// <summary>
          /// Analyzes lazily: when CheckAvailability has already filled the cache, preview and
          /// apply reuse it without analyzing again. MVC action methods are excluded even when the
          /// analysis succeeded.
          /// </summary>
          private bool VerifyAnalyzer(CascadeReplacementManager manager, LanguageElement element) {
               if (_AnalyzeInstruction == null)
                    this.AnalyzeElement(manager, element);
               return _AnalyzeInstruction != null && 
                    _AnalyzeInstruction.ActiveMethod != null && 
                    _CanMakeTransformation && 
                    !SourceModelUtils.IsMvcActionMethod(_AnalyzeInstruction.ActiveMethod);
          }

          private void rpMethodToProperty_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
               // The cache is cleared first, so each availability query analyzes the element under
               // the current caret.
               _AnalyzeInstruction = null;
               LanguageElement element = ea.Element;
               if (element == null)
                    return;
               if (!CaretIsValid(element, ea.Caret, ea.SelectionRange))
                    return;

               if (!VerifyAnalyzer(ea.GetCascadeManager(), element))
                    return;

               ea.Availability = RefactoringAvailability.Available;
          }

          private void rpMethodToProperty_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
               try {
                    CascadeReplacementManager manager = ea.GetCascadeManager();
                    if (manager == null || !VerifyAnalyzer(manager, ea.Element))
                         return;
                    // When the analysis found an existing property to supplement, its name is
                    // looked up through the resolver; otherwise a new property name is derived
                    // from the method.
                    string propName = _AnalyzeInstruction.HasPropertyToSupplement? Utils.GetExistingPropertyName(ParserServices.SourceTreeResolver, _AnalyzeInstruction.ActiveMethod): Utils.GetPropertyName(_AnalyzeInstruction.ActiveMethod);
                    string methodName = Utils.GetSimpleName(_AnalyzeInstruction.ActiveMethod.Name);

                    // Built the same way as in PreparePreview, except that the first argument is
                    // false here and true there.
                    MethodToPropertyInstruction instruction = new MethodToPropertyInstruction(false, methodName, propName, _AnalyzeInstruction.HasPropertyToSupplement);
                    manager.ApplyProcessInstruction(this.rpMethodToProperty, _AnalyzeInstruction.ActiveMethod, instruction, rpMethodToProperty.DisplayName, true, true);
               } finally {
                    // Clearing the cache in finally means that a later invocation, even after a
                    // failed apply, must analyze again rather than act on a method that may no
                    // longer exist.
                    _AnalyzeInstruction = null;
               }
          }

          private void rpMethodToProperty_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
               // Reports every language as supported except the one whose ID is "JavaScript".
               ea.Handled = ea.LanguageID != "JavaScript";
          }

          private void rpMethodToProperty_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
               LanguageElement element = ea.Element;
               CascadeReplacementManager manager = ea.GetCascadeManager();

               if (manager == null || element == null || !VerifyAnalyzer(manager, element))
                    return;
               string propName = _AnalyzeInstruction.HasPropertyToSupplement ? Utils.GetExistingPropertyName(ParserServices.SourceTreeResolver, _AnalyzeInstruction.ActiveMethod) : Utils.GetPropertyName(_AnalyzeInstruction.ActiveMethod);
               string methodName = Utils.GetSimpleName(_AnalyzeInstruction.ActiveMethod.Name);

               MethodToPropertyInstruction instruction = new MethodToPropertyInstruction(true, methodName, propName, _AnalyzeInstruction.HasPropertyToSupplement);
               // The preview only gathers the changes the cascade would make; nothing is applied
               // to the files here.
               FileChangeCollection changes = manager.GetChanges(_AnalyzeInstruction.ActiveMethod, instruction);
               ea.AddPreviewForChanges(changes);
          }

          private void MethodToPropertyPlugIn_AfterParse(AfterParseEventArgs ea) {
               // A parse can replace the elements that the cached analysis points to, so the cache
               // is dropped and the next handler analyzes again.
               _AnalyzeInstruction = null;
          }
     }
}
