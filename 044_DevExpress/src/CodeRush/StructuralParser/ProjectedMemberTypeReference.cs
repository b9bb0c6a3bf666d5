/*
 * Describes a type, by plain name or by type metadata, with optional generic arguments and an
 * optional array flag, and turns it into a type reference expression through a metadata converter.
 * Generic arguments are added after construction and must all be in place before conversion, since
 * the conversion walks them recursively.
 */
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
  class ProjectedMemberTypeReference {
    enum Mode {
      Name,
      TypeInfo
    }
    /// <summary>
    /// Each public constructor sets only one of _Name or _Info, and _Mode records which one to
    /// read.
    /// </summary>
    Mode _Mode;
    string _Name;
    ITypeInfo _Info;
    List<ProjectedMemberTypeReference> _GenericArguments;
    bool _IsArray;
    ProjectedMemberTypeReference(Mode mode) {
      _Mode = mode;
      _GenericArguments = new List<ProjectedMemberTypeReference>();
    }
    public ProjectedMemberTypeReference(string name)
      : this(Mode.Name) {
      _Name = name;
    }
    public ProjectedMemberTypeReference(ITypeInfo info) : this(info, false) {
    }
    public ProjectedMemberTypeReference(ITypeInfo info, bool isArray)
      : this(Mode.TypeInfo) {
      _Info = info;
      _IsArray = isArray;
    }
    public void AddGenericArgument(ProjectedMemberTypeReference genericArgument) {
      _GenericArguments.Add(genericArgument);
    }
    ITypeReferenceExpression CreateSimpleTypeReferenceExpression(MetaDataConverterBase converter) {
      if (_Mode == Mode.Name)
        return converter.CreateSimpleTypeReferenceExpression(_Name);
      else
        return converter.NewTypeReference(_Info);
    }
    /// <summary>
    /// A null argument, or an argument that fails to convert, makes the whole result null rather
    /// than a partial generic type.
    /// </summary>
    public ITypeReferenceExpression CreateTypeReferenceExpression(MetaDataConverterBase converter) {
      ITypeReferenceExpression result = null;
      if (_GenericArguments.Count == 0)
        result = CreateSimpleTypeReferenceExpression(converter);
      else {
        LiteTypeReferenceExpressionCollection genericArguments = new LiteTypeReferenceExpressionCollection();
        foreach (ProjectedMemberTypeReference genericArgument in _GenericArguments) {
          if (genericArgument == null)
            return null;
          var genericArgumentExpression = genericArgument.CreateTypeReferenceExpression(converter);
          if (genericArgumentExpression == null)
            return null;
          genericArguments.Add(genericArgumentExpression);
        }
        // The generic form is named by _Name, or in TypeInfo mode by the type's reference name.
        result = converter.CreateSimpleGenericTypeReferenceExpression(_Mode == Mode.Name ? _Name : converter.GetTypeRefName(_Info), genericArguments);
      }
      // Only the TypeInfo constructor can set _IsArray, so name-based references are never arrays;
      // the wrap applies to the outer type with rank 1.
      if (_IsArray)
        return converter.CreateArrayTypeReferenceExpression(result, 1);
      return result;
    }
  }
}
