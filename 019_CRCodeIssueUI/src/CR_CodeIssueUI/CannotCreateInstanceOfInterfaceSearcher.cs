/*
 * Reports creation of an interface instance unless the interface carries a CoClass attribute,
 * which in COM interop lets C# create the interface through its coclass.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotCreateInstanceOfInterfaceSearcher : BaseInstanceCreationCodeIssueSearcher { 
    
    /// <summary>
    /// Matches the attribute's name text in its short or "Attribute"-suffixed spelling; a null type
    /// or attribute list gives false.
    /// </summary>
    private bool IsCOMType(ITypeElement type) { 
      if ((type == null)) { 
        return false; 
      } 
      
      IAttributeElementCollection attributes = type.Attributes; 
      if ((attributes == null)) { 
        return false; 
      } 
      
      foreach (IAttributeElement a in attributes) { 
        string name = a.Name; 
        if ((name == "CoClass" || name == "CoClassAttribute")) { 
          return true; 
        } 
      } 
      return false; 
    } 
     
    protected override bool IsInvalidInstance(ITypeElement type) { 
      return (type is IInterfaceElement 
                  && IsCOMType(type) == false); 
    }

    protected override string IssueMessage {
      get { return "Cannot create an instance of interface"; }
    }
  } 
} 
