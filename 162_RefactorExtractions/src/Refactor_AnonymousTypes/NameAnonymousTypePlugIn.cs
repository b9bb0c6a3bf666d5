/*
 * Offers two editor refactorings for anonymous object creations such as new { X = 1 }. One
 * replaces the creation with a call that constructs a newly declared named type. The other also
 * rewrites the implicitly typed local that holds it as an explicit declaration. Availability
 * handlers check the language version, the file kind, the shape of the initializer and the caret
 * or selection. Apply handlers gather every same-shaped anonymous initializer in the active
 * project, replace each one, link the inserted type names, and insert the new type declaration,
 * all in one compound undo action. Two fields carry state across these steps: _ChangeCollection
 * and _IsNested.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_AnonymousTypes
{
  [IconFile("DevExpress.Refactor.Core.Images.RefactoringProvider.ico")]
  public partial class NameAnonymousTypePlugIn : StandardPlugIn
  {
    #region Fields
    const string STR_DefaultTypeName = "AnonymousType";
    private DevExpress.Refactor.Core.RefactoringProvider rpNameType;
    private DevExpress.Refactor.Core.RefactoringProvider rpNameTypeExplicit;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Holds the pending replacements. SetupChangeCollection builds it and ReplaceInitializers
    /// applies it, so it must be built first.
    /// </summary>
    FileChangeCollection _ChangeCollection;
    /// <summary>
    /// Set to true by GetNamedTypePoint when the new type goes inside the active type;
    /// GetNewTypeCode then makes it public. Only InitializeFields resets it, and that runs from the
    /// plain provider's availability check.
    /// </summary>
    bool _IsNested = false;
    #endregion

    #region PlugIn Management
    /// <summary>
    /// Plugin constructor
    /// </summary>
    public NameAnonymousTypePlugIn()
    {
      // InitializeComponent must run first, because LoadUserInterfaceText assigns to the providers
      // it creates.
      InitializeComponent();
      LoadUserInterfaceText();
    }

    /// <summary>
    /// Replaces the "$"-prefixed designer texts with the strings from DevExpress.Refactor.Core.UI
    /// for each provider.
    /// </summary>
    public void LoadUserInterfaceText()
    {
      rpNameType.DisplayName = DevExpress.Refactor.Core.UI.NameAnonymousType.Name;
      rpNameType.Description = DevExpress.Refactor.Core.UI.NameAnonymousType.Description;
      rpNameType.ActionHintText = DevExpress.Refactor.Core.UI.NameAnonymousType.ActionHintText;

      rpNameTypeExplicit.DisplayName = MakeExplicitAndNameAnonymousType.Name;
      rpNameTypeExplicit.Description = MakeExplicitAndNameAnonymousType.Description;
      rpNameTypeExplicit.ActionHintText = MakeExplicitAndNameAnonymousType.ActionHintText;
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpNameType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.rpNameTypeExplicit = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpNameType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpNameTypeExplicit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpNameType
      // 
      this.rpNameType.ActionHintText = "$Name Anonymous Type";
      this.rpNameType.AutoActivate = true;
      this.rpNameType.AutoUndo = false;
      this.rpNameType.Description = "$Replaces the anonymous type with a newly-declared type. Other anonymous types i" +
    "n the current project having the same shape will also be replaced by the new ty" +
    "pe.";
      this.rpNameType.ProviderName = "Name Anonymous Type";
      this.rpNameType.Register = true;
      this.rpNameType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpNameType_CheckAvailability);
      this.rpNameType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpNameType_PreparePreview);
      this.rpNameType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpNameType_Apply);
      // 
      // rpNameTypeExplicit
      // 
      this.rpNameTypeExplicit.ActionHintText = "$Make Explicit";
      this.rpNameTypeExplicit.AutoActivate = true;
      this.rpNameTypeExplicit.AutoUndo = false;
      this.rpNameTypeExplicit.Description = "$Converts the implicitly-typed local variable to a variable with an explicit typ" +
    "e, creates a named type to represent the expression on the right, and replaces " +
    "the anonymous type with a newly-declared type. Other anonymous types in the curr" +
    "ent project having the same shape will also be replaced by the new type.";
      this.rpNameTypeExplicit.ProviderName = "Make Explicit (and Name Anonymous Type)";
      this.rpNameTypeExplicit.Register = true;
      this.rpNameTypeExplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpNameTypeExplicit_CheckAvailability);
      this.rpNameTypeExplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpNameTypeExplicit_PreparePreview);
      this.rpNameTypeExplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpNameTypeExplicit_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpNameType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpNameTypeExplicit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    #region General Utilities
    /// <summary>
    /// Accepts only an initializer whose parent creation expression has no type name, and which has
    /// no object initializer nested inside it. For example, new { A = 1 } passes, Point { X = 1 }
    /// fails, and new { A = new { B = 1 } } fails.
    /// </summary>
    bool IsValidInitializer(ObjectInitializerExpression initializer)
    {
      if(initializer == null)
        return false;

      ObjectCreationExpression oc = initializer.Parent as ObjectCreationExpression;
      if(oc == null)
        return false;
      if(!CodeRush.StrUtil.IsNullOrEmpty(oc.Name))
        return false;
      LanguageElementCollection originalItems = CodeRush.Refactoring.FindAllLanguageElements(
                                                  initializer,
                                                  LanguageElementType.ObjectInitializerExpression,
                                                  true);
      if(originalItems != null && originalItems.Count > 0)
        return false;
      return true;
    }

    /// <summary>
    /// With a selection, the selection must cover exactly the initializer or the whole creation
    /// expression. Without one, the caret must be inside the creation expression but outside the
    /// trimmed body range, or on the name of the enclosing variable.
    /// </summary>
    bool IsValidInitializerSelection(ObjectInitializerExpression initializer, 
                                     DevExpress.CodeRush.Core.TextViewSelection selection,
                                     SourcePoint caret)
    {
      if(initializer == null || selection == null)
        return false;
      SourceRange ospp = initializer.Parent.Range;
      if(selection.Exists)
      {
        SourceRange isr = initializer.Range;
        SourceRange lr = selection.LogicalRange;
        return isr == lr || ospp == lr;
      }    
      // The body range starts 7 columns in for Basic and 2 otherwise, and stops 2 columns before
      // the end. A caret inside that trimmed range does not count as being on the expression
      // itself.
      int offset = CodeRush.Language.IsBasic ? 7 : 2;
      SourceRange set = new SourceRange(
                                     initializer.StartLine,
                                     initializer.StartOffset + offset,
                                     initializer.EndLine,
                                     initializer.EndOffset - 2);
      if(ospp.Contains(caret) && !set.Contains(caret))
        return true;
      Variable parentVariable = initializer.GetParentStatementOrVariable() as Variable;
      if(parentVariable != null)
        return parentVariable.NameRange.Contains(caret);
      return false;
    }

    /// <summary>
    /// Finds the initializer from the active element, then applies the shape check and the caret
    /// check in turn. The first check that fails makes the refactoring unavailable.
    /// </summary>
    RefactoringAvailability GetAvailabilityNameType(CheckAvailabilityEventArgs ea)
    {
      ObjectInitializerExpression active = GetActiveInitializer(ea.Element);
      if(active == null)
        return RefactoringAvailability.NotAvailable;
      if(!IsValidInitializer(active))
        return RefactoringAvailability.NotAvailable;
      if(!IsValidInitializerSelection(active,ea.TextView.Selection,ea.Caret))
        return RefactoringAvailability.NotAvailable;
      return RefactoringAvailability.Available;
    }

    /// <summary>
    /// Available only when the element resolves to an implicitly typed variable, that variable's
    /// value is an anonymous creation that passes IsValidInitializer, and the caret or selection
    /// suits VariableHelper.
    /// </summary>
    RefactoringAvailability GetAvailabilityMakeExplicitAndNameType(CheckAvailabilityEventArgs ea)
    {
      if(ea == null)
        return RefactoringAvailability.NotAvailable;
      ImplicitVariable iv = VariableHelper.GetImplicitVariable(ea.Element);
      if(iv == null)
        return RefactoringAvailability.NotAvailable;
      ObjectCreationExpression oc = iv.Expression as ObjectCreationExpression;
      if(oc == null)
        return RefactoringAvailability.NotAvailable;

      if(!IsValidInitializer(oc.ObjectInitializer))
        return RefactoringAvailability.NotAvailable;

      if(!VariableHelper.IsValidSelection(iv,ea.TextView.Selection,ea.Caret))
        return RefactoringAvailability.NotAvailable;
      return RefactoringAvailability.Available;
    }

    /// <summary>
    /// Checks shared by both providers come first: a null argument, a Visual Studio version below
    /// 2010, or a Razor file rules the refactoring out before any syntax is examined.
    /// </summary>
    RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool makeExplicit)
    {
      if(ea == null)
        return RefactoringAvailability.NotAvailable;
      if(CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.v2010))
        return RefactoringAvailability.NotAvailable;
      if(ea.CodeActive != null && DevExpress.CodeRush.StructuralParser.SourceModelUtils.IsRazorFile(ea.CodeActive.FileNode))
        return RefactoringAvailability.NotAvailable;

      if(!makeExplicit)
        return GetAvailabilityNameType(ea);
      return GetAvailabilityMakeExplicitAndNameType(ea);
    }

    /// <summary>
    /// Adds to result each object initializer in scope whose parent is an object creation and whose
    /// shape matches initializer. The shape of initializer is computed once and reused for every
    /// candidate.
    /// </summary>
    void AddInitializerFromScope(LanguageElementCollection result,
                                 TypeDeclaration scope, 
                                 ObjectInitializerExpression initializer)
    {
      if(result == null || scope == null || initializer == null)
        return;
      LanguageElementCollection originalItems = CodeRush.Refactoring.FindAllLanguageElements(
                                                  scope,
                                                  LanguageElementType.ObjectInitializerExpression,
                                                  true);
      if(originalItems == null || originalItems.Count == 0)
        return;
      NameValueCollection activeArguments = AnonymousHelper.GetTypeArguments(initializer);
      foreach(ObjectInitializerExpression exp in originalItems)
        if(exp.Parent is ObjectCreationExpression && InitializersMatch(exp,initializer,activeArguments))  
          result.Add(exp);
    }

    void DropSoftMarker(TextDocument document, SourcePoint activeStart)
    {
      CodeRush.Markers.Drop(document,activeStart,DevExpress.CodeRush.Core.MarkerStyle.Soft,0,false,true);
    }

    /// <summary>
    /// Searches every type of every file in the active project, so the result includes the active
    /// initializer itself. With no active project it logs an error and returns an empty collection.
    /// </summary>
    LanguageElementCollection FindAllInitializers(ObjectInitializerExpression initializer)
    {
      LanguageElementCollection result = new LanguageElementCollection();
      if(initializer == null)
        return result;
      ProjectElement projectElement = CodeRush.Source.ActiveProject;
      if(projectElement == null)
      {
        Log.SendErrorWithStackTrace("Active Project is null.");
        return result;
      }
      foreach(SourceFile sf in projectElement.AllFiles)
      {
        foreach(TypeDeclaration td in sf.AllTypes)
          AddInitializerFromScope(result,td,initializer);
      }
      return result;
    }

    /// <summary>
    /// Tries four sources in order: the initializer of a creation expression, the element itself,
    /// the nearest enclosing initializer, and the initializer of an implicit variable's creation.
    /// The first one found wins.
    /// </summary>
    ObjectInitializerExpression GetActiveInitializer(LanguageElement element)
    {
      ObjectInitializerExpression result = null;
      if(element == null)
        return result;
      ObjectCreationExpression oc = element as ObjectCreationExpression;
      if(oc != null)
        result = oc.ObjectInitializer;
      if(result == null)
        result = element as ObjectInitializerExpression;
      if(result == null)
        result = element.GetParent(LanguageElementType.ObjectInitializerExpression) as ObjectInitializerExpression;
      if(result == null)
      {
        if(element is ImplicitVariable)
        {
          ImplicitVariable iv = element as ImplicitVariable;
          oc = iv.Expression as ObjectCreationExpression;
          if(oc != null)
            result = oc.ObjectInitializer;
        }
      }
      return result;
    }

    /// <summary>
    /// Prefixes the name with the active namespace and the language's type access operator. For
    /// example, "Point" in namespace "App.Models" in C# gives "App.Models.Point". A null or empty
    /// name returns an empty string.
    /// </summary>
    string GetNamedTypeFullName(string newTypeName)
    {
      string result = String.Empty;
      if(newTypeName == null || newTypeName.Length == 0)
        return result;
      result = newTypeName;
      string namespaceName = CodeRush.Source.ActiveNamespaceName;
      if(!CodeRush.StrUtil.IsNullOrEmpty(namespaceName))
        result = string.Format("{0}{1}{2}",namespaceName,CodeRush.Language.TypeAccessOperator,result);
      return result;
    }

    /// <summary>
    /// Returns where the new type is inserted. In the nested case this is the start of the code
    /// block of the enclosing type, and _IsNested is set as a side effect. Otherwise the loop
    /// climbs to the outermost enclosing type and returns the start of its full block range, so the
    /// new type goes just before it.
    /// </summary>
    SourcePoint GetNamedTypePoint(ObjectInitializerExpression active, LanguageElementCollection initializers)
    {
      if(active == null || initializers == null)
        return SourcePoint.Empty;
      LanguageElement parent = active.GetParentClassInterfaceStructOrModule();
      if(parent == null)
        return SourcePoint.Empty;
      if(ShouldDeclareNestedType(active,initializers))
      {
        _IsNested = true;
        SourcePoint result = SourcePoint.Empty;
        CodeRush.Language.GetCodeBlockStart(parent,ref result);
        return result;
      }
      LanguageElement next = parent.GetParentClassInterfaceStructOrModule();
      while(next != null)
      {
        parent = next;
        next = parent.GetParentClassInterfaceStructOrModule();
      }
      return parent.GetFullBlockRange().Start;
    }

    string GetPropertyNameFromLocal(string name)
    {
      return CodeRush.Strings.Get("PropertyNameFromLocal",name);
    }

    /// <summary>
    /// Returns the object initializer of an implicit variable whose value is a creation expression,
    /// or null at any step that does not fit.
    /// </summary>
    ObjectInitializerExpression GetVariableInitializer(LanguageElement active)
    {
      if(active == null)
        return null;
        ImplicitVariable iv = active as ImplicitVariable;
      if(iv == null)
        return null;
      ObjectCreationExpression oc = iv.Expression as ObjectCreationExpression;
      if(oc == null)
        return null;
      return oc.ObjectInitializer;
    }

    /// <summary>
    /// Two initializers match when their type-argument collections have the same count and exp's
    /// creation has no type name. The IsKey flags must also agree at each position where both nodes
    /// are member initializers. Finally, every key and value pair must be equal by index, ignoring
    /// case when the language is not case-sensitive. Pairs are compared by position, so the same
    /// members in a different order do not match.
    /// </summary>
    bool InitializersMatch(ObjectInitializerExpression  exp, ObjectInitializerExpression active, NameValueCollection activeArguments)
    {
      if(exp == null || active == null || activeArguments == null)
        return false;
      NameValueCollection argumentTypes = AnonymousHelper.GetTypeArguments(exp);
      if(argumentTypes == null)
        return false;
      if(activeArguments.Count != argumentTypes.Count)
        return false;
      ObjectCreationExpression parentCreationExpression = exp.Parent as ObjectCreationExpression;
      if(parentCreationExpression != null && !CodeRush.StrUtil.IsNullOrEmpty(parentCreationExpression.Name))
        return false;
      for(int i = 0; i < active.DetailNodeCount;i++)
      {
        MemberInitializerExpression activeMIE = active.DetailNodes[i] as MemberInitializerExpression;
        MemberInitializerExpression mie = i < exp.DetailNodeCount ? exp.DetailNodes[i] as MemberInitializerExpression : null;
        if(activeMIE != null && mie != null && activeMIE.IsKey != mie.IsKey)
          return false;
      }
      bool isCaseSensitive = CodeRush.Language.IsCaseSensitive;
      for(int i = 0; i < activeArguments.Keys.Count;i++)
      {
        string activeKey = activeArguments.Keys[i];
        string activeValue = activeArguments[activeKey];
        string key = argumentTypes.Keys[i];
        string value = argumentTypes[key];
        if(String.Compare(activeKey,key,!isCaseSensitive) != 0 || String.Compare(activeValue,value,!isCaseSensitive) != 0)
          return false;
      }
      return true;
    }

    /// <summary>
    /// A single initializer, which is the active one, always gets a nested type. With several, the
    /// type is nested only when each one that has an enclosing type shares the active initializer's
    /// enclosing type range.
    /// </summary>
    bool ShouldDeclareNestedType(ObjectInitializerExpression active, LanguageElementCollection initializers)
    {
      if(active == null || initializers == null)
        return false;
      if(initializers.Count == 1)
        return true;
      LanguageElement activeParent = active.GetParentClassInterfaceStructOrModule();
      if(activeParent == null)
        return false;
      foreach(LanguageElement element in initializers)
      {
        LanguageElement parent = element.GetParentClassInterfaceStructOrModule();
        if(parent != null && parent.Range != activeParent.Range)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Builds constructor arguments from the initializer's members in their written order. A member
    /// initializer contributes a clone of its value. An element reference contributes a clone with
    /// IsKey cleared. Any other expression is cloned unchanged. For example, new { Name = n, Age }
    /// yields the arguments (n, Age).
    /// </summary>
    public static ExpressionCollection GetInitializerArguments(ObjectInitializerExpression exp)
    {
      ExpressionCollection result = new ExpressionCollection();
      if(exp == null)
        return result;
      for(int i = 0;i < exp.DetailNodeCount;i++)
      {
        Expression expression = exp.DetailNodes[i] as Expression;
        if(expression != null)
        {
          if(expression is MemberInitializerExpression)
          {
            Expression cloneOfValue = (Expression)((MemberInitializerExpression)expression).Value.Clone();
            // In Basic, a member's value is looked up again by the value's own name, and when that
            // lookup finds a member initializer, its value is used instead.
            Expression original = CodeRush.Language.IsBasic ? GetInitializerExpresssion(exp,cloneOfValue.Name) : null;
            if(original is MemberInitializerExpression)
              cloneOfValue = (Expression)((MemberInitializerExpression)original).Value.Clone();
            result.Add(cloneOfValue);
          }
          else
            if(expression is ElementReferenceExpression)
          {
            ElementReferenceExpression ere = (ElementReferenceExpression)expression.Clone();
            ere.IsKey = false;
            result.Add(ere);
          }
          else
            result.Add((Expression)expression.Clone());
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the first member whose Name equals name exactly. The comparison is ordinal and
    /// case-sensitive, even in Basic.
    /// </summary>
    static Expression GetInitializerExpresssion(ObjectInitializerExpression exp, string name)
    {
      if(exp == null || name == null || name.Length == 0)
        return null;
      for(int i = 0;i < exp.DetailNodeCount;i++)
      {
        Expression expression = exp.DetailNodes[i] as Expression;
        if(expression != null && expression.Name == name)
          return expression;
      }
      return null;
    }

    /// <summary>
    /// Produces the replacement text "new T(args)". The type name is qualified with the active
    /// namespace when the expression lies in a different namespace. The trailing line terminator is
    /// removed so the text fits in place of the expression.
    /// </summary>
    string GetReplaceCode(ObjectInitializerExpression exp, string typeName)
    {
      Namespace exNamespace = exp.GetParentNamespace();
      if(exNamespace != null && CodeRush.Source.ActiveNamespaceName != exNamespace.Name)
        typeName = GetNamedTypeFullName(typeName);
      ExpressionCollection arguments = GetInitializerArguments(exp);
      ObjectCreationExpression oce = new ObjectCreationExpression(new TypeReferenceExpression(typeName),arguments);
      string replaceCode = CodeRush.Language.GenerateElement(oce);
      return CodeRush.StrUtil.RemoveLastLineTerminator(replaceCode);
    }

    /// <summary>
    /// For the active initializer under make-explicit, the whole implicit variable declaration is
    /// replaced by an explicit declaration built around replaceCode. Every other case replaces only
    /// the creation expression. The incoming range is always overwritten.
    /// </summary>
    DevExpress.CodeRush.Core.Replacement.FileChange GetFileChange(ObjectInitializerExpression exp, string path, DevExpress.CodeRush.StructuralParser.SourceRange range, string typeName, string replaceCode, bool makeExplicit, bool isActive)
    {
      if(makeExplicit && isActive)
      {
        ImplicitVariable iv = exp.GetParent(LanguageElementType.ImplicitVariable) as ImplicitVariable;
        if(iv == null)
          return null;
        range = iv.Range;
        replaceCode = VariableHelper.MakeExplicit( iv,
                                                   iv.Name,
                                                   new TypeReferenceExpression(typeName),
                                                   new SnippetExpression(replaceCode));
      }
      else
        range = exp.Parent.Range;
      return new DevExpress.CodeRush.Core.Replacement.FileChange(path,range,replaceCode);
    }

    DevExpress.CodeRush.Core.Replacement.FileChange GetFileChange(
                                                       ObjectInitializerExpression active,
                                                       ObjectInitializerExpression exp,
                                                       string newTypeName,
                                                       bool makeExplicit, 
                                                       bool isActive)
    {
      if(exp == null || newTypeName == null)
        return null;
      if(exp.Parent == null)
        return null;
      if(exp.FileNode == null)
        return null;
      string path = exp.FileNode.Name;
      SourceRange range = SourceRange.Empty;
      // The new name is wrapped with the MultiLink text command before GetNamedTypeName builds the
      // type name, so each replacement carries that text command.
      string typeName = TypeBuilder.GetNamedTypeName(active,DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(newTypeName));
      string replaceCode = GetReplaceCode(exp,typeName);
      return GetFileChange(exp, path,range ,typeName, replaceCode, makeExplicit, isActive);
    }

    /// <summary>
    /// Applies every change in _ChangeCollection in one call. The returned ranges per file feed
    /// SetupLinkedIdentifiers.
    /// </summary>
    FileSourceRangeCollection ReplaceInitializers()
    {
      return CodeRush.File.ApplyChanges(_ChangeCollection,false);
    }

    /// <summary>
    /// For each changed file, uses the open text buffer or opens one, then adds a multi-link over
    /// each returned range using that range's current text. Files whose buffer cannot be obtained,
    /// or whose Data is not a SourceRange array, are skipped.
    /// </summary>
    void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
    {
      if(ranges == null)
        return;
      foreach(FileSourceRange fsr in ranges)
      {
        string buffName = fsr.File.Name;
        ITextBuffer buffer = CodeRush.TextBuffers[buffName];
        if(buffer == null)
          buffer = CodeRush.TextBuffers.Open(buffName);
        if(buffer == null)
          continue;
        SourceRange[] sourceRanges = fsr.Data as SourceRange[];
        if(sourceRanges != null)
        {
          foreach(SourceRange range in sourceRanges)
          {
            string text = buffer.GetText(range);
            CodeRush.LinkedIdentifiers.AddMultiLink(buffer,range,text);
          }
        }
      }
    }

    /// <summary>
    /// Creates a fresh collection on each call. An initializer counts as the active one when its
    /// range equals active's range, so only that one can receive the make-explicit rewrite.
    /// Initializers that produce no change are dropped.
    /// </summary>
    void SetupChangeCollection(ObjectInitializerExpression active, LanguageElementCollection initializers, string newTypeName, bool makeExplicit)
    {
      if(active == null || initializers == null || CodeRush.StrUtil.IsNullOrEmpty(newTypeName))
        return;
      _ChangeCollection = new FileChangeCollection();
      for(int i = 0;i < initializers.Count;i++)
      {
        ObjectInitializerExpression exp = (ObjectInitializerExpression)initializers[i];
        bool isActive = exp.Range == active.Range;
        DevExpress.CodeRush.Core.Replacement.FileChange fileChange = GetFileChange(active,exp,newTypeName,makeExplicit, isActive);
        if(fileChange != null)
          _ChangeCollection.Add(fileChange);
      }
    }

    /// <summary>
    /// Does nothing for a null document or empty code. Otherwise it inserts the generated
    /// declaration at insertPoint through the text expansion engine.
    /// </summary>
    void DeclareNewType(TextDocument document, SourcePoint insertPoint, string newTypeCode)
    {
      if(document == null || CodeRush.StrUtil.IsNullOrEmpty(newTypeCode))
        return;
      CodeRush.TextExpansions.Insert(document,insertPoint,newTypeCode,false,true);
    }

    /// <summary>
    /// Builds the declaration from the active initializer's shape. It returns null and logs an
    /// error when TypeBuilder cannot build it.
    /// </summary>
    string GetNewTypeCode(ObjectInitializerExpression active, string newTypeName)
    { 
      if(active == null || CodeRush.StrUtil.IsNullOrEmpty(newTypeName))
        return null;
      TypeDeclaration type = TypeBuilder.Build(active,newTypeName);
      if(type == null)
      {
        Log.SendErrorWithStackTrace("Can't build named type.");
        return null;
      }
      if(_IsNested)
        type.Visibility = MemberVisibility.Public;
      // It goes in at a line's start (the block's first line, or the outer type's): its code ends a line.
      string code = CodeRush.Language.GenerateElement(type);
      return code.EndsWith("\n") ? code : code + "\r\n";
    }

    /// <summary>
    /// Adds namespace references for System.Collections.Generic, System.Diagnostics and System. The
    /// first two are built with the language's type access operator, so they read correctly in both
    /// C# and Basic.
    /// </summary>
    void DeclareNamespaceReference(TextDocument document)
    {
      string op = CodeRush.Language.TypeAccessOperator;
      string genericCollections = string.Format("System{0}Collections{0}Generic",op);
      string diagnostics = string.Format("System{0}Diagnostics",op);
      CodeRush.Source.DeclareNamespaceReference(genericCollections);
      CodeRush.Source.DeclareNamespaceReference(diagnostics);
      CodeRush.Source.DeclareNamespaceReference("System");
    }

    /// <summary>
    /// The order matters. Both the changes and the new type code are built from the active
    /// initializer before ReplaceInitializers edits the text. The type is inserted afterwards, at
    /// the bound insertPoint, which has followed those edits. The marker is then dropped at the
    /// bound start of the original expression.
    /// </summary>
    void NameAnonymousType(TextDocument document, ObjectInitializerExpression active, LanguageElementCollection initializers, SourcePoint insertPoint, SourcePoint activeStart, bool makeExplicit)
    {
      if(document == null || active == null || initializers == null)
        return;
      string newTypeName = GetNamedTypeName(active);
      SetupChangeCollection(active, initializers, newTypeName,makeExplicit);
      string newTypeCode = GetNewTypeCode(active,newTypeName);
      SetupLinkedIdentifiers(ReplaceInitializers());
      DeclareNewType(document, insertPoint, newTypeCode);
      DropSoftMarker(document,activeStart);
      DeclareNamespaceReference(document);
    }

    /// <summary>
    /// The insert point and the start of the active expression are found before any edit. They are
    /// then bound to the document so they move with the text as replacements land. All edits share
    /// one multi-file compound action, which makes the whole refactoring a single undo step, and
    /// one linked-identifier group. The finally block releases the bindings and closes both, even
    /// if an exception occurs.
    /// </summary>
    void ApplyNameAnonymousType(TextDocument document,ObjectInitializerExpression active, LanguageElementCollection initializers, bool makeExplicit)
    {
      if(document == null || active == null || initializers == null)
        return;
      SourcePoint insertPoint = GetNamedTypePoint(active,initializers);
      SourceRange originalRange = active.Range;
      SourcePoint activeStart = originalRange.Start.Clone();
      ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpNameType.DisplayName, true);
      IMultiLidContainerGroup container = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
      try
      {
        insertPoint.BindToCode(document);
        activeStart.BindToCode(document);
        NameAnonymousType(document, active, initializers, insertPoint, activeStart, makeExplicit);
      }
      finally
      {
        insertPoint.RemoveAllBindings();
        activeStart.RemoveAllBindings();
        container.Close();
        compoundAction.Close();
      }
    }

    /// <summary>
    /// For the plain refactoring, active must already be the initializer. For make-explicit it must
    /// be the implicit variable whose initializer is taken. A null document or initializer is
    /// logged and ends the refactoring with no edits.
    /// </summary>
    void ApplyRefactoring(TextDocument textDocument, LanguageElement active, bool makeExplicit)
    {
      if(textDocument == null)
      {
        Log.SendErrorWithStackTrace("Active TextDocument is null.");
        return;
      }
      ObjectInitializerExpression oInit = null;
      if(!makeExplicit)
        oInit = active as ObjectInitializerExpression; // new {..}
      else
        oInit = GetVariableInitializer(active); // var x = new {...}
      if(oInit == null)
      {
        Log.SendErrorWithStackTrace("Active ObjectInitializerExpression is null");
        return;
      }
      LanguageElementCollection oInits = FindAllInitializers(oInit);
      ApplyNameAnonymousType(textDocument,oInit,oInits,makeExplicit);
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Resets per-run state so a type is not made public because a previous run nested its type.
    /// </summary>
    void InitializeFields()
    {
      _IsNested = false;
    }

    private void rpNameType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      InitializeFields();
      ea.Availability = GetAvailability(ea,false);
    }

    /// <summary>
    /// Resolves the initializer the same way the availability check did, then applies without the
    /// make-explicit rewrite.
    /// </summary>
    private void rpNameType_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      ObjectInitializerExpression namedClass = GetActiveInitializer(ea.Element);
      ApplyRefactoring(ea.TextDocument,namedClass, false);
    }

    private void rpNameTypeExplicit_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      ea.Availability = GetAvailability(ea,true);
    }

    /// <summary>
    /// Passes the implicit variable itself, which ApplyRefactoring needs when makeExplicit is true.
    /// </summary>
    private void rpNameTypeExplicit_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      ImplicitVariable iv = VariableHelper.GetImplicitVariable(ea.Element);
      ApplyRefactoring(ea.TextDocument,iv, true);
    }

    /// <summary>
    /// Strikes through the whole creation expression and shows, at its top line, the replacement
    /// "new T(args)" with its tags removed. This uses the same GetReplaceCode the apply step uses.
    /// </summary>
    private void rpNameType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
    {
      ObjectInitializerExpression oInit = GetActiveInitializer(ea.Element);
      if(oInit == null)
        return;
      SourceRange previewRange = oInit.Parent.Range.Clone();
      string typeName = GetNamedTypeName(oInit);
      string replaceCode = GetReplaceCode(oInit,typeName);
      CodeRush.StrUtil.RemoveTagsForPreview(ref replaceCode);
      ea.AddCodePreview(previewRange.Top,replaceCode);
      ea.AddStrikethrough(previewRange);
    }

    /// <summary>
    /// Same as the plain preview, but it strikes through the whole variable declaration and shows
    /// the explicit declaration that wraps the replacement creation.
    /// </summary>
    private void rpNameTypeExplicit_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
    {
      ImplicitVariable iv = VariableHelper.GetImplicitVariable(ea.Element);
      if(iv == null)
        return;
      ObjectInitializerExpression oInit = GetVariableInitializer(iv);
      if(oInit == null)
        return;
      SourceRange previewRange = iv.Range.Clone();
      string typeName = GetNamedTypeName(oInit);
      string replaceCode = GetReplaceCode(oInit,typeName);
      string explicitCode = VariableHelper.MakeExplicit(iv,iv.Name,new TypeReferenceExpression(typeName),new SnippetExpression(replaceCode));
      CodeRush.StrUtil.RemoveTagsForPreview(ref explicitCode);
      ea.AddCodePreview(previewRange.Top,explicitCode);
      ea.AddStrikethrough(previewRange);
    }
    #endregion
  }
}
