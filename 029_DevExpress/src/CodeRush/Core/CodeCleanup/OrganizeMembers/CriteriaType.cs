using System;

namespace DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers {
  /// <summary>
  /// String comes first, so it is the default criteria type.
  /// </summary>
  public enum CriteriaType {
    String,
    Enum,
    // Organize Members' criteria: a member type compared with = or <>, and a condition (visibility, specifier).
    Binary,
    Condition
  }
}
