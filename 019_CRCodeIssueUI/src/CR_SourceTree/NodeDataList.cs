/*
 * Flattens an element and its descendants depth-first into NodeData rows, parents before children.
 * IDs run from 0 in the order rows are added, and the root's parent is -1. A null element gives an
 * empty list.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;

namespace CR_SourceTree
{
   class NodeDataList : ArrayList
   {
      int lID = -1;
      public NodeDataList(LanguageElement aElement)
      {
         if (aElement == null)
            return;
         AddNode(aElement, -1);
      }

      private bool OKToAddNode(LanguageElement aElement)
      {
         if (aElement.ElementType == LanguageElementType.Access)
         { // Exclude AccessSpecifiers
            return false;
         }
         return true;
      }

      private void AddNode(LanguageElement aElement, int aParentID)
      {
         // An access specifier is skipped with its whole subtree and takes no ID. For example,
         // root A with an access child B holding C, then a child D, gives A=0 and D=1 with parent
         // 0.
         if (!OKToAddNode(aElement))
            return;
         lID++;
         int thisID = lID;
         NodeData data = new NodeData(thisID, aParentID, aElement);
         int localParentID = data.ID; // Should be thisID
         Add(data);
         for (int i = 0; i < aElement.NodeCount; i++)
         {
            AddNode((LanguageElement)aElement.Nodes[i], localParentID);
         }

      }
   }
}
