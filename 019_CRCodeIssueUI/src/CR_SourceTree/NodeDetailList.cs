/*
 * Lists only an element's direct detail nodes, with no recursion or filtering, each as a root row
 * with parent -1 and IDs from 0 in order.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;

namespace CR_SourceTree
{
   class NodeDetailList : ArrayList
   {
      int lID = -1;
      public NodeDetailList(LanguageElement aElement)
      {
         for (int i = 0; i < aElement.DetailNodeCount; i++)
         {
            AddNode(((LanguageElement)aElement.DetailNodes[i]), -1);
         }
      }

      private void AddNode(LanguageElement aElement, int aParentID)
      {
         lID++;
         int thisID = lID;
         NodeData data = new NodeData(thisID, aParentID, aElement);
         int localParentID = data.ID; // Should be thisID
         Add(data);
      }
   }
}
