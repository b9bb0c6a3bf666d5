/*
 * Compares two code element trees: GetDistance computes a tree edit distance between them within a
 * diagonal band, and GetMatch turns the cheapest edit path into a cleaned list of Delete, Insert
 * and Modify differences. Each tree is flattened into a post-order list with an empty entry at
 * index 0. The shared _EditGraph is indexed by positions in the two lists and holds the best edit
 * found for each pair of subtrees. GetMatch walks back through that table from the two roots
 * toward (0,0), recording differences and running costs per cell, then cancels delete/insert pairs
 * that describe the same node, detects moves and drops differences nested inside others.
 * GetDistance must run before GetMatch on the same instance, and Stop makes either of them throw
 * at its next check.
 */
namespace FeatureAdvisor
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using DevExpress.CodeRush.PlugInCore;
  using DevExpress.CodeRush.StructuralParser;
  using IElement = DevExpress.CodeRush.StructuralParser.IElement;
  using Math = System.Math;

  internal class TreeMatching
  {
    /// <summary>
    /// Set by Stop and checked inside the distance and backtracking loops, which then throw through
    /// StopMatching so a long comparison can be abandoned.
    /// </summary>
    private bool _Stop;
    /// <summary>
    /// Indexed [A post-order index, B post-order index]; filled by GetDistance for pairs inside the
    /// band, then annotated with CostToFinish and CostSumm by the backtracking GetMatch, and read
    /// again by FilterMutuallyExclusive.
    /// </summary>
    private EditElement[,] _EditGraph;
    private IElement A;
    private IElement B;
    /// <summary>
    /// Post-order node lists; index 0 holds an empty placeholder, so real nodes occupy 1..Count-1
    /// and the last entry is the root.
    /// </summary>
    private List<NodeInfo> ATree;
    private List<NodeInfo> BTree;
    /// <summary>
    /// Maps each enumerated element to its NodeInfo, which lets AddNodeInfo read the records of
    /// children built earlier.
    /// </summary>
    private Hashtable ACache;
    private Hashtable BCache;
    /// <summary>
    /// Half-width of the diagonal band tested by InStrip; GetDistance replaces this default with
    /// the larger of 3 and the difference of the two list lengths.
    /// </summary>
    private int _MaxErrors = 3;

    /// <summary>
    /// Runs after all children of node have been added (post-order), so every child's NodeInfo is
    /// already in the cache. SubTreeSize counts the node plus all enumerated descendants, and
    /// Height is one more than the tallest child. FavorableChild is the first child reaching that
    /// height, because a tie does not replace it. Example: children with sizes 1 and 3 and heights
    /// 1 and 2 give size 5 and height 3.
    /// </summary>
    private void AddNodeInfo(IElement node, IElement root, List<NodeInfo> result, Hashtable nodeInfoCache)
    {
      NodeInfo nodeInfo = new NodeInfo();
      nodeInfo.Node = node;
      int height = 0;    
      int subTreeSize = 0;


      // Uses the same rule as the enumeration; otherwise the cache lookup would reach children
      // that were never added and find no record.
      if (CanEnumerateChilds(node, root))                
        foreach (IElement child in node.Children)
        {
          NodeInfo childInfo = (NodeInfo)nodeInfoCache[child];
          subTreeSize += childInfo.SubTreeSize;
          if (height < childInfo.Height)
          {
            nodeInfo.FavorableChild = child;
            height = childInfo.Height;
          }
        }

      nodeInfo.SubTreeSize = subTreeSize + 1;        
      nodeInfo.Height = height + 1;
      nodeInfo.Depth = nodeInfo.GetDepth(root);
      // Taken before the Add, so LinearIndex equals the node's position in the list.
      nodeInfo.LinearIndex = result.Count;

      nodeInfoCache[node] = nodeInfo;
      result.Add(nodeInfo);
    }


    /// <summary>
    /// Returns the post-order list for the tree below root, and through the out parameter the
    /// node-to-NodeInfo map built along the way.
    /// </summary>
    private List<NodeInfo> EnumerateTreePostOrder(IElement root, out Hashtable nodeInfoCache)
    {
      nodeInfoCache = new Hashtable();
      List<NodeInfo> result = new List<NodeInfo>();
      // The placeholder also gives the backtracking in GetMatch its end cell (0,0).
      result.Add(new NodeInfo()); //counting from 1
      EnumerateTreePostOrder(root, root, result, nodeInfoCache);
      return result;
    }

    /// <summary>
    /// Decides how deep the tree goes. Below a File, Namespace or IBaseVariable root, the children
    /// of every node are walked. For any other root, only the root's direct children are taken, and
    /// they become leaves. Example: with a method as root, each child comes out with SubTreeSize 1.
    /// </summary>
    private bool CanEnumerateChilds(IElement node, IElement root)
    {
      if (root.ElementType == LanguageElementType.File ||
          root.ElementType == LanguageElementType.Namespace ||
          root is IBaseVariable)
          return true; 

      if (root == node)
        return true;

      return false;
    }

    /// <summary>
    /// Recurses into the children first and records the node last. The result is post-order: a
    /// subtree of size s whose root sits at index p occupies indices p-s+1..p.
    /// </summary>
    private void EnumerateTreePostOrder(IElement node, IElement root, List<NodeInfo> result, Hashtable nodeInfoCache)
    {
      if (CanEnumerateChilds(node, root))      
        foreach (IElement child in node.Children)                    
          EnumerateTreePostOrder(child, root, result, nodeInfoCache);

      AddNodeInfo(node, root, result, nodeInfoCache);
    }

    /// <summary>
    /// Limits comparisons to a band around the diagonal, scaled to the two list lengths: y must lie
    /// within _MaxErrors of round(bCount*x/aCount). Example: aCount 10, bCount 20 and x 4 give 8.5,
    /// truncated to 8, so with _MaxErrors 3 only y 5..11 pass. Out-of-range indices fail here, so
    /// callers may pass the neighbours of edge cells.
    /// </summary>
    private bool InStrip(int x, int y)
    {
      int aCount = ATree.Count;
      int bCount = BTree.Count;
      if (x < 0 || y < 0 ||
          x >= aCount || y >= bCount)
        return false;

      // Adding 0.5 before the int cast rounds the non-negative quotient to the nearest integer.
      return Math.Abs((int) ((float)(bCount * x) / aCount + 0.5) - y) <= _MaxErrors;
    }

    private bool DepthIsValid(int x, int y)
    {
      return Math.Abs(ATree[x].Depth - BTree[y].Depth) < _MaxErrors;
    }

    private int GetAppropriatedDistance(int x, int y, int sizeX, int sizeY, Hashtable appropriated)
    {
      int result = 0;

      foreach (EditElement element in appropriated.Values)
        if (!element.IsEmpty &&
            element.Operation != EditOperation.Match)
          result += element.Operation == EditOperation.Replace ? 2 : 1;

      sizeX = sizeX > 0 ? sizeX - 1 : 0;
      sizeY = sizeY > 0 ? sizeY - 1 : 0;


      if (sizeX > appropriated.Count)
        result += sizeX - appropriated.Count;

      if (sizeY > appropriated.Count)
        result += sizeY - appropriated.Count;

      EditElement tmp;

      return result + (Similar(x, y, out tmp) ? 0 : tmp.Cost);
    }

    private int GetForestDistance(int x, int y, int rx, int ry)
    {
      int aSize = ATree[x].SubTreeSize;
      int bSize = BTree[y].SubTreeSize;      

      Hashtable appropriatedPositions = new Hashtable(); 

      
      for (int i = x - aSize + 1; i < x; i++)
      {
        EditElement bestForest = new EditElement { Operation = EditOperation.Empty, Cost = ushort.MaxValue };
        int foundPosition = -1;

        for (int j = y - bSize + 1; j < y; j++)
          if (InStrip(i, j) && !appropriatedPositions.ContainsKey(j))
          {
            EditElement forest = GetTreeDistance(i, j, rx, ry);

            if (bestForest.Cost > forest.Cost)
              {
                foundPosition = j;
                bestForest = forest;
              }        
          }          

        if (!bestForest.IsEmpty && 
            foundPosition >= 0)
          appropriatedPositions[foundPosition] = bestForest;
      }

      return GetAppropriatedDistance(x, y, aSize, bSize, appropriatedPositions);
    }

    /// <summary>
    /// Prices turning node x of A into node y of B and reports whether that costs nothing. The
    /// default is Match at cost 0. A missing node costs the other side's subtree size, as Ins or
    /// Del. Differing names give Rename, and differing element types override that with Replace;
    /// both cost StepCost 1. The out value is set on every path, and callers rely on its cost.
    /// </summary>
    private bool Similar(int x, int y, out EditElement editElement)
    {      
      editElement = new EditElement { Cost = 0, Operation = EditOperation.Match};

      IElement a = ATree[x].Node;
      IElement b = BTree[y].Node;
      if (a == null && b == null)
        return true;

      if (a == null)
      {
        editElement = new EditElement { Cost = BTree[y].SubTreeSize, Operation = EditOperation.Ins };
        return false;
      }

      if (b == null)
      {
        editElement = new EditElement { Cost = ATree[x].SubTreeSize, Operation = EditOperation.Del };
        return false;
      }

      if (a.Name != b.Name)
      {
        editElement.Operation = EditOperation.Rename;        
        editElement.Cost = StepCost(editElement.Operation);
      } 
      
      if (a.ElementType != b.ElementType)
      {
        editElement.Operation = EditOperation.Replace;         
        editElement.Cost = StepCost(editElement.Operation);
      }

      // Two methods are judged only by name and parameter list. This overrides any Rename or
      // Replace chosen above, and can set it back to Match: both equal gives Match, one differing
      // gives Rename, both differing gives Replace.
      Method aMethod = a as Method;
      Method bMethod = b as Method;
      if (aMethod != null && bMethod != null)
      {
        bool namesAreEqual = aMethod.Name == bMethod.Name;
        bool parametersAreEqual = LiteModelUtils.ParametersMatch(aMethod.Parameters, bMethod.Parameters);
        if (namesAreEqual && parametersAreEqual)
          editElement.Operation = EditOperation.Match;
       
        if ((namesAreEqual && !parametersAreEqual) ||
            (!namesAreEqual && parametersAreEqual))
            editElement.Operation = EditOperation.Rename;

        if (!namesAreEqual && !parametersAreEqual)
            editElement.Operation = EditOperation.Replace;

        editElement.Cost = StepCost(editElement.Operation);
      }

      return editElement.Cost == 0;
    }   
    
    private EditElement GetTreeDistance(int x, int y)
    {
        return GetTreeDistance(x, y, x, y);
    }

    private EditElement GetTreeDistance(int x, int y, int rx, int ry)
    {               
      if (!InStrip(x, y))
        return new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty };

      if (!_EditGraph[x, y].IsEmpty)
      {
        return _EditGraph[x, y];
      }


      int aSubTreeSize = ATree[x].SubTreeSize;
      int bSubTreeSize = BTree[y].SubTreeSize;

      int rASubTreeSize = ATree[rx].SubTreeSize;
      int rBSubTreeSize = BTree[ry].SubTreeSize;

      if (x == 0 && y == 0)        
        return new EditElement { Cost = 0, Operation = EditOperation.Match };
                
      if (x == 0)
        return new EditElement { Cost = bSubTreeSize, Operation = EditOperation.Ins };

      if (y == 0)
        return new EditElement { Cost = aSubTreeSize, Operation = EditOperation.Del };
             
      
      EditElement element = new EditElement();      
                  
      int min = ushort.MaxValue;

      EditElement tmp;
      int forestDistance = GetForestDistance(x, y, rx, ry);      
      if (min > forestDistance)
      {
        element = new EditElement
                       {
                         Cost = min = forestDistance,
                         Operation = Similar(x, y, out tmp) ? EditOperation.Match :
                                     tmp.Cost == 1 ? EditOperation.Replace : EditOperation.Rename
                       };
      }

      int minStored = min;      
      EditElement treeDistance = GetTreeDistance(rx - rASubTreeSize, y, rx, ry);
      if (minStored > treeDistance.Cost)
      {
        min = (element = new EditElement              
        {
          Cost = (min = treeDistance.Cost + ((rx - rASubTreeSize == 0) ? 0 : StepCost(EditOperation.Del))),
          Operation = EditOperation.Del
        }).Cost;
      }

      minStored = min;
      treeDistance = GetTreeDistance(x, ry - rBSubTreeSize, rx, ry);       
      if (minStored > treeDistance.Cost)
      {
        min = (element = new EditElement              
        {
          Cost = (min = treeDistance.Cost + ((ry - rBSubTreeSize == 0) ? 0 : StepCost(EditOperation.Ins))),
          Operation = EditOperation.Ins
        }).Cost;
      }
     
      return element;
    }

     

    private EditElement GetForestDistance2(int i, int j, int h, int l, EditElement[,] cache)
    {                               
      if (!InStrip(i, j))
        return new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty };
      
      if (!cache[i - h, j - l].IsEmpty)
        return cache[i - h, j - l];

      int aSubTreeSize = ATree[i].SubTreeSize;
      int bSubTreeSize = BTree[j].SubTreeSize;

      if (i == 0 && j == 0)
        return new EditElement { Cost = 0, Operation = EditOperation.Match };

      if (i == 0)
        return new EditElement { Cost = 0, Operation = EditOperation.Ins };

      if (j == 0)
        return new EditElement { Cost = 0, Operation = EditOperation.Del };

      if (i == h && j == l)
        return new EditElement { Cost = 0, Operation = EditOperation.Match };

      if (j == l)
      {
        EditElement element = GetForestDistance2(i - 1, l, h, l, cache);
        return new EditElement
        {
          Cost = element.Cost + StepCost(EditOperation.Del),
          Operation = EditOperation.Del
        };  
      }

      if (i == h)
      {
        EditElement element = GetForestDistance2(h, j - 1, h, l, cache);
        return new EditElement
        {
          Cost = element.Cost + StepCost(EditOperation.Ins),
          Operation = EditOperation.Ins
        };  
      }
              
      EditElement treeDistance = GetTreeDistance2(i, j);
      int treeDistanceCost = treeDistance.Cost;

      EditElement forestDistance = GetForestDistance2(i - aSubTreeSize, j - bSubTreeSize, h, l, cache);
      treeDistance.Cost = treeDistanceCost + forestDistance.Cost;          

      EditElement element1;
      EditElement element2 = GetForestDistance2(i - 1, j, h, l, cache); 
      element1 = new EditElement {Cost = element2.Cost + StepCost(EditOperation.Del), Operation = EditOperation.Del};
      if (treeDistance.Cost > element1.Cost) treeDistance = element1;

      element2 = GetForestDistance2(i, j - 1, h, l, cache);
      element1 = new EditElement { Cost = element2.Cost + StepCost(EditOperation.Ins), Operation = EditOperation.Ins };       
      if (treeDistance.Cost > element1.Cost) treeDistance = element1;

      return treeDistance;
    }
    

    private EditElement GetTreeDistance2(int x, int y)
    {                                  
      if (!InStrip(x, y))
        return new EditElement { Cost = 0, Operation = EditOperation.Empty };

      if (!_EditGraph[x, y].IsEmpty)
      {
        return _EditGraph[x, y];
      }

      int aSubTreeSize = ATree[x].SubTreeSize;
      int bSubTreeSize = BTree[y].SubTreeSize;

      int forestA = x - aSubTreeSize;
      int forestB = y - bSubTreeSize;

      EditElement tmpElement;

      if (x == 0 && y == 0)
      {        
        return new EditElement { Cost = 0, Operation = EditOperation.Match };
      }

      if (x == 0)
      {        
        return new EditElement { Cost = bSubTreeSize, Operation = EditOperation.Ins };
      }


      if (y == 0)
      {        
        return new EditElement { Cost = aSubTreeSize, Operation = EditOperation.Del };
      }
      
      
      EditElement[,] cache = new EditElement[aSubTreeSize + 1, bSubTreeSize + 1];      

      
      for (int i = forestA; i <= x; i++)
      {
        for (int j = forestB; j <= y; j++)
        {                    
          if (i == x && j == y)
            continue;

          cache[i - forestA, j - forestB] = GetForestDistance2(i, j, forestA, forestB, cache);
        }        
      }                
    
      EditElement element1 = new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty },
                 element2 = new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty };

      element1 = GetForestDistance2(x - 1, y, forestA, forestB, cache);
      element1 = new EditElement { Cost = element1.Cost + StepCost(EditOperation.Del), Operation = EditOperation.Del };      
      if (element2.Cost > element1.Cost) element2 = element1;

      element1 = GetForestDistance2(x, y - 1, forestA, forestB, cache);
      element1 = new EditElement { Cost = element1.Cost + StepCost(EditOperation.Ins), Operation = EditOperation.Ins};       
      if (element2.Cost > element1.Cost) element2 = element1;

      Similar(x, y, out tmpElement);

      element1 = GetForestDistance2(x - 1, y - 1, forestA, forestB, cache);
      element1 = new EditElement { Cost = element1.Cost + tmpElement.Cost, Operation = tmpElement.Operation };
      if (element2.Cost > element1.Cost) element2 = element1;
         
      return element2;
    }

    /// <summary>
    /// Leftmost descendant of pos in post-order, found as pos - SubTreeSize + 1. Example: a node at
    /// index 7 with size 3 spans 5..7, so the result is 5. A size of zero maps to 0.
    /// </summary>
    int LeftA(int pos) 
    { 
      int sizeA = ATree[pos].SubTreeSize;
      return sizeA == 0 ? 0 : pos - sizeA + 1; 
    }

    /// <summary>
    /// Same as LeftA, for the B list.
    /// </summary>
    int LeftB(int pos) 
    { 
      int sizeB = BTree[pos].SubTreeSize;
      return sizeB == 0 ? 0 : pos - sizeB + 1; 
    }

    /// <summary>
    /// Adds one step of the given operation and labels the result with it. The sum is clamped to
    /// ushort.MaxValue, the value used here as infinity, so an unreachable cell plus a step stays
    /// at infinity.
    /// </summary>
    EditElement AddCost(EditElement element, EditOperation operation)
    {
      int cost = element.Cost + StepCost(operation);
      return new EditElement { Cost = cost > ushort.MaxValue ? ushort.MaxValue : cost, Operation = operation };
    }

    /// <summary>
    /// Joins a prefix cost with a subtree or similarity result. The operation comes from the second
    /// element, so a diagonal cell records Match, Rename, Replace or the subtree's own operation.
    /// </summary>
    EditElement AddCost(EditElement element1, EditElement element2)
    {
      int cost = element1.Cost + element2.Cost;
      return new EditElement { Cost = cost > ushort.MaxValue ? ushort.MaxValue : cost,
                               Operation = element2.Operation };
    }

    /// <summary>
    /// Picks the first element with the strictly lowest cost, so earlier arguments win ties;
    /// GetTreeDistance3 passes Del, then Ins, then the diagonal. When every cost is ushort.MaxValue
    /// or more, the Empty sentinel is returned.
    /// </summary>
    EditElement MinCost(params EditElement[] elements)
    {
      EditElement result = new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty };
      foreach (EditElement element in elements)
        if (result.Cost > element.Cost)
          result = element;
      return result;
    }

    /// <summary>
    /// Computes the edit distance between the subtrees rooted at pos1 and pos2 in a local table
    /// over their post-order prefixes. Row i stands for the A prefix ending at LeftA(pos1)+i-1, and
    /// column j likewise for B; row and column 0 are the empty prefix. The result for the root pair
    /// is read from _EditGraph, where the last iteration writes it.
    /// </summary>
    private EditElement GetTreeDistance3(int pos1, int pos2)
    {
      if (_Stop)
        StopMatching("GetTreeDistance3");

      if (!InStrip(pos1, pos2))
        return new EditElement { Cost = ushort.MaxValue, Operation = EditOperation.Empty };

      // Index 0 is the empty prefix, and i and j reach at most SubTreeSize, so the sizes leave
      // room for every prefix.
      int sizeA = ATree[pos1].SubTreeSize + 2;
      int sizeB = BTree[pos2].SubTreeSize + 2;

      
      EditElement[,] editGraph = new EditElement[sizeA, sizeB];            
      
      // Base row and column: reducing a prefix of k nodes to nothing costs k deletions, and
      // building k nodes from nothing costs k insertions.
      editGraph[0, 0] = new EditElement { Cost = 0, Operation = EditOperation.Match };
      for (int i = 1; i < sizeA; i++)
        editGraph[i, 0] = AddCost(editGraph[i - 1, 0], EditOperation.Del);

      for (int i = 1; i < sizeB; i++)
        editGraph[0, i] = AddCost(editGraph[0, i - 1], EditOperation.Ins);

      int leftA = LeftA(pos1);
      for (int i = 1; leftA <= pos1; i++, leftA++)
      {
        int leftB = LeftB(pos2);
        for (int j = 1; leftB <= pos2; j++, leftB++)
        {
          if (_Stop)
            StopMatching("GetTreeDistance3");

          // Here both prefixes are single whole trees, because leftA and leftB share their roots'
          // leftmost leaves. Their last nodes can then be paired directly, at the price Similar
          // gives, on the diagonal.
          if (LeftA(leftA) == LeftA(pos1) && LeftB(leftB) == LeftB(pos2))
          {
            EditElement similarityCost;
            Similar(leftA, leftB, out similarityCost);
            editGraph[i, j] = MinCost(AddCost(editGraph[i - 1, j], EditOperation.Del),
                                      AddCost(editGraph[i, j - 1], EditOperation.Ins),
                                      AddCost(editGraph[i - 1, j - 1], similarityCost));
            // Stored in the shared table, where GetDistance reads the root pair's result and
            // GetMatch walks the cells.
            _EditGraph[leftA, leftB] = editGraph[i, j];
          }
          else
          {
            // Otherwise the prefix is a forest. Its cost is the cost of the prefixes before the
            // subtrees of leftA and leftB (row localX, column localY) plus the distance between
            // those two subtrees. Example: LeftA(pos1) 3 and LeftA(leftA) 6 give localX 3, the row
            // for nodes 3..5.
            int localX = LeftA(leftA) - LeftA(pos1);
            int localY = LeftB(leftB) - LeftB(pos2);
            editGraph[i, j] = MinCost(AddCost(editGraph[i - 1, j], EditOperation.Del),
                                      AddCost(editGraph[i, j - 1], EditOperation.Ins),
                                      AddCost(editGraph[localX, localY], GetTreeDistance3(leftA, leftB)));
          }
        }
      }

      return _EditGraph[pos1, pos2];
    }

    /// <summary>
    /// Flattens both trees, sizes the band and fills _EditGraph for every pair inside the band.
    /// Returns the cost at the last index of each list, which is the two roots. Example: 10 nodes
    /// in A and 5 in B give list lengths 11 and 6, so _MaxErrors becomes 5.
    /// </summary>
    public int GetDistance(IElement root1, IElement root2)
    {
      ATree = EnumerateTreePostOrder(A = root1, out ACache);
      BTree = EnumerateTreePostOrder(B = root2, out BCache);

      _EditGraph = new EditElement[ATree.Count, BTree.Count];
      _MaxErrors = Math.Abs(ATree.Count - BTree.Count);
      _MaxErrors = _MaxErrors < 3 ? 3 : _MaxErrors;      

      // Pairs are visited in increasing post-order index, and each GetTreeDistance3 call builds
      // its own local table.
      for (int i = 0; i < ATree.Count; i++)
        for (int j = 0; j < BTree.Count; j++)     
          if (InStrip(i, j))
            _EditGraph[i, j] = GetTreeDistance3(i, j);            

      return _EditGraph[ATree.Count - 1, BTree.Count - 1].Cost;
    }   
    
    private CodeDifferenceCollection CreateCodeDifference(int x, int y)
    {
      return CreateCodeDifference(x, y, _EditGraph[x, y].Operation);
    }

    /// <summary>
    /// Turns one edit operation into at most one TreeDifference carrying the cell coordinates. Del
    /// names the A node and Ins the B node; Rename and Replace both become Modify. Match, Empty and
    /// any other value yield null.
    /// </summary>
    private CodeDifferenceCollection CreateCodeDifference(int x, int y, EditOperation operation)
    {      
      switch (operation)
      {                 
        case EditOperation.Empty:      
        case EditOperation.Match:
            return null;
        case EditOperation.Del:
          return new CodeDifferenceCollection
                   {
                       new TreeDifference(CodeDifferenceType.Delete, ATree[x].Node) { X = x, Y = y }
                   };


        case EditOperation.Ins:
          return new CodeDifferenceCollection
                   {
                       new TreeDifference(CodeDifferenceType.Insert, null, BTree[y].Node) { X = x, Y = y}
                   };


        case EditOperation.Rename:
        case EditOperation.Replace:
          return new CodeDifferenceCollection
                   {
                       new TreeDifference(CodeDifferenceType.Modify, ATree[x].Node, BTree[y].Node) { X = x, Y = y }
                   };
        default: return null;
      }
    }

    /// <summary>
    /// Uses the operation stored in _EditGraph at (x, y).
    /// </summary>
    private CodeDifferenceCollection AddCodeDifference(int x, int y, CodeDifferenceCollection result)
    {
      return AddCodeDifference(x, y, _EditGraph[x, y].Operation, result);
    }

    /// <summary>
    /// Merges a step's difference into the path's collection, creating the collection only when
    /// there is something to add, so a path made only of matches stays null.
    /// </summary>
    private CodeDifferenceCollection AddCodeDifference(int x, int y, EditOperation operation, CodeDifferenceCollection result)
    {
      CodeDifferenceCollection newCodeDifference = CreateCodeDifference(x, y, operation);
      if ((result == null) && (newCodeDifference != null))
        result = newCodeDifference;
      else if (newCodeDifference != null)
        result.AddRange(newCodeDifference);

      return result;
    }

    /// <summary>
    /// A cell can be stepped on only if it lies inside the lists and the band, has been computed,
    /// is finite, and its CostToFinish fits the remaining budget. The bounds are tested first, so
    /// the array is never indexed out of range.
    /// </summary>
    private bool ValidStep(int x, int y, int maxEditDistance)
    {
      if (x < 0 || y < 0 || x >= ATree.Count || y >= BTree.Count || !InStrip(x, y))
        return false;
     
      EditElement element = _EditGraph[x, y];     
      if (element.IsEmpty || element.Cost >= ushort.MaxValue)
        return false;
      
      return element.CostToFinish <= maxEditDistance;
    }



    /// <summary>
    /// Zero for Match and one for each real edit, so Rename and Replace cost the same. Any other
    /// operation, such as Empty, is priced as infinity.
    /// </summary>
    private int StepCost(EditOperation operation)
    {
      if (operation == EditOperation.Match)
        return 0;

      if (operation == EditOperation.Del || operation == EditOperation.Ins || operation == EditOperation.Rename)
        return 1;

      if (operation == EditOperation.Replace)
        return 1;

      return ushort.MaxValue;
    }

    /// <summary>
    /// Writes onto the chosen cell (fx, fy) the cost accumulated from (0,0) through its predecessor
    /// (x, y) plus the cell's own step, together with the running count of non-matching cells.
    /// </summary>
    private void UpdateCostToFinish(int x, int y, int fx, int fy)
    {
      if (ValidStep(x, y, ushort.MaxValue) && ValidStep(fx, fy, ushort.MaxValue))
      {
        _EditGraph[fx, fy].CostToFinish = _EditGraph[x, y].CostToFinish + StepCost(_EditGraph[fx, fy].Operation);
        _EditGraph[fx, fy].CostSumm = GetCostSumm(x, y, fx, fy);
      }
    }

    /// <summary>
    /// Counts the non-matching cells from (0,0) up to (fx, fy) by way of (x, y); MoreAttarctive
    /// uses it to break ties. Returns infinity when either cell cannot be stepped on.
    /// </summary>
    private int GetCostSumm(int x, int y, int fx, int fy)
    {
      if (ValidStep(x, y, ushort.MaxValue) && ValidStep(fx, fy, ushort.MaxValue))
        return _EditGraph[x, y].CostSumm + (_EditGraph[fx, fy].IsMatch ? 0 : 1);

      return ushort.MaxValue;
    }

    /// <summary>
    /// Lower is better. Candidate 1 wins when its path length plus step cost is smaller, and on a
    /// tie when its non-match count is not larger. Example: length 5 with cost 2 against length 4
    /// with cost 4 gives 5-4+2-4 = -1, so candidate 1 wins.
    /// </summary>
    private bool MoreAttarctive(int pathLentgh1, int stepsCost1, int summCost1, int pathLentgh2, int stepsCost2, int summCost2)
    {
      int attarctive1 = pathLentgh1 - pathLentgh2 + stepsCost1 - stepsCost2;
      if (attarctive1 < 0)
        return true;

      if (attarctive1 == 0)
      {
        if (summCost1 > summCost2)
          return false;
        else
          return true;
      }

      return false;
    }

    /// <summary>
    /// Aborts the computation by throwing; the exception propagates out of GetDistance or GetMatch.
    /// </summary>
    private void StopMatching(string methodName)
    {
      throw new Exception(String.Format("FeatureAdvisor: {0} was interrupted from outside...", methodName)); 
    }
    
    /// <summary>
    /// Walks back from cell (x, y) toward (0,0). It tries the diagonal (x-1, y-1), the cell above
    /// (x-1, y) as a deletion and the cell to the left (x, y-1) as an insertion, and keeps the most
    /// attractive branch. Returns the path length to (0,0), or ushort.MaxValue for a dead end.
    /// result gathers the differences along the chosen path, and stepCost the accumulated
    /// CostToFinish.
    /// </summary>
    private int GetMatch(int x, int y, int fx, int fy, int pathLength, int maxEditDistance, out CodeDifferenceCollection result, out int stepCost)
    {
      if (_Stop)
        StopMatching("GetMatch");

      result = null;
      stepCost = ushort.MaxValue;

      if (!ValidStep(x, y, maxEditDistance))
        return ushort.MaxValue;

      EditElement operation = _EditGraph[x, y];
      if (operation.Cost < 0)
        throw new ArgumentException(String.Format("FeatureAdvisor: EditGraph({0},{1}) contains negative cost...", x, y));


      int sizeA = ATree.Count - 1;
      int sizeB = BTree.Count - 1;

      // Abandons any path longer than the longer list plus _MaxErrors.
      if (pathLength > Math.Max(sizeA, sizeB) + _MaxErrors)
        return ushort.MaxValue;

      pathLength++;
      // The budget shrinks by this cell's step cost before the predecessors are tried, so they
      // must fit in what remains.
      maxEditDistance -= StepCost(operation.Operation);


      // Reaching the origin ends a path. Its running costs restart at zero so UpdateCostToFinish
      // can build them up again along the chosen route.
      if (x == 0 && y == 0)
      {
        _EditGraph[x, y].CostToFinish = 0;
        _EditGraph[x, y].CostSumm = 0;
        result = AddCodeDifference(x, y, null);
        return pathLength;
      }
      

      CodeDifferenceCollection diff1;
      int step1;      
      int result1 = GetMatch(x - 1, y - 1, x, y, pathLength, maxEditDistance, out diff1, out step1);
      int cost1 = GetCostSumm(x - 1, y - 1, x, y);


      CodeDifferenceCollection diff2;
      int step2;  
      int result2 = GetMatch(x - 1, y, x, y, pathLength, maxEditDistance, out diff2, out step2);
      int cost2 = GetCostSumm(x - 1, y, x, y);


      CodeDifferenceCollection diff3;
      int step3;
      int result3 = GetMatch(x, y - 1, x, y, pathLength, maxEditDistance, out diff3, out step3);
      int cost3 = GetCostSumm(x, y - 1, x, y);

      // The candidates are compared pairwise, and the diagonal is tested first, so on a full tie
      // the diagonal wins, then deletion, then insertion.
      if (MoreAttarctive(result1, step1, cost1, result2, step2, cost2) &&
          MoreAttarctive(result1, step1, cost1, result3, step3, cost3))
      {
        UpdateCostToFinish(x - 1, y - 1, x, y);
        stepCost = step1 + operation.CostToFinish;

        // A diagonal step onto a cell that is not Match is reported as Replace, which becomes a
        // Modify difference, whether the cell holds Rename or Replace.
        if (_EditGraph[x, y].Operation != EditOperation.Match)
        { 
          result = AddCodeDifference(x, y, EditOperation.Replace, diff1);
        }
        else
        {
          result = diff1;
        }
        return result1;
      }

      if (MoreAttarctive(result2, step2, cost2, result1, step1, cost1) &&
          MoreAttarctive(result2, step2, cost2, result3, step3, cost3))
      {
        UpdateCostToFinish(x - 1, y, x, y);
        stepCost = step2 + operation.CostToFinish;

        result = AddCodeDifference(x, y, EditOperation.Del, diff2);
        return result2;
      }

      if (MoreAttarctive(result3, step3, cost3, result1, step1, cost1) &&
          MoreAttarctive(result3, step3, cost3, result2, step2, cost2))
      {
        UpdateCostToFinish(x, y - 1, x, y);
        stepCost = step3 + operation.CostToFinish;

        result = AddCodeDifference(x, y, EditOperation.Ins, diff3);
        return result3;      
      }

      return ushort.MaxValue;
    }

    /// <summary>
    /// True for a Modify between two method elements. Such a pair stays one Modify instead of being
    /// split, and it never absorbs nested differences.
    /// </summary>
    private bool IsMethodRenameDiff(CodeDifference diff)
    {
      if (diff.Difference != CodeDifferenceType.Modify)   
        return false;

      if (diff.Element is IMethodElement &&
          diff.NewElement is IMethodElement)
        return true;

      return false;
    }


    private bool IsNewDiff(CodeDifference newDiff, CodeDifferenceCollection differences)
    {
      foreach (TreeDifference existing in differences)
      {
        if (existing.Invalid) continue;
        if (existing.Difference == newDiff.Difference && existing.NewElement == newDiff.NewElement && existing.Element == newDiff.Element) return false;
      }
      return true;
    }

    private void AddNewDifferences(CodeDifferenceCollection differences, CodeDifferenceCollection newDiffs)
    {
      foreach (TreeDifference diff in newDiffs)
      {
        if (IsNewDiff(diff, differences)) 
        differences.Add(diff);
      }
    }

    /// <summary>
    /// Splits every Modify except method renames into a Delete of the old element and an Insert of
    /// the new one. Both halves keep the original X and Y, so FilterMutuallyExclusive can pair them
    /// with other inserts and deletes.
    /// </summary>
    private CodeDifferenceCollection ExpandReplaceToNewDelete(CodeDifferenceCollection differences)
    {
      CodeDifferenceCollection result = new CodeDifferenceCollection();
      
      foreach (TreeDifference diff in differences)
      {
        if (diff.Difference == CodeDifferenceType.Modify && !IsMethodRenameDiff(diff))
        { 
          result.Add(new TreeDifference(CodeDifferenceType.Delete, diff.Element, null) { X = diff.X, Y = diff.Y});
          result.Add(new TreeDifference(CodeDifferenceType.Insert, null, diff.NewElement) { X = diff.X, Y = diff.Y });
        }
        else
        { 
          result.Add(diff);
        }
      }

      return result;
    }

    private int GetElementIndex(IEnumerable<IElement> list, IElement element, out int count)
    {
      int result = -1;
      count = 0;
      foreach (IElement el in list)
      {
        result++;
        count++;
        if (element == el) return result;  
      }
      
      return -1;
    }

    /// <summary>
    /// Cancels Delete/Insert pairs that describe the same node. If the table cell at diff1's X and
    /// diff2's Y is Match and the nodes are similar, both differences are dropped. With
    /// movingTakeIntoAccount, a pair whose nodes and parents are both similar counts as a move, and
    /// the differences beneath each are dropped too. Entries are only marked Invalid, never
    /// removed, so the loops keep iterating the same collection.
    /// </summary>
    private CodeDifferenceCollection FilterMutuallyExclusive(CodeDifferenceCollection differences, bool movingTakeIntoAccount)
    {
      CodeDifferenceCollection expandedDifferences = ExpandReplaceToNewDelete(differences);

      foreach (TreeDifference diff1 in expandedDifferences)
      {
        if (diff1.Invalid) continue;

        foreach (TreeDifference diff2 in expandedDifferences)
        {     
          // Once diff1 has been paired off, it takes part in no further pairs.
          if (diff1.Invalid) break;

          if (diff1 == diff2 || diff2.Invalid) 
            continue;
          
          if ((diff1.Difference == CodeDifferenceType.Delete && diff2.Difference == CodeDifferenceType.Insert) ||
              (diff1.Difference == CodeDifferenceType.Insert && diff2.Difference == CodeDifferenceType.Delete))
          {
            IElement e1 = diff1.Difference == CodeDifferenceType.Delete ? diff1.Element : diff1.NewElement;
            IElement e2 = diff2.Difference == CodeDifferenceType.Delete ? diff2.Element : diff2.NewElement;
            
            if (_EditGraph[diff1.X, diff2.Y].Operation == EditOperation.Match &&
                AdvisingHelper.NodesAreSimilar(e1, e2))
            {
              diff1.Invalid = true;
              diff2.Invalid = true;
            }
            else if (movingTakeIntoAccount)
            {
              IElement p1 = e1.Parent;
              IElement p2 = e2.Parent;

              if (AdvisingHelper.NodesAreSimilar(e1, e2) &&
                  AdvisingHelper.NodesAreSimilar(p1, p2))
              {
                  // The collapse runs before the pair is marked Invalid, because
                  // CollapseToDifference does nothing for an invalid parent.
                  CollapseToDifference(diff1, expandedDifferences);
                  CollapseToDifference(diff2, expandedDifferences);
                  diff1.Invalid = true;
                  diff2.Invalid = true;
              }
            }
          }
        }
      }

      return expandedDifferences;
    }

    /// <summary>
    /// For each remaining difference, drops other valid differences of the same kind that lie
    /// inside its element, so an inserted or deleted subtree is reported once, at its top.
    /// </summary>
    private void CollapseToParent(CodeDifferenceCollection differences)
    {
      foreach (TreeDifference parentDiff in differences)
      {        
        CollapseToDifference(parentDiff, differences);
      }
    }

    /// <summary>
    /// Only Insert and Delete entries are dropped: inserts are compared by NewElement and deletes
    /// by Element.
    /// </summary>
    private void CollapseToDifference(TreeDifference parentDiff, CodeDifferenceCollection differences)
    {
      if (parentDiff.Invalid) return;

      foreach (TreeDifference diff in differences)
      {
        if (diff.Invalid) continue;
        if (parentDiff.Difference == diff.Difference && !IsMethodRenameDiff(parentDiff))
        {
          if (diff.Difference == CodeDifferenceType.Insert && diff.NewElement != null)
          {
            if (diff.NewElement.IsParentedBy(parentDiff.NewElement))
              diff.Invalid = true;
          }

          if (diff.Difference == CodeDifferenceType.Delete && diff.Element != null)
          {
            if (diff.Element.IsParentedBy(parentDiff.Element))
              diff.Invalid = true;
          }
        }
      }
    }
    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries still to be visited.
    /// </summary>
    private void DeleteInvalidDifferences(CodeDifferenceCollection differences)
    {
      for (int i = differences.Count - 1; i >= 0; i--)
        if (((TreeDifference)differences[i]).Invalid)
          differences.RemoveAt(i);
    }

    /// <summary>
    /// Order matters: pairing and move detection come first, then nesting collapse, then removal of
    /// everything marked Invalid. Null or empty input is returned unchanged.
    /// </summary>
    private CodeDifferenceCollection FixErrorsInDifferences(CodeDifferenceCollection differences)
    {
      if (differences == null || differences.Count == 0)
        return differences;

      differences = FilterMutuallyExclusive(differences, true);
      CollapseToParent(differences);
      DeleteInvalidDifferences(differences);

      return differences;
    }

    /// <summary>
    /// Valid only after GetDistance, whose lists and table it reads. Starts the walk back at the
    /// two roots, with the total distance as budget, then cleans the raw differences. Returns null
    /// when the chosen path holds no differences or no path is found.
    /// </summary>
    public CodeDifferenceCollection GetMatch()
    {
      int sizeA = ATree.Count - 1;
      int sizeB = BTree.Count - 1;

      CodeDifferenceCollection codeDifference;
      int stepCost;
      GetMatch(sizeA, sizeB, sizeA, sizeB, 0, _EditGraph[sizeA, sizeB].Cost , out codeDifference, out stepCost);

      codeDifference = FixErrorsInDifferences(codeDifference);
      
      return codeDifference;
    }


    /// <summary>
    /// May be called while GetDistance or GetMatch is running. Nothing in this class clears the
    /// flag, so later calls on this instance stop as well.
    /// </summary>
    public void Stop()
    {
      _Stop = true;
    }

    private void SaveGraph(string filePath)
    {
      string[] lines = new string[BTree.Count];

      for (int j = 0; j < BTree.Count; j++)
      {
        for (int i = 0; i < ATree.Count; i++)
        {
          lines[j] += String.Format("\t{0}", _EditGraph[i, j]);
        }
      }

      File.WriteAllLines(filePath, lines);
    }
  }
}
