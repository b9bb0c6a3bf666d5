/*
 * Builds System.CodeDom objects, namely parameter declarations and type references, from parser
 * type names, and turns CodeDom expressions into source text. Type-name work is delegated to
 * ParserServices.LanguageService when one is registered; without it, names pass through unchanged,
 * no type counts as built-in and GenerateCode returns an empty string. The tagged forms pass a
 * name through StringUtils.AddTypeTagsToText, after shortening built-in types to their simple
 * name. CreateTypeReference follows a TypeReferenceExpression's BaseType chain for arrays,
 * generics and nullables.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
  public class CodeDomUtils {
    /// <summary>
    /// The private constructor prevents instances; every member is static.
    /// </summary>
    private CodeDomUtils() : base() { }
    /// <summary>
    /// Null or empty input gives an empty string; with no language service the name is returned as
    /// given.
    /// </summary>
    static string GetFullTypeName(string type) {
      if (type == null || type.Length == 0)
        return string.Empty;
      if (ParserServices.HasLanguageService) {
        ILanguageService ls = ParserServices.LanguageService;
        return ls.GetFullTypeName(type);
      }
      return type;
    }
    static string GetSimpleTypeName(string type) {
      if (type == null || type.Length == 0)
        return string.Empty;
      if (ParserServices.HasLanguageService) {
        ILanguageService ls = ParserServices.LanguageService;
        return ls.GetSimpleTypeName(type);
      }
      return type;
    }
    /// <summary>
    /// Returns false when no language service exists, so the tagged paths then keep the name
    /// exactly as given.
    /// </summary>
    static bool IsBuiltInType(string type) {
      if (type == null || type.Length == 0)
        return false;
      if (ParserServices.HasLanguageService) {
        ILanguageService ls = ParserServices.LanguageService;
        return ls.IsBuiltInType(type);
      }
      return false;
    }
    public static CodeParameterDeclarationExpression GenerateParameter(string name, string type, FieldDirection direction) {
      CodeParameterDeclarationExpression parameter = new CodeParameterDeclarationExpression();
      parameter.Name = name;
      parameter.Type = new CodeTypeReference(GetFullTypeName(type));
      parameter.Direction = direction;
      return parameter;
    }
    /// <summary>
    /// With addTags the full type name computed first is discarded: the original name, shortened
    /// when built-in, is tagged instead; without addTags this matches the three-argument overload.
    /// </summary>
    public static CodeParameterDeclarationExpression GenerateParameter(string name, string type, FieldDirection direction, bool addTags) {
      CodeParameterDeclarationExpression parameter = new CodeParameterDeclarationExpression();
      parameter.Name = name;
      string fullTypeName = GetFullTypeName(type);
      if (addTags) {
        if (IsBuiltInType(type))
          type = GetSimpleTypeName(type);
        fullTypeName = DevExpress.CodeRush.Text.StringUtils.AddTypeTagsToText(type);
      }
      parameter.Type = new CodeTypeReference(fullTypeName);
      parameter.Direction = direction;
      return parameter;
    }
    /// <summary>
    /// Linear search with case-sensitive string equality; the first match wins, null means no
    /// match, and a null collection throws.
    /// </summary>
    public static CodeParameterDeclarationExpression FindParameter(CodeParameterDeclarationExpressionCollection parameters, string name) {
      for (int i = 0; i < parameters.Count; i++)
        if (parameters[i].Name == name)
          return parameters[i];
      return null;
    }
    public static bool ContainsParameter(CodeParameterDeclarationExpressionCollection parameters, string name) {
      return FindParameter(parameters, name) != null;
    }
    /// <summary>
    /// Code comes from the language service's active CodeDomProvider, so the output language
    /// follows that provider; default CodeGeneratorOptions are used and the text is collected
    /// through a StringWriter over the builder.
    /// </summary>
    public static string GenerateCode(CodeExpression expression) {
      if (expression == null)
        return string.Empty;
      if (!ParserServices.HasLanguageService)
        return string.Empty;
      ILanguageService ls = ParserServices.LanguageService;
      CodeDomProvider provider = ls.GetActiveCodeDomProvider();
      CodeGeneratorOptions options = new CodeGeneratorOptions();
      StringBuilder builder = new StringBuilder();
      StringWriter writer = new StringWriter(builder);
      provider.GenerateCodeFromExpression(expression, writer, options);
      return builder.ToString();
    }
    public static CodeTypeReference CreateTypeReference(TypeReferenceExpression type) {
      if (type == null)
        return null;
      CodeTypeReference reference = null;
      // Arrays recurse on BaseType and keep the rank; for generic or nullable types the result is
      // the reference for BaseType alone; any other type with a BaseType uses its ToString text; a
      // type without a BaseType goes through the tagged simple form.
      if (type.IsArrayType)
        reference = new CodeTypeReference(CreateTypeReference(type.BaseType), type.Rank);
      else if (type.IsGeneric || type.IsNullable)
        reference = CreateTypeReference(type.BaseType);
      else if (type.BaseType != null)
        reference = new CodeTypeReference(type.ToString());
      else
        reference = CreateSimpleTypeReference(type.Name);
      return reference;
    }
    public static CodeTypeReference CreateSimpleTypeReference(string typeName) {
      if (IsBuiltInType(typeName))
        typeName = GetSimpleTypeName(typeName);
      return new CodeTypeReference(DevExpress.CodeRush.Text.StringUtils.AddTypeTagsToText(typeName));
    }
    /// <summary>
    /// Any value other than In, Out or Ref maps to In.
    /// </summary>
    public static System.CodeDom.FieldDirection GetDirection(ArgumentDirection direction) {
      switch (direction) {
        case ArgumentDirection.In:
          return System.CodeDom.FieldDirection.In;
        case ArgumentDirection.Out:
          return System.CodeDom.FieldDirection.Out;
        case ArgumentDirection.Ref:
          return System.CodeDom.FieldDirection.Ref;
        default:
          return System.CodeDom.FieldDirection.In;
      }
    }
  }
}
