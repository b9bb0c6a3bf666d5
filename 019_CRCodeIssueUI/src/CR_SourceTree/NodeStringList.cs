/*
 * Lists each text string of a source file as a flat row with parent -1 and IDs from 0 in the
 * file's order. A null file or a null string collection gives an empty list.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;

namespace CR_SourceTree
{
   class NodeStringList : ArrayList
   {
      int lID = -1;

      public NodeStringList(SourceFile aSourceFile)
      {
         if (aSourceFile == null)
            return;
         if (aSourceFile.TextStrings == null)
            return;
         for (int i = 0; i < aSourceFile.TextStrings.Count; i++)
         {
            AddNode((LanguageElement)aSourceFile.TextStrings[i], -1);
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
