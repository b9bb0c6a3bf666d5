/*
 * Flattens the file's region tree depth-first into NodeData rows, parents before children,
 * numbered from 0. The region root itself is not added, so its children are the roots with parent
 * -1. A null file or a missing region root gives an empty list.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;

namespace CR_SourceTree
{
   class NodeRegionList : ArrayList
   {
      int lID = -1;

      public NodeRegionList(SourceFile aSourceFile)
      {
         if (aSourceFile == null)
            return;
         if (aSourceFile.RegionRootNode == null)
            return;
         for (int i = 0; i < aSourceFile.RegionRootNode.NodeCount; i++)
         {
            AddNode(((LanguageElement)aSourceFile.RegionRootNode.Nodes[i]), -1);
         }
      }

      private void AddNode(LanguageElement aElement, int aParentID)
      {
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
