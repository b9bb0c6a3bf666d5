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
    // Organize Members' other scopes (w97): a compound statement's (Nested), the options page's scope list
    // (File... Enum as the page lists them) and the sorting rules' scopes. Each a value of its own: the rule's
    // settings are kept one a value of this enum (Enum.GetValues), which repeats aliased values.
    Nested = 1000,
    FileInternal = 1001,
    InsideNamespace = 1002,
    InsideClass = 1003,
    InsideStruct = 1004,
    InsideInterface = 1005,
    InsideEnum = 1006,
    Types = 1007,
    Methods = 1008,
    Structs = 1009,
    Interfaces = 1010,
    Fields = 1011,
    Enums = 1012
  }
}
