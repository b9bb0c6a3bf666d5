/*
 * Reports creation of a type that is abstract but not an interface, so interfaces are left to the
 * interface check and get only its message.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotCreateInstanceOfAbstractClassSearcher : BaseInstanceCreationCodeIssueSearcher { 
    protected override bool IsInvalidInstance(ITypeElement type) { 
      return (type != null 
                  && (type.IsAbstract && (type is IInterfaceElement) == false)); 
    }

    protected override string IssueMessage {
      get { return "Cannot create an instance of abstract class"; }
    }
  } 
} 
