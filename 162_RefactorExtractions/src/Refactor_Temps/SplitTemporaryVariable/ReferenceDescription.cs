/*
 * Records one reference to the variable being split, together with its new name, whether the caret
 * was inside it, and whether it should be renamed. MakeReplacement starts as true, and callers may
 * clear it to keep that reference unchanged.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_Temps.SplitTemporaryVariable
{
  public class ReferenceDescription
  {
    LanguageElement _Reference;
    string _NewName;
    bool _IsActive;
    bool _MakeReplacement;

    public ReferenceDescription(LanguageElement element, string newName, ILinkedIdentifierList linksList)
    {
      _Reference = element;
      _NewName = newName;
      _IsActive = GetActivity(element);
      _MakeReplacement = true;
    }

    private bool GetActivity(LanguageElement element)
    {
      // A null element counts as inactive.
      if (element == null)
        return false;
      // The caret is checked once, at construction; later caret moves do not change the result.
      return element.Range.Contains(CodeRush.Caret.SourcePoint);
    }

    string Cursor
    {
      get
      {
        return CodeRush.TextCommands.Format("Cursor");
      }
    }

    string BlockAnchor
    {
      get
      {
        return CodeRush.TextCommands.Format("BlockAnchor");
      }
    }

    public LanguageElement Reference
    {
      get
      {
        return _Reference;
      }
    }

    public bool MakeReplacement
    {
      get
      {
        return _MakeReplacement;
      }
      set
      {
        _MakeReplacement = value;
      }
    }

    public string NewName
    {
      get
      {
        return _NewName;
      }
      set
      {
        _NewName = value;
      }
    }
  }
}
