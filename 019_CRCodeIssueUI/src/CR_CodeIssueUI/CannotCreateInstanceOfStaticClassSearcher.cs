/*
 * Reports creation of an instance of a type marked static; a null type is never reported.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotCreateInstanceOfStaticClassSearcher : BaseInstanceCreationCodeIssueSearcher { 
    protected override bool IsInvalidInstance(ITypeElement type) { 
      return (type != null && (type.IsStatic)); 
    }

    protected override string IssueMessage {
      get { return "Cannot create an instance of static class"; }
    }
  } 
} 
