/*
 * Provides a C/C++ refactoring that moves a method's body out of its class in a header and into
 * the matching source file, leaving a prototype behind. CheckAvailability resets the shared fields
 * and accepts only unqualified methods of a non-template class in a header that has a findable
 * implementation file. Apply records the document and whether the class sits in a namespace, then
 * works on a clone of the method. It cuts the method's text, writes the prototype in its place,
 * and turns the clone into an out-of-class definition. It then inserts that definition into the
 * source file, the open document, the file on disk, or after an existing definition of the class.
 * The namespace flag is shared state: GetResultMethodClone reads it, and GetMethodInsertionPoint
 * may clear it before WrapInsideNamespace is decided.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_MoveMethod
{
  public class MoveMethodToSourceFilePlugIn : StandardPlugIn
  {
    public MoveMethodToSourceFilePlugIn()
    {
      // Required by Windows.Forms Class Composition Designer support
      InitializeComponent();

      LoadUserInterfaceText();
    }

    /// <summary>
    /// Runs after InitializeComponent, so these values replace the "$"-prefixed texts set by the
    /// designer code.
    /// </summary>
    public void LoadUserInterfaceText()
    {
      rpMoveMethod.DisplayName = MoveMethodToSourceFile.Name;
      rpMoveMethod.Description = MoveMethodToSourceFile.Description;
      rpMoveMethod.ActionHintText = MoveMethodToSourceFile.ActionHintText;
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    #region Component Designer generated code
    // NOTE: The following procedure is required by the Component Designer.
    // It can be modified using the Component Designer.
    // Do not modify it using the code editor.
    private System.ComponentModel.IContainer components;

    // Required by the Component Designer
    private DevExpress.Refactor.Core.RefactoringProvider rpMoveMethod;


    /// <summary>
    /// Wires the Apply, CheckAvailability and LanguageSupported handlers. AutoUndo is off, and undo
    /// grouping comes from the compound action opened in rpMoveMethod_Apply.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpMoveMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpMoveMethod
      // 
      this.rpMoveMethod.ActionHintText = "$Move Method";
      this.rpMoveMethod.AutoActivate = true;
      this.rpMoveMethod.AutoUndo = false;
      this.rpMoveMethod.Description = "$Moves this method\'s implementation to the corresponding source file, leaving o" +
    "nly a method declaration in the header file.";
      this.rpMoveMethod.ProviderName = "Move Method to Source File";
      this.rpMoveMethod.Register = true;
      this.rpMoveMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveMethod_CheckAvailability);
      this.rpMoveMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveMethod_LanguageSupported);
      this.rpMoveMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveMethod_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    /// <summary>
    /// Compares a lower-cased file name, so "Widget.CPP" becomes "widget.cpp" and returns false,
    /// while "widget.h" returns true. Source endings are tested before header endings, and any
    /// other ending counts as no header.
    /// </summary>
    bool IsInsideHeaderFile(SourceFile file)
    {
      if (file == null)
        return false;
      string fileName = System.IO.Path.GetFileName(file.Name).ToLower();
      if (fileName.EndsWith("cpp") || fileName.EndsWith("c"))
        return false;
      if (fileName.EndsWith("hpp") || fileName.EndsWith("h"))
        return true;
      return false;
    }
    /// <summary>
    /// The class must not sit directly under a TemplateModifier, and a source file for the class's
    /// header must be found. Otherwise the refactoring has nowhere to put the body.
    /// </summary>
    bool IsPossibleToMoveMethod(Method method)
    {
      if (method == null)
        return false;
      if (!IsInsideHeaderFile(method.FileNode))
        return false;
      TypeDeclaration typeDeclaration = GetTypeDeclaration(method);
      if (typeDeclaration == null)
        return false;
      if (typeDeclaration.Parent is TemplateModifier)
        return false;
      if (FindImplementationSourceFile(typeDeclaration.FileNode) == null)
        return false;
      return true;
    }
    RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
    {
      if (ea == null)
        return RefactoringAvailability.Unavailable;

      Method method = ea.Element as Method;
      // The selection and caret checks come first; the file and class checks only run for methods
      // that pass them.
      if (!MoveMethodHelper.MoveMethodAvailable(method, ea.TextView.Selection, ea.Caret))
        return RefactoringAvailability.Unavailable;
      if (!IsPossibleToMoveMethod(method))
        return RefactoringAvailability.Unavailable;

      return RefactoringAvailability.Available;
    }
    /// <summary>
    /// A null list gives false, while an empty list gives true because no element fails the test.
    /// </summary>
    bool AllNodesAreComments(NodeList nodes)
    {
      if (nodes == null)
        return false;

      for (int i = 0; i < nodes.Count; ++i)
      {
        if (nodes[i] as Comment == null)
          return false;
      }
      return true;
    }
    /// <summary>
    /// Clears default arguments on each Param, because a C++ out-of-class definition must not
    /// repeat the defaults already in the prototype.
    /// </summary>
    void ConvertMethodParameters(Method method)
    {
      if (method == null)
        return;

      for (int i = 0; i < method.ParameterCount; ++i)
      {
        Param param = method.Parameters[i] as Param;
        if (param != null)
        {
          param.DefaultValue = string.Empty;
          param.DefaultValueExpression = null;
        }
      }
    }
    /// <summary>
    /// Fallback search by type name across the open files of the active project, returning the
    /// first definition qualified with that name.
    /// </summary>
    Method FindImplementationOfType(TypeDeclaration typeDeclaration)
    {
      if (typeDeclaration == null)
        return null;
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null)
        return null;
      return FindMethodImplementationOfType(project, typeDeclaration.Name);
    }
    /// <summary>
    /// Tries a file with the header's base name first, for example Widget.cpp for Widget.h. Only
    /// then does it look for any file whose include directives name the header.
    /// </summary>
    SourceFile FindImplementationSourceFile(SourceFile activeSourceFile)
    {
      if (activeSourceFile == null)
        return null;
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null)
        return null;
      SourceFile targetFile = FindSourceFileWithNameLikeHeader(project, activeSourceFile);
      if (targetFile != null)
        return targetFile;
      targetFile = FindSourceFileWithDirective(project, activeSourceFile);
      if (targetFile != null)
        return targetFile;
      return null;
    }
    /// <summary>
    /// Depth-first search that does not descend into methods and returns the first method whose
    /// qualifier name equals typeName exactly. Unqualified methods are skipped.
    /// </summary>
    Method FindMethodImplementationInNodes(NodeList nodes, string typeName)
    {
      if (nodes == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
        return null;

      foreach (LanguageElement element in nodes)
      {
        if (element is Method)
        {
          Method method = (Method)element;
          if (method.NameQualifier != null && method.NameQualifier.Name == typeName)
            return method;
          continue;
        }
        Method result = FindMethodImplementationInNodes(element.Nodes, typeName);
        if (result != null)
          return result;
      }
      return null;
    }
    Method FindMethodImplementationOfType(ProjectElement project, string typeName)
    {
      if (project == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
        return null;

      System.Collections.IEnumerable files = project.AllOpenFiles;
      foreach (SourceFile file in files)
      {
        Method result = FindMethodImplementationInNodes(file.Nodes, typeName);
        if (result != null)
          return result;
      }
      return null;
    }
    /// <summary>
    /// A file matches when any include path contains the header's file name, for example
    /// "inc/Widget.h" for Widget.h. For "stdafx.h" the search returns nothing.
    /// </summary>
    SourceFile FindSourceFileWithDirective(ProjectElement project, SourceFile activeSourceFile)
    {
      if (activeSourceFile == null || project == null)
        return null;

      string activeFileName = System.IO.Path.GetFileName(activeSourceFile.Name);
      if (activeFileName.ToLower() == "stdafx.h")
        return null;

      System.Collections.IEnumerable files = project.AllFiles;
      foreach (SourceFile file in files)
      {
        // The list's values hold the included paths; the keys are not read.
        System.Collections.SortedList includeFiles = file.IncludeDirectiveList;
        if (includeFiles == null || includeFiles.Count < 1)
          continue;
        System.Collections.IDictionaryEnumerator en = includeFiles.GetEnumerator();

        while (en.MoveNext())
        {
          string header = (string)en.Value;
          if (header.IndexOf(activeFileName) != -1)
            return file;
        }
      }
      return null;
    }
    /// <summary>
    /// Base names are compared exactly, and the full file name must differ, so the header itself is
    /// never returned. The first match in AllFiles order wins.
    /// </summary>
    SourceFile FindSourceFileWithNameLikeHeader(ProjectElement project, SourceFile activeSourceFile)
    {
      if (project == null || activeSourceFile == null)
        return null;

      string sourceFileName = activeSourceFile.Name;
      string baseFileName = System.IO.Path.GetFileNameWithoutExtension(sourceFileName);

      System.Collections.IEnumerable files = project.AllFiles;
      foreach (SourceFile file in files)
      {
        if (System.IO.Path.GetFileNameWithoutExtension(file.Name) == baseFileName && System.IO.Path.GetFileName(sourceFileName) != System.IO.Path.GetFileName(file.Name))
          return file;
      }
      return null;
    }
    /// <summary>
    /// An empty or comments-only file takes the code at its end. If the file already has a
    /// non-empty namespace with the class's namespace name, the code goes after that namespace's
    /// last member. Otherwise it goes after the last top-level element.
    /// </summary>
    SourcePoint GetMethodInsertionPoint(SourceFile implementationFile, Namespace nsp, string typeName)
    {
      if (implementationFile == null)
        return SourcePoint.Empty;
      int nodeCount = implementationFile.NodeCount;
      if (nodeCount == 0 || AllNodesAreComments(implementationFile.Nodes))
        return implementationFile.Range.End;

      if (nsp != null)
      {
        foreach (Namespace implementationNamespace in implementationFile.AllNamespaces)
        {
          if (implementationNamespace.Name == nsp.Name && implementationNamespace.NodeCount > 0)
          {
            // The code will land inside an existing namespace, so it must not be wrapped in
            // another one.
            _WrapMethodInsideNamespace = false;
            return ((LanguageElement)implementationNamespace.Nodes[implementationNamespace.NodeCount - 1]).Range.End;
          }
        }
      }

      LanguageElement lastElement = (LanguageElement)implementationFile.Nodes[nodeCount - 1];
      // When the last element is a namespace reference (a using directive), the end of the file is
      // used instead of that element's end.
      if (lastElement is NamespaceReference)
        return implementationFile.Range.End;
      return lastElement.Range.End;
    }
    string GetPrototypeCode(MethodPrototype prototype)
    {
      if (prototype == null)
        return string.Empty;
      // It takes the place of the method's whole lines (their cut range ends after a line break), so it ends a line.
      return CodeRush.StrUtil.AddLineTerminatorIfNecessery(MoveMethodHelper.GenerateElementCode(prototype, false));
    }
    /// <summary>
    /// Turns the clone into an out-of-class definition. A Location such as "N.C.Foo" becomes
    /// "N::C::Foo" when the type access operator is "::". If the code will be wrapped in namespace
    /// N, the name is cut to "C::Foo".
    /// </summary>
    Method GetResultMethodClone(TypeDeclaration typeDeclaration, Method clone)
    {
      string location = clone.Location;
      location = location.Replace(".", CodeRush.Language.TypeAccessOperator);
      Namespace nsp = typeDeclaration.GetParentNamespace();
      if (_WrapMethodInsideNamespace && nsp != null && location.StartsWith(nsp.Name + CodeRush.Language.TypeAccessOperator))
        location = location.Substring(nsp.Name.Length + CodeRush.Language.TypeAccessOperator.Length);

      if (!clone.IsClassOperator)
        clone.Name = location;
      // These specifiers are dropped because only the prototype in the class may carry them.
      clone.IsVirtual = false;
      clone.IsExplicit = false;
      clone.IsStatic = false;
      clone.IsOverride = false;
      if (clone.IsDestructor)
        clone.MethodType = MethodTypeEnum.Void;
      ConvertMethodParameters(clone);

      // An operator keeps its own name until here. It is then qualified with the type name and
      // prefixed with "operator ". Its class-operator flag is cleared so the generated code is a
      // plain qualified definition.
      if (clone.IsClassOperator)
      {
        clone.NameQualifier = new SnippetExpression(typeDeclaration.Name);
        clone.Name = "operator " + clone.Name;
        clone.IsClassOperator = false;
      }

      // A function with an empty body gets a return of its type's default initializer, so the
      // moved definition still returns a value.
      if (clone.MethodType == MethodTypeEnum.Function && clone.NodeCount == 0)
      {
        Return declaration = new Return(DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(clone.MemberTypeReference));
        clone.AddNode(declaration);
      }
      return clone;
    }
    /// <summary>
    /// Only methods declared without a qualifier, that is inside the class body, resolve to a
    /// class. Qualified definitions give null and are rejected.
    /// </summary>
    TypeDeclaration GetTypeDeclaration(Method method)
    {
      if (method == null)
        return null;
      if (method.NameQualifier == null)
        return method.GetParentClass();
      return null;
    }
    /// <summary>
    /// Used when no implementation file was found but an existing definition of the class was. The
    /// method goes right after it, framed by line breaks, and the inserted range is then formatted.
    /// </summary>
    void InsertMethodImplementationAfter(Method implementation, Method method)
    {
      if (implementation == null || method == null)
        return ;
      string methodCode = MoveMethodHelper.GetMethodCode(method);
      methodCode = "\r\n" + methodCode + "\r\n";
      SourcePoint start = implementation.Range.End;
      TextDocument textDocument = (TextDocument)implementation.Document;
      if (textDocument == null)
        return ;
      SourceRange range = textDocument.InsertText(start, methodCode);
      textDocument.Format(range);
    }
    void InsertMethodImplementationInFileDocument(TextDocument document, SourcePoint pointToInsert, string methodCode)
    {
      if (document == null || CodeRush.StrUtil.IsNullOrEmpty(methodCode))
        return ;
      SourceRange range = document.InsertText(pointToInsert, methodCode);
      document.Format(range);
    }
    /// <summary>
    /// Used when the implementation file is not open. An empty range at the insertion point makes
    /// the FileChange a pure insertion.
    /// </summary>
    void InsertMethodImplementationInFileOnDisk(SourceFile implementationFile, SourcePoint pointToInsert, string methodCode)
    {
      if (implementationFile == null || CodeRush.StrUtil.IsNullOrEmpty(methodCode))
        return ;
      FileChangeCollection changes = new FileChangeCollection();
      changes.Add(new FileChange(implementationFile.Name, new SourceRange(pointToInsert, pointToInsert), methodCode));
      CodeRush.File.ApplyChanges(changes, false);
    }
    void InsertMethodImplementationInFile(SourceFile implementationFile, Namespace nsp, Method method, string typeName)
    {
      if (implementationFile == null || method == null)
        return ;
      string methodCode = "\r\n" + MoveMethodHelper.GetMethodCode(method, false);
      TextDocument textDocument = (TextDocument)implementationFile.Document;

      // The project's file is its disk-file proxy, which holds no tree: the point is found in the file's parsed copy.
      SourcePoint pointToInsert = GetMethodInsertionPoint(implementationFile.GetParsedFile(ParsingMode.BindComments) ?? implementationFile, nsp, typeName);
      // Wrapping is decided only after GetMethodInsertionPoint, which may have cleared the flag
      // for an existing namespace.
      if (_WrapMethodInsideNamespace)
        methodCode = WrapInsideNamespace(nsp, methodCode);
      if (textDocument == null)
        InsertMethodImplementationInFileOnDisk(implementationFile, pointToInsert, methodCode);
      else
        InsertMethodImplementationInFileDocument(textDocument, pointToInsert, methodCode);
    }
    /// <summary>
    /// Prefers the implementation file found for the header. The existing-definition fallback is
    /// used only when no such file exists, and an error is logged if both fail.
    /// </summary>
    void InsertMethodImplementation(SourceFile activeSourceFile, TypeDeclaration typeDeclaration, Namespace parentNamespace, Method method)
    {
      if (typeDeclaration == null || method == null)
        return ;
      SourceFile implementationFile = FindImplementationSourceFile(activeSourceFile);
      if (implementationFile != null)
      {
        InsertMethodImplementationInFile(implementationFile, parentNamespace, method, typeDeclaration.Name);
        return ;
      }
      Method resultClone = FindImplementationOfType(typeDeclaration);
      if (resultClone != null)
      {
        InsertMethodImplementationAfter((Method)resultClone, method);
        return ;
      }
      Log.SendErrorWithStackTrace("Could not find the file where implementation should go.");
    }
    void InsertMethodPrototype(SourcePoint start, Method method)
    {
      if (method == null)
        return ;
      MethodPrototype methodPrototype = method.CreateMethodPrototype();
      string prototypeName = methodPrototype.Name;
      if (method.IsClassOperator)
        prototypeName = "operator " + prototypeName;
      // Surrounds the name with caret and block-anchor text commands, which the text expansion
      // applies when the prototype is inserted.
      methodPrototype.Name = TextCommands.Caret + prototypeName + TextCommands.BlockAnchor;
      string prototypeCode = GetPrototypeCode(methodPrototype);
      CodeRush.TextExpansions.Insert(TextDocument, start, prototypeCode, false, true);
    }
    void RemoveSourceMethod(SourceRange methodRange)
    {
      TextDocument.DeleteText(methodRange);
    }
    string WrapInsideNamespace(Namespace nsp, string methodCode)
    {
      if (nsp == null)
        return methodCode;
      // Works on a cleared clone so the real namespace is not changed. The code is placed as a
      // snippet with its leading line breaks trimmed, because the generated namespace supplies its
      // own layout.
      Namespace cloneNamespace = (Namespace)nsp.Clone();
      cloneNamespace.RemoveAllNodes();
      cloneNamespace.AddNode(new SnippetCodeElement(methodCode.TrimStart(new char[] { '\r', '\n' })));
      string namespaceCode = CodeRush.Language.GenerateElement(cloneNamespace);
      return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(namespaceCode);
    }
    void MoveMethodFromTypeDeclaration(TypeDeclaration typeDeclaration, Method method)
    {
      if (typeDeclaration == null || method == null)
        return ;
      SourceFile activeSourceFile = typeDeclaration.FileNode;
      Namespace parentNamespace = typeDeclaration.GetParentNamespace();
      BlockElements range = BlockElements.Comments | BlockElements.TrailingComment | BlockElements.SourceGap | BlockElements.Postcomment;
      // The range is cloned before any edit and includes comments, gaps and trailing comments. The
      // later deletion therefore removes the method's whole block, and the prototype is inserted
      // at that range's start.
      SourceRange methodRange = method.GetFullBlockCutRange(range).Clone();

      Method cloneMethod = method.Clone() as Method;
      // The clone gets the original's parent before the original text is deleted. From then on,
      // the clone supplies both the prototype and the definition.
      cloneMethod.SetParent(method.Parent);

      RemoveSourceMethod(methodRange);
      InsertMethodPrototype(methodRange.Start, cloneMethod);

      Method resultClone = GetResultMethodClone(typeDeclaration, cloneMethod);
      InsertMethodImplementation(activeSourceFile, typeDeclaration, parentNamespace, resultClone);
    }
    void ApplyRefactoring(Method method)
    {
      if (method == null)
      {
        Log.SendErrorWithStackTrace("Active method is null.");
        return ;
      }
      TypeDeclaration typeDeclaration = GetTypeDeclaration(method);
      if (typeDeclaration == null)
      {
        Log.SendErrorWithStackTrace("Can't find method's type declaration.");
        return ;
      }
      // Wrapping starts on whenever the class has a parent namespace. It must be set before
      // GetResultMethodClone, which strips the namespace prefix based on this flag.
      _WrapMethodInsideNamespace = typeDeclaration.GetParentNamespace() != null;
      MoveMethodFromTypeDeclaration(typeDeclaration, method);
    }
    void InitializeFields()
    {
      _WrapMethodInsideNamespace = false;
      _TextDocument = null;
    }
    /// <summary>
    /// Falls back to the active text document when no document was recorded by Apply.
    /// </summary>
    TextDocument TextDocument
    {
      get
      {
        if (_TextDocument == null)
          _TextDocument = CodeRush.Documents.ActiveTextDocument;
        return _TextDocument;
      }
    }
    
    TextDocument _TextDocument;
    bool _WrapMethodInsideNamespace;

    void rpMoveMethod_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = (ea.LanguageID == "C/C++");
    }
    void rpMoveMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      // Clears state left by a previous Apply so the availability check starts fresh.
      InitializeFields();
      ea.Availability = GetAvailability(ea);
    }
    void rpMoveMethod_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      // Groups the edits in every touched file under the provider's display name. Close runs in
      // finally so the action ends even if an edit throws.
      ICompoundAction applyCompound = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveMethod.DisplayName, true);
      try
      {
        // Recorded before any edit, so the deletion and prototype insertion use the event's
        // document rather than the active one.
        _TextDocument = ea.TextDocument;
        ApplyRefactoring(ea.Element as Method);
      }
      finally
      {
          applyCompound.Close();
      }
    }
  }
}
