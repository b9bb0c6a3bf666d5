/*
 * Collects what a refactoring needs to turn code into a new named member: the target element and
 * its initializer, the generated code and the text that calls it, the parameters, return type,
 * dependencies and references, plus the method or property it builds. Most members are plain
 * fields behind properties. A few are worked out again on every read. Whether the new member is a
 * property or a method depends only on how many parameters it has, so callers should fill
 * Parameters before reading IsProperty or IsMethod. Target drives the two location checks, while
 * FileName ignores the stored elements and reads whatever document is active in the editor.
 */
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

using DevExpress.CodeRush.Extensions;


namespace Refactor_Temps.ReplaceTempWithQuery
{
  public class RefactoringInfo
  {
    private string _QueryName;
    private string _Code;
    private string _CallingCode;
    private string _CallingCodeExpansion;
    private TypeReferenceExpression _ReturnType;
    private LanguageElement _Target;
    private LanguageElement _ParentCode;
    private LanguageElement _Initializer;
    /// <summary>
    /// Created once in the constructor and never replaced, because Parameters has no setter;
    /// callers add to this collection, and its count decides IsProperty.
    /// </summary>
    private LanguageElementCollection _Parameters;
    private CodeDependency _Dependencies;
    private ArrayList _References;
    private Method _Method;
    private Property _Property;

    public RefactoringInfo()
    {
      _Parameters = new LanguageElementCollection();
    }

    public string QueryName
    {
      get
      {
        return _QueryName;
      }
      set
      {
        if (_QueryName == value)
          return;

        _QueryName = value;
      }
    }

    public LanguageElement Target
    {
      get
      {
        return _Target;
      }
      set
      {
        if (_Target == value)
          return;

        _Target = value;
      }
    }

    public LanguageElement Initializer
    {
      get
      {
        return _Initializer;
      }
      set
      {
        if (_Initializer == value)
          return;

        _Initializer = value;
      }
    }

    public string Code
    {
      get
      {
        return _Code;
      }
      set
      {
        if (_Code == value)
          return;

        _Code = value;
      }
    }

    public bool IsProperty
    {
      get
      {
        if (_Parameters == null)
          return false;

        // An empty list means the new member needs no inputs and counts as a property; one or more
        // entries, for example a count of 2, make IsProperty false and IsMethod true.
        return _Parameters.Count == 0;

      }
    }

    public bool IsMethod
    {
      get
      {
        return !this.IsProperty;
      }
    }

    public string CallingCode
    {
      get
      {
        return _CallingCode;
      }
      set
      {
        if (_CallingCode == value)
          return;

        _CallingCode = value;
      }
    }

    public string CallingCodeExpansion
    {
      get
      {
        return _CallingCodeExpansion;
      }
      set
      {
        if (_CallingCodeExpansion == value)
          return;

        _CallingCodeExpansion = value;
      }
    }
    public LanguageElementCollection Parameters
    {
      get
      {
        return _Parameters;
      }
    }

    public TypeReferenceExpression ReturnType
    {
      get
      {
        return _ReturnType;
      }
      set
      {
        if (_ReturnType == value)
          return;
        _ReturnType = value;
      }
    }

    public CodeDependency Dependencies
    {
      get
      {
        return _Dependencies;
      }
      set
      {
        if (_Dependencies == value)
          return;

        _Dependencies = value;
      }
    }

    public bool IsInsideImplementationMethod
    {
      get
      {
        if (this.Target == null)
          return false;

        // Walks up from Target to the method that encloses it; a target with no enclosing method
        // gives false.
        Method method = this.Target.GetParentMethod();
        if (method == null)
          return false;

        // Only a method whose name carries a NameQualifier reports true; an unqualified method
        // name gives false.
        return method.NameQualifier != null;
      }
    }

    public bool IsInsideNativeType
    {
      get
      {
        if (this.Target == null)
          return false;

        // Finds the nearest enclosing class, interface, struct or module; only a struct counts, so
        // a target inside a class, or with no enclosing type at all, gives false.
        LanguageElement parentCode =
           this.Target.GetParentClassInterfaceStructOrModule();
        if (parentCode == null)
          return false;

        return parentCode.ElementType == LanguageElementType.Struct;
      }
    }

    public DevExpress.CodeRush.StructuralParser.LanguageElement ParentCode
    {
      get
      {
        return _ParentCode;
      }
      set
      {
        _ParentCode = value;
      }
    }

    public ArrayList References
    {
      get
      {
        return _References;
      }
      set
      {
        _References = value;
      }
    }

    public Method Method
    {
      get
      {
        return _Method;
      }
      set
      {
        _Method = value;
      }
    }

    public Property Property
    {
      get
      {
        return _Property;
      }
      set
      {
        _Property = value;
      }
    }

    public string FileName
    {
      get
      {
        // Reads the editor's active text document on every call rather than anything stored here,
        // so the result follows whichever document has focus and is empty when none is open.
        Document document =
          DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
        if (document == null)
          return string.Empty;

        return document.FullName;
      }
    }
  }
}
