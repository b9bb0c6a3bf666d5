/*
 * Wraps one parsed element as a row of a flattened tree, with its own ID and its parent's ID, so
 * the tree can be rebuilt from a flat list. Display text and positions are read from the element
 * each time they are asked for.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_SourceTree
{
   struct NodeData
   {
      // Increments with each new node
      private int _ID;

      // Refers to the parent, is -1 for all root nodes
      private int _ParentID;

      /// <summary>
      /// Text, the position properties and VisibilityImageIndex all read from this element.
      /// </summary>
      private LanguageElement _Element;

      public NodeData(int aID, int aParentID, LanguageElement aElement)
      {
         _ID = aID;
         _ParentID = aParentID;
         _Element = aElement;
      }

      public int ID
      {
         get { return _ID; }
      }

      public int ParentID
      {
         get { return _ParentID; }
      }

      /// <summary>
      /// Returns -1 for elements without an access specifier, otherwise the index the element
      /// reports.
      /// </summary>
      public int VisibilityImageIndex
      {
         get
         {
            if (_Element is AccessSpecifiedElement)
            {
               return ((AccessSpecifiedElement)_Element).GetVisibilityImageIndex();
            }
            else
               return -1;
         }
      }

      /// <summary>
      /// Any exception from the element's ToString is caught and replaced by a fixed error text, so
      /// one failing node still yields a row.
      /// </summary>
      public string Text
      {
         get 
         {
            string ret;
            try
            {
               ret = _Element.ToString();
            }
            catch
            {
               ret = "<ERROR: Could not get value of element>";
            }
            return ret;
         }
      }

      public int StartLine
      {
         get { return _Element.StartLine; }
      }

      public int StartOffset
      {
         get { return _Element.StartOffset; }
      }

      public int EndLine
      {
         get { return _Element.EndLine; }
      }

      public int EndOffset
      {
         get { return _Element.EndOffset; }
      }

      public LanguageElement Element
      {
         get { return _Element; }
      }
   }
}
