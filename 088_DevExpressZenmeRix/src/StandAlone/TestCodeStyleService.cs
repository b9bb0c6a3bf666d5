/*
 * Supplies a fixed set of code-style answers that do not depend on any settings. Every visibility
 * returns the default MemberVisibility, every prefix and suffix is an empty string, and every
 * Format flag and style check returns false. UseBuiltInTypes is the one option that returns true,
 * and Formatting returns no service at all. The two properties with setters throw away whatever is
 * assigned, so a later read still gives the same fixed value.
 */
using System;
using ICodeStyleServices = DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.ZenmeRix.StandAlone
{
  public class TestCodeStyleService : ICodeStyleServices
  {
    public MemberVisibility ConstantScope
    {
      get
      {
        // Each ConstantScope, EventScope and similar scope property, and its matching
        // ScopeConstant, ScopeEvent form further down, return this same default value, so the two
        // naming forms always agree.
        return default(MemberVisibility);
      }
    }
    public MemberVisibility EventScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility FieldScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public bool FormatAutoDeclaration
    {
      get
      {
        return false;
      }
    }
    public bool FormatCodeLibraryClip
    {
      get
      {
        return false;
      }
    }

    public bool UseImplicitVariable
    {
      get
      {
        return false;
      }
    }
    public bool UseBuiltInTypes
    {
      get
      {
        // This is the only option here that returns true, so code that branches on it takes the
        // built-in type path, while every other boolean option is off.
        return true;
      }
    }
    public bool FormatDuplicateLine
    {
      get
      {
        return false;
      }
    }
    public bool FormatMultiLineEmbedding
    {
      get
      {
        return false;
      }
    }
    public bool FormatRefactoring
    {
      get
      {
        return false;
      }
    }
    public bool FormatSelectionInversion
    {
      get
      {
        return false;
      }
    }
    public bool FormatSingleLineEmbedding
    {
      get
      {
        return false;
      }
    }
    public bool FormatSmartPaste
    {
      get
      {
        return false;
      }
    }
    public bool FormatTemplate
    {
      get
      {
        return false;
      }
    }
    public IFormattingService Formatting
    {
      get
      {
        // No formatting service is provided, so a caller that uses this property without checking
        // for null will fail.
        return null;
      }
    }
    public bool HasFieldStyle(string name)
    {
      // These three checks always report that no style exists for any name, whatever name is
      // passed in, including null.
      return false;
    }
    public bool HasLocalStyle(string name)
    {
      return false;
    }
    public bool HasParamStyle(string name)
    {
      return false;
    }
    public MemberVisibility MethodScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility NestedTypeScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public string PrefixField
    {
      get
      {
        // All three prefixes and all three suffixes are empty, so a generated name keeps its base
        // name with nothing added before or after it.
        return String.Empty;
      }
    }
    public string PrefixLocal
    {
      get
      {
        return String.Empty;
      }
    }
    public string PrefixParam
    {
      get
      {
        return String.Empty;
      }
    }
    public MemberVisibility PropertyScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeConstant
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeEvent
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeField
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeMethod
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeNestedType
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeProperty
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public MemberVisibility ScopeType
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public string SuffixField
    {
      get
      {
        return String.Empty;
      }
    }
    public string SuffixLocal
    {
      get
      {
        return String.Empty;
      }
    }
    public string SuffixParam
    {
      get
      {
        return String.Empty;
      }
    }
    public bool SuppressDefaultAccessModifiers
    {
      get
      {
        return false;
      }
    }
    public MemberVisibility TypeScope
    {
      get
      {
        return default(MemberVisibility);
      }
    }
    public bool UseMemberSections
    {
      get
      {
        return false;
      }
      // The assigned value is dropped, so setting this to true and reading it back still gives
      // false.
      set
      {
      }
    }
    public NamespaceReferencesLocation NamespaceReferencesLocation
    {
      get
      {
        return default(NamespaceReferencesLocation);
      }
      // As with UseMemberSections, assignment has no effect and reading the property always
      // returns the default enum value.
      set
      {
      }
    }
  }
}
