/*
 * Wraps an existing ICodeModelService and forwards every call to it unchanged, except for getting
 * a project's code elements. For that one case it looks the project up by its Name through the
 * IGetEnvDTEProject given to the constructor and reads that project's CodeModel.CodeElements. The
 * ProjectElement overload of GetCodeElementByFullName goes through that lookup first and hands the
 * result to the wrapped service, while GetProjectCodeModel still asks the wrapped service. Several
 * overloads are explicit interface implementations, so they can only be called through an
 * ICodeModelService reference.
 */
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using CodeElement = EnvDTE.CodeElement;

namespace DevExpress.ZenmeRix.StandAlone 
{
  public class TestCodeModelService : ICodeModelService 
  {
    ICodeModelService _CodeModel;
    IGetEnvDTEProject _GetProject;
    public TestCodeModelService(ICodeModelService originalService, IGetEnvDTEProject getProject)
    {
      _CodeModel = originalService;
      _GetProject = getProject;
    }
    public CodeNamespace FindNamespace(CodeElements elements, string name)
    {
      return _CodeModel.FindNamespace(elements, name);
    }
    public CodeElements GetCodeElements(ProjectElement element)
    {
      // With no project lookup supplied this returns null, and the ProjectElement overload of
      // GetCodeElementByFullName then passes that null on to the wrapped service as the element
      // collection.
      if (_GetProject == null)
        return null;
      // The project is matched only by element.Name, so two projects with the same name cannot be
      // told apart here.
      return _GetProject.GetProjectByName(element.Name).CodeModel.CodeElements;
    }
    public CodeElement GetCodeElementByFullName(CodeElement element, string fullName)
    {
      return _CodeModel.GetCodeElementByFullName(element, fullName);
    }
    CodeElement ICodeModelService.GetCodeElementByFullName(CodeElements elements, string fullName)
    {
      return _CodeModel.GetCodeElementByFullName(elements, fullName);
    }
    CodeElement ICodeModelService.GetCodeElementByFullName(ProjectElement project, string fullName)
    {
      // Resolves the elements through this class's own name-based lookup rather than the wrapped
      // service, then lets the wrapped service search them by full name.
      CodeElements e = GetCodeElements(project);
      return _CodeModel.GetCodeElementByFullName(e, fullName);
    }
    public CodeElements GetMembers(CodeElement aCodeElement)
    {
      return _CodeModel.GetMembers(aCodeElement);
    }
    public CodeElement FindElement(CodeElements elements, string name)
    {
      return _CodeModel.FindElement(elements, name);
    }
    public FileCodeModel GetFileCodeModel(TextDocument document)
    {
      return _CodeModel.GetFileCodeModel(document);
    }
    FileCodeModel ICodeModelService.GetFileCodeModel(Document document)
    {
      return _CodeModel.GetFileCodeModel(document);
    }
    public CodeModel GetProjectCodeModel(ProjectElement projectElement)
    {
      return _CodeModel.GetProjectCodeModel(projectElement);
    }
    public System.Collections.ArrayList GetCodeElementsInRange(FileCodeModel codeModel, SourceRange range)
    {
      return _CodeModel.GetCodeElementsInRange(codeModel, range);
    }
    System.Collections.ArrayList ICodeModelService.GetCodeElementsInRange(CodeElements elements, SourceRange range)
    {
      return _CodeModel.GetCodeElementsInRange(elements, range);
    }
  }
}
