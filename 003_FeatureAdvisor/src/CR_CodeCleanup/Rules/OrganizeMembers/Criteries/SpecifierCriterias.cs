using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  /// <summary>
  /// Supported values: 
  ///   Abstract
  ///   Partial
  ///   Sealed
  ///   Static
  ///   Unsafe
  /// </summary>
  public class SpecifierCriteriaFile : SpecifierCriteriaBase
  {
    public override string Name { get { return "File specifier"; } }
    /// <summary>
    /// It lists the same specifiers as the namespace criterion.
    /// </summary>
    public override CriteriaScope Scope { get { return CriteriaScope.File; } }
    public override IEnumerable<object> Values
    {
      get
      {
        yield return Specifiers.Abstract;
        yield return Specifiers.Partial;
        yield return Specifiers.Sealed;
        yield return Specifiers.Static;
        yield return Specifiers.Unsafe;
      }
    }
  }
  
  /// <summary>
  /// Supported values: 
  ///   Unsafe
  ///   New
  /// </summary>
  public class SpecifierCriteriaInterface : SpecifierCriteriaBase
  {
    public override string Name { get { return "Interface specifier"; } }
    /// <summary>
    /// Only Unsafe and New are offered here, so users cannot pick specifiers that would make no
    /// sense in this scope.
    /// </summary>
    public override CriteriaScope Scope { get { return CriteriaScope.Interface; } }
    public override IEnumerable<object> Values
    {
      get
      {
        yield return Specifiers.Unsafe;
        yield return Specifiers.New;
      }
    }
  }
  
  /// <summary>
  /// Supported values: 
  ///   Static,
  ///   Abstract,
  ///   Sealed,
  ///   Partial,
  ///   Unsafe
  /// </summary>
  public class SpecifierCriteriaNamespace : SpecifierCriteriaBase
  {
    public override string Name { get { return "Namespace specifier"; } }
    public override CriteriaScope Scope { get { return CriteriaScope.Namespace; } }
    /// <summary>
    /// This returns the same five values as the file criterion and in the same order; any value
    /// added here should probably be added there too.
    /// </summary>
    public override IEnumerable<object> Values
    {
      get
      {
        yield return Specifiers.Abstract;
        yield return Specifiers.Partial;
        yield return Specifiers.Sealed;
        yield return Specifiers.Static;
        yield return Specifiers.Unsafe;
      }
    }
  }

  /// <summary>
  /// Supported values: 
  ///   Static,
  ///   Readonly,
  ///   Const,
  ///   Volatile,
  ///   Abstract,
  ///   Override,
  ///   Sealed,
  ///   Extern,
  ///   Unsafe,
  ///   New,
  ///   Explicit,
  ///   Implicit,
  ///   Partial,
  ///   Async
  /// </summary>
  public class SpecifierCriteriaStruct : SpecifierCriteriaBase
  {
    public override string Name { get { return "Struct specifier"; } }
    public override CriteriaScope Scope { get { return CriteriaScope.Struct; } }
    /// <summary>
    /// This list is the class list without Virtual, which is the only difference from it.
    /// </summary>
    public override IEnumerable<object> Values
    {
      get
      {
        yield return Specifiers.Static;
        yield return Specifiers.Readonly;
        yield return Specifiers.Const;
        yield return Specifiers.Volatile;
        yield return Specifiers.Abstract;
        yield return Specifiers.Override;
        yield return Specifiers.Sealed;
        yield return Specifiers.Extern;
        yield return Specifiers.Unsafe;
        yield return Specifiers.New;
        yield return Specifiers.Explicit;
        yield return Specifiers.Implicit;
        yield return Specifiers.Partial;
        yield return Specifiers.Async;
      }
    }
  }
  
  /// <summary>
  /// Supported values: 
  ///   Static,
  ///   Readonly,
  ///   Const,
  ///   Volatile,
  ///   Abstract,
  ///   Virtual,
  ///   Override,
  ///   Sealed,
  ///   Extern,
  ///   Unsafe,
  ///   New,
  ///   Explicit,
  ///   Implicit,
  ///   Partial,
  ///   Async
  /// </summary>
  public class SpecifierCriteriaClass : SpecifierCriteriaBase
  {
    public override string Name { get { return "Class specifier"; } }
    /// <summary>
    /// It is the only specifier list that includes Virtual.
    /// </summary>
    public override CriteriaScope Scope { get { return CriteriaScope.Class; } }
    public override IEnumerable<object> Values
    {
      get
      {
        yield return Specifiers.Static;
        yield return Specifiers.Readonly;
        yield return Specifiers.Const;
        yield return Specifiers.Volatile;
        yield return Specifiers.Abstract;
        yield return Specifiers.Virtual;
        yield return Specifiers.Override;
        yield return Specifiers.Sealed;
        yield return Specifiers.Extern;
        yield return Specifiers.Unsafe;
        yield return Specifiers.New;
        yield return Specifiers.Explicit;
        yield return Specifiers.Implicit;
        yield return Specifiers.Partial;
        yield return Specifiers.Async;
      }
    }
  }
}
