/*
 * Three criteria classes, one each for interface, namespace and struct scope, each give a fixed
 * name, a scope and an ordered list of member kinds that can be picked for that scope. Each list
 * comes from an iterator, so every enumeration of Values runs the getter again and yields the same
 * sequence in the same order. The classes keep no state of their own and differ only in these
 * three overrides.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  /// <summary>
  ///   Supported values:
  ///   Property
  ///   Indexer
  ///   Method
  ///   Event
  /// </summary>
  public class MemberTypeCriteriaInterface : MemberTypeCriteriaBase
  {
    public override string Name { get { return "Interface member type"; } }
    /// <summary>
    /// The scope is a flag set; this criterion is offered only inside
    /// interfaces.
    /// </summary>
    public override CriteriaScope Scope { get { return CriteriaScope.Interface; } }

    /// <summary>
    /// Four kinds are offered for interfaces. Field, Constructor and Operator are left out, so an
    /// interface criterion cannot select them.
    /// </summary>
    public override IEnumerable<object> Values
    {
      get
      {
        yield return SupportedMemberTypes.Property;
        yield return SupportedMemberTypes.Indexer;
        yield return SupportedMemberTypes.Method;
        yield return SupportedMemberTypes.Event;
      }
    }
  }
  
  /// <summary>
  ///   Supported values:
  ///     ExternAlias
  ///     Using
  ///     Alias
  ///     Namespace
  ///     Delegate
  ///     Enum
  ///     Interface
  ///     Struct
  ///     Class
/// </summary>
  public class MemberTypeCriteriaNamespace : MemberTypeCriteriaBase
  {
    public override string Name
    {
      get { return "Namespace member type"; }
    }

    public override CriteriaScope Scope { get { return CriteriaScope.Namespace; } }

    /// <summary>
    /// Nine kinds, ordered from the directives (ExternAlias, Using, Alias) to nested namespaces and
    /// type declarations. Namespace is listed so that a namespace inside a namespace can be chosen
    /// as well.
    /// </summary>
    public override IEnumerable<object> Values
    {
      get
      {
        yield return SupportedMemberTypes.ExternAlias;
        yield return SupportedMemberTypes.Using;
        yield return SupportedMemberTypes.Alias;
        yield return SupportedMemberTypes.Namespace;
        yield return SupportedMemberTypes.Delegate;
        yield return SupportedMemberTypes.Enum;
        yield return SupportedMemberTypes.Interface;
        yield return SupportedMemberTypes.Struct;
        yield return SupportedMemberTypes.Class;
      }
    }
  }

  /// <summary>
  ///   Supported values:
  ///     Field,
  ///     Constructor,
  ///     Delegate,
  ///     Event,
  ///     Enum,
  ///     Interface,
  ///     Property,
  ///     Indexer,
  ///     Method,
  ///     Operator,
  ///     Struct,
  ///     Class,
  /// </summary>
  public class MemberTypeCriteriaStruct : MemberTypeCriteriaBase
  {
    public override string Name
    {
      get { return "Struct member type"; }
    }

    public override CriteriaScope Scope { get { return CriteriaScope.Struct; } }

    /// <summary>
    /// Twelve kinds: this list has the four interface kinds plus Field, Constructor, Operator and
    /// the nested types Delegate, Enum, Interface, Struct and Class.
    /// </summary>
    public override IEnumerable<object> Values
    {
      get
      {
        yield return SupportedMemberTypes.Field;
        yield return SupportedMemberTypes.Constructor;
        yield return SupportedMemberTypes.Delegate;
        yield return SupportedMemberTypes.Event;
        yield return SupportedMemberTypes.Enum;
        yield return SupportedMemberTypes.Interface;
        yield return SupportedMemberTypes.Property;
        yield return SupportedMemberTypes.Indexer;
        yield return SupportedMemberTypes.Method;
        yield return SupportedMemberTypes.Operator;
        yield return SupportedMemberTypes.Struct;
        yield return SupportedMemberTypes.Class;
      }
    }
  }
}
