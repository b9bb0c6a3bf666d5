/*
 * Decides whether a "move type to file" action is offered for a type. IsAvailable requires a
 * top-level type that has a source file and a valid project, a file whose base name differs from
 * the type name and does not belong to a shared project, and at least one other top-level type in
 * that file. GetBaseFileNameOfType is public and static, and returns an empty string whenever no
 * file name can be found.
 */
using DevExpress.CodeRush.StructuralParser;
using System.IO;

namespace FensaRia {
  public class MoveTypeToFileHelper : ContentAvailabilityHelperBase {
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      ITypeElement type = element as ITypeElement;
      if(type == null)
        return false;
      if(type.IsNestedType)
        return false;

      if(!IsValidTypeDeclaration(type))
        return false;
      if(!IsValidTypeProject(type))
        return false;

      // Example: type Order declared in Order.cs gives the base name "Order", which equals
      // type.Name, so the action is hidden; the comparison is case-sensitive.
      if(GetBaseFileNameOfType(resolveResult, type) == type.Name)
        return false;

      // SharedProjectName is read only from the concrete SourceFile, so a file of any other type
      // passes this check.
      SourceFile sourceFile = element.FirstFile as SourceFile;
      if(sourceFile != null && !string.IsNullOrEmpty(sourceFile.SharedProjectName))
        return false;

      // Example: a file holding one top-level type and its nested types counts as single, so the
      // action is hidden.
      return !IsSingleTypeInFile(resolveResult, type);
    }
    public static string GetBaseFileNameOfType(ScopeResolveResult resolveResult, ITypeElement type) {
      string fileName = string.Empty;
      if(type == null)
        return fileName;
      if(resolveResult != null) {
        // The scope of the resolve result is preferred; the type's first file is used when that
        // scope is not a source file.
        ISourceFile sourceFile = resolveResult.Scope as ISourceFile;
        if(sourceFile == null)
          sourceFile = type.FirstFile;
        if(sourceFile != null)
          fileName = sourceFile.Name;
      } else {
        ISourceFile sourceFile = type.FirstFile;
        if(sourceFile == null)
          return string.Empty;
        fileName = sourceFile.Name;
      }
      if(string.IsNullOrEmpty(fileName))
        return string.Empty;
      // Example: "Order.Designer.cs" yields "Order.Designer", which would not match a type named
      // Order.
      return Path.GetFileNameWithoutExtension(fileName);
    }
    private bool IsValidTypeDeclaration(ITypeElement type) {
      if(type == null)
        return false;
      if(type.FirstFile == null)
        return false;
      return true;
    }
    private bool IsValidTypeProject(ITypeElement type) {
      if(type == null)
        return false;
      ProjectElement projectElement = type.Project as ProjectElement;
      if(projectElement == null)
        return false;
      return projectElement.IsValidProject;
    }
    private bool IsSingleTypeInFile(ScopeResolveResult resolveResult, ITypeElement type) {
      if(type == null)
        return false;
      // With a resolve result, its ContainsSingleType answer is used as is, without counting.
      if(resolveResult != null)
        return resolveResult.ContainsSingleType;
      ISourceFile sourceFile = type.FirstFile;
      if(sourceFile == null)
        return false;
      int count = 0;
      // Only top-level types add to the count; nested types are skipped.
      foreach(IElement element in SourceModelUtils.GetElementEnumerator(sourceFile, new ElementTypeFilter(typeof(ITypeElement)))) {
        ITypeElement currentType = element as ITypeElement;
        if(currentType != null && !currentType.IsNestedType)
          count++;
      }
      // A count of zero also counts as single.
      return count <= 1;
    }
  }
}
