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
    Enum = 134
  }
}
