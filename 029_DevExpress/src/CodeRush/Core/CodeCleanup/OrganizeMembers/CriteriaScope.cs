using System;

namespace DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers {
  public enum CriteriaScope {
    /// <summary>
    /// Values are fixed and not sequential, with Module at -1. Changing a number changes what any
    /// stored value means.
    /// </summary>
    File    = 408,
    Namespace = 353,
    Class   = 57,
    Interface = 354,
    Struct  = 355,
    Module  = -1,
    Enum = 134,
    // Organize Members' other scopes: a compound statement's (Nested) and the sorting rules' scopes,
    // each a value of its own. The options page's scope list names the scopes above (its groups are
    // the rule's, and a scope's value is its icon's index), and None is the page's "no scope selected".
    Nested = 1000,
    FileInternal = File,
    InsideNamespace = Namespace,
    InsideClass = Class,
    InsideStruct = Struct,
    InsideInterface = Interface,
    InsideEnum = Enum,
    None = 0,
    Types = 1007,
    Methods = 1008,
    Structs = 1009,
    Interfaces = 1010,
    Fields = 1011,
    Enums = 1012
  }
}
